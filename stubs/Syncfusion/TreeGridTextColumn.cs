// Stand-in for the Syncfusion WPF TreeGridTextColumn: a plain text column of SfTreeGrid.
namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class TreeGridTextColumn : TreeGridColumn
    {
    }
}
