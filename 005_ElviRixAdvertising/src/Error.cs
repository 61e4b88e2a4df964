/*
 * Maps numeric error codes to fixed messages and wraps them in AdErrorEventArgs.
 */
using System.Collections.Generic;

namespace ElviRix.Advertising
{
    internal static class Error
    {
        /// <summary>
        /// Filled once in the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<int, string> ErrorList;

        static Error()
        {
            ErrorList = new Dictionary<int, string>();
            ErrorList.Add(10000, "Get advertisement failed.");
            ErrorList.Add(10001, "Ad load failed.");
            ErrorList.Add(10002, "Cannot refresh when ad control was suspended.");
            ErrorList.Add(10003, "Network is not available.");
            ErrorList.Add(10004, "Cannot refresh when IsAutoRefreshEnabled property is true.");
            ErrorList.Add(10005, "Refresh called too soon.");
        }

        internal static AdErrorEventArgs GetError(int code)
        {
            if (ErrorList.ContainsKey(code))
            {
                var e = new AdErrorEventArgs(code, ErrorList[code]);
                return e;
            }
            // A code not in the table keeps its number but gets a generic message.
            return new AdErrorEventArgs(code, "Unknown error.");
        }
    }
}
