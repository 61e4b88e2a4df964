/*
 * Describes the outcome of an asynchronous call, where success is defined solely by ErrorCode
 * being zero.
 */
using System;

namespace ElviRix.Advertising
{
    internal sealed class AsyncProcessResult
    {
        private static AsyncProcessResult _successResult;

        public bool ReturnValue
        {
            get { return (ErrorCode == 0); }
        }

        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public Exception InnerException { get; set; }

        public static AsyncProcessResult SuccessResult
        {
            get
            {
                // Created lazily once and then shared; since its setters are public, changing a
                // property on it affects every later caller.
                return _successResult ?? (_successResult = new AsyncProcessResult() { 
                    ErrorMessage = "", ErrorCode = 0, InnerException = null
                });
            }
        }

        public string Level { get; set; }

        public object Tag { get; set; }
    }
}
