/*
 * Command that passes its parameter to AddProperty as an SfTextBoxExt. It is enabled only when at
 * least one property is selected and every selected property's Value parses as a double.
 */
using ClassEditor.ViewModels;
using Syncfusion.Windows.Controls.Input;
using System.Linq;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class AddPropertyCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public AddPropertyCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }

        public override bool CanExecute(object parameter)
        {
            var sps = _userControlCalcPropVM.SelectedProperties;

            if (sps == null || !sps.Any())
            {
                return false;
            }

            foreach (var sp in _userControlCalcPropVM.SelectedProperties)
            {
                double test;
                // TryParse uses the current culture. Under a culture with a dot decimal separator,
                // "12.5" passes, while "", "abc" or a null Value disables the command.
                var success = double.TryParse(sp.Value, out test);
                if (success == false)
                {
                    return false;
                }
            }

            return true;
        }

        public override void Execute(object parameter)
        {
            var sf = (parameter as SfTextBoxExt);
            _userControlCalcPropVM.AddProperty(sf);
        }
    }
}
