// Replacement for MvvmCross's commands (IMvxCommand, MvxCommand, MvxCommand<T>).
namespace Cirrious.MvvmCross.ViewModels
{
    using System;
    using System.Windows.Input;

    public interface IMvxCommand : ICommand
    {
    }

    /// <summary>
    /// Runs the action when CanExecute allows it.
    /// </summary>
    public class MvxCommandBase
    {
        /// <summary>
        /// Nothing in this stub raises CanExecuteChanged. MvvmCross's commands raise it through
        /// RaiseCanExecuteChanged.
        /// </summary>
        public event EventHandler CanExecuteChanged;
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public MvxCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute();
            }
        }

        public void Execute()
        {
            Execute(null);
        }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter is T ? (T)parameter : default(T));
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter is T ? (T)parameter : default(T));
            }
        }
    }
}
