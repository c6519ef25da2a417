/*
 * Runs an ICommand only when CanExecute accepts the same parameter, and silently does nothing
 * otherwise. The generic overload lets a typed argument bind without a cast.
 */
using System.Windows.Input;

namespace Milatix.LionFramework.Infrastructure
{
    public static class ICommandExtensions
    {
        public static void ExecuteIfPossible<T>(this ICommand command, T parameter)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        public static void ExecuteIfPossible(this ICommand command, object parameter)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

    }
}
