// Stand-in for Silverlight's page navigation (System.Windows.Navigation): the service a page
// uses; the phone's frame (Microsoft.Phone.Controls.PhoneApplicationFrame) does the work.
using System.Collections.Generic;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) { Content = content; Uri = uri; }
        public object Content { get; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; set; }
        public bool IsNavigationInitiator { get; set; } = true;
    }

    public class NavigatingCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; }
        public Uri Uri { get; }
        public NavigationMode NavigationMode { get; }
        /// <summary>
        /// Always true in this stub; on the phone, IsCancelable is false for some navigations, such
        /// as leaving the app, where setting Cancel has no effect.
        /// </summary>
        public bool IsCancelable { get { return true; } }
        public bool IsNavigationInitiator { get { return true; } }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception e) { Uri = uri; Exception = e; }
        public Uri Uri { get; }
        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);
    public delegate void NavigationStoppedEventHandler(object sender, NavigationEventArgs e);

    public sealed class JournalEntryRemovedEventArgs : EventArgs
    {
        public JournalEntryRemovedEventArgs(JournalEntry entry) { Entry = entry; }
        public JournalEntry Entry { get; }
    }

    public sealed class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> query) { QueryString = query; }
        public IDictionary<string, string> QueryString { get; }
    }

    public class JournalEntry
    {
        public JournalEntry(Uri source) { Source = source; }
        public Uri Source { get; }
    }

    public interface INavigate { bool Navigate(Uri source); }

    public sealed class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }
        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public void GoForward() { }
        public bool CanGoBack { get { return frame.CanGoBack; } }
        public bool CanGoForward { get { return false; } }
        public Uri Source { get { return frame.Source; } set { frame.Navigate(value); } }
        public Uri CurrentSource { get { return frame.CurrentSource; } }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
        /// <summary>
        /// StopLoading does nothing here, while Silverlight's stops a navigation that is still
        /// pending.
        /// </summary>
        public void StopLoading() { }
        public event NavigatedEventHandler Navigated { add { frame.Navigated += value; } remove { frame.Navigated -= value; } }
        public event NavigatingCancelEventHandler Navigating { add { frame.Navigating += value; } remove { frame.Navigating -= value; } }
        public event NavigationFailedEventHandler NavigationFailed { add { frame.NavigationFailed += value; } remove { frame.NavigationFailed -= value; } }
    }
}
