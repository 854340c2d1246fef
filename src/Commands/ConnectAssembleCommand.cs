/*
 * Signs in through OpenAssembleVM, leaving the enabled state to the view model's CanConnect check
 * and the sign-in itself to LoginToAssemble; the command parameter is not used.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class ConnectAssembleCommand : BaseCommand
    {
        /// <summary>
        /// Sign-in details are read by LoginToAssemble from the view model.
        /// </summary>
        private OpenAssembleVM _openAssembleVM;
        public ConnectAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return _openAssembleVM.CanConnect();
        }
        public override void Execute(object parameter)
        {
            _openAssembleVM.LoginToAssemble();
        }
    }
}
