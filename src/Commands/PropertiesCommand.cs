/*
 * Shows properties for the viewer selection; it is enabled only when exactly one id is selected,
 * so none, several, or a null list disable it.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class PropertiesCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public PropertiesCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return _mainWindowViewModel.ViewerSelectedIds?.Count == 1;
        }
        public override void Execute(object parameter)
        {
            _mainWindowViewModel.ShowProperties();
        }
    }
}
