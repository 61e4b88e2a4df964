using System;

namespace ElviRix.Advertising
{
    /// <summary>
    /// Provides data for the AdError event.
    /// </summary>
    public class AdErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Internal so that only the SDK raises errors; subscribers read Code and Message.
        /// </summary>
        internal AdErrorEventArgs(int errorCode, string errorMessage)
        {
            Code = errorCode;
            Message = errorMessage;
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the error code .
        /// </summary>
        public int Code { get; private set; }
    }
}
