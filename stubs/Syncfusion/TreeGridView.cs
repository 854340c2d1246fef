// Stand-in for the Syncfusion WPF tree-grid view (SfTreeGrid.View): gives access to the grid's nodes.
namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class TreeGridView
    {
        internal TreeGridView(NodeCollection nodes)
        {
            Nodes = nodes;
        }

        public NodeCollection Nodes { get; }
    }
}
