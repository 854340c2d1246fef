/*
 * Saves the current state to a class editor file through MainWindowVM, passing the StackPanel
 * parameter along; it is enabled only once the Grid has at least one row.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class SaveAssembleClssEdtrFileCommand : BaseCommand
    {
        MainWindowVM _mainWindowVM;
        public SaveAssembleClssEdtrFileCommand(MainWindowVM vm)
        {
            _mainWindowVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return _mainWindowVM.Grid?.Count > 0;
        }
        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _mainWindowVM.SaveClassEditorFile(sp);
        }
    }
}
