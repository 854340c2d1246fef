/*
 * Builds a quick filter into the StackPanel passed as the parameter from the properties selected
 * in UserControlCalcPropVM.
 */
using Assemble.Desktop.WpfControl;
using ClassEditor.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class QuickFilterCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public QuickFilterCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            var selectedProperties = _userControlCalcPropVM.SelectedProperties;
            if (selectedProperties == null || selectedProperties.Count() == 0) return false;

            // Only PropertyRow items are checked, and all of them must be non-numeric; if the
            // selection holds no PropertyRow, All over the empty set returns true and the command
            // is enabled.
            return _userControlCalcPropVM.SelectedProperties.Where(p => p.GetType() == typeof(PropertyRow)).All(p => p.IsNumeric == false);
        }
        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _userControlCalcPropVM.QuickFilter(sp);
        }
    }
}
