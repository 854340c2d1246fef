// Stand-in for the Syncfusion WPF TreeDataRow: one node of an SfTreeGrid (its row object, depth and expanded state); the row handed to RowStyleSelector.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class TreeDataRow : INotifyPropertyChanged
    {
        private readonly SfTreeGrid _treeGrid;
        private bool _isExpanded;

        internal TreeDataRow(SfTreeGrid treeGrid, object rowData, TreeDataRow parent, bool isExpanded)
        {
            _treeGrid = treeGrid;
            RowData = rowData;
            Parent = parent;
            Level = parent == null ? 0 : parent.Level + 1;
            _isExpanded = isExpanded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The row object from the grid's ItemsSource (or a child collection).
        /// </summary>
        public object RowData { get; }

        internal TreeDataRow Parent { get; }
        internal int Level { get; }
        internal List<TreeDataRow> ChildRows { get; } = new List<TreeDataRow>();

        /// <summary>
        /// Expanding shows the child rows below this one; collapsing hides them.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }

                _isExpanded = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExpanderText)));
                _treeGrid.OnRowExpandedChanged(this);
            }
        }

        /// <summary>
        /// Indent of the first cell, by depth.
        /// </summary>
        public Thickness Indent => new Thickness(Level * 16, 0, 0, 0);

        /// <summary>
        /// The expander is hidden, but keeps its place, on rows without children.
        /// </summary>
        public Visibility ExpanderVisibility => ChildRows.Count > 0 ? Visibility.Visible : Visibility.Hidden;

        public string ExpanderText => _isExpanded ? "-" : "+";

        /// <summary>
        /// True when every ancestor is expanded, so the row is in the list the grid shows.
        /// </summary>
        internal bool IsShown => Parent == null || (Parent.IsExpanded && Parent.IsShown);
    }
}
