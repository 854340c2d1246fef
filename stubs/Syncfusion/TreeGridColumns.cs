// Stand-in for the Syncfusion WPF TreeGridColumns: a plain collection (no WPF type) of SfTreeGrid columns, also filled as XAML content.
using System.Collections.ObjectModel;

namespace Syncfusion.UI.Xaml.TreeGrid
{
    public class TreeGridColumns : ObservableCollection<TreeGridColumn>
    {
    }
}
