// Stand-in for the Syncfusion WPF ChromelessWindow: a plain WPF Window.
using System.Windows;

namespace Syncfusion.Windows.Shared
{
    public class ChromelessWindow : Window
    {
    }
}
