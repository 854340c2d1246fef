/*
 * Signs out through OpenAssembleVM and then clears the stored email address; the command is always
 * enabled.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class LogoutAssembleCommand : BaseCommand
    {
        private OpenAssembleVM _openAssembleVM;
        public LogoutAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            _openAssembleVM.LogoutFromAssemble();
            // Cleared only after the logout call, so the address is still set while
            // LogoutFromAssemble runs.
            _openAssembleVM.EmailAddress = string.Empty;
        }
    }
}
