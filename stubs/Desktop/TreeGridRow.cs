// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl.Models), written from ClassEditor's callers.
using Assemble.Desktop.Common.Models;
using Assemble.Public.Data.Grid;
using Assemble.Public.Data.Projects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Assemble.Desktop.WpfControl.Models
{
    /// <summary>
    /// One row of the tree grid. Row holds the values in the order of the columns, so the grid's
    /// columns bind to Row[0], Row[1], ...
    /// </summary>
    public class TreeGridRow : INotifyPropertyChanged
    {
        private bool _visible = true;

        /// <summary>
        /// An instance row names its element (AssembleId) through the view; a node passes no view.
        /// </summary>
        public TreeGridRow(Dictionary<string, string> row, List<FederatedColumn> columns, TreeGridNode parent, FederatedView view)
        {
            Row = columns.Select(c => row.TryGetValue(c.Id, out var value) ? value : null).ToArray();
            RowId = row["Id"];
            RowLevel = int.Parse(row["tree_level"]);
            Parent = parent;
            AssembleId = view == null ? null : new AssembleId(row, view);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string[] Row { get; }
        public string RowId { get; }
        public int RowLevel { get; }
        public TreeGridNode Parent { get; }
        public AssembleId AssembleId { get; }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Visible)));
            }
        }
    }
}
