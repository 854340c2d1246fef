// Stand-in for the Syncfusion WPF GridSelectionChangedEventHandler: the delegate of SfTreeGrid.SelectionChanged.
namespace Syncfusion.UI.Xaml.Grid
{
    public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
}
