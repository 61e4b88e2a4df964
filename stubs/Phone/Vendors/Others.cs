// Stand-ins for the other vendor DLLs: Coding4Fun's prompts (they ask the host, which answers
// from its input), UmengSDK (analytics: records events; its Gzip hands on to
// System.IO.Compression), Microsoft.Live (sign-in and SkyDrive: a plain stand-in that keeps the
// uploaded file), and XNA's media library (the phone's Pictures folder), dispatcher, sound and
// TitleContainer (the files installed with the app, in its folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Coding4Fun.Toolkit.Controls
{
    public enum PopUpResult { Cancelled, NoResponse, UserDismissed, Ok }

    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public T Result { get; set; }
        public TPopUpResult PopUpResult { get; set; }
        public Exception Error { get; set; }
    }

    public abstract class PopUp<T, TPopUpResult> : ContentControl
    {
        public event EventHandler<PopUpEventArgs<T, TPopUpResult>> Completed;
        public bool IsOpen { get; private set; }
        public bool IsAppBarVisible { get; set; }
        public System.Windows.Media.Brush Overlay { get; set; }
        /// <summary>The prompts open now (the host shows them and answers).</summary>
        public static readonly List<object> Open = new List<object>();
        public virtual void Show()
        {
            IsOpen = true;
            lock (Open) Open.Add(this);
            RaiseLoaded();
            // As the toolkit's dialog service does, a navigation of the app closes the prompt.
            if (Application.Current?.RootVisual is Microsoft.Phone.Controls.PhoneApplicationFrame frame)
            {
                System.Windows.Navigation.NavigatedEventHandler closing = null;
                closing = (s, e) => { frame.Navigated -= closing; Hide(); };
                frame.Navigated += closing;
            }
        }
        public virtual void Hide() { Close(default(T), default(TPopUpResult)); }
        protected void Close(T result, TPopUpResult r)
        {
            if (!IsOpen) return;
            IsOpen = false;
            lock (Open) Open.Remove(this);
            Completed?.Invoke(this, new PopUpEventArgs<T, TPopUpResult> { Result = result, PopUpResult = r });
        }
    }

    public class Tile : System.Windows.Controls.Primitives.ButtonBase
    {
        public object Title { get; set; }
        public int Columns { get; set; }
        public int Rows { get; set; }
    }

    public class TileNotification : ContentControl { }

    public class MessagePrompt : PopUp<string, PopUpResult>
    {
        public string Title { get; set; }
        public string Message { get; set; }
        object body;
        public object Body { get { return body; } set { (body as FrameworkElement)?.SetParent(null); body = value; (value as FrameworkElement)?.SetParent(this); } }
        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            foreach (var c in base.LogicalChildren()) yield return c;
            if (body is DependencyObject d) yield return d;
        }
        public bool IsCancelVisible { get; set; }
        public List<Button> ActionPopUpButtons { get; } = new List<Button>();
        /// <summary>The user answers: ok or cancel.</summary>
        public void Answer(bool ok) { Close("", ok ? PopUpResult.Ok : PopUpResult.Cancelled); }
    }

    public class ToastPrompt : PopUp<string, PopUpResult>
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public System.Windows.Media.ImageSource ImageSource { get; set; }
        public int MillisecondsUntilHidden { get; set; }
        public Orientation TextOrientation { get; set; }
        public TextWrapping TextWrapping { get; set; }
        /// <summary>A toast shows and goes: it is recorded and closes by itself.</summary>
        public static readonly List<string> Shown = new List<string>();
        public override void Show()
        {
            lock (Shown) Shown.Add((Title + " " + Message).Trim());
            base.Show();
            // The toast closes on the next dispatcher turn and MillisecondsUntilHidden is never
            // read, whereas the toolkit's toast stays on screen for that many milliseconds.
            Dispatcher.BeginInvoke(() => Close("", PopUpResult.NoResponse));
        }
    }
}

namespace Coding4Fun.Toolkit.Controls.Common
{
    public static class ApplicationSpace { }
}
namespace Coding4Fun.Phone.Controls
{
    /// <summary>The same prompts under the toolkit's older namespace.</summary>
    public class MessagePrompt : Coding4Fun.Toolkit.Controls.MessagePrompt { }
    public class ToastPrompt : Coding4Fun.Toolkit.Controls.ToastPrompt { }
}

namespace UmengSDK
{
    public static class UmengAnalytics
    {
        /// <summary>The events recorded so far.</summary>
        public static readonly List<string> Events = new List<string>();
        public static void onEvent(string eventId) { lock (Events) Events.Add(eventId); }
        public static void onEvent(string eventId, string label) { lock (Events) Events.Add(eventId + ":" + label); }
        public static void onLaunching(string appKey) { lock (Events) Events.Add("launching"); }
        public static void onLaunching(string appKey, params string[] args) { onLaunching(appKey); }
        public static void onActivated(string appKey) { lock (Events) Events.Add("activated"); }
        public static void setDebug(bool debug) { }
    }
}

namespace UmengSDK.Third.Gzip
{
    public static class GZipStream
    {
        public static string UncompressString(byte[] data)
        {
            using (var gz = new System.IO.Compression.GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var r = new StreamReader(gz, Encoding.UTF8))
                return r.ReadToEnd();
        }
    }
}

namespace Microsoft.Live
{
    public enum LiveConnectSessionStatus { Unknown, Connected, NotConnected, Unknown2 }

    public class LiveConnectSession { public DateTimeOffset Expires { get; set; } = DateTimeOffset.Now.AddHours(1); }

    public class LiveUploadProgressChangedEventArgs : EventArgs
    {
        public int ProgressPercentage { get; set; }
        public long BytesTransferred { get; set; }
        public long TotalBytes { get; set; }
    }

    public class LoginCompletedEventArgs : EventArgs
    {
        public LiveConnectSessionStatus Status { get; set; }
        public LiveConnectSession Session { get; set; }
        public Exception Error { get; set; }
    }

    public class LiveOperationCompletedEventArgs : EventArgs
    {
        public IDictionary<string, object> Result { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public Exception Error { get; set; }
        public object UserState { get; set; }
    }

    /// <summary>Sign-in: a plain stand-in that connects at once.</summary>
    public class LiveAuthClient
    {
        public LiveAuthClient(string clientId) { }
        public event EventHandler<LoginCompletedEventArgs> LoginCompleted;
        public void LoginAsync(IEnumerable<string> scopes)
        {
            // Reports Connected without showing a sign-in page or using the scopes, unlike the
            // Live SDK, which asks the user to sign in.
            Dispatcher().BeginInvoke(() => LoginCompleted?.Invoke(this, new LoginCompletedEventArgs { Status = LiveConnectSessionStatus.Connected, Session = new LiveConnectSession() }));
        }
        static System.Windows.Threading.Dispatcher Dispatcher() { return System.Windows.Threading.Dispatcher.Current; }
    }

    /// <summary>SkyDrive: folders and uploads kept in memory.</summary>
    public class LiveConnectClient
    {
        /// <summary>Folder name → uploaded file names with their bytes.</summary>
        public static readonly Dictionary<string, Dictionary<string, byte[]>> Drive = new Dictionary<string, Dictionary<string, byte[]>>();
        public LiveConnectClient(LiveConnectSession session) { }
        public event EventHandler<LiveOperationCompletedEventArgs> GetCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> PostCompleted;
        public event EventHandler<LiveOperationCompletedEventArgs> UploadCompleted;
        public event EventHandler<LiveUploadProgressChangedEventArgs> UploadProgressChanged;

        static void Later(Action a) { System.Windows.Threading.Dispatcher.Current.BeginInvoke(a); }

        /// <summary>
        /// The path is ignored: every call lists the top-level folders, where the Live SDK returns
        /// whatever object the path names.
        /// </summary>
        public void GetAsync(string path)
        {
            var data = new List<object>();
            lock (Drive) foreach (var f in Drive.Keys) data.Add(new Dictionary<string, object> { { "id", "folder." + f }, { "name", f }, { "type", "folder" } });
            Later(() => GetCompleted?.Invoke(this, new LiveOperationCompletedEventArgs { Result = new Dictionary<string, object> { { "data", data } } }));
        }

        /// <summary>
        /// The path is ignored here too, so the folder is always made at the top level rather than
        /// inside the folder the path names.
        /// </summary>
        public void PostAsync(string path, IDictionary<string, object> body)
        {
            var name = body.TryGetValue("name", out var n) ? n.ToString() : "folder";
            lock (Drive) if (!Drive.ContainsKey(name)) Drive[name] = new Dictionary<string, byte[]>();
            Later(() => PostCompleted?.Invoke(this, new LiveOperationCompletedEventArgs { Result = new Dictionary<string, object> { { "id", "folder." + name }, { "name", name } } }));
        }

        /// <summary>
        /// An existing file of the same name is replaced even when overwrite is false, and progress
        /// is reported once at 100 percent rather than as the bytes go up.
        /// </summary>
        public void UploadAsync(string path, string fileName, bool overwrite, Stream inputStream, object userState)
        {
            var ms = new MemoryStream();
            inputStream.Position = 0;
            inputStream.CopyTo(ms);
            var folder = path.StartsWith("folder.") ? path.Substring(7) : path;
            lock (Drive) { if (!Drive.ContainsKey(folder)) Drive[folder] = new Dictionary<string, byte[]>(); Drive[folder][fileName] = ms.ToArray(); }
            Later(() => UploadProgressChanged?.Invoke(this, new LiveUploadProgressChangedEventArgs { ProgressPercentage = 100, BytesTransferred = ms.Length, TotalBytes = ms.Length }));
            Later(() => UploadCompleted?.Invoke(this, new LiveOperationCompletedEventArgs { UserState = userState, Result = new Dictionary<string, object> { { "name", fileName } } }));
        }
    }
}

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Empty body: nothing is pumped, unlike XNA, where this call dispatches the framework's
    /// pending messages.
    /// </summary>
    public static class FrameworkDispatcher { public static void Update() { } }

    public static class TitleContainer
    {
        public static Stream OpenStream(string name)
        {
            var dir = Path.GetDirectoryName(System.Windows.Application.AppAssembly.Location);
            return File.OpenRead(Path.Combine(dir, name.Replace('\\', '/')));
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        /// <summary>
        /// The stream is not read, so no sound is decoded or checked, and Play returns true without
        /// playing anything, unlike XNA.
        /// </summary>
        public static SoundEffect FromStream(Stream stream) { return new SoundEffect(); }
        public bool Play() { return true; }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    /// <summary>The phone's Pictures folder: files in the folder the host sets.</summary>
    public sealed class MediaLibrary : IDisposable
    {
        public static string Folder = Path.Combine(Path.GetTempPath(), "phone-pictures");
        public PictureCollection Pictures { get { return new PictureCollection(Folder); } }
        /// <summary>
        /// Gives every picture in Folder, where the phone gives only its Saved Pictures album.
        /// </summary>
        public PictureCollection SavedPictures { get { return Pictures; } }

        public Picture SavePicture(string name, Stream source)
        {
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, Path.GetFileName(name));
            using (var f = File.Create(path)) source.CopyTo(f);
            return new Picture(path);
        }

        public Picture SavePicture(string name, byte[] imageBuffer) { return SavePicture(name, new MemoryStream(imageBuffer)); }
        public void Dispose() { }
    }

    public sealed class Picture : IDisposable
    {
        readonly string path;
        internal Picture(string path) { this.path = path; }
        public string Name { get { return Path.GetFileName(path); } }
        public DateTime Date { get { return File.GetLastWriteTime(path); } }
        public Stream GetImage() { return File.OpenRead(path); }
        /// <summary>
        /// Opens the full image, not a small thumbnail as the phone's library does.
        /// </summary>
        public Stream GetThumbnail() { return File.OpenRead(path); }
        public void Dispose() { }
    }

    public sealed class PictureCollection : IEnumerable<Picture>
    {
        readonly List<Picture> list = new List<Picture>();
        internal PictureCollection(string folder)
        {
            if (Directory.Exists(folder)) foreach (var f in Directory.GetFiles(folder)) list.Add(new Picture(f));
        }
        public int Count { get { return list.Count; } }
        public Picture this[int i] { get { return list[i]; } }
        public IEnumerator<Picture> GetEnumerator() { return list.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }
}
