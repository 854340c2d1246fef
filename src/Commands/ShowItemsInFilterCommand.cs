/*
 * Shows the items matched by a stack of filter controls, enabled only when every filter has both a
 * property and at least one value chosen.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class ShowItemsInFilterCommand : BaseCommand
    {
        UserControlCalcPropVM _userControlCalcPropVM;
        public ShowItemsInFilterCommand(UserControlCalcPropVM vm)
        {
            _userControlCalcPropVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            if (parameter == null) return false;
            
            var sp = parameter as StackPanel;
            // A null parameter is rejected above and an empty panel disables the command; each
            // child is then cast to UserControlFilter, and the first one missing a property or
            // values returns false.
            if (sp?.Children.Count == 0) return false;

            foreach (var item in sp?.Children)
            {
                var userControlFilter = item as UserControlFilter;
                if (userControlFilter.ViewModel.SelectedProperty != null 
                    && userControlFilter.ViewModel.SelectedValues?.Count > 0)
                {
                    continue;
                }
                return false;
            }
            return true;
        }
        public override void Execute(object parameter)
        {
            var sp = parameter as StackPanel;
            _userControlCalcPropVM.ShowItemsInFilter(sp);
        }
    }
}
