// Stand-in for the Syncfusion WPF TreeGridIndexResolver: finds the shown row index of a row object in an SfTreeGrid.
namespace Syncfusion.UI.Xaml.TreeGrid
{
    public static class TreeGridIndexResolver
    {
        /// <summary>
        /// The index among the rows now shown (ancestors expanded), or -1 when the row is not shown.
        /// </summary>
        public static int ResolveToRowIndex(SfTreeGrid treeGrid, object item)
        {
            return treeGrid.ResolveToRowIndex(item);
        }
    }
}
