// Stand-in for the Syncfusion WPF SfTextBoxExt: a WPF TextBox.
using System.Windows.Controls;

namespace Syncfusion.Windows.Controls.Input
{
    public class SfTextBoxExt : TextBox
    {
        /// <summary>
        /// Holds nothing to release; it exists because callers call it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
