/*
 * View model for the main window that connects the tree grid, the 3D viewer control, the instance
 * property list and the calculated-property user controls to one Models.Assemble instance, which
 * every data query goes through. Selection flows both ways: setting ViewerSelectedIds rebuilds
 * TreeGridSelectedItems through the model's viewer-id-to-row dictionary, and setting
 * TreeGridSelectedItems walks the selected rows down to leaf rows to rebuild the viewer ids, with
 * two guard flags stopping the round trip. OpenAssemble loads the view, columns, grid and project
 * properties, and the grid, selection and property operations rely on that data. Long-running work
 * raises IsBusy, and Calculate and CalculateFilter share one CancellationTokenSource that Cancel
 * signals. Calculated-property settings are saved to and loaded from JSON files.
 */
using Assemble.Desktop.Common.Models;
using Assemble.Desktop.ViewerControl;
using Assemble.Desktop.WpfControl;
using Assemble.Public.Data.Details;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using Microsoft.Win32;
using NLog;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ClassEditorCommands = ClassEditor.Commands;
using Details = Assemble.Public.Data.Details.Details;
using TreeGridRow = Assemble.Desktop.WpfControl.Models.TreeGridRow;
using TreeGridNode = Assemble.Desktop.WpfControl.Models.TreeGridNode;
using Syncfusion.UI.Xaml.TreeGrid;
using Assemble.Public;
using Syncfusion.Windows.Controls.Grid;
using Assemble.Desktop.WpfControl.Models;

namespace ClassEditor.ViewModels
{
    /// <summary>
    /// Raises PropertyChanged by name after each state change so WPF bindings refresh.
    /// Auto-properties such as Grid, Columns and LoadHoopsViewControlParams do not raise it
    /// themselves, so the methods that assign them raise it right after.
    /// </summary>
    class MainWindowVM : INotifyPropertyChanged
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private delegate bool FilterTreeGridRow(TreeGridRow tgr);
        private bool _isBusy = false;
        /// <summary>
        /// Replaced by Initialize, so after OpenClassEditorFile all grid rows, columns and ids from
        /// the previous model no longer correspond to this instance.
        /// </summary>
        private Models.Assemble _assemble;
        /// <summary>
        /// The elements of the collection are those which Syncfusion has list selected in the TreeGrid.
        /// </summary>
        private ObservableCollection<object> _treeGridSelectedItems;
        /// <summary>
        /// Replaced as a whole by the setters rather than mutated. Values are the viewer ids of
        /// leaf rows, used as keys into the model's HoopsViewerIdToRowDict.
        /// </summary>
        private HashSet<string> _viewerSelectedIds;
        /// <summary>
        /// Used to prevent recurrsion in the HoopsviewControl selecion object updating the TreeGridControl
        /// selection and the TreeGridControl selection object updating the Hoops selection.
        /// </summary>
        private bool _settingViewerSelectedIDs = false;
        /// <summary>
        /// Used to prevent recurrsion in the TreeGridControl selection object updating the HoopsviewControl      
        /// selection and the HoopsviewControl selection object updating the TreeGridControl selection.
        /// </summary>
        private bool _settingTreeGridSelectedItems = false;
        /// <summary>
        /// Raw list bound from the properties view; consumers filter it to rows whose exact runtime
        /// type is PropertyRow before use.
        /// </summary>
        private List<PropertyRow> _instancePropertiesSelectedItems;
        /// <summary>
        /// _TakeOffUnitAbbreviation and _Volume are the only column ids GetColumns accepts without
        /// a matching project property; the first gets the header _Unit, the second keeps its own
        /// id as header.
        /// </summary>
        private const string _Unit = "Unit";
        private const string _TakeOffUnitAbbreviation = "TakeoffUnitAbbreviation";
        private const string _Volume = "Volume";
        /// <summary>
        /// Default extension passed to both the save and open file dialogs.
        /// </summary>
        private const string _assmblClssEdtr = "assmblClssEdtr";
        private Models.ClassEditorSettings _classEditorSettings;
        /// <summary>
        /// Each command is built in the constructor with a reference to this view model and calls
        /// back into its internal methods.
        /// </summary>
        public ICommand OpenAssembleDialogCommand { get; private set; }
        public ICommand HideAllCommand { get; private set; }
        public ICommand HideSelectedCommand { get; private set; }
        public ICommand ShowAllCommand { get; private set; }
        public ICommand ShowSelectedCommand { get; private set; }
        public ICommand ShowScheduledCommand { get; private set; }
        public ICommand PropertiesCommand { get; private set; }
        public ICommand PinPropertiesCommand { get; private set; }
        public ICommand SaveAssmblClssEdtrFileCommand { get; private set; }
        public ICommand OpenAssmblClssEdtrFileCommand { get; private set; }
        public ICommand AddCalculatedPropertyCommand { get; private set; }
        public ICommand CalculateCommand { get; private set; }
        public ICommand SelectByPropertyCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Viewer used by SelectByRule to change object visibility; set by the window, not by this
        /// class.
        /// </summary>
        public HoopsViewControl ViewerControl { get; internal set; }
        /// <summary>
        /// Holds one UserControlCalcProp per calculated property. OpenAssemble clears and refills
        /// it, and Calculate and save read their inputs from it.
        /// </summary>
        public StackPanel StackPanelCalculatedProperties { get; internal set; }
        internal Models.ClassEditorSettings ClassEditorSettings
        {
            get
            {
                return _classEditorSettings;
            }
        }
        /// <summary>
        /// Created in the constructor after Initialize; ProjectProperties and
        /// InstancePropertiesSelectedItems publish through it without a null check.
        /// </summary>
        public IEventAggregator EventAggreator { get; set; }
        public bool InReviewMode { get; set; }
        /// <summary>
        /// When true, selection changes leave the current instance properties and Details in place
        /// instead of clearing them.
        /// </summary>
        public bool InPinPropertyMode { get; set; }
        private Details _details;
        private const string _assembleClassEditor = "Assemble Class Editor";
        private List<Property> _assembleProperties;
        /// <summary>
        /// Shared by Calculate and CalculateFilter: each run creates a new source here and disposes
        /// it in its finally block, and Cancel signals whichever source the field holds.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Raises PropertyChanged on every set, including the null assignments made when the
        /// selection changes.
        /// </summary>
        public Details Details
        {
            get
            {
                return _details;
            }

            set
            {
                _details = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Details)));
            }
        }
        /// <summary>
        /// Its primary purpose is to enable or disable the cancel button during Calculate processing. WPF automatically sets the button
        /// availability based on the IsCalculating property..
        /// </summary>
        internal bool IsCalculating { get; private set; }

        /// <summary>
        /// Starts as the base title; RefreshWindowTitle appends the project and view names.
        /// </summary>
        public string WindowTitle { get; private set; } = _assembleClassEditor;

        /// <summary>
        /// Initialize runs first so the collections exist before any command can reach them; the
        /// event aggregator is created last, and Initialize does not publish events.
        /// </summary>
        public MainWindowVM()
        {
            Initialize();
            OpenAssembleDialogCommand = new ClassEditorCommands.OpenAssembleDialogCommand(this);
            HideSelectedCommand = new ClassEditorCommands.HideSelectedCommand(this);
            HideAllCommand = new ClassEditorCommands.HideAllCommand(this);
            ShowSelectedCommand = new ClassEditorCommands.ShowSelectedCommand(this);
            ShowAllCommand = new ClassEditorCommands.ShowAllCommand(this);
            PropertiesCommand = new ClassEditorCommands.PropertiesCommand(this);
            PinPropertiesCommand = new ClassEditorCommands.PinPropertiesCommand(this);
            SaveAssmblClssEdtrFileCommand = new ClassEditorCommands.SaveAssembleClssEdtrFileCommand(this);
            OpenAssmblClssEdtrFileCommand = new ClassEditorCommands.OpenAssembleClssEdtrFileCommand(this);
            AddCalculatedPropertyCommand = new ClassEditorCommands.AddCalculatedPropertyCommand(this);
            CalculateCommand = new ClassEditorCommands.CalculateCommand(this);
            SelectByPropertyCommand = new ClassEditorCommands.SelectByPropertyCommand(this);
            CancelCommand = new ClassEditorCommands.CancelCommand(this);
            EventAggreator = new EventAggregator();
        }

        /// <summary>
        /// Asks the model for the objects matching the rule, shows them in the viewer, then makes
        /// them the selection.
        /// </summary>
        internal async Task SelectByRule(Rule rule)
        {
            try
            {
                IsBusy = true;
                // Only the viewer id of each match is kept, so matches that share an id become a
                // single entry.
                HashSet<string> selectedIds = new HashSet<string>((await _assemble.SelectByRule(rule)).Select(o => o.HoopViewerId));
                // Uses the same show processor as ShowAll, so every matched object becomes visible
                // before it is selected.
                new ShowTreeGridRow().SetVisibility(ViewerControl, selectedIds);
                //The call to ViewerSelectedIds will cascade the change to the TreeGridSelectedItems property.
                ViewerSelectedIds = selectedIds;
                // The setter does not raise a change for ViewerSelectedIds itself, so it is raised
                // here for the bindings.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewerSelectedIds)));
            }
            finally
            {
                // Runs in finally so the busy state clears even if the rule query throws; the
                // exception itself is not caught here.
                IsBusy = false;
            }
        }
        /// <summary>
        /// Resets to an empty state with a new model and settings. EventAggreator, ViewerControl
        /// and StackPanelCalculatedProperties are left as they are.
        /// </summary>
        private void Initialize()
        {
            _assemble = new Models.Assemble();
            _classEditorSettings = new Models.ClassEditorSettings();
            _treeGridSelectedItems = new ObservableCollection<object>();
            _viewerSelectedIds = new HashSet<string>();
            InstanceProperties = new ObservableCollection<PropertyRow>();
            _instancePropertiesSelectedItems = new List<PropertyRow>();
            Columns = new TreeGridColumns();
            Grid = new ObservableCollection<TreeGridRow>();
            LoadHoopsViewControlParams = null;
        }
        internal void ShowProperties()
        {
            // The query runs through Task.Run and is then waited on with .Result, so the UI thread
            // is blocked until the properties arrive.
            Details = Task.Run(() => _assemble.GetProperties(ViewerSelectedIds)).Result;
            InstanceProperties.Clear();
            // Rows are rebuilt from the details; a null value becomes a null string, and the
            // numeric flag is true only when the mask is exactly "numeric".
            _details.Properties.ForEach(pr => this.InstanceProperties.Add(new PropertyRow(pr.Name, pr.Label, pr.Value?.ToString(), pr.Mask == "numeric")));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InstanceProperties)));
            // Subscribers receive the new property list, then a null selection, because the rows
            // they had selected were replaced by new PropertyRow objects.
            EventAggreator?.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Publish(new InstancePropertiesChangeEvent(this.InstanceProperties));
            EventAggreator?.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Publish(new InstanceSelectedPropertiesChangeEvent(null));
        }
        public Models.Assemble AssembleM { get { return _assemble; } }
        /// <summary>
        /// Processes every top-level grid row; highlight is false, so visibility changes but the
        /// selection does not.
        /// </summary>
        internal void ShowAll(ViewerWindowsFormHost vwfh)
        {
            SetVWFHObjectsVisibility(vwfh, new ShowTreeGridRow(), Grid, false);
        }
        internal void HideAll(ViewerWindowsFormHost vwfh)
        {
            SetVWFHObjectsVisibility(vwfh, new HideTreeGridRow(), Grid, false);
        }
        /// <summary>
        /// Acts on the rows currently selected in the tree grid; selecting a node row affects all
        /// leaf rows beneath it.
        /// </summary>
        internal void ShowSelected(ViewerWindowsFormHost vwfh)
        {
            SetVWFHObjectsVisibility(vwfh, new ShowTreeGridRow(), _treeGridSelectedItems, false);
        }
        internal void HideSelected(ViewerWindowsFormHost vwfh)
        {
            SetVWFHObjectsVisibility(vwfh, new HideTreeGridRow(), _treeGridSelectedItems, false);
        }
        /// <summary>
        /// Collects the leaf ids under the given rows with the processor's include rule, converts
        /// them to viewer ids and lets the processor apply its visibility to the viewer hosted in
        /// vwfh.
        /// </summary>
        private void SetVWFHObjectsVisibility(ViewerWindowsFormHost vwfh,
            ITreeGridRowProcessor tgrp,
            IEnumerable<object> rows,
            bool hightLight = false)
        {
            HashSet<AssembleId> processedItems = GetNestedAssembleIdsFromTreeGridItems(rows, tgrp);

            // The cast yields null if the host's child is not a HoopsViewControl, and that null is
            // passed to the processor.
            HoopsViewControl viewerControl = vwfh.Child as HoopsViewControl;
            HashSet<string> hoopsIds = new HashSet<string>(processedItems.Select(o => o.HoopViewerId));
            tgrp.SetVisibility(viewerControl, hoopsIds);

            // With highlight set, the field is replaced directly instead of going through the
            // ViewerSelectedIds setter, so the tree grid selection is not rebuilt from it. Every
            // caller shown here passes false.
            if (!hightLight)
            {
                return;
            }

            this._viewerSelectedIds = hoopsIds;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewerSelectedIds)));

        }
        /// <summary>
        /// Runs the model's filter calculation on the thread pool with a fresh cancellation token
        /// and keeps IsBusy and IsCalculating true for its whole duration.
        /// </summary>
        internal async Task CalculateFilter(Models.CalculatedProperty calcProp)
        {
            _cancellationTokenSource = new CancellationTokenSource();
            try
            {
                IsBusy = true;
                IsCalculating = true;
                await Task.Run(() => _assemble.CalculateFilter(calcProp, _cancellationTokenSource.Token));
            }
            catch (Exception e)
            {
                // An exception raised after Cancel was requested is treated as a user cancel: it
                // is logged but no message box is shown.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    MessageBox.Show(ClassEditorException.GetMessage(e), "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                _logger.Error(e);
            }
            finally
            {
                IsBusy = false;
                IsCalculating = false;
                // IsCalculating has no change notification, so commands are asked to re-query
                // CanExecute; this is what re-enables or disables the cancel button.
                CommandManager.InvalidateRequerySuggested();
                _cancellationTokenSource.Dispose();
            }
        }
        public LoadHoopsViewControlParams LoadHoopsViewControlParams { get; set; }
        public TreeGridColumns Columns { get; set; }
        public ObservableCollection<TreeGridRow> Grid { get; set; }
        /// <summary>
        /// Setting this rebuilds the tree grid selection from the given viewer ids.
        /// </summary>
        public HashSet<string> ViewerSelectedIds
        {
            get
            {
                return _viewerSelectedIds;
            }
            set
            {
                // While the TreeGridSelectedItems setter is running, a value set here is dropped
                // entirely, not stored, which stops the two setters from triggering each other.
                if (_settingTreeGridSelectedItems)
                {
                    return;
                }
                try
                {
                    _viewerSelectedIds = value;
                    _settingViewerSelectedIDs = true;


                    // Outside pin mode, the old properties no longer match the new selection, so
                    // the panel is cleared and subscribers are told there is nothing to show.
                    if (!this.InPinPropertyMode)
                    {
                        this.InstanceProperties.Clear();
                        this.Details = null;
                        EventAggreator?.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Publish(new InstancePropertiesChangeEvent(null));
                        EventAggreator?.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Publish(new InstanceSelectedPropertiesChangeEvent(null));
                    }
                    CommandManager.InvalidateRequerySuggested();
                    // The existing collection is cleared and refilled rather than replaced, so the
                    // bound grid keeps the same instance and sees its add and reset events. Ids
                    // with no matching row are skipped by GetGridRows.
                    _treeGridSelectedItems.Clear();
                    List<TreeGridRow> selectedTreeGridItems = GetGridRows(_viewerSelectedIds);
                    foreach (var item in selectedTreeGridItems)
                    {
                        _treeGridSelectedItems.Add(item);
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TreeGridSelectedItems)));
                }
                finally
                {
                    // Resets the guard even if rebuilding the selection throws, so later tree grid
                    // selections still reach the viewer.
                    _settingViewerSelectedIDs = false;
                }
            }
        }
        /// <summary>
        /// Recurses through node rows and hands only leaf rows to the processor, and only those it
        /// includes. For a node A with a leaf B and a node C holding a leaf D, only B and D are
        /// processed. A node whose Children is null adds nothing.
        /// </summary>
        private void GetNestedAssembleIdsFromTreeGridItem(
            TreeGridRow tgr,
            HashSet<AssembleId> processedItems,
            ITreeGridRowProcessor tgrp)

        {
            if (tgr is TreeGridNode tgn)
            {
                if (tgn.Children != null)
                {
                    foreach (var item in tgn.Children)
                    {
                        GetNestedAssembleIdsFromTreeGridItem(item, processedItems, tgrp);
                    }
                }
            }
            else
            {
                if (tgrp.IncludeTreeGridRowForProcessing(tgr))
                {
                    tgrp.ProcessTreeGridRow(tgr, processedItems);
                }
            }
        }
        /// <summary>
        /// Used on the treegrid only. Viewer selections are handled differently. TreeGridSelectedItems is called via a binding on the TreeGrid.
        /// </summary>
        public ObservableCollection<object> TreeGridSelectedItems
        {
            get
            {
                return _treeGridSelectedItems;
            }

            // Any value set while the ViewerSelectedIds setter is running is ignored, which breaks
            // the selection loop in the other direction.
            set
            {
                if (_settingViewerSelectedIDs)
                {
                    return;
                }
                try
                {
                    // Unlike the viewer setter, this replaces the collection instance with the one
                    // the grid binding supplies.
                    _treeGridSelectedItems = value;
                    _settingTreeGridSelectedItems = true;

                    if (!this.InPinPropertyMode)
                    {
                        this.InstanceProperties.Clear();
                        this.Details = null;
                        EventAggreator?.GetEvent<PubSubEvent<InstancePropertiesChangeEvent>>().Publish(new InstancePropertiesChangeEvent(null));
                        EventAggreator?.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Publish(new InstanceSelectedPropertiesChangeEvent(null));
                    }
                    // Expands the selected rows to their leaf rows with the default processor so
                    // that selecting a node selects every object beneath it.
                    HashSet<AssembleId> processedIds = GetNestedAssembleIdsFromTreeGridItems(
                       _treeGridSelectedItems,
                       new DefaultTreeGridRowProcessor());
                    // Assigned to the field, not through the ViewerSelectedIds setter, so the tree
                    // grid selection that triggered this is not rebuilt.
                    _viewerSelectedIds = new HashSet<string>(
                        processedIds.Select(id => id.HoopViewerId));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewerSelectedIds)));
                }
                finally
                {
                    _settingTreeGridSelectedItems = false;
                }
            }
        }
        
        public ObservableCollection<PropertyRow> InstanceProperties { get; set; }
        public List<PropertyRow> InstancePropertiesSelectedItems
        {
            get
            {
                return _instancePropertiesSelectedItems;
            }
            set
            {
                // The stored list is kept unfiltered; only the published event gets the rows whose
                // runtime type is exactly PropertyRow, so instances of derived types are excluded.
                _instancePropertiesSelectedItems = value;
                IEnumerable<PropertyRow> instancePropertiesSelectedItems = _instancePropertiesSelectedItems.ToList()
                    .Where(o => o.GetType() == typeof(PropertyRow));
                InstanceSelectedPropertiesChangeEvent ev = new InstanceSelectedPropertiesChangeEvent(instancePropertiesSelectedItems);
                this.EventAggreator.GetEvent<PubSubEvent<InstanceSelectedPropertiesChangeEvent>>().Publish(ev);
            }
        }
        /// <summary>
        /// The same set collects the ids from every row, so an object reached through both a node
        /// and its own row appears once.
        /// </summary>
        private HashSet<AssembleId> GetNestedAssembleIdsFromTreeGridItems(
            IEnumerable<object> rows,
            ITreeGridRowProcessor tgrp)

        {
            HashSet<AssembleId> processedItems = new HashSet<AssembleId>();
            foreach (object obj in rows)
            {
                // Items that are not TreeGridRow are passed on as null.
                GetNestedAssembleIdsFromTreeGridItem(obj as TreeGridRow, processedItems, tgrp);
            }
            return processedItems;
        }
        /// <summary>
        /// Builds one grid column per federated column, in the model's order. The header is the
        /// name of the project property with the same id, or a fixed name for the unit and volume
        /// ids. Each column is bound to "Row[n]", with n counting the columns added, so a string,
        /// numeric, string sequence maps to Row[0], Row[1] and Row[2].
        /// </summary>
        private async Task<TreeGridColumns> GetColumns()
        {
            TreeGridColumns columns = new TreeGridColumns();
            int posn = 0;
            foreach (FederatedColumn fc in await _assemble.GetColumns())
            {
                string name;
                Property prop = (await _assemble.GetProperties()).FirstOrDefault(p => p.Id == fc.Id);
                if (prop != null)
                {
                    name = prop.Name;
                }
                else
                {
                    switch (fc.Id)
                    {
                        case _TakeOffUnitAbbreviation:
                            name = _Unit;
                            break;
                        case _Volume:
                            name = _Volume;
                            break;
                        default:
                            // Any other unknown id stops the column build; OpenAssemble catches
                            // this and shows the message.
                            throw new ClassEditorException(fc.Id + " unexpected columnm ID.");
                    }
                }
                switch (fc.Type)
                {
                    case "string":
                        columns.Add(new TreeGridTextColumn() { HeaderText = name, MappingName = string.Format("Row[{0}]", posn++) });
                        break;
                    case "numeric":
                        columns.Add(new TreeGridNumericColumn() { HeaderText = name, MappingName = string.Format("Row[{0}]", posn++) });
                        break;
                    default:
                        // Only "string" and "numeric" column types are supported; any other type
                        // aborts the load the same way.
                        throw new ClassEditorException(fc.Id + " has an unexpected columnm type.");
                }
            }
            return columns;
        }
        /// <summary>
        /// Maps viewer ids to their grid rows in the order the set is enumerated; ids with no row
        /// in the model's dictionary are skipped, so an empty or unmatched set yields an empty
        /// list.
        /// </summary>
        internal List<TreeGridRow> GetGridRows(IEnumerable<string> pickSet)
        {
            List<TreeGridRow> treeGridSelectedItems = new List<TreeGridRow>();
            foreach(string hvId in pickSet)
            {
                TreeGridRow row;
                if(_assemble.HoopsViewerIdToRowDict.TryGetValue(hvId, out row))
                {
                    treeGridSelectedItems.Add(row);
                }
            }
            return treeGridSelectedItems;
        }
        /// <summary>
        /// The steps run in order: the view is set before it is loaded, columns are built before
        /// the grid so row cells line up with them, and project properties are loaded before the
        /// calculated-property controls, which receive them. An exception at any step skips the
        /// rest, is shown and logged, and IsBusy is still cleared.
        /// </summary>
        internal async Task OpenAssemble(FederatedView view)
        {
            try
            {
                IsBusy = true;
                await _assemble.SetView(view);
                LoadHoopsViewControlParams = await _assemble.LoadView();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoadHoopsViewControlParams)));
                Columns = await GetColumns();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Columns)));
                this.Grid = _assemble.GetGrid();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Grid)));
                ProjectProperties = await _assemble.GetProperties();
                StackPanelCalculatedProperties.Children.Clear();
                // Recreates one control per calculated property held in the settings, such as
                // those read by OpenClassEditorFile.
                foreach (Models.CalculatedProperty item in ClassEditorSettings.CalculatedProperties)
                {
                    AddCalculatedPropertyUC(item);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(ClassEditorException.GetMessage(e), "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.Error(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Raises PropertyChanged on every set, including when the value does not change.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                this._isBusy = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBusy)));
            }
        }
        public GridSelectedTreeNodes GanttGridSelectedNodes { get; internal set; }
        /// <summary>
        /// Writes only if the user confirms the dialog. The calculated properties are first read
        /// back from the panel into the settings, then the whole settings object is serialized to
        /// JSON, overwriting the chosen file.
        /// </summary>
        internal void SaveClassEditorFile(StackPanel sp)
        {
            SaveFileDialog saveFileDlg = new SaveFileDialog
            {
                Filter = "Assemble Schedule Integrator File (*.assmblClssEdtr)|*.assmblClssEdtr",
                DefaultExt = _assmblClssEdtr,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (saveFileDlg.ShowDialog() == true)
            {
                this.ClassEditorSettings.CalculatedProperties = GetCalculatedProperties(sp);
                File.WriteAllText(saveFileDlg.FileName, new JavaScriptSerializer().Serialize(ClassEditorSettings));
            }
        }
        /// <summary>
        /// Each child of the panel is expected to be a UserControlCalcProp whose content is a Grid
        /// with a UserControlCalcPropVM as data context. Panel order becomes list order.
        /// </summary>
        private List<Models.CalculatedProperty> GetCalculatedProperties(StackPanel sp)
        {
            List<Models.CalculatedProperty> cps = new List<Models.CalculatedProperty>();
            foreach (object obj in sp.Children)
            {
                UserControlCalcProp ucc = obj as UserControlCalcProp;
                Grid gridUcc = ucc.Content as Grid;
                UserControlCalcPropVM dataContext = gridUcc.DataContext as UserControlCalcPropVM;
                cps.Add(dataContext.GetCalculatedProperty(ucc.stackPanelFilters));
            }
            return cps;
        }
        /// <summary>
        /// After the user picks a file, the model, grid and viewer parameters are reset and the
        /// panel is emptied before the settings are read, so a failed read leaves the fresh default
        /// settings from Initialize. No view is loaded here; the loaded calculated properties
        /// appear when OpenAssemble next runs.
        /// </summary>
        internal void OpenClassEditorFile()
        {
            OpenFileDialog openFileDlg = new OpenFileDialog
            {
                Filter = "Assemble Class Editor File (*.assmblClssEdtr)|*.assmblClssEdtr",
                DefaultExt = _assmblClssEdtr,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal)
            };

            if (openFileDlg.ShowDialog() == true)
            {
                this.Initialize();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Grid)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LoadHoopsViewControlParams)));
                StackPanelCalculatedProperties?.Children.Clear();

                try
                {
                    _classEditorSettings = new JavaScriptSerializer().Deserialize<Models.ClassEditorSettings>(File.ReadAllText(openFileDlg.FileName));
                }
                catch (Exception e)
                {
                    MessageBox.Show(ClassEditorException.GetMessage(e), "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                    _logger.Error(e);
                }
                this.RefreshWindowTitle();
            }
        }
        /// <summary>
        /// The project and view are appended only when both names are set. With project P and view
        /// V the title is "Assemble Class Editor - Project:P View:V"; with only a project name the
        /// base title stays.
        /// </summary>
        internal void RefreshWindowTitle()
        {
            string title = _assembleClassEditor;
            if (this.ClassEditorSettings?.ProjectSetting?.ProjectName != null)
            {
                if (this.ClassEditorSettings?.ProjectSetting?.ViewName != null)
                {
                    title += " - Project:" + this.ClassEditorSettings?.ProjectSetting.ProjectName
                        + " View:" + this.ClassEditorSettings?.ProjectSetting.ViewName;
                }
            }

            this.WindowTitle = title;
            this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(WindowTitle)));
        }
        /// <summary>
        /// Adds an empty calculated-property control. It is passed the current project properties,
        /// instance properties and selected rows directly, because it did not exist when those
        /// events were published and the aggregator does not replay them to new subscribers.
        /// </summary>
        internal void AddCalculatedPropertyUC(StackPanel sp)
        {
            UserControlCalcProp ucc = new UserControlCalcProp();
            ucc.ViewModel.StackPanelCalculatedProperties = sp;
            ucc.ViewModel.EventAggregator = this.EventAggreator;
            ucc.ViewModel.SetMainWindowVM(this);
            ucc.ViewModel.ProjectPropertiesChanged(new ProjectPropertiesChangeEvent(ProjectProperties));
            ucc.ViewModel.InstancePropertiesChanged(new InstancePropertiesChangeEvent(InstanceProperties));
            IEnumerable<PropertyRow> instancePropertiesSelectedItems = _instancePropertiesSelectedItems.ToList()
                .Where(o => o.GetType() == typeof(PropertyRow));
            ucc.ViewModel.InstanceSelectedPropertiesChanged(new InstanceSelectedPropertiesChangeEvent(instancePropertiesSelectedItems));
            // The new control goes into StackPanelCalculatedProperties, while sp is only given to
            // the control's view model.
            StackPanelCalculatedProperties.Children.Add(ucc);
        }
        /// <summary>
        /// This one is used when a class editor file is opened.
        /// </summary>
        /// <param name="cp"></param>
        private void AddCalculatedPropertyUC(Models.CalculatedProperty cp)
        {
            UserControlCalcProp ucc = new UserControlCalcProp();
            ucc.ViewModel.StackPanelCalculatedProperties = StackPanelCalculatedProperties;
            ucc.ViewModel.EventAggregator = this.EventAggreator;
            ucc.ViewModel.SetMainWindowVM(this);
            // Uses the current ProjectProperties, which OpenAssemble loads before calling this.
            ucc.ViewModel.SetCalculatedProperty(cp, ProjectProperties);
            StackPanelCalculatedProperties.Children.Add(ucc);
        }
        /// <summary>
        /// Setting this also publishes the list to every subscribed calculated-property control.
        /// </summary>
        public List<Property> ProjectProperties
        {
            get
            {
                return _assembleProperties;
            }
            private set
            {
                this._assembleProperties = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProjectProperties)));
                EventAggreator.GetEvent<PubSubEvent<ProjectPropertiesChangeEvent>>().Publish(new ProjectPropertiesChangeEvent(ProjectProperties));
            }
        }
        /// <summary>
        /// Queries the objects matching the selected property rows. If the matches intersect the
        /// current selection to a non-empty proper subset, the selection is narrowed to that
        /// subset; otherwise it is replaced by all matches. With selection {a,b,c} and matches
        /// {b,d}, the result is {b}. With selection {a} and matches {a,d}, the intersection is not
        /// smaller than the selection, so the result is {a,d}.
        /// </summary>
        internal async Task SelectByProperties()
        {
            try
            {
                IsBusy = true;
                IEnumerable<PropertyRow> selProps = InstancePropertiesSelectedItems.Where(r => r.GetType() == typeof(PropertyRow));
                HashSet<AssembleId> selIds = await this._assemble.SelectByProperties(selProps);
                HashSet<string> cntrSet = new HashSet<string>(this.ViewerSelectedIds.Intersect(
                    new HashSet<string>(selIds.Select(o => o.HoopViewerId))));
                if (cntrSet.Count < ViewerSelectedIds.Count && cntrSet.Count > 0)
                {
                    ViewerSelectedIds = cntrSet;
                }
                else
                {
                    ViewerSelectedIds = new HashSet<string>(selIds.Select(o => o.HoopViewerId));
                }
                // The setter does not raise this change itself.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewerSelectedIds)));
            }
            catch (Exception e)
            {
                MessageBox.Show(ClassEditorException.GetMessage(e), "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.Error(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Validates every control, then stops with a message if any has errors; otherwise it
        /// collects each control's calculated property and runs the model's calculation on the
        /// thread pool.
        /// </summary>
        internal async Task Calculate(StackPanel sp)
        {
            bool atLeastOneError = false;
            foreach (var item in sp.Children)
            {
                UserControlCalcProp ucc = item as UserControlCalcProp;
                ucc.ViewModel.ValidateUCAndDescendants();
                // The non-short-circuit |= keeps validating the remaining controls after the first
                // error, so every control shows its own errors.
                atLeastOneError |= ucc.ViewModel.UCOrDescedantsHaveErrors();
            }
            if (atLeastOneError)
            {
                MessageBox.Show("One or more of the calcuated properties contain validation errors. Please fix to continue.",
                  "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            List<Models.CalculatedProperty> cps = new List<Models.CalculatedProperty>();
            foreach (var item in sp.Children)
            {
                UserControlCalcProp ucc = item as UserControlCalcProp;
                Models.CalculatedProperty cp = ucc.ViewModel.GetCalculatedProperty(ucc.stackPanelFilters);
                cps.Add(cp);
            }
            // Created only after validation passes, so a rejected run never replaces the source of
            // a calculation that is still running.
            _cancellationTokenSource = new CancellationTokenSource();
            try
            {
                IsBusy = true;
                IsCalculating = true;
                await Task.Run(() => _assemble.Calculate(cps, _cancellationTokenSource.Token));
            }
            catch (Exception e)
            {
                // Errors raised after cancellation are only logged, matching CalculateFilter.
                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    MessageBox.Show(ClassEditorException.GetMessage(e), "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                _logger.Error(e);
            }
            finally
            {
                IsBusy = false;
                IsCalculating = false;
                CommandManager.InvalidateRequerySuggested();
                _cancellationTokenSource.Dispose();
            }
        }
        /// <summary>
        /// The null-conditional call covers the case where no calculation has ever been started.
        /// </summary>
        internal void Cancel()
        {
            _cancellationTokenSource?.Cancel();
        }
    }
}
