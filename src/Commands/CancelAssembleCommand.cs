/*
 * Closes the project-selection window with a Cancel result, which OpenAssembleDialogCommand reads
 * from OpenAssembleVM.DialogResult after ShowDialog returns and treats as abandoning the choice.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class CancelAssembleCommand : BaseCommand
    {
        OpenAssembleVM _openAssembleVM;
        public CancelAssembleCommand(OpenAssembleVM vm)
        {
            _openAssembleVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            var wnd = parameter as OpenAssembleWindow;
            // Set before Close so the result is in place when ShowDialog returns.
            _openAssembleVM.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            wnd.Close();
        }
    }
}
