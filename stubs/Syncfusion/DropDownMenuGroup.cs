// Stand-in for the Syncfusion WPF DropDownMenuGroup: a WPF ItemsControl listing the DropDownMenuItems of a DropDownButtonAdv.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class DropDownMenuGroup : ItemsControl
    {
    }
}
