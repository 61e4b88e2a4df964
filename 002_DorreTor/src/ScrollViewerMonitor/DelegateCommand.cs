using System;
namespace ScrollViewerMonitor
{
    /// <summary>
    /// Non-generic form for commands whose parameter is passed as a plain object.
    /// </summary>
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
