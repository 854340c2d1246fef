/*
 * Hides the items currently selected in the viewer, passing the viewer host given as the parameter
 * to MainWindowVM.HideSelected.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class HideSelectedCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public HideSelectedCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            // Needs at least one selected id and an idle view model; a null ViewerSelectedIds list
            // disables it because null > 0 is false.
            return _mainWindowViewModel.ViewerSelectedIds?.Count > 0 && !_mainWindowViewModel.IsBusy;
        }
        public override void Execute(object parameter)
        {
            var viewerWindowsFormHost = parameter as ViewerWindowsFormHost;
            _mainWindowViewModel.HideSelected(viewerWindowsFormHost);
        }
    }
}
