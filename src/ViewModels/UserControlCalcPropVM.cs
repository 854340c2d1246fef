/*
 * Backs one calculated-property editor, which holds three things: a formula string that must start
 * with "=", a target property that receives the result, and a stack of filter rows, each driven by
 * its own UserControlFilterVM. Three Prism events keep current the candidate target properties,
 * the selected instance's property rows and the rows the user has selected. Filter rows created
 * here get the same aggregator and main window view model. Checking a formula binds its bracketed
 * property IDs to the selected instance's values and evaluates it with Syncfusion's calculation
 * engine. Running or previewing gathers the filter rows into a CalculatedProperty and passes it to
 * MainWindowVM.
 */
using Assemble.Desktop.WpfControl;
using Assemble.Public.Data.Projects;
using ClassEditor.Models;
using Prism.Events;
using Syncfusion.Calculate;
using Syncfusion.Windows.Controls.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ClassEditor.ViewModels
{
    public class UserControlCalcPropVM : BaseUserControlCalcPropVM, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Assigning "=" goes through the Calculation setter, so a new editor starts with the
        /// "Please enter a calculation." error already recorded, because "=" is one character long.
        /// </summary>
        public UserControlCalcPropVM()
        {
            DeleteCalculatedPropertyCommand = new Commands.DeleteCalculatedPropertyCommand(this);
            AddFilterCommand = new Commands.AddFilterCommand(this);
            AddPropertyCommand = new Commands.AddPropertyCommand(this);
            CalculateFilterCommand = new Commands.CalculateFilterCommand(this);
            ShowItemsInFilterCommand = new Commands.ShowItemsInFilterCommand(this);
            CheckCalculationCommand = new Commands.CheckCalculationCommand(this);
            AddModFormulaCommand = new Commands.AddModFormulaCommand(this);
            AddRoundDownFormulaCommand = new Commands.AddRoundDownFormulaCommand(this);
            AddRoundUpFormulaCommand = new Commands.AddRoundUpFormulaCommand(this);
            UpCalculatedPropertyCommand = new Commands.UpCalculatedPropertyCommand(this);
            DownCalculatedPropertyCommand = new Commands.DownCalculatedPropertyCommand(this);
            QuickFilterCommand = new Commands.QuickFilterCommand(this);
            Calculation = "=";
        }

        /// <summary>
        /// Must be called before any command that reaches MainWindowVM. AddFilter,
        /// SetCalculatedProperty and QuickFilter also pass this reference on to each new filter
        /// row.
        /// </summary>
        internal void SetMainWindowVM(MainWindowVM vm)
        {
            MainWindowVM = vm;
        }

        private string _calculation;
        public ICommand DeleteCalculatedPropertyCommand { get; private set; }
        public ICommand AddFilterCommand { get; set; }
        public ICommand AddPropertyCommand { get; set; }
        public ICommand ShowItemsInFilterCommand { get; set; }
        public ICommand CalculateFilterCommand { get; set; }
        public ICommand CheckCalculationCommand { get; set; }
        public ICommand AddModFormulaCommand { get; set; }
        public ICommand AddRoundDownFormulaCommand { get; set; }
        public ICommand AddRoundUpFormulaCommand { get; set; }
        public ICommand DownCalculatedPropertyCommand { get; set; }
        public ICommand UpCalculatedPropertyCommand { get; set; }
        public ICommand QuickFilterCommand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public StackPanel StackPanelCalculatedProperties { get; set; }
        internal MainWindowVM MainWindowVM { get; private set; }

        private string _calculationResult;

        /// <summary>
        /// The setter validates before storing. Choosing no property (null) records an error under
        /// the "UpdateProperty" key, and a real choice clears it.
        /// </summary>
        public Property UpdateProperty
        {
            get
            {
                return _updateProperty;
            }
            set
            {
                if (_updateProperty != value)
                {
                    ValidateUpdateProperty(value);
                    _updateProperty = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UpdateProperty"));
                }
            }
        }

        public IEventAggregator _eventAggregator;
        /// <summary>
        /// Write-only. Assigning it subscribes the three handlers below, and Dispose removes the
        /// same three subscriptions. Filter rows created later are handed _eventAggregator, so it
        /// has to be assigned before they are made.
        /// </summary>
        public IEventAggregator EventAggregator
        {
            set
            {
                _eventAggregator = value;
                _eventAggregator.GetEvent<PubSubEvent<ProjectPropertiesChangeEvent>>().Subscribe(ProjectPropertiesChanged);
                _eventAggregator.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Subscribe(InstanceSelectedPropertiesChanged);
                _eventAggregator.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Subscribe(InstancePropertiesChanged);
            }
        }

        internal void InstanceSelectedPropertiesChanged(InstanceSelectedPropertiesChangeEvent e)
        {
            SelectedProperties = e.Properties;
        }

        private List<Property> _updateableProperties;
        /// <summary>
        /// Keeps only user-sourced properties typed "string" or "numeric", plus the property with
        /// ID "UnitCost" whatever its source, sorted by Name. SetCalculatedProperty applies the
        /// same filter when restoring a saved property.
        /// </summary>
        internal void ProjectPropertiesChanged(ProjectPropertiesChangeEvent e)
        {
            UpdateableProperties = e.Properties.Where(p => (p.Source == Assemble.Public.Data.Details.DetailsProperty.DetailsPropertySources.User && (p.Type == "string" || p.Type == "numeric")) || p.Id == "UnitCost").OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Flattens each property tree into one list. The exact type test keeps only rows whose
        /// runtime type is PropertyRow itself, leaving out nodes of any other type, subclasses
        /// included. A null payload sets InstanceProperties to null rather than to an empty list.
        /// </summary>
        internal void InstancePropertiesChanged(InstancePropertiesChangeEvent e)
        {
            if (e.Properties == null)
            {
                InstanceProperties = null;
                return;
            }
            var properties = new List<PropertyRow>();
            foreach (var row in e.Properties)
            {
                properties.AddRange(row.GetNodeAndDescendants().Where(pr => pr.GetType() == typeof(PropertyRow)));
            }
            InstanceProperties = properties;
        }

        public List<Property> UpdateableProperties
        {
            get
            {
                return _updateableProperties;
            }
            set
            {
                _updateableProperties = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UpdateableProperties"));
            }
        }

        public IEnumerable<Property> ProjectProperties { get; private set; }

        internal IEnumerable<PropertyRow> SelectedProperties { get; set; }

        /// <summary>
        /// Every change runs CalculationValid first. The value is stored even when invalid, so the
        /// text box keeps what the user typed while the error is shown.
        /// </summary>
        public string Calculation
        {
            get
            {
                return _calculation;
            }
            set
            {
                if (_calculation != value)
                {
                    ValidateCalculation(value);
                    _calculation = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Calculation"));
                }
            }
        }

        /// <summary>
        /// Builds "[id]" for every selected row (rows A and B give "[A][B]") and pastes it through
        /// the clipboard, so it lands at the text box caret or over its selection. Calculation is
        /// read back from the box afterwards so the new text is validated. The clipboard's previous
        /// contents are replaced.
        /// </summary>
        internal void AddProperty(SfTextBoxExt sfTextBoxExt)
        {
            var insertText = "";
            SelectedProperties.ToList().ForEach(p => insertText += "[" + p.Id + "]");
            Clipboard.SetDataObject(insertText);
            sfTextBoxExt.Paste();
            Calculation = sfTextBoxExt.Text;
        }

        public string CalculationResult
        {
            get { return _calculationResult; }
            set
            {
                _calculationResult = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CalculationResult"));
            }
        }

        internal IEnumerable<PropertyRow> InstanceProperties { get; private set; }

        /// <summary>
        /// The new row is given the current InstanceProperties straight away, so its property list
        /// is filled without waiting for the next instance change event. It subscribes for later
        /// events through the shared aggregator.
        /// </summary>
        internal void AddFilter(StackPanel sp)
        {
            var ucf = new UserControlFilter();

            ucf.ViewModel.StackPanelFilters = sp;
            ucf.ViewModel.SetMainWindowsVM(MainWindowVM);

            ucf.ViewModel.EventAggregator = _eventAggregator;
            ucf.ViewModel.InstancePropertiesChanged(new InstancePropertiesChangeEvent(InstanceProperties));
            sp.Children.Add(ucf);
        }

        public StackPanel StackPanelFilters { get; internal set; }


        /// <summary>
        /// Matches a property reference written as word characters in square brackets; group 1 is
        /// the ID without the brackets.
        /// </summary>
        static Regex _calcPropertyRegex = new Regex(@"\[(\w+)\]");
        /// <summary>
        /// Returns IDs in order of appearance and keeps repeats: "=[Width]*[Qty]+[Width]" gives
        /// Width, Qty, Width. A formula with no bracketed ID throws, and CheckCalculation turns
        /// that into the shown result and a Calculation error.
        /// </summary>
        internal static List<string> GetPropertiesFromCalculation(string calcuation)
        {
            var props = new List<string>();

            var matches = _calcPropertyRegex.Matches(calcuation);
            if (matches != null)
            {
                foreach (Match match in matches)
                {
                    props.Add(match.Groups[1].Value);
                }
            }

            if (props.Count() == 0)
                throw new ClassEditorException("No properties identified in the calculation.");

            return props;
        }

        internal void DeleteCalculatedProperty(UserControlCalcProp uc)
        {
            StackPanelCalculatedProperties.Children.Remove(uc);
            GC.Collect();
        }

        public void Dispose()
        {
            _eventAggregator.GetEvent<PubSubEvent<ProjectPropertiesChangeEvent>>().Unsubscribe(ProjectPropertiesChanged);
            _eventAggregator.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Unsubscribe(InstanceSelectedPropertiesChanged);
            _eventAggregator.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Unsubscribe(InstancePropertiesChanged);
        }

        private Property _updateProperty;
        private void ValidateUpdateProperty(Property value)
        {
            if (value == null)
            {
                AddError("UpdateProperty", "Please select a property for calcuation results.");
            }
            else
            {
                RemoveError("UpdateProperty");
            }
        }

        private void ValidateCalculation(string value)
        {
            var error = CalculationValid(value);
            if (error != null)
            {
                AddError("Calculation", error);
            }
            else
            {
                RemoveError("Calculation");
            }
        }

        /// <summary>
        /// Selects in the main window the items matched by the rule built from the filter rows in
        /// sp. Unlike CalculateFilter, it runs no validation first.
        /// </summary>
        internal void ShowItemsInFilter(StackPanel sp)
        {
            var rule = CalculatedProperty.GetRule(GetFilters(sp));
            MainWindowVM.SelectByRule(rule);
        }

        /// <summary>
        /// Each child of sp is expected to be a UserControlFilter whose Content is a Grid with a
        /// UserControlFilterVM as DataContext. The filters come back in the panel's visual order.
        /// </summary>
        private List<Filter> GetFilters(StackPanel sp)
        {
            var filters = new List<Filter>();
            foreach (var control in sp.Children)
            {
                var vm = (control as UserControlFilter).Content as Grid;
                var ucfvm = vm.DataContext as UserControlFilterVM;
                filters.Add(ucfvm.GetFilter());
            }
            return filters;
        }

        /// <summary>
        /// All validation runs before anything is built, so GetCalculatedProperty is reached only
        /// when the formula, the target property and every filter row in StackPanelFilters have no
        /// errors.
        /// </summary>
        internal void CalculateFilter(StackPanel sp)
        {
            ValidateUCAndDescendants();
            if (UCOrDescedantsHaveErrors())
            {
                return;
            }
            var cp = GetCalculatedProperty(sp);
            MainWindowVM.CalculateFilter(cp);
        }

        /// <summary>
        /// Re-runs the checks that normally fire only from setters, so fields the user never
        /// touched, such as a target property left empty, still get their errors.
        /// </summary>
        internal void ValidateUCAndDescendants()
        {
            ValidateCalculation(_calculation);
            ValidateUpdateProperty(_updateProperty);
            foreach (UserControlFilter ucf in StackPanelFilters.Children)
            {
                ucf.ViewModel.Validate();
            }
        }

        /// <summary>
        /// Reads UpdateProperty.Id, so a target property must be chosen; CalculateFilter ensures
        /// that through validation.
        /// </summary>
        internal CalculatedProperty GetCalculatedProperty(StackPanel sp)
        {
            return new CalculatedProperty(GetFilters(sp), Calculation, UpdateProperty.Id);
        }

        /// <summary>
        /// Restores a saved calculated property. UpdateProperty and Calculation are set through
        /// their setters, so an ID that no longer matches a project property leaves the target null
        /// and flags it. Filter rows are appended to StackPanelFilters after any rows already
        /// there.
        /// </summary>
        internal void SetCalculatedProperty(CalculatedProperty cp, List<Property> projectProperties)
        {
            UpdateProperty = projectProperties.SingleOrDefault(p => p.Id == cp.UpdatePropertyId);
            UpdateableProperties = projectProperties.Where(p => (p.Source == Assemble.Public.Data.Details.DetailsProperty.DetailsPropertySources.User && (p.Type == "string" || p.Type == "numeric")) || p.Id == "UnitCost").OrderBy(p => p.Name).ToList();
            Calculation = cp.Calculation;

            foreach (var filter in cp.Filters)
            {
                var ucf = new UserControlFilter();

                ucf.ViewModel.StackPanelFilters = StackPanelFilters;
                ucf.ViewModel.SetMainWindowsVM(MainWindowVM);
                ucf.ViewModel.EventAggregator = _eventAggregator;
                ucf.ViewModel.SetCalculatedProperty(filter, projectProperties);
                StackPanelFilters.Children.Add(ucf);
            }
        }

        /// <summary>
        /// Returns an error message, or null when valid. "5" fails the "=" check, "=" fails the
        /// length check and "=[A]+1" passes. A null value passes both checks, because each
        /// null-conditional comparison evaluates to false.
        /// </summary>
        internal string CalculationValid(string value)
        {
            if (value?.StartsWith("=") == false)
            {
                return "Calculation needs to start with = sign.";
            }
            if (value?.Length < 2)
            {
                return "Please enter a calculation.";
            }
            return null;
        }

        /// <summary>
        /// Does a dry run on the selected instance: each bracketed ID is bound to that instance's
        /// row value and the formula is computed. Any failure along the way, including a missing
        /// row, duplicate row IDs or a non-numeric result, ends in the catch. The catch shows the
        /// message as the result and records it as the Calculation error; success clears that
        /// error.
        /// </summary>
        internal void CheckCalculation()
        {
            try
            {
                var calc = new CalcQuickBase();
                foreach (var propID in GetPropertiesFromCalculation(_calculation))
                {
                    var pr = InstanceProperties.SingleOrDefault(p => p.Id == propID);
                    if (pr == null)
                        throw new ClassEditorException("A property with ID:" + propID + " cannot be found in the currently selected instance properties. Please select an instance with properties used in the calculation.");
                    calc[propID] = pr.Value;
                }

                CalculationResult = calc.ParseAndCompute(_calculation);

                double val;
                // The engine returns its own error text as the result, so any output that does not
                // parse as a double is rethrown, carrying that text to the catch.
                if (!double.TryParse(CalculationResult, out val))
                {
                    throw new Exception(CalculationResult);
                }

                // ok now we check if the update property is numeric
                var numeric = false;
                if (MainWindowVM.Details != null && MainWindowVM.Details.Properties != null)
                {
                    // Matches the details property by its Name against the target's Id. When there
                    // are no details or no match, numeric stays false and the result gets
                    // fixed-point formatting.
                    var property = MainWindowVM.Details.Properties.FirstOrDefault(x => x.Name == UpdateProperty?.Id);
                    if(property != null)
                    {
                        numeric = property.IsNumeric;
                    }
                }

                if (!numeric)
                {
                    decimal decRes;
                    if (decimal.TryParse(CalculationResult, out decRes))
                    {
                        // "F" uses the current culture's default number of decimals, so 3.14159
                        // shows as 3.14 where that number is two.
                        CalculationResult = decRes.ToString("F");
                    }
                }

            }
            catch (Exception ex)
            {
                var msg = ex.Message ?? "";
                CalculationResult = msg;
                AddError("Calculation", msg);
                return;
            }

            RemoveError("Calculation");
        }

        /// <summary>
        /// True if this editor or any filter row in StackPanelFilters reports errors; it stops at
        /// the first one found.
        /// </summary>
        internal bool UCOrDescedantsHaveErrors()
        {
            if (HasErrors)
                return true;
            foreach (UserControlFilter ucf in StackPanelFilters.Children)
            {
                if (ucf.ViewModel.HasErrors)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts a template at the caret through the clipboard, as AddProperty does; param1 and
        /// param2 are placeholders for the user to replace. The two rounding helpers below work the
        /// same way with one parameter.
        /// </summary>
        internal void AddModFormula(SfTextBoxExt sfTextBoxExt)
        {
            Clipboard.SetText("Mod(param1,param2)");
            sfTextBoxExt.Paste();
            Calculation = sfTextBoxExt.Text;
        }
        internal void AddRoundUpFormula(SfTextBoxExt sfTextBoxExt)
        {
            Clipboard.SetText("RoundUp(param1)");
            sfTextBoxExt.Paste();
            Calculation = sfTextBoxExt.Text;
        }
        internal void AddRoundDownFormula(SfTextBoxExt sfTextBoxExt)
        {
            Clipboard.SetText("RoundDown(param1)");
            sfTextBoxExt.Paste();
            Calculation = sfTextBoxExt.Text;
        }

        /// <summary>
        /// Moves the editor one place by removing it and reinserting it at its old index minus or
        /// plus one. For Down, removal shifts later items left: with [A,B,C], moving B takes index
        /// 1, leaves [A,C] after removal, and inserting at 2 gives [A,C,B].
        /// </summary>
        internal void UpCalculatedProperty(UserControlCalcProp uc)
        {
            var index = StackPanelCalculatedProperties.Children.IndexOf(uc);
            StackPanelCalculatedProperties.Children.Remove(uc);
            StackPanelCalculatedProperties.Children.Insert(index - 1, uc);
        }
        internal void DownCalculatedProperty(UserControlCalcProp uc)
        {
            var index = StackPanelCalculatedProperties.Children.IndexOf(uc);
            StackPanelCalculatedProperties.Children.Remove(uc);
            StackPanelCalculatedProperties.Children.Insert(index + 1, uc);
        }
        /// <summary>
        /// Adds one filter row per selected instance row, preselecting that row's current value.
        /// InstancePropertiesChanged is called on the new row before SetCalculatedProperty because
        /// that overload looks the property up in the row's FilterProperties list.
        /// </summary>
        internal void QuickFilter(StackPanel sp)
        {
            foreach (var item in SelectedProperties)
            {
                var ucf = new UserControlFilter();

                ucf.ViewModel.StackPanelFilters = StackPanelFilters;
                ucf.ViewModel.SetMainWindowsVM(MainWindowVM);
                ucf.ViewModel.EventAggregator = _eventAggregator;
                ucf.ViewModel.InstancePropertiesChanged(new InstancePropertiesChangeEvent(InstanceProperties));
                ucf.ViewModel.SetCalculatedProperty(item);
                StackPanelFilters.Children.Add(ucf);
            }
        }

        ~UserControlCalcPropVM()
        {
            Dispose();
        }
    }
}
