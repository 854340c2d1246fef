/*
 * Checks Assemble.Calculate end to end against the test site: which elements receive a formula's
 * result, and how empty sources, non-numeric results, unknown properties, server refusals and
 * cancellation are handled. Values reads each element's property back through GetProperties, one
 * call per viewer id, so assertions see what the site stored. Formula builds a calculated property
 * with a single filter.
 */
using ClassEditor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace ClassEditor.Tests
{
    public class CalculateTests
    {
        /// <summary>
        /// The value of a property of each element, read back through the property details.
        /// </summary>
        private static async Task<Dictionary<string, string>> Values(Models.Assemble assemble, string propertyId)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in assemble.HoopsViewerIdToRowDict)
            {
                var details = await assemble.GetProperties(new HashSet<string> { pair.Key });
                values[pair.Value.RowId] = details.Properties.Single(p => p.Name == propertyId).Value?.ToString();
            }
            return values;
        }

        /// <summary>
        /// calculation is the formula text and target the property that receives the result. The
        /// filter matches elements whose filterProperty equals any of the given values.
        /// </summary>
        private static CalculatedProperty Formula(string target, string calculation, string filterProperty, params string[] values)
        {
            return new CalculatedProperty(new List<Filter> { new Filter(filterProperty, values.ToList()) }, calculation, target);
        }

        [Fact]
        public async Task CalculateWritesTheResultToTheFilteredElementsOnly()
        {
            var assemble = await TestSite.OpenView();

            // Only the Concrete elements e2 and e3 get Area 10; e1, e4 and e5 keep an empty value.
            await assemble.Calculate(new List<CalculatedProperty> { Formula("Area", "=[Width]*[Height]", "Material", "Concrete") }, CancellationToken.None);

            var area = await Values(assemble, "Area");
            Assert.Equal("10", area["e2"]);
            Assert.Equal("10", area["e3"]);
            Assert.Equal(new[] { "", "", "" }, new[] { area["e1"], area["e4"], area["e5"] });
        }

        [Fact]
        public async Task UnitCostIsWrittenThoughItIsAModelProperty()
        {
            var assemble = await TestSite.OpenView();

            // Calculate also accepts a single CalculatedProperty. UnitCost is a Model property yet
            // is still written: e5's Width of 1 times 15 gives 15.
            await assemble.Calculate(Formula("UnitCost", "=[Width]*15", "Material", "Steel"), CancellationToken.None);

            Assert.Equal("15", (await Values(assemble, "UnitCost"))["e5"]);
        }

        [Fact]
        public async Task AnEmptySourceValueIsWrittenAsUndefined()
        {
            var assemble = await TestSite.OpenView();

            // On level L2, e4 lacks Height, so the text "Height undefined" is written in place of
            // a number; e5 computes 4.
            await assemble.Calculate(new List<CalculatedProperty> { Formula("Note", "=[Width]*[Height]", "Level", "L2") }, CancellationToken.None);

            var note = await Values(assemble, "Note");
            Assert.Equal("Height undefined", note["e4"]);
            Assert.Equal("4", note["e5"]);
        }

        [Fact]
        public async Task AResultThatIsNoNumberIsWrittenToATextPropertyAsItIs()
        {
            var assemble = await TestSite.OpenView();

            // Dividing by zero yields the evaluator's message, which is stored unchanged in the
            // text property Note.
            await assemble.Calculate(Formula("Note", "=[Width]/0", "Material", "Steel"), CancellationToken.None);

            Assert.Equal("Division by zero.", (await Values(assemble, "Note"))["e5"]);
        }

        [Fact]
        public async Task AFormulaNamingAnUnknownPropertyIsRejected()
        {
            var assemble = await TestSite.OpenView();

            // Depth is not a property of the elements, so the whole call throws
            // ClassEditorException.
            await Assert.ThrowsAsync<ClassEditorException>(() => assemble.Calculate(Formula("Area", "=[Depth]*2", "Level", "L1"), CancellationToken.None));
        }

        [Fact]
        public async Task ARejectedUpdateFailsOnceAfterEveryPropertyRan()
        {
            var assemble = await TestSite.OpenView();
            var calcProps = new List<CalculatedProperty>
            {
                // Width is not a User property, so the server refuses it.
                Formula("Width", "=[Height]+1", "Level", "L1"),
                Formula("Note", "=[Width]+[Height]", "Material", "Steel"),
            };

            // The refusal of the first formula is reported only after the second ran. e5's Note
            // becomes 1+4=5, while e1's Width stays 2.
            await Assert.ThrowsAsync<ClassEditorException>(() => assemble.Calculate(calcProps, CancellationToken.None));

            Assert.Equal("5", (await Values(assemble, "Note"))["e5"]);
            Assert.Equal("2", (await Values(assemble, "Width"))["e1"]);
        }

        [Fact]
        public async Task ACancelledCalculationSendsNothing()
        {
            var assemble = await TestSite.OpenView();

            // An already cancelled token makes Calculate throw before any update, so e1's Note
            // stays empty. ThrowsAnyAsync also accepts derived types such as
            // TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => assemble.Calculate(Formula("Note", "=[Width]", "Level", "L1"), new CancellationToken(true)));

            Assert.Equal("", (await Values(assemble, "Note"))["e1"]);
        }

        [Fact]
        public async Task AFilterThatMatchesNothingIsNoError()
        {
            var assemble = await TestSite.OpenView();

            // No element is Glass, so Calculate returns false instead of throwing.
            Assert.False(await assemble.Calculate(Formula("Area", "=[Width]", "Material", "Glass"), CancellationToken.None));
        }

        [Fact]
        public void UpdateIdParamsNeedTheModelVersion()
        {
            // Without ModelVersionId the constructor throws KeyNotFoundException. Once that key is
            // present, tree_level and ModelVersionId are parsed into an int and a long.
            var row = new Dictionary<string, string> { { "Id", "e1" }, { "tree_level", "2" } };
            Assert.Throws<KeyNotFoundException>(() => new UpdateIdParams(row));

            row["ModelVersionId"] = "10";
            var uip = new UpdateIdParams(row);
            Assert.Equal(("e1", 2, 10L), (uip.RowId, uip.RowLevel, uip.ModelVersionId));
        }
    }
}
