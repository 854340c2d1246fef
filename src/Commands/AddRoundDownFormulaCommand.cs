/*
 * Command that is always enabled and passes its parameter to AddRoundDownFormula as an
 * SfTextBoxExt. Because of the as cast, a parameter of any other type arrives there as null.
 */
using System.Windows.Controls;
using ClassEditor.ViewModels;
using Syncfusion.Windows.Controls.Input;

namespace ClassEditor.Commands
{
    class AddRoundDownFormulaCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public AddRoundDownFormulaCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            var sf = (parameter as SfTextBoxExt);
            _userControlCalcPropVM.AddRoundDownFormula(sf);
        }
    }
}
