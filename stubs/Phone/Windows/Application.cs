// Stand-in for Silverlight's Application (System.Windows): the current app, its resources
// (App.xaml, then the phone's theme), resource streams from the app's assembly, lifetime events.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Resources;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e, bool handled) { ExceptionObject = e; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class StartupEventArgs : EventArgs { }

    public class Application
    {
        static Application current;
        public static Application Current { get { return current; } }

        public Application() { current = this; }

        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public Host Host { get; } = new Host();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler Exit;
        public event StartupEventHandler Startup;

        /// <summary>The assembly holding the app's XAML and resources (the App class's own).</summary>
        public static Assembly AppAssembly { get { return current?.GetType().Assembly; } }

        /// <summary>Raises UnhandledException; true when the app handled it.</summary>
        internal static bool RaiseUnhandled(Exception e)
        {
            var h = current?.UnhandledException;
            if (h == null) return false;
            var a = new ApplicationUnhandledExceptionEventArgs(e, false);
            h(current, a);
            return a.Handled;
        }

        /// <summary>Closes the app: raises Exit (the host calls it on quit).</summary>
        public void RaiseExit() { Exit?.Invoke(this, EventArgs.Empty); }

        public void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }

        internal static object FindResource(object key)
        {
            if (current != null && current.Resources.Lookup(key, out var v)) return v;
            return Theme.Get(key as string);
        }

        /// <summary>Builds the component's tree from the XAML at uri (an embedded resource of the app).</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var text = ReadText(resourceLocator);
            if (text == null) throw new IOException("No XAML at " + resourceLocator);
            Markup.XamlReader.LoadInto(component, text);
        }

        internal static string ReadText(Uri uri)
        {
            var s = GetResourceStream(uri);
            if (s == null) return null;
            using (var r = new StreamReader(s.Stream)) return r.ReadToEnd();
        }

        internal static IO.Stream GetResourceStreamOf(Assembly a, string path)
        {
            foreach (var n in a.GetManifestResourceNames())
                if (string.Equals(n, path, StringComparison.OrdinalIgnoreCase)) return a.GetManifestResourceStream(n);
            return null;
        }

        /// <summary>Finds a resource of an assembly by the path the code uses
        /// ("/Asm;component/x/y.png" or "x/y.png"); resources are embedded under their relative path.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string s = uriResource.OriginalString;
            Assembly asm = AppAssembly;
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (c >= 0)
            {
                string name = s.Substring(0, c).TrimStart('/');
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a.GetName().Name == name) { asm = a; break; }
                s = s.Substring(c + ";component/".Length);
            }
            s = s.TrimStart('/').Replace('\\', '/');
            foreach (var a in asm == null ? AppDomain.CurrentDomain.GetAssemblies() : new[] { asm })
            {
                if (a.IsDynamic) continue;
                foreach (var n in a.GetManifestResourceNames())
                    if (string.Equals(n, s, StringComparison.OrdinalIgnoreCase))
                        return new StreamResourceInfo(a.GetManifestResourceStream(n), null);
            }
            return null;
        }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class Host
    {
        public Content Content { get; } = new Content();
        /// <summary>
        /// The background is always black in this stub, whereas on a phone it follows the user's
        /// light or dark theme.
        /// </summary>
        public Settings Settings { get; } = new Settings();
        /// <summary>The theme's background: black, the dark theme.</summary>
        public Media.Color Background { get { return Media.Colors.Black; } }
    }

    public class Content
    {
        /// <summary>
        /// The size and scale are fixed at a WVGA screen's values here, while on a phone they
        /// follow the device's resolution.
        /// </summary>
        public double ActualWidth { get { return 480; } }
        public double ActualHeight { get { return 800; } }
        public double ScaleFactor { get { return 100; } }
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
        public bool EnableRedrawRegions { get; set; }
        public bool EnableCacheVisualization { get; set; }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    /// <summary>Asks the host, which answers from its input.</summary>
    public static class MessageBox
    {
        /// <summary>Set by the host: shows the text and caption and returns the user's answer.</summary>
        public static Func<string, string, MessageBoxButton, MessageBoxResult> Ask =
            (text, caption, button) => MessageBoxResult.OK;

        /// <summary>
        /// Until the host replaces Ask, every Show returns OK without displaying anything, whereas
        /// the phone shows a modal box and waits for the user's choice.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText) { return Ask(messageBoxText, "", MessageBoxButton.OK); }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) { return Ask(messageBoxText, caption, button); }
    }

    public static class Clipboard
    {
        static string text;
        public static void SetText(string t) { text = t; }
        public static string GetText() { return text; }
        public static bool ContainsText() { return text != null; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; }
        public string ContentType { get; }
    }
}
