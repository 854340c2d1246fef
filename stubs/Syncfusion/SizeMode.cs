// Stand-in for the Syncfusion WPF SizeMode enum used by ButtonAdv.
namespace Syncfusion.Windows.Tools.Controls
{
    public enum SizeMode
    {
        Normal,
    }
}
