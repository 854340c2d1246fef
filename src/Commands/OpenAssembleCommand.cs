/*
 * Confirms the project-selection window with an OK result once a view has been chosen, which lets
 * OpenAssembleDialogCommand go on to store the choice and open it.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class OpenAssembleCommand : BaseCommand
    {
        OpenAssembleVM _openAssembleVM;
        public OpenAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            // With no AssembleView there is nothing to open, so the button stays disabled.
            return _openAssembleVM.AssembleView != null;
        }
        public override void Execute(object parameter)
        {
            var wnd = parameter as OpenAssembleWindow;
            _openAssembleVM.DialogResult = System.Windows.Forms.DialogResult.OK;
            wnd.Close();
        }
    }
}
