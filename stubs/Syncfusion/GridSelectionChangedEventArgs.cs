// Stand-in for the Syncfusion WPF GridSelectionChangedEventArgs: the arguments of SfTreeGrid.SelectionChanged.
using System;

namespace Syncfusion.UI.Xaml.Grid
{
    public class GridSelectionChangedEventArgs : EventArgs
    {
    }
}
