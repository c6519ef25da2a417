using System;
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    /// <summary>
    /// A command that runs a delegate, enabled by an optional predicate. CanExecuteChanged is raised by
    /// RaiseCanExecuteChanged and, like WPF's own commands, whenever the command manager suggests a requery
    /// (input or focus changed): the modules' predicates read view model state (a selection, edited fields)
    /// that raises nothing.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            this.execute = execute;
            this.canExecute = canExecute;
        }

        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add { canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter == null ? default(T) : (T)parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter == null ? default(T) : (T)parameter);
        }

        public void RaiseCanExecuteChanged()
        {
            RaiseCanExecuteChanged(EventArgs.Empty);
        }

        public void RaiseCanExecuteChanged(EventArgs e)
        {
            EventHandler handler = canExecuteChanged;
            if (handler != null)
            {
                handler(this, e ?? EventArgs.Empty);
            }
        }
    }

    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute)
            : base(execute)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }
    }
}
