/*
 * Moves a calculated-property control one place down in its stack panel through
 * UserControlCalcPropVM, and is enabled only when the control is not already last.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class DownCalculatedPropertyCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public DownCalculatedPropertyCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            var userControlCalcProp = parameter as UserControlCalcProp;
            var currentIndex = userControlCalcProp?.ViewModel?.StackPanelCalculatedProperties?.Children.IndexOf(userControlCalcProp);
            var count = userControlCalcProp?.ViewModel?.StackPanelCalculatedProperties?.Children.Count - 1;
            
            // Both values are nullable ints, so if any link in the chain is null the comparison is
            // false. Example: with 3 children, count is 2, so indexes 0 and 1 enable the command
            // and index 2 does not.
            return currentIndex < count;
        }
        public override void Execute(object parameter)
        {
            var userControlCalcProp = parameter as UserControlCalcProp;
            _userControlCalcPropVM.DownCalculatedProperty(userControlCalcProp);
        }
    }
}
