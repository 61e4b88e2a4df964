// Stand-in for the rest of the phone's API (Microsoft.Phone.Info, .Net.NetworkInformation,
// .Scheduler, .Notification, .Tasks, Microsoft.Phone.PictureDecoder): device facts of one
// 480x800 phone on Wi-Fi; scheduled tasks and push channels kept in the phone's state; tasks told
// to the host, choosers completed when the host hands them a file.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone
{
    public static class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            var b = new BitmapImage();
            ((BitmapSource)b).SetSource(source);
            return new WriteableBitmap(b);
        }

        public static WriteableBitmap DecodeJpeg(Stream source, int maxPixelWidth, int maxPixelHeight)
        {
            // The size limits are ignored, so the picture comes back at full size, while the
            // phone's decoder scales it down to fit within maxPixelWidth by maxPixelHeight.
            return DecodeJpeg(source);
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "DeviceUniqueId": return System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes("DorreTor-phone-" + Environment.MachineName));
                case "DeviceName": return DeviceStatus.DeviceName;
                case "DeviceManufacturer": return DeviceStatus.DeviceManufacturer;
                case "DeviceTotalMemory": return DeviceStatus.DeviceTotalMemory;
                case "ApplicationCurrentMemoryUsage": return DeviceStatus.ApplicationCurrentMemoryUsage;
                case "ApplicationPeakMemoryUsage": return DeviceStatus.ApplicationPeakMemoryUsage;
                default: throw new ArgumentOutOfRangeException(propertyName);
            }
        }

        public static bool TryGetValue(string propertyName, out object value)
        {
            try { value = GetValue(propertyName); return true; }
            catch { value = null; return false; }
        }
    }

    public static class UserExtendedProperties
    {
        /// <summary>
        /// Every name gives null here, unlike the phone, which gives the user's anonymous id for
        /// ANID.
        /// </summary>
        public static object GetValue(string propertyName) { return null; }
    }

    public static class DeviceStatus
    {
        /// <summary>
        /// These are fixed answers for one device, while the phone reports its own make, firmware,
        /// memory and power source.
        /// </summary>
        public static string DeviceManufacturer { get { return "NOKIA"; } }
        public static string DeviceName { get { return "RM-803"; } }
        public static string DeviceFirmwareVersion { get { return "1600.2487.8107.12070"; } }
        public static string DeviceHardwareVersion { get { return "1.0"; } }
        public static long DeviceTotalMemory { get { return 512L * 1024 * 1024; } }
        public static long ApplicationCurrentMemoryUsage { get { return GC.GetTotalMemory(false); } }
        /// <summary>
        /// Both memory figures are GC.GetTotalMemory, the managed heap only, so the peak here is
        /// just the current value, unlike the phone, which reports the highest usage so far.
        /// </summary>
        public static long ApplicationPeakMemoryUsage { get { return GC.GetTotalMemory(false); } }
        public static long ApplicationMemoryUsageLimit { get { return 180L * 1024 * 1024; } }
        public static bool IsKeyboardPresent { get { return false; } }
        public static PowerSource PowerSource { get { return PowerSource.External; } }
    }

    public enum PowerSource { Battery, External }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None = 0, Ethernet = 6, Wireless80211 = 71, MobileBroadbandGsm = 145, MobileBroadbandCdma = 146, Unknown = 1 }
    public enum NetworkInterfaceSubType { Unknown, Cellular_GPRS, Cellular_1XRTT, Cellular_EVDO, Cellular_EDGE, Cellular_3G, Cellular_HSPA, Cellular_EVDV, Desktop_PassThru, WiFi, Cellular_LTE, Cellular_EHRPD }
    public enum NetworkSelectionCharacteristics { Cellular, NonCellular }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get { return NetworkInterfaceType.Wireless80211; } }
        /// <summary>
        /// This is always true and always Wi-Fi, whatever the host's network, unlike the phone,
        /// which reports its real state.
        /// </summary>
        public static bool GetIsNetworkAvailable() { return true; }
    }

    public class NetworkInterfaceInfo
    {
        /// <summary>The phone's network: Wi-Fi (a test may put the phone on a cellular one).</summary>
        public static NetworkInterfaceType Type = NetworkInterfaceType.Wireless80211;
        public static NetworkInterfaceSubType SubType = NetworkInterfaceSubType.WiFi;
        public NetworkInterfaceType InterfaceType { get { return Type; } }
        public NetworkInterfaceSubType InterfaceSubtype { get { return SubType; } }
        public string InterfaceName { get { return "Wi-Fi"; } }
        public string Description { get { return "Wi-Fi"; } }
    }

    public class NameResolutionResult
    {
        public NameResolutionResult(string host, object ctx) { HostName = host; AsyncState = ctx; }
        public string HostName { get; }
        public object AsyncState { get; }
        public NetworkInterfaceInfo NetworkInterface { get; } = new NetworkInterfaceInfo();
        public SocketError NetworkErrorCode { get { return SocketError.Success; } }
        public IPEndPoint[] IPEndPoints { get; } = new IPEndPoint[0];
    }

    public enum SocketError { Success = 0 }

    public class NetworkNotificationEventArgs : EventArgs { }

    public static class DeviceNetworkInformation
    {
        public static bool IsNetworkAvailable { get { return true; } }
        public static bool IsWiFiEnabled { get { return true; } }
        public static bool IsCellularDataEnabled { get { return true; } }
        public static bool IsCellularDataRoamingEnabled { get { return false; } }
        public static string CellularMobileOperator { get { return ""; } }
        /// <summary>
        /// Handlers are dropped, so this event never fires, unlike the phone, which raises it when
        /// a network comes or goes.
        /// </summary>
        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged { add { } remove { } }

        /// <summary>No DNS here: answers at once (before returning) over the phone's network.</summary>
        public static void ResolveHostNameAsync(DnsEndPoint endPoint, NameResolutionCallback callback, object context)
        {
            // The result has no endpoints and always reports Success, while the phone's result
            // carries the addresses it resolved, or an error code.
            callback(new NameResolutionResult(endPoint.Host, context));
        }
    }

    public delegate void NameResolutionCallback(NameResolutionResult result);
}

namespace Microsoft.Phone.Scheduler
{
    public enum AgentExitReason { None, Completed, Aborted, MemoryQuotaExceeded, ExecutionTimeExceeded, UnhandledException, Terminated, Other }

    public abstract class ScheduledAction
    {
        protected ScheduledAction(string name) { Name = name; }
        public string Name { get; }
        public string Description { get; set; }
        public DateTime ExpirationTime { get; set; } = DateTime.Now.AddDays(14);
        public DateTime BeginTime { get; set; } = DateTime.Now;
        public bool IsEnabled { get; set; } = true;
        public bool IsScheduled { get; internal set; }
    }

    public abstract class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }
        public DateTime LastScheduledTime { get; internal set; }
        public AgentExitReason LastExitReason { get; internal set; }
    }

    public sealed class PeriodicTask : ScheduledTask { public PeriodicTask(string name) : base(name) { } }
    public sealed class ResourceIntensiveTask : ScheduledTask { public ResourceIntensiveTask(string name) : base(name) { } }

    public static class ScheduledActionService
    {
        static readonly Dictionary<string, ScheduledAction> actions = new Dictionary<string, ScheduledAction>();

        public static void Add(ScheduledAction action)
        {
            lock (actions)
            {
                if (actions.ContainsKey(action.Name)) throw new InvalidOperationException("A scheduled action named " + action.Name + " already exists");
                action.IsScheduled = true;
                actions[action.Name] = action;
            }
        }

        public static ScheduledAction Find(string name) { lock (actions) return actions.TryGetValue(name, out var a) ? a : null; }
        public static void Remove(string name) { lock (actions) { if (!actions.Remove(name)) throw new InvalidOperationException("No scheduled action named " + name); } }
        public static void Replace(ScheduledAction action) { lock (actions) actions[action.Name] = action; }
        public static IEnumerable<T> GetActions<T>() where T : ScheduledAction { lock (actions) return actions.Values.OfType<T>().ToList(); }
        /// <summary>
        /// This does nothing here, unlike the phone, which runs the named agent after the delay
        /// while the app runs under the debugger.
        /// </summary>
        public static void LaunchForTest(string name, TimeSpan delay) { }
    }

    public class SchedulerServiceException : Exception { public SchedulerServiceException(string message) : base(message) { } }

    public abstract class BackgroundAgent
    {
        /// <summary>Set by the host: called when the agent says it is done.</summary>
        public static Action<BackgroundAgent, bool> Done;
        protected void NotifyComplete() { Done?.Invoke(this, true); }
        protected void Abort() { Done?.Invoke(this, false); }
    }

    public class ScheduledTaskAgent : BackgroundAgent
    {
        protected virtual void OnInvoke(ScheduledTask task) { }
        /// <summary>The scheduler runs the agent (the host's `agent`).</summary>
        public void Invoke(ScheduledTask task) { OnInvoke(task); }
    }
}

namespace Microsoft.Phone.Notification
{
    public enum ChannelConnectionStatus { Disconnected, Connected }

    public class NotificationChannelUriEventArgs : EventArgs
    {
        public NotificationChannelUriEventArgs(Uri u) { ChannelUri = u; }
        public Uri ChannelUri { get; }
    }

    public class NotificationChannelErrorEventArgs : EventArgs { public string Message { get; set; } public int ErrorCode { get; set; } }
    public class NotificationEventArgs : EventArgs { public IDictionary<string, string> Collection { get; } = new Dictionary<string, string>(); }
    public class HttpNotificationEventArgs : EventArgs { }

    /// <summary>A push channel: opening it gives it a uri of this phone (raised on a worker thread, as the phone does).</summary>
    public class HttpNotificationChannel : IDisposable
    {
        static readonly Dictionary<string, HttpNotificationChannel> channels = new Dictionary<string, HttpNotificationChannel>();
        public HttpNotificationChannel(string channelName) { ChannelName = channelName; }
        /// <summary>
        /// serviceName is ignored here, while the phone uses it to tie the channel to an
        /// authenticated push service.
        /// </summary>
        public HttpNotificationChannel(string channelName, string serviceName) : this(channelName) { }

        public string ChannelName { get; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellTileBound { get; private set; }
        public bool IsShellToastBound { get; private set; }
        public ChannelConnectionStatus ConnectionStatus { get { return ChannelUri == null ? ChannelConnectionStatus.Disconnected : ChannelConnectionStatus.Connected; } }
        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;

        public static HttpNotificationChannel Find(string channelName) { lock (channels) return channels.TryGetValue(channelName, out var c) ? c : null; }

        public void Open()
        {
            lock (channels) channels[ChannelName] = this;
            // Each Open makes a new uri from the channel name and a fresh Guid instead of asking
            // the push service, and the error, toast and raw-notification events are never raised
            // here.
            ChannelUri = new Uri("http://push.phone.example/channel/" + Uri.EscapeDataString(ChannelName) + "/" + Guid.NewGuid().ToString("N"));
            System.Threading.ThreadPool.QueueUserWorkItem(_ => ChannelUriUpdated?.Invoke(this, new NotificationChannelUriEventArgs(ChannelUri)));
        }

        public void Close() { lock (channels) channels.Remove(ChannelName); ChannelUri = null; }
        public void BindToShellTile() { IsShellTileBound = true; }
        public void BindToShellTile(Collection<Uri> baseUri) { IsShellTileBound = true; }
        public void BindToShellToast() { IsShellToastBound = true; }
        public void UnbindToShellTile() { IsShellTileBound = false; }
        public void UnbindToShellToast() { IsShellToastBound = false; }
        public void Dispose() { }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    /// <summary>The phone's side of the tasks: the host is told of each task shown and hands a
    /// chooser its result.</summary>
    public static class TaskHost
    {
        public static Action<object> Shown;
        /// <summary>The chooser waiting for the user's pick.</summary>
        public static Action<Stream, string> PendingChooser;
        internal static void Show(object task) { Shown?.Invoke(task); }
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs() { }
        public TaskEventArgs(TaskResult r) { TaskResult = r; }
        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult() { }
        public PhotoResult(TaskResult r) : base(r) { }
        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }

    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;
        protected void Raise(TTaskEventArgs e) { Completed?.Invoke(this, e); }
        public virtual void Show() { TaskHost.Show(this); }
    }

    public class PhotoChooserTask : ChooserBase<PhotoResult>
    {
        public bool ShowCamera { get; set; }
        public int PixelWidth { get; set; }
        public int PixelHeight { get; set; }

        public override void Show()
        {
            TaskHost.PendingChooser = (stream, name) =>
            {
                TaskHost.PendingChooser = null;
                var r = new PhotoResult(stream == null ? TaskResult.Cancel : TaskResult.OK) { ChosenPhoto = stream, OriginalFileName = name };
                if (stream != null && PixelWidth > 0 && PixelHeight > 0) r.ChosenPhoto = Crop(stream);
                Raise(r);
            };
            base.Show();
        }

        /// <summary>With PixelWidth/PixelHeight set the phone hands back a crop of that size.</summary>
        Stream Crop(Stream s)
        {
            var src = Microsoft.Phone.PictureDecoder.DecodeJpeg(s);
            var ms = new MemoryStream();
            src.SaveJpeg(ms, PixelWidth, PixelHeight, 0, 90);
            ms.Position = 0;
            return ms;
        }
    }

    /// <summary>
    /// Here the camera task is a photo chooser, so it shares ShowCamera, the pixel size and the
    /// cropping, unlike the phone's, which derives straight from ChooserBase&lt;PhotoResult&gt;.
    /// </summary>
    public class CameraCaptureTask : PhotoChooserTask { }

    /// <summary>
    /// These launchers only pass themselves to TaskHost.Shown, so no other app opens and the app
    /// keeps running, unlike on the phone.
    /// </summary>
    public class WebBrowserTask { public Uri Uri { get; set; } public string URL { get; set; } public void Show() { TaskHost.Show(this); } }
    public enum MarketplaceContentType { Applications = 1, Music = 2 }
    public class MarketplaceDetailTask { public string ContentIdentifier { get; set; } public MarketplaceContentType ContentType { get; set; } public void Show() { TaskHost.Show(this); } }
    public class MarketplaceReviewTask { public void Show() { TaskHost.Show(this); } }
    public class MarketplaceSearchTask { public string SearchTerms { get; set; } public void Show() { TaskHost.Show(this); } }
    public class PhoneCallTask { public string PhoneNumber { get; set; } public string DisplayName { get; set; } public void Show() { TaskHost.Show(this); } }
    public class SmsComposeTask { public string To { get; set; } public string Body { get; set; } public void Show() { TaskHost.Show(this); } }
    public class EmailComposeTask { public string To { get; set; } public string Subject { get; set; } public string Body { get; set; } public void Show() { TaskHost.Show(this); } }
    public class ShareLinkTask { public Uri LinkUri { get; set; } public string Title { get; set; } public string Message { get; set; } public void Show() { TaskHost.Show(this); } }
    public class ShareStatusTask { public string Status { get; set; } public void Show() { TaskHost.Show(this); } }
}
