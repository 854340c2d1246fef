/*
 * Removes the UserControlFilter given as the command parameter through UserControlFilterVM; the
 * command is always enabled.
 */
using ClassEditor.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace ClassEditor.Commands
{
    class DeleteFilterCommand : BaseCommand
    {
        UserControlFilterVM _userControlFilterVM;
        public DeleteFilterCommand(UserControlFilterVM vm)
        {
            _userControlFilterVM = vm;
        }
        public override bool CanExecute(object parameter)
        {
            return true;
        }
        public override void Execute(object parameter)
        {
            // A parameter of any other type becomes null and is passed on as null.
            var selectedFilter = parameter as UserControlFilter;
            _userControlFilterVM.DeleteFilter(selectedFilter);
        }
    }
}
