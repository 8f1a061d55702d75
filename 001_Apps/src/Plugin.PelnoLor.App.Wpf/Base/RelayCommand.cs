/*
 * Wraps delegates as an ICommand for WPF bindings; without a canExecute predicate the command can
 * always run. Each CanExecuteChanged subscriber is attached both to WPF's global requery and to a
 * local handler list. RaiseCanExecuteChanged therefore refreshes only this command, while a global
 * requery refreshes all commands.
 */
using System;
using System.Windows.Input;

namespace Plugin.PelnoLor.App.Wpf.Base
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        private EventHandler _canExecuteChanged;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// The parameterless form ignores the command parameter.
        /// </summary>
        public RelayCommand(Action execute) : this(_ => execute())
        {
        }

        /// <summary>Raised when WPF requeries its commands, and by <see cref="RaiseCanExecuteChanged"/>.</summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
                _canExecuteChanged += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
                _canExecuteChanged -= value;
            }
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public void RaiseCanExecuteChanged() => _canExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
