/*
 * Tests the calculated-property view model: checking a formula against the selected element's
 * properties, validation messages, reading property names from a formula, and which project
 * properties may receive a result. Create wires the view model to a MainWindowVM's event
 * aggregator before feeding it instance properties and a target. Events published later on that
 * aggregator therefore reach it.
 */
using Assemble.Desktop.WpfControl;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Projects;
using ClassEditor.ViewModels;
using Prism.Events;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ClassEditor.Tests
{
    public class UserControlCalcPropVMTests
    {
        /// <summary>
        /// A calculated-property view model as MainWindowVM.AddCalculatedPropertyUC sets it up.
        /// </summary>
        private static UserControlCalcPropVM Create(string calculation, params PropertyRow[] instanceProperties)
        {
            var mainWindowVM = new MainWindowVM();
            var vm = new UserControlCalcPropVM();
            vm.EventAggregator = mainWindowVM.EventAggreator;
            vm.SetMainWindowVM(mainWindowVM);
            // Instance properties are delivered directly through InstancePropertiesChanged as the
            // selected element's values; the target is the text property Note.
            vm.InstancePropertiesChanged(new InstancePropertiesChangeEvent(instanceProperties));
            vm.UpdateProperty = new Property { Id = "Note", Name = "Note", Type = "string" };
            vm.Calculation = calculation;
            return vm;
        }

        [Fact]
        public void CheckComputesTheFormulaWithTheSelectedElement()
        {
            // 4*2.5/3 = 3.333…, which rounds up to 3.4 at one decimal and is shown with two
            // decimals as 3.40.
            var vm = Create("=RoundUp([Width]*[Height]/3, 1)", new PropertyRow("Width", "Width", "4", true), new PropertyRow("Height", "Height", "2.5", true));

            vm.CheckCalculation();

            Assert.Equal("3.40", vm.CalculationResult);
            Assert.False(vm.HasErrors);
        }

        [Fact]
        public void CheckReportsAPropertyMissingFromTheElement()
        {
            // Height is absent from the element, so the result text names it and HasErrors becomes
            // true.
            var vm = Create("=[Width]*[Height]", new PropertyRow("Width", "Width", "4", true));

            vm.CheckCalculation();

            Assert.Contains("Height", vm.CalculationResult);
            Assert.True(vm.HasErrors);
        }

        [Fact]
        public void CalculationMustStartWithEqualsAndHaveABody()
        {
            var vm = Create("=[Width]");

            // A null return means the calculation is valid; otherwise the string is the error
            // message.
            Assert.Null(vm.CalculationValid("=[Width]"));
            Assert.Equal("Calculation needs to start with = sign.", vm.CalculationValid("[Width]"));
            Assert.Equal("Please enter a calculation.", vm.CalculationValid("="));
        }

        [Fact]
        public void PropertiesAreReadFromTheCalculation()
        {
            // Names come back in formula order with repeats kept. A formula without any bracketed
            // name throws ClassEditorException.
            Assert.Equal(new[] { "Width", "Height", "Width" }, UserControlCalcPropVM.GetPropertiesFromCalculation("=[Width]*[Height]+[Width]"));
            Assert.Throws<ClassEditorException>(() => UserControlCalcPropVM.GetPropertiesFromCalculation("=1+2"));
        }

        [Fact]
        public void OnlyUserTextAndNumericPropertiesAndUnitCostReceiveResults()
        {
            var vm = Create("=[Width]");
            var properties = new List<Property>
            {
                new Property { Id = "Width", Name = "Width", Type = "numeric", Source = DetailsProperty.DetailsPropertySources.Model },
                new Property { Id = "UnitCost", Name = "Unit Cost", Type = "numeric", Source = DetailsProperty.DetailsPropertySources.Model },
                new Property { Id = "Note", Name = "Note", Type = "string", Source = DetailsProperty.DetailsPropertySources.User },
                new Property { Id = "Due", Name = "Due", Type = "date", Source = DetailsProperty.DetailsPropertySources.User },
                new Property { Id = "Area", Name = "Area", Type = "numeric", Source = DetailsProperty.DetailsPropertySources.User },
            };

            // Publishing on the main window's aggregator reaches this view model. User string and
            // numeric properties plus UnitCost are kept, and the Model property Width and the date
            // Due are dropped, leaving them in alphabetical order.
            vm.MainWindowVM.EventAggreator.GetEvent<PubSubEvent<ProjectPropertiesChangeEvent>>().Publish(new ProjectPropertiesChangeEvent(properties));

            Assert.Equal(new[] { "Area", "Note", "UnitCost" }, vm.UpdateableProperties.Select(p => p.Id));
        }
    }
}
