/*
 * Lets the user check a calculation on UserControlCalcPropVM once there are instance properties to
 * work on.
 */
using ClassEditor.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class CheckCalculationCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public CheckCalculationCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            var selectedProperties = _userControlCalcPropVM.InstanceProperties;
            
            // A null InstanceProperties sequence disables the command instead of throwing, and an
            // empty one disables it too, so CheckCalculation only runs with at least one property.
            return selectedProperties != null ? selectedProperties.Count() > 0 : false;
        }
        public override void Execute(object parameter)
        {
            _userControlCalcPropVM.CheckCalculation();
        }
    }
}
