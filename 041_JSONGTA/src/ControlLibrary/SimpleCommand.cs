/*
 * Adapts two delegates to WPF's ICommand so that controls can bind to plain methods. Execute runs
 * the action only if one was set. CanExecute returns true when no predicate was given.
 */
using System;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    public class SimpleCommand : ICommand
    {
        
        public Predicate<object> CanExecuteDelegate { get; set; }
        public Action<object> ExecuteDelegate { get; set; }

        public SimpleCommand(Predicate<object> canExecuteDelegate, Action<object> executeDelegate)
        {
            this.CanExecuteDelegate = canExecuteDelegate;
            this.ExecuteDelegate = executeDelegate;
        }
        public SimpleCommand(Action<object> executeDelegate)
        {
            this.ExecuteDelegate = executeDelegate;
        }
        public bool CanExecute(object parameter)
        {
            if (this.CanExecuteDelegate != null)
                return this.CanExecuteDelegate(parameter);
            return true;
        }
        /// <summary>
        /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own input events; this class never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameter)
        {
            if (this.ExecuteDelegate != null)
                this.ExecuteDelegate(parameter);
        }
    }


}
