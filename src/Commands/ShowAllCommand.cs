/*
 * Makes all items visible again in the viewer host passed as the parameter, the counterpart of
 * HideAllCommand with the same enabling rule: the Grid has rows and MainWindowVM is not busy.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class ShowAllCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public ShowAllCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return _mainWindowViewModel.Grid?.Count > 0 && !_mainWindowViewModel.IsBusy;
        }

        public override void Execute(object parameter)
        {
            var viewerWindowsFormHost = parameter as ViewerWindowsFormHost;
            _mainWindowViewModel.ShowAll(viewerWindowsFormHost);
        }
    }
}
