/*
 * Three ICommand implementations for WPF binding that wrap delegates: one takes an object
 * parameter, one a typed parameter, and one ignores the parameter. None raises CanExecuteChanged
 * itself. Each forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries
 * CanExecute on its own schedule or after CommandManager.InvalidateRequerySuggested. With no
 * predicate, CanExecute is always true.
 */
using System;
using System.Windows.Input;

namespace JSON.GTA.Commands
{
    /// <summary>
    /// 以委托实现的命令，参数为 object。
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// A null execute fails at construction rather than on first use.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// 挂在 CommandManager.RequerySuggested 上，由 WPF 决定何时重新查询。
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// 参数类型为 T 的命令；参数不是 T 时按 default(T) 传入。
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public RelayCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A parameter of another type, or null, becomes default(T) instead of failing a cast.
            // For T of int, a string parameter "5" arrives as 0.
            return _canExecute == null || _canExecute(parameter is T ? (T)parameter : default(T));
        }

        public void Execute(object parameter)
        {
            _execute(parameter is T ? (T)parameter : default(T));
        }

        /// <summary>
        /// 请 WPF 重新询问 CanExecute（CanExecuteChanged 挂在 CommandManager.RequerySuggested 上）
        /// </summary>
        public void OnCanExecuteChanged()
        {
            // InvalidateRequerySuggested makes WPF re-query every command in the application, not
            // only this one.
            CommandManager.InvalidateRequerySuggested();
        }
    }

    /// <summary>
    /// 不使用参数的命令。
    /// </summary>
    public class RelayCommandNoParameter : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public RelayCommandNoParameter(Action execute, Func<bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}
