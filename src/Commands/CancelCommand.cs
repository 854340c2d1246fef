/*
 * Passes a cancel request to MainWindowVM; it is enabled only while IsCalculating is true, so it
 * has no effect when nothing is running.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class CancelCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public CancelCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return _mainWindowViewModel.IsCalculating;
        }
        public override void Execute(object parameter)
        {
            _mainWindowViewModel.Cancel();
        }
    }
}
