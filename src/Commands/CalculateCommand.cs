/*
 * Command that starts calculation of the calculated properties shown in the StackPanel passed as
 * its parameter. It is enabled only when the grid has rows, nothing is busy, the panel has
 * children and the user may publish.
 */
using System.Threading.Tasks;
using System.Windows.Controls;
using ClassEditor.ViewModels;

namespace ClassEditor.Commands
{
    class CalculateCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public CalculateCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }

        public override bool CanExecute(object parameter)
        {
            var sp = parameter as StackPanel;

            // The && chain short-circuits. The authorization check therefore runs on the thread
            // pool, and is waited on synchronously, only after the earlier three conditions hold.
            return _mainWindowViewModel.Grid?.Count > 0 && _mainWindowViewModel.IsBusy == false && sp.Children.Count > 0
                && Task.Run(() => { return _mainWindowViewModel.AssembleM.IsUserAuthorizedToPublish(); }
               ).Result;
        }

        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _mainWindowViewModel.Calculate(sp);
        }
    }
}
