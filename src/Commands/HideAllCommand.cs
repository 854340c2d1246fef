/*
 * Hides every item in the viewer host passed as the parameter, enabled when the Grid has rows and
 * the main view model is not busy.
 */
using ClassEditor.ViewModels;
using System.Windows;

namespace ClassEditor.Commands
{
    class HideAllCommand : BaseCommand
    {
        MainWindowVM _mainWindowVM;
        public HideAllCommand(MainWindowVM mwvm)
        {
            _mainWindowVM = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            // A null Grid makes the lifted comparison false, so the command stays disabled.
            return _mainWindowVM.Grid?.Count > 0 && !_mainWindowVM.IsBusy;
        }

        public override void Execute(object parameter)
        {
            var viewerWindowsFormHost = parameter as ViewerWindowsFormHost;
            _mainWindowVM.HideAll(viewerWindowsFormHost);
        }
    }
}
