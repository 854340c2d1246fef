/*
 * Backs one filter row: the property to filter on and the values it must take. Choosing a property
 * starts an asynchronous load of that property's values through MainWindowVM.AssembleM. GetFilter
 * then packages the choice as a Filter for the parent editor. The two SetCalculatedProperty
 * overloads restore a saved filter or a quick filter by writing _selectedProperty directly, which
 * skips both the validation and the value load that the setter would trigger. SetMainWindowsVM
 * must be called before a property is chosen, since the load uses it.
 */
using Assemble.Public.Data.Projects;
using ClassEditor.Models;
using NLog;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PropertyRow = Assemble.Desktop.WpfControl.PropertyRow;

namespace ClassEditor.ViewModels
{
    public class UserControlFilterVM : BaseUserControlCalcPropVM, INotifyPropertyChanged, IDisposable
    {
        public UserControlFilterVM()
        {
            DeleteFilterCommand = new Commands.DeleteFilterCommand(this);
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private StackPanel _stackPanelFilters;
        private ObservableCollection<Property> _filterProperties;

        private IEventAggregator _eventAggregator;
        internal void SetMainWindowsVM(MainWindowVM vm)
        {
            _mainWindowVM = vm;
        }

        public ICommand DeleteFilterCommand { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        private ObservableCollection<object> _selectedValues;
        /// <summary>
        /// Validated before storing: null or an empty collection records the "SelectedValues"
        /// error.
        /// </summary>
        public ObservableCollection<object> SelectedValues
        {
            get
            {
                return _selectedValues;
            }
            set
            {
                if (_selectedValues != value)
                {
                    ValidateSelectedValues(value);
                    _selectedValues = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedValues"));
                }
            }
        }

        private void ValidateSelectedValues(ObservableCollection<object> value)
        {
            if (value == null || value.Count < 1)
            {
                AddError("SelectedValues", "Please select values to filter on.");
            }
            else
            {
                RemoveError("SelectedValues");
            }
        }

        public StackPanel StackPanelFilters
        {
            get
            {
                return _stackPanelFilters;
            }

            set
            {
                _stackPanelFilters = value;
            }
        }

        private Property _selectedProperty;
        private MainWindowVM _mainWindowVM;

        /// <summary>
        /// Validated before storing, so clearing the choice records the "SelectedProperty" error.
        /// </summary>
        public Property SelectedProperty
        {
            get
            {
                return _selectedProperty;
            }
            set
            {
                if (_selectedProperty != value)
                {
                    ValidateSelectedProperty(value);
                    _selectedProperty = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedProperty"));

                    // Not awaited. The setter returns before the values arrive, and load failures
                    // are reported inside LoadPropertyValues. A cleared selection loads nothing.
                    if (_selectedProperty != null) LoadPropertyValues(_selectedProperty);
                }
            }
        }

        private void ValidateSelectedProperty(Property value)
        {
            if (value == null)
            {
                AddError("SelectedProperty", "Please select a property to filter on.");
            }
            else
            {
                RemoveError("SelectedProperty");
            }
        }

        /// <summary>
        /// Shows the wait cursor for the whole load and restores it in finally. Failures are shown
        /// in a message box and logged rather than rethrown. Values are sorted with the default
        /// string comparer.
        /// </summary>
        internal async Task LoadPropertyValues(Property property)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                var values = await _mainWindowVM.AssembleM.GetPropertyValues(property.Id);
                // Values of a property that is no longer selected are dropped.
                if (property == _selectedProperty) PropertyValues = new ObservableCollection<string>(values.OrderBy(s => s));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ClassEditorException.GetMessage(ex), "Error occured", MessageBoxButton.OK, MessageBoxImage.Hand);
                _logger.Error(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private ObservableCollection<string> _propertyValues;
        public ObservableCollection<string> PropertyValues
        {
            get
            {
                return _propertyValues;
            }
            set
            {
                _propertyValues = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PropertyValues"));
            }
        }

        internal void DeleteFilter(UserControlFilter uc)
        {
            _stackPanelFilters.Children.Remove(uc);
        }

        public ObservableCollection<Property> FilterProperties
        {
            get
            {
                return _filterProperties;
            }

            set
            {
                _filterProperties = value;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilterProperties"));
            }
        }

        public IEventAggregator EventAggregator
        {
            set
            {
                _eventAggregator = value;
                _eventAggregator.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Subscribe(InstancePropertiesChanged);
            }
        }

        /// <summary>
        /// Rebuilds the property choices from the flattened instance tree, keeping only non-numeric
        /// rows as new Property objects with just Id and Name. The current selection replaces any
        /// entry with its Id: if Colour is selected and a new instance arrives, the list still
        /// offers that same Colour object, so the bound selection keeps matching. With a null
        /// payload the list holds only the selection, if there is one.
        /// </summary>
        internal void InstancePropertiesChanged(InstancePropertiesChangeEvent e)
        {
            List<Property> fp;
            if (e.Properties != null)
            {
                var properties = new List<PropertyRow>();
                foreach (var row in e.Properties)
                {
                    properties.AddRange(row.GetNodeAndDescendants().Where(pr => pr.GetType() == typeof(PropertyRow)));
                }
                fp = properties.Where(p => !p.IsNumeric).Select(p => new Property() { Id = p.Id, Name = p.Name }).ToList();
            }
            else
            {
                fp = new List<Property>();
            }
            if (_selectedProperty != null)
            {
                fp.RemoveAll(p => p.Id == _selectedProperty.Id);
                fp.Add(_selectedProperty);
            }
            FilterProperties = new ObservableCollection<Property>(fp.OrderBy(p => p.Name));
        }

        public void Dispose()
        {
            _eventAggregator.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Unsubscribe(InstancePropertiesChanged);
        }

        /// <summary>
        /// Requires a chosen property and non-null SelectedValues; each selected object is stored
        /// as its ToString text.
        /// </summary>
        internal Filter GetFilter()
        {
            return new Filter(_selectedProperty.Id, new List<string>(SelectedValues.Select(x => x.ToString()).ToList()));
        }

        /// <summary>
        /// Restores a saved filter: the list offers only the saved property, and its saved values
        /// serve as both the choices and the selection. If the saved ID is not in
        /// projectProperties, the selection is null and the list holds one null entry.
        /// </summary>
        internal void SetCalculatedProperty(Filter f, List<Property> projectProperties)
        {
            _selectedProperty = projectProperties.SingleOrDefault(p => p.Id == f.PropertyId);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedProperty"));

            FilterProperties = new ObservableCollection<Property>() { _selectedProperty };
            PropertyValues = new ObservableCollection<string>(f.SelectedValues);
            SelectedValues = new ObservableCollection<object>(f.SelectedValues);
        }

        /// <summary>
        /// Preselects the instance row's property and its single current value. The property is
        /// looked up in FilterProperties, so InstancePropertiesChanged must have filled that list
        /// first. A row with no match there, such as a numeric one, leaves no property selected.
        /// </summary>
        internal void SetCalculatedProperty(Assemble.Desktop.WpfControl.PropertyRow pr)
        {
            _selectedProperty = _filterProperties.SingleOrDefault(p => p.Id == pr.Id);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedProperty"));

            PropertyValues = new ObservableCollection<string>() { pr.Value };
            SelectedValues = new ObservableCollection<object>() { pr.Value };
        }

        /// <summary>
        /// Re-runs both checks on the current values, so rows whose property was restored without
        /// the setter, or that were never touched, still report errors.
        /// </summary>
        internal void Validate()
        {
            ValidateSelectedProperty(SelectedProperty);
            ValidateSelectedValues(SelectedValues);
        }

        ~UserControlFilterVM()
        {
            Dispose();
        }
    }
}
