/*
 * Command that asks the calculated-property view model to add a filter to the StackPanel passed as
 * its parameter. It stays disabled while InstanceProperties is null or empty.
 */
using System.Linq;
using System.Windows.Controls;
using ClassEditor.ViewModels;

namespace ClassEditor.Commands
{
    class AddFilterCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public AddFilterCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }

        public override bool CanExecute(object parameter)
        {
            var props = _userControlCalcPropVM.InstanceProperties;
            return props == null ? (false) : (props.Count() > 0);
        }

        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _userControlCalcPropVM.AddFilter(sp);
        }
    }
}
