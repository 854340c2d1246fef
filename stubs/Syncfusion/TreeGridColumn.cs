// Stand-in for the Syncfusion WPF tree-grid column base: a plain class (no WPF type) naming a header and a binding path on the row object.
namespace Syncfusion.UI.Xaml.TreeGrid
{
    public abstract class TreeGridColumn
    {
        public string HeaderText { get; set; }

        /// <summary>
        /// Binding path of the cell value on the row object, e.g. "Name" or "Row[2]".
        /// </summary>
        public string MappingName { get; set; }
    }
}
