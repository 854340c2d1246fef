/*
 * Moves a calculated-property control one place up in its stack panel through
 * UserControlCalcPropVM.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class UpCalculatedPropertyCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public UpCalculatedPropertyCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            var userControlCalcProp = parameter as UserControlCalcProp;
            // Enabled only when the control's index is above zero; the first child (0), a control
            // not in the panel (IndexOf gives -1), or any null in the chain all disable it.
            return userControlCalcProp?.ViewModel?.StackPanelCalculatedProperties?.Children.IndexOf(userControlCalcProp) > 0;
        }
        public override void Execute(object parameter)
        {
            var userControlCalcProp = parameter as UserControlCalcProp;
            _userControlCalcPropVM.UpCalculatedProperty(userControlCalcProp);
        }
    }
}
