// Stand-in for the maker's shared WPF control library (Assemble.Desktop.WpfControl.Models), written from ClassEditor's callers.
using Assemble.Public.Data.Grid;
using System.Collections.Generic;

namespace Assemble.Desktop.WpfControl.Models
{
    /// <summary>
    /// A group or item row of the tree grid, with the rows below it.
    /// </summary>
    public class TreeGridNode : TreeGridRow
    {
        public TreeGridNode(Dictionary<string, string> row, List<FederatedColumn> columns, TreeGridNode parent) : base(row, columns, parent, null)
        {
        }

        public List<TreeGridRow> Children { get; } = new List<TreeGridRow>();

        public void AddChild(TreeGridRow child)
        {
            Children.Add(child);
        }
    }
}
