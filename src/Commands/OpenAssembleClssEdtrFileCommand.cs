/*
 * Always-enabled command that hands opening a saved class editor file to
 * MainWindowVM.OpenClassEditorFile; the command parameter is ignored.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class OpenAssembleClssEdtrFileCommand : BaseCommand
    {
        MainWindowVM _mainWindowVM;
        public OpenAssembleClssEdtrFileCommand(MainWindowVM mwvm)
        {
            _mainWindowVM = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            _mainWindowVM.OpenClassEditorFile();
        }
    }
}
