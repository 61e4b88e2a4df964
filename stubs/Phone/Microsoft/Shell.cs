// Stand-in for the phone shell (Microsoft.Phone.Shell): the application bar, the app's lifetime
// service, the system tray's progress indicator, and the live tiles (kept in the phone's storage)
// and toasts, for the host to show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }
    public enum IdleDetectionMode { Enabled, Disabled }
    public enum StartupMode { Launch, Activate }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        bool IsMenuEnabled { get; set; }
        double Opacity { get; set; }
        Color BackgroundColor { get; set; }
        Color ForegroundColor { get; set; }
        ApplicationBarMode Mode { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarStateChangedEventArgs : EventArgs { public bool IsMenuVisible { get; set; } }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { }
        public ApplicationBarMenuItem(string text) { Text = text; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        /// <summary>The user taps it (the host's `appbar TEXT`).</summary>
        public void PerformClick() { if (IsEnabled) Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public ApplicationBarIconButton() { }
        public ApplicationBarIconButton(Uri iconUri) { IconUri = iconUri; }
        public Uri IconUri { get; set; }
    }

    [System.Windows.Markup.ContentProperty("Buttons")]
    public class ApplicationBar : DependencyObject, IApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        public double Opacity { get; set; } = 1;
        public Color BackgroundColor { get; set; }
        public Color ForegroundColor { get; set; }
        public ApplicationBarMode Mode { get; set; }
        public double DefaultSize { get { return 72; } }
        public double MiniSize { get { return 30; } }
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool preserved) { IsApplicationInstancePreserved = preserved; }
        public bool IsApplicationInstancePreserved { get; }
    }
    public class DeactivatedEventArgs : EventArgs { public DeactivationReason Reason { get; set; } }
    public enum DeactivationReason { ApplicationAction, PowerSaverModeChanged, ResourcesUnavailable, UserAction }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public PhoneApplicationService() { Current = this; }

        /// <summary>What survives tombstoning; the host keeps it across deactivate/activate.</summary>
        public IDictionary<string, object> State { get; internal set; } = new Dictionary<string, object>();
        public StartupMode StartupMode { get; internal set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// The lifetime events fire only when the host calls these methods, and StartupMode is set
        /// before the handlers run.
        /// </summary>
        public void RaiseLaunching() { StartupMode = StartupMode.Launch; Launching?.Invoke(this, new LaunchingEventArgs()); }
        public void RaiseActivated(bool preserved) { StartupMode = StartupMode.Activate; Activated?.Invoke(this, new ActivatedEventArgs(preserved)); }
        public void RaiseDeactivated() { Deactivated?.Invoke(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { Closing?.Invoke(this, new ClosingEventArgs()); }

        /// <summary>Back from tombstoning: the new process's service takes over the saved State.</summary>
        public void Adopt(IDictionary<string, object> state) { State = state; }
    }

    public class ProgressIndicator : DependencyObject
    {
        public bool IsVisible { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Text { get; set; }
        public double Value { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(SystemTray), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);
        public static bool IsVisible { get; set; } = true;
        public static double Opacity { get; set; } = 1;
        public static Color BackgroundColor { get; set; }
        public static Color ForegroundColor { get; set; }
        public static ProgressIndicator ProgressIndicator { get; set; }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator p) { ProgressIndicator = p; element.SetValue(ProgressIndicatorProperty, p); }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
        /// <summary>
        /// The element is ignored, so one static value holds for every page, unlike the phone,
        /// where each page keeps its own attached value; the opacity and color setters below work
        /// the same way.
        /// </summary>
        public static void SetIsVisible(DependencyObject element, bool v) { IsVisible = v; }
        public static bool GetIsVisible(DependencyObject element) { return IsVisible; }
        public static void SetOpacity(DependencyObject element, double v) { Opacity = v; }
        public static void SetBackgroundColor(DependencyObject element, Color c) { BackgroundColor = c; }
        public static void SetForegroundColor(DependencyObject element, Color c) { ForegroundColor = c; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public int? Count { get; set; }
        public string BackTitle { get; set; }
        public Uri BackBackgroundImage { get; set; }
        public string BackContent { get; set; }
    }

    public sealed class ShellTile
    {
        static readonly List<ShellTile> tiles = new List<ShellTile> { new ShellTile { NavigationUri = new Uri("/", UriKind.Relative), Data = new StandardTileData() } };
        static string file;
        public Uri NavigationUri { get; private set; }

        /// <summary>Set by the host: the file in the phone's storage where the tiles, with their data,
        /// outlive a start; the ones saved there are read.</summary>
        public static string File
        {
            set
            {
                lock (tiles)
                {
                    file = value;
                    if (!System.IO.File.Exists(file)) return;
                    tiles.Clear();
                    foreach (var t in System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, StandardTileData>>(System.IO.File.ReadAllText(file)))
                        tiles.Add(new ShellTile { NavigationUri = new Uri(t.Key, UriKind.RelativeOrAbsolute), Data = t.Value });
                }
            }
        }

        static void Save()
        {
            lock (tiles)
                if (file != null) System.IO.File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(tiles.ToDictionary(t => t.NavigationUri.OriginalString, t => t.Data as StandardTileData)));
        }

        /// <summary>What the tile shows now (the host prints it).</summary>
        public ShellTileData Data { get; private set; }

        public static IEnumerable<ShellTile> ActiveTiles { get { lock (tiles) return tiles.ToList(); } }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            lock (tiles)
            {
                if (tiles.Any(t => t.NavigationUri.OriginalString == navigationUri.OriginalString))
                    throw new InvalidOperationException("Tiles can only be created when the application is in the foreground");
                tiles.Add(new ShellTile { NavigationUri = navigationUri, Data = initialData });
            }
            Save();
        }

        /// <summary>
        /// supportsWideTile is ignored and the tile is made as an ordinary one.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData, bool supportsWideTile) { Create(navigationUri, initialData); }

        public void Update(ShellTileData data)
        {
            var old = Data as StandardTileData;
            if (data is StandardTileData n && old != null)
            {
                // only the members that are set change
                old.Title = n.Title ?? old.Title;
                old.BackgroundImage = n.BackgroundImage ?? old.BackgroundImage;
                old.Count = n.Count ?? old.Count;
                old.BackTitle = n.BackTitle ?? old.BackTitle;
                old.BackBackgroundImage = n.BackBackgroundImage ?? old.BackBackgroundImage;
                old.BackContent = n.BackContent ?? old.BackContent;
            }
            else Data = data;
            Save();
        }

        public void Delete() { lock (tiles) tiles.Remove(this); Save(); }
    }

    public class ShellToast
    {
        /// <summary>The toasts shown so far (the host prints them).</summary>
        public static readonly List<ShellToast> Shown = new List<ShellToast>();
        public string Title { get; set; }
        public string Content { get; set; }
        public Uri NavigationUri { get; set; }
        /// <summary>
        /// Every toast is recorded, even one shown from the foreground, unlike the phone, which
        /// shows a toast only while the app is in the background.
        /// </summary>
        public void Show() { lock (Shown) Shown.Add(this); }
    }
}
