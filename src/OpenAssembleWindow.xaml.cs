/*
 * Code-behind for the open window. Once the window has loaded, it starts the asynchronous Load of
 * its OpenAssembleVM data context and passes the window itself.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.UI.Xaml.TreeGrid;
using Assemble.Desktop.WpfControl.Models;
using System.Windows.Threading;

namespace ClassEditor
{
    /// <summary>
    /// Interaction logic for OpenAssemble.xaml
    /// </summary>
    public partial class OpenAssembleWindow
    {
        public OpenAssembleWindow()
        {
            InitializeComponent();
        }

        private void userControlPassword_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            if(!(sender is UserControlPassword userControlPassword))
            {
                return;
            }

            var viewModel = (DataContext as OpenAssembleVM);
        }

        /// <summary>
        /// Because the handler is async void, an exception from Load is raised on the dispatcher,
        /// where App's unhandled-exception handler logs it and shows a message box.
        /// </summary>
        private async void OpenAssembleWindow1_Loaded(object sender, RoutedEventArgs e)
        {
            await (DataContext as OpenAssembleVM).Load(this);
        }
    }
}
