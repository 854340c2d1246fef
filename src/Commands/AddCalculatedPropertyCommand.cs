/*
 * Command that hands the StackPanel passed as its parameter to the main view model, which adds a
 * calculated-property editor to it. The command is enabled only while the grid has rows and IsBusy
 * is false.
 */
using System.Windows.Controls;
using ClassEditor.ViewModels;

namespace ClassEditor.Commands
{
    class AddCalculatedPropertyCommand : BaseCommand
    {
        MainWindowVM _mainWindowVM;
        public AddCalculatedPropertyCommand(MainWindowVM vm)
        {
            _mainWindowVM = vm;
        }

        public override bool CanExecute(object parameter)
        {
            return (_mainWindowVM.Grid?.Count > 0) && (_mainWindowVM.IsBusy == false);
        }

        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _mainWindowVM.AddCalculatedPropertyUC(sp);
        }
    }
}
