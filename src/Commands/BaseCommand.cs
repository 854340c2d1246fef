/*
 * Base for the commands here. CanExecuteChanged is routed to CommandManager.RequerySuggested, so
 * WPF re-queries CanExecute on its own, and subclasses only implement CanExecute and Execute.
 */
using System;
using System.Windows.Input;

namespace ClassEditor.Commands
{
    abstract class BaseCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public abstract bool CanExecute(object parameter);
        public abstract void Execute(object parameter);
    }
}
