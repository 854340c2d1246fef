// Stand-in for the Syncfusion WPF DropDownMenuItem: a WPF MenuItem (Header, Command, CommandParameter).
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class DropDownMenuItem : MenuItem
    {
    }
}
