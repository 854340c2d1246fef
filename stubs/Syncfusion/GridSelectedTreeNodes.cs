// Stand-in for the Syncfusion WPF GridSelectedTreeNodes: an empty class, only named as a property type.
namespace Syncfusion.Windows.Controls.Grid
{
    public class GridSelectedTreeNodes
    {
    }
}
