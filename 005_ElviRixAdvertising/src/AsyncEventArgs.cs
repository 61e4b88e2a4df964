/*
 * Carries an AsyncProcessResult to handlers such as AsyncObject.OnProcessCompleted, which reads
 * its ReturnValue.
 */
using System;

namespace ElviRix.Advertising
{
    internal class AsyncEventArgs : EventArgs
    {
        public AsyncEventArgs(AsyncProcessResult result)
        {
            Result = result;
        }

        public AsyncProcessResult Result { get; set; }
    }
}
