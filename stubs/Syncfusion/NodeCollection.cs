// Stand-in for the Syncfusion WPF tree-grid node collection (SfTreeGrid.View.Nodes): every row of the tree, shown or not, by row object.
using System.Collections.Generic;

namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class NodeCollection
    {
        private readonly Dictionary<object, TreeDataRow> _rows = new Dictionary<object, TreeDataRow>();

        internal IEnumerable<TreeDataRow> All => _rows.Values;

        /// <summary>
        /// The node of a row object, or null if the grid does not hold it.
        /// </summary>
        public TreeDataRow GetNode(object item)
        {
            if (item == null)
            {
                return null;
            }

            _rows.TryGetValue(item, out var row);
            return row;
        }

        internal void Add(TreeDataRow row)
        {
            _rows[row.RowData] = row;
        }

        internal void Clear()
        {
            _rows.Clear();
        }
    }
}
