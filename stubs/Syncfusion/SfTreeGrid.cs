// Stand-in for the Syncfusion WPF SfTreeGrid: a WPF ListView with a GridView over the rows now shown of an expandable tree.
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.ScrollAxis;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Syncfusion.UI.Xaml.TreeGrid
{
    /// <summary>
    /// The ListView lists a TreeDataRow for every row whose ancestors are all expanded, in tree
    /// order; the first column indents its cell and carries the expander. SelectedItems holds the
    /// row objects (not the TreeDataRows) and is kept in step with the ListView both ways.
    /// </summary>
    public class SfTreeGrid : Decorator
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(SfTreeGrid), new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(TreeGridColumns), typeof(SfTreeGrid), new FrameworkPropertyMetadata(null, OnColumnsChanged));

        public static readonly DependencyProperty SelectedItemsProperty =
            DependencyProperty.Register(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfTreeGrid), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemsChanged));

        private readonly ListView _listView = new ListView();
        private readonly GridView _gridView = new GridView();
        private readonly NodeCollection _nodes = new NodeCollection();
        private ObservableCollection<TreeDataRow> _shownRows = new ObservableCollection<TreeDataRow>();
        private string _childPropertyName;
        private StyleSelector _rowStyleSelector;
        private object _selectedItem;

        /// <summary>
        /// Set while the grid itself changes the ListView selection or SelectedItems, so neither
        /// change is taken for a user's choice.
        /// </summary>
        private bool _syncingSelection;

        public SfTreeGrid()
        {
            _listView.View = _gridView;
            _listView.ItemsSource = _shownRows;
            _listView.SelectionChanged += ListView_SelectionChanged;
            Child = _listView;
            View = new TreeGridView(_nodes);

            // Own collections, so XAML can add columns and an unbound grid has a selection to fill.
            SetCurrentValue(ColumnsProperty, new TreeGridColumns());
            SetCurrentValue(SelectedItemsProperty, new ObservableCollection<object>());
        }

        /// <summary>
        /// Raised when the user changes the selection, after SelectedItems is updated.
        /// </summary>
        public event GridSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// The top-level row objects. A collection that raises CollectionChanged rebuilds the rows.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public TreeGridColumns Columns
        {
            get => (TreeGridColumns)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// The selected row objects. The grid changes this collection in place when the user
        /// selects; adding or removing items from code selects or deselects their rows (rows under
        /// a collapsed node stay unselected until it is expanded and they are added again).
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// The current row object: the last one selected. Setting it also selects it.
        /// </summary>
        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                if (value != null && SelectedItems != null && !SelectedItems.Contains(value))
                {
                    SelectedItems.Add(value);
                }
            }
        }

        /// <summary>
        /// Name of the property on each row object that holds its child row objects; a row
        /// without that property, or with null there, has no children.
        /// </summary>
        public string ChildPropertyName
        {
            get => _childPropertyName;
            set
            {
                _childPropertyName = value;
                BuildRows();
            }
        }

        public SelectionMode SelectionMode
        {
            get => _listView.SelectionMode;
            set => _listView.SelectionMode = value;
        }

        /// <summary>
        /// Called with a TreeDataRow for each row shown, and again for a row whose row object
        /// raises PropertyChanged; a null style leaves the default.
        /// </summary>
        public StyleSelector RowStyleSelector
        {
            get => _rowStyleSelector;
            set
            {
                _rowStyleSelector = value;
                _listView.ItemContainerStyleSelector = value;
            }
        }

        public TreeGridView View { get; }

        /// <summary>
        /// Expands the node; its children show once all its ancestors are expanded too.
        /// </summary>
        public void ExpandNode(TreeDataRow node)
        {
            node.IsExpanded = true;
        }

        /// <summary>
        /// Scrolls the shown row at RowIndex (as given by TreeGridIndexResolver) into view.
        /// </summary>
        public void ScrollInView(RowColumnIndex rowColumnIndex)
        {
            if (rowColumnIndex.RowIndex < 0 || rowColumnIndex.RowIndex >= _shownRows.Count)
            {
                return;
            }

            _listView.ScrollIntoView(_shownRows[rowColumnIndex.RowIndex]);
        }

        internal int ResolveToRowIndex(object item)
        {
            var row = _nodes.GetNode(item);

            return row != null && row.IsShown ? _shownRows.IndexOf(row) : -1;
        }

        /// <summary>
        /// Shows the rows below an expanded row, or hides them when it collapses.
        /// </summary>
        internal void OnRowExpandedChanged(TreeDataRow row)
        {
            var index = _shownRows.IndexOf(row);

            if (index < 0)
            {
                return;
            }

            if (row.IsExpanded)
            {
                foreach (var descendant in ShownDescendants(row))
                {
                    _shownRows.Insert(++index, descendant);
                }
            }
            else
            {
                while (index + 1 < _shownRows.Count && _shownRows[index + 1].Level > row.Level)
                {
                    _shownRows.RemoveAt(index + 1);
                }
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treeGrid = (SfTreeGrid)d;

            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= treeGrid.ItemsSource_CollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += treeGrid.ItemsSource_CollectionChanged;
            }

            treeGrid.BuildRows();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRows();
        }

        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treeGrid = (SfTreeGrid)d;

            if (e.OldValue is TreeGridColumns oldColumns)
            {
                oldColumns.CollectionChanged -= treeGrid.Columns_CollectionChanged;
            }
            if (e.NewValue is TreeGridColumns newColumns)
            {
                newColumns.CollectionChanged += treeGrid.Columns_CollectionChanged;
            }

            treeGrid.BuildColumns();
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildColumns();
        }

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treeGrid = (SfTreeGrid)d;

            if (e.OldValue is ObservableCollection<object> oldItems)
            {
                oldItems.CollectionChanged -= treeGrid.SelectedItems_CollectionChanged;
            }
            if (e.NewValue is ObservableCollection<object> newItems)
            {
                newItems.CollectionChanged += treeGrid.SelectedItems_CollectionChanged;
            }

            treeGrid.ShowSelection();
        }

        /// <summary>
        /// Mirrors a change made to SelectedItems from outside into the ListView selection.
        /// </summary>
        private void SelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncingSelection)
            {
                return;
            }

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    SelectRows(e.NewItems, true);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    SelectRows(e.OldItems, false);
                    break;
                default:
                    ShowSelection();
                    break;
            }
        }

        private void SelectRows(IList items, bool select)
        {
            _syncingSelection = true;
            try
            {
                foreach (var item in items)
                {
                    SelectRow(item, select);
                }
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        /// <summary>
        /// A selection made by the user replaces the contents of SelectedItems.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncingSelection || SelectedItems == null)
            {
                return;
            }

            _syncingSelection = true;
            try
            {
                SelectedItems.Clear();
                foreach (TreeDataRow row in _listView.SelectedItems)
                {
                    SelectedItems.Add(row.RowData);
                }
            }
            finally
            {
                _syncingSelection = false;
            }

            _selectedItem = SelectedItems.LastOrDefault();
            SelectionChanged?.Invoke(this, new GridSelectionChangedEventArgs());
        }

        /// <summary>
        /// Sets the ListView selection to the shown rows of SelectedItems.
        /// </summary>
        private void ShowSelection()
        {
            _syncingSelection = true;
            try
            {
                _listView.UnselectAll();

                if (SelectedItems == null)
                {
                    return;
                }

                foreach (var item in SelectedItems)
                {
                    SelectRow(item, true);
                }
            }
            finally
            {
                _syncingSelection = false;
            }
        }

        private void SelectRow(object item, bool select)
        {
            var row = _nodes.GetNode(item);

            if (row == null || !row.IsShown)
            {
                return;
            }

            if (_listView.SelectionMode == SelectionMode.Single)
            {
                if (select)
                {
                    _listView.SelectedItem = row;
                }
                else if (_listView.SelectedItem == row)
                {
                    _listView.SelectedItem = null;
                }
            }
            else if (select)
            {
                _listView.SelectedItems.Add(row);
            }
            else
            {
                _listView.SelectedItems.Remove(row);
            }
        }

        /// <summary>
        /// Rebuilds every node from ItemsSource. Rows whose row object was expanded before stay
        /// expanded, and the selection is shown again.
        /// </summary>
        private void BuildRows()
        {
            var expanded = new HashSet<object>();
            foreach (var row in _nodes.All)
            {
                if (row.RowData is INotifyPropertyChanged oldRowData)
                {
                    oldRowData.PropertyChanged -= RowData_PropertyChanged;
                }
                if (row.IsExpanded)
                {
                    expanded.Add(row.RowData);
                }
            }
            _nodes.Clear();

            var shownRows = new List<TreeDataRow>();
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    var row = CreateRow(item, null, expanded);
                    shownRows.Add(row);
                    shownRows.AddRange(ShownDescendants(row));
                }
            }

            _syncingSelection = true;
            try
            {
                _shownRows = new ObservableCollection<TreeDataRow>(shownRows);
                _listView.ItemsSource = _shownRows;
            }
            finally
            {
                _syncingSelection = false;
            }

            ShowSelection();
        }

        private TreeDataRow CreateRow(object item, TreeDataRow parent, HashSet<object> expanded)
        {
            var row = new TreeDataRow(this, item, parent, expanded.Contains(item));
            _nodes.Add(row);

            if (item is INotifyPropertyChanged rowData)
            {
                rowData.PropertyChanged += RowData_PropertyChanged;
            }

            if (GetChildren(item) is IEnumerable children)
            {
                foreach (var child in children)
                {
                    row.ChildRows.Add(CreateRow(child, row, expanded));
                }
            }

            return row;
        }

        private IEnumerable GetChildren(object item)
        {
            if (string.IsNullOrEmpty(_childPropertyName))
            {
                return null;
            }

            return item.GetType().GetProperty(_childPropertyName)?.GetValue(item) as IEnumerable;
        }

        private static IEnumerable<TreeDataRow> ShownDescendants(TreeDataRow row)
        {
            if (!row.IsExpanded)
            {
                yield break;
            }

            foreach (var child in row.ChildRows)
            {
                yield return child;

                foreach (var descendant in ShownDescendants(child))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>
        /// Asks RowStyleSelector again for the row of a changed row object, if the row is on
        /// screen.
        /// </summary>
        private void RowData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var row = _nodes.GetNode(sender);

            if (_rowStyleSelector == null || row == null)
            {
                return;
            }

            if (!(_listView.ItemContainerGenerator.ContainerFromItem(row) is ListViewItem container))
            {
                return;
            }

            var style = _rowStyleSelector.SelectStyle(row, container);

            if (style != null)
            {
                container.Style = style;
            }
            else
            {
                container.ClearValue(StyleProperty);
            }
        }

        /// <summary>
        /// One GridView column per tree-grid column, bound to MappingName on the row object; the
        /// first column also indents and carries the expander.
        /// </summary>
        private void BuildColumns()
        {
            _gridView.Columns.Clear();

            if (Columns == null)
            {
                return;
            }

            foreach (var column in Columns)
            {
                var gridViewColumn = new GridViewColumn { Header = column.HeaderText };
                var binding = new Binding(nameof(TreeDataRow.RowData) + "." + column.MappingName);

                if (_gridView.Columns.Count == 0)
                {
                    gridViewColumn.CellTemplate = CreateTreeCellTemplate(binding);
                }
                else
                {
                    gridViewColumn.DisplayMemberBinding = binding;
                }

                _gridView.Columns.Add(gridViewColumn);
            }
        }

        private static DataTemplate CreateTreeCellTemplate(Binding valueBinding)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.SetBinding(MarginProperty, new Binding(nameof(TreeDataRow.Indent)));

            var expander = new FrameworkElementFactory(typeof(ToggleButton));
            expander.SetValue(WidthProperty, 16.0);
            expander.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            expander.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(TreeDataRow.IsExpanded)) { Mode = BindingMode.TwoWay });
            expander.SetBinding(ContentControl.ContentProperty, new Binding(nameof(TreeDataRow.ExpanderText)));
            expander.SetBinding(VisibilityProperty, new Binding(nameof(TreeDataRow.ExpanderVisibility)));
            panel.AppendChild(expander);

            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, valueBinding);
            panel.AppendChild(text);

            return new DataTemplate { VisualTree = panel };
        }
    }
}
