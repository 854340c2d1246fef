/*
 * Selects items by the chosen properties through MainWindowVM.SelectByProperties, enabled when the
 * selected instance-property items include at least one PropertyRow.
 */
using Assemble.Desktop.WpfControl;
using ClassEditor.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class SelectByPropertyCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public SelectByPropertyCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            // An exact type match is used, so subclasses of PropertyRow do not count.
            return _mainWindowViewModel.InstancePropertiesSelectedItems.Any(o => o.GetType() == typeof(PropertyRow));
        }

        public override void Execute(object parameter)
        {
            _mainWindowViewModel.SelectByProperties();
        }
    }
}
