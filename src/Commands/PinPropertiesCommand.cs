using Assemble.Desktop.WpfControl;
using ClassEditor.ViewModels;
using System.Linq;
using System.Windows;

namespace ClassEditor.Commands
{
    class PinPropertiesCommand : BaseCommand
    {
        MainWindowVM _mainWindowViewModel;
        public PinPropertiesCommand(MainWindowVM mwvm)
        {
            _mainWindowViewModel = mwvm;
        }
        public override bool CanExecute(object parameter)
        {
            return _mainWindowViewModel.InstancePropertiesSelectedItems.Any(o => o.GetType() == typeof(PropertyRow));
        }

        /// <summary>
        /// Switches pin mode on and off; while it is on, the property list is kept when the
        /// selection changes.
        /// </summary>
        public override void Execute(object parameter)
        {
            _mainWindowViewModel.InPinPropertyMode = !_mainWindowViewModel.InPinPropertyMode;
        }
    }
}
