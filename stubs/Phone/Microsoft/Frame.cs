// Stand-in for the phone's page frame and pages (Microsoft.Phone.Controls): Navigate finds the
// XAML at the uri, creates its x:Class, fills NavigationContext.QueryString and calls
// OnNavigatedFrom/OnNavigatedTo; back stack, GoBack, RemoveBackEntry, OnBackKeyPress; the journal
// kept through tombstoning.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation o) { Orientation = o; }
        public PageOrientation Orientation { get; }
    }

    public class ObscuredEventArgs : EventArgs { public bool IsLocked { get; set; } }

    public class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty ApplicationBarProperty = DependencyProperty.Register("ApplicationBar", typeof(IApplicationBar), typeof(PhoneApplicationPage), null);
        public IApplicationBar ApplicationBar { get { return (IApplicationBar)GetValue(ApplicationBarProperty); } set { SetValue(ApplicationBarProperty, value); } }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;
        /// <summary>
        /// State can be read and written at any time in this stub, while the phone's page throws
        /// InvalidOperationException when it is used outside OnNavigatedTo and OnNavigatedFrom.
        /// </summary>
        public IDictionary<string, object> State { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Nothing in this stub raises OrientationChanged or calls OnOrientationChanged, unlike the
        /// phone's page, which does so when the device turns.
        /// </summary>
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }
        protected virtual void OnRemovedFromJournal(JournalEntryRemovedEventArgs e) { }
        internal void CallRemovedFromJournal(JournalEntryRemovedEventArgs e) { OnRemovedFromJournal(e); }
        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e) { }

        internal void CallBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
        // A page is null once tombstoned: it is created anew, with its State, when gone back to.
        readonly List<(Uri uri, PhoneApplicationPage page, IDictionary<string, object> state)> back = new List<(Uri, PhoneApplicationPage, IDictionary<string, object>)>();
        Uri current;

        public PhoneApplicationFrame()
        {
            NavigationService = new NavigationService(this);
        }

        public NavigationService NavigationService { get; }
        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        /// <summary>
        /// Obscured and Unobscured are never raised in this stub, whereas on the phone they come
        /// when the lock screen or a call covers the app and when it is uncovered again.
        /// </summary>
        public event EventHandler<ObscuredEventArgs> Obscured;
        public event EventHandler Unobscured;
        /// <summary>
        /// This frame's OrientationChanged is never raised and its Orientation is always Portrait,
        /// unlike the phone's frame, whose orientation follows the device.
        /// </summary>
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public PageOrientation Orientation { get { return PageOrientation.Portrait; } }

        public Uri CurrentSource { get { return current; } }
        public new Uri Source { get { return current; } set { Navigate(value); } }
        public bool CanGoBack { get { return back.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { return back.Select(b => new JournalEntry(b.uri)).Reverse().ToList(); } }

        /// <summary>Maps a navigation uri to its page type: the XAML resource's x:Class.</summary>
        public static Func<Uri, Type> ResolvePage = DefaultResolvePage;

        static Type DefaultResolvePage(Uri uri)
        {
            string path = uri.OriginalString;
            int q = path.IndexOf('?');
            if (q >= 0) path = path.Substring(0, q);
            var text = Application.ReadText(new Uri(path, UriKind.Relative));
            if (text == null) return null;
            var cls = System.Xml.Linq.XElement.Parse(text).Attribute(System.Xml.Linq.XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"))?.Value;
            if (cls == null) return null;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.IsDynamic ? null : a.GetType(cls, false);
                if (t != null) return t;
            }
            return null;
        }

        static Dictionary<string, string> Query(Uri uri)
        {
            var d = new Dictionary<string, string>();
            string s = uri.OriginalString;
            int q = s.IndexOf('?');
            if (q < 0) return d;
            foreach (var part in s.Substring(q + 1).Split('&'))
            {
                if (part == "") continue;
                int eq = part.IndexOf('=');
                d[Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return d;
        }

        PhoneApplicationPage Page { get { return Content as PhoneApplicationPage; } }

        public bool Navigate(Uri source)
        {
            // As on the phone, the navigation happens after the caller returns.
            Dispatcher.BeginInvoke(() => DoNavigate(source, NavigationMode.New, null, null));
            return true;
        }

        void DoNavigate(Uri source, NavigationMode mode, PhoneApplicationPage existing, IDictionary<string, object> state)
        {
            var from = Page;
            var navigating = new NavigatingCancelEventArgs(source, mode);
            // As Silverlight's Frame, which hands on its NavigationService's events, sender included.
            Navigating?.Invoke(NavigationService, navigating);
            from?.CallNavigatingFrom(navigating);
            if (navigating.Cancel) return;
            PhoneApplicationPage to = existing;
            if (to == null)
            {
                try
                {
                    var type = ResolvePage(source);
                    if (type == null) throw new InvalidOperationException("No page at " + source);
                    to = (PhoneApplicationPage)Activator.CreateInstance(type);
                    foreach (var kv in state ?? new Dictionary<string, object>()) to.State[kv.Key] = kv.Value;
                }
                catch (Exception e)
                {
                    if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    var f = new NavigationFailedEventArgs(source, e);
                    NavigationFailed?.Invoke(this, f);
                    if (!f.Handled) throw e;
                    return;
                }
            }
            if (from != null)
            {
                from.CallNavigatedFrom(new NavigationEventArgs(to, source) { NavigationMode = mode });
                from.RaiseUnloaded();
                if (mode == NavigationMode.New) back.Add((current, from, null));
            }
            current = source;
            to.NavigationService = NavigationService;
            to.NavigationContext = new NavigationContext(Query(source));
            Content = to;
            var e2 = new NavigationEventArgs(to, source) { NavigationMode = mode };
            Navigated?.Invoke(NavigationService, e2);
            to.CallNavigatedTo(e2);
            to.RaiseLoaded();
        }

        public void GoBack()
        {
            if (back.Count == 0) throw new InvalidOperationException("Cannot go back");
            var last = back[back.Count - 1];
            back.RemoveAt(back.Count - 1);
            var left = Page;
            var leftUri = current;
            DoNavigate(last.uri, NavigationMode.Back, last.page, last.state);
            // As on Windows Phone 7.1, the page gone back from leaves the journal.
            if (left != null && Page != left) left.CallRemovedFromJournal(new JournalEntryRemovedEventArgs(new JournalEntry(leftUri)));
        }

        public JournalEntry RemoveBackEntry()
        {
            if (back.Count == 0) return null;
            var last = back[back.Count - 1];
            back.RemoveAt(back.Count - 1);
            var entry = new JournalEntry(last.uri);
            last.page?.CallRemovedFromJournal(new JournalEntryRemovedEventArgs(entry));
            return entry;
        }

        /// <summary>The phone's back key: the page may cancel; otherwise go back, or leave the app
        /// (returns false) when the back stack is empty.</summary>
        public bool PressBack()
        {
            var e = new CancelEventArgs();
            var page = Page;
            page?.CallBackKeyPress(e);
            // A page that went back itself (GoBack in OnBackKeyPress) is not gone back from twice.
            if (e.Cancel || Page != page) return true;
            if (back.Count == 0) return false;
            GoBack();
            return true;
        }

        /// <summary>Tombstoning: the page is left (NavigatedFrom) but kept. Returns the journal the
        /// phone keeps, the back stack then the page, each with its State.</summary>
        public List<(Uri uri, IDictionary<string, object> state)> Deactivate()
        {
            Page?.CallNavigatedFrom(new NavigationEventArgs(null, new Uri("app://external/", UriKind.Absolute)) { NavigationMode = NavigationMode.New, IsNavigationInitiator = false });
            var journal = back.Select(b => (b.uri, b.page?.State ?? b.state)).ToList();
            if (current != null) journal.Add((current, Page?.State));
            return journal;
        }

        /// <summary>Back from tombstoning (a new process): the journal's last page is created anew;
        /// the ones below it are created when gone back to.</summary>
        public void Resume(List<(Uri uri, IDictionary<string, object> state)> journal)
        {
            if (journal.Count == 0) return;
            back.Clear();
            back.AddRange(journal.Take(journal.Count - 1).Select(j => (j.uri, (PhoneApplicationPage)null, j.state)));
            DoNavigate(journal[journal.Count - 1].uri, NavigationMode.Back, null, journal[journal.Count - 1].state);
        }
    }
}
