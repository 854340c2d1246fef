/*
 * Removes the calculated-property control passed as the command parameter through
 * UserControlCalcPropVM, then forces a garbage collection; the command is always enabled.
 */
using ClassEditor.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class DeleteCalculatedPropertyCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public DeleteCalculatedPropertyCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            var userControlCalcProp = parameter as UserControlCalcProp;
            _userControlCalcPropVM.DeleteCalculatedProperty(userControlCalcProp);
            // Forces a blocking full collection on the calling thread after each delete, once the
            // control has been handed to DeleteCalculatedProperty.
            GC.Collect();
        }
    }
}
