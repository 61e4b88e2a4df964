using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace ElviRix.Advertising
{
    /// <summary>
    /// Base for objects that track an asynchronous request's state, which starts at Start.
    /// </summary>
    internal abstract class AsyncObject
    {
        protected AsyncObject()
        {
            ProcessStates = AsyncProcessStates.Start;
        }

        public AsyncProcessStates ProcessStates { get; set; }

        internal void OnProcessCompleted(AsyncEventArgs eventArgs)
        {
            // Success is decided only by ErrorCode being zero; any other code marks the object
            // Failed.
            ProcessStates = eventArgs.Result.ReturnValue ? AsyncProcessStates.Success : AsyncProcessStates.Failed;
        }
    }
}
