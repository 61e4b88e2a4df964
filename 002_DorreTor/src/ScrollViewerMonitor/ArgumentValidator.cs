/*
 * Throws ArgumentNullException carrying the given name when the value is null, otherwise does
 * nothing.
 */
using System;

namespace ScrollViewerMonitor
{
    internal static class ArgumentValidator
    {
        public static void AssertNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
