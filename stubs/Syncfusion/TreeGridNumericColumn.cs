// Stand-in for the Syncfusion WPF TreeGridNumericColumn: a column of SfTreeGrid shown like a text column.
namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class TreeGridNumericColumn : TreeGridColumn
    {
    }
}
