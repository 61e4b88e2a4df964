/*
 * Event data carrying a success flag and a content string, both fixed at construction and
 * read-only afterwards.
 */
using System;

namespace ElviRix.Advertising
{
    internal class AdsCompletedEventArgs : EventArgs
    {
        public AdsCompletedEventArgs(bool result, string content)
        {
            Result = result;
            Content = content;
        }

        public bool Result
        {
            get;
            private set;
        }

        public string Content
        {
            get;
            private set;
        }
    }
}
