using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class LogoutAssembleCommand : BaseCommand
    {
        private OpenAssembleVM _openAssembleWM;
        public LogoutAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleWM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            _openAssembleWM.LogoutFromAssemble();
            _openAssembleWM.EmailAddress = string.Empty;
        }
    }
}
