/*
 * Adapts delegates to ICommand. Execute checks CanExecute and, if it is allowed, calls the action
 * with the parameter cast to T. The non-generic form fixes T as object.
 */
using System;
namespace ScrollViewerMonitor
{
    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action<object> executeAction, Func<object, bool> canExecute)
            : base(executeAction, canExecute)
        {
        }

        public DelegateCommand(Action<object> executeAction)
            : base(executeAction)
        {
        }
    }
}

namespace ScrollViewerMonitor
{
    /// <summary>
    /// A command that runs an action with its typed parameter, when canExecute allows it.
    /// </summary>
    public class DelegateCommand<T> : System.Windows.Input.ICommand
    {
        private readonly Action<T> executeAction;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> executeAction, Func<T, bool> canExecute)
        {
            this.executeAction = executeAction;
            this.canExecute = canExecute;
        }

        public DelegateCommand(Action<T> executeAction)
            : this(executeAction, null)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always execute. The cast throws when the
            // parameter is not a T, and a null parameter throws when T is a non-nullable value
            // type.
            return canExecute == null || canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                executeAction((T)parameter);
            }
        }
    }
}
