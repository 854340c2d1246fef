/*
 * Command that runs the calculation for a single calculated-property editor. It is enabled only
 * when that editor and its descendants report no errors, the user may publish, and the main view
 * model is not busy.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using ClassEditor.ViewModels;

namespace ClassEditor.Commands
{
    class CalculateFilterCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public CalculateFilterCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }

        public override bool CanExecute(object parameter)
        {
            // When MainWindowVM is null, the last test compares null with false, which is false,
            // so the command stays disabled.
            return (_userControlCalcPropVM.UCOrDescedantsHaveErrors() == false)
                && Task.Run(() => { return _userControlCalcPropVM.MainWindowVM?.AssembleM.IsUserAuthorizedToPublish(); }).Result
               && _userControlCalcPropVM.MainWindowVM?.IsBusy == false;
        }

        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _userControlCalcPropVM.CalculateFilter(sp);
        }
    }
}
