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
        private OpenAssembleVM _openAssembleWM;
        public ConnectAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleWM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return _openAssembleWM.CanConnect();
        }
        public override void Execute(object parameter)
        {
            _openAssembleWM.LoginToAssemble();
        }
    }
}
