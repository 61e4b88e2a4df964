/*
 * Static helpers shared across the app's pages. They cover device and install identity (UUID,
 * channel, screen size) used by a statistics ping, push-channel and live-tile registration, the
 * background wallpaper task, popups and toasts, review prompts, visual-tree searches and
 * isolated-storage files. Persistent values go through SettingHelper under string keys such as
 * "UUID", "Channel", REVIEW_TIPS, "user_count", "ToastSwitch", "timeType" and "LevelTime".
 * App.Current.ApiRoot supplies the server endpoints, so the network helpers need it loaded first.
 * Pages pass data to one another by storing values with App.Current.Put and then navigating under
 * /pages through NaviToPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using Coding4Fun.Toolkit.Controls;
using DorreTor.api;
using DorreTor.ctrls;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.oauth;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace DorreTor.module
{
    /// <summary>
    /// Every member is static, so callers use the class name, and the private fields below hold
    /// state shared by the whole process.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Settings key for the review-prompt counter, whose sign carries its state: a positive
        /// value counts ReviewTipsCount calls, a negative multiple of five means a prompt is due,
        /// and zero means prompts are off.
        /// </summary>
        private const string REVIEW_TIPS = "ReviewTips";
        /// <summary>
        /// The single ShareData instance that RequestLove fills and binds, so every grid passed to
        /// RequestLove shows the same object.
        /// </summary>
        public static ShareData data = new ShareData();
        /// <summary>
        /// Popup most recently opened by ShowMsg or ShowLoginTips; each call replaces it.
        /// </summary>
        public static Popup popup;
        /// <summary>
        /// Number of statistics retries started by HttpBack; it is never reset during the process.
        /// </summary>
        private static int i = 0;
        /// <summary>
        /// Captures the digits after "tid=", ignoring case. It also matches inside "ctid=", so
        /// "/pages/List.xaml?ctid=12" yields 12.
        /// </summary>
        private static Regex regex = new Regex(@"tid=(\d+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Falls back to 480x800 when reading the host content's actual size throws. Values are
        /// truncated to int, so a width of 480.6 becomes 480.
        /// </summary>
        public static Size GetDisplaySize()
        {
            var width = 480;
            var height = 800;
            try
            {
                width = (int)System.Windows.Application.Current.Host.Content.ActualWidth;
                height = (int)System.Windows.Application.Current.Host.Content.ActualHeight;
            }
            catch (Exception e)
            {
            }
            return new Size(width, height);
        }

        /// <summary>
        /// Looks up the browse entry by id and returns its image URL. An unknown id makes
        /// FirstOrDefault return null and the .image access throw; GetUrl, by contrast, catches
        /// that case.
        /// </summary>
        public static string BackImgUrl(string id)
        {
            var str = App.Current.ApiRoot.browse.FirstOrDefault(a => a.id == id).image;
            if (str == null) return null;
            return str;
        }

        /// <summary>
        /// 获取机器码
        /// </summary>
        /// <returns>机器码 MD5值</returns>
        public static string GetUUID()
        {
            // The id is cached in the "UUID" setting after the first call, so later calls return
            // the same value without reading device properties.
            var UUID = SettingHelper.GetValueOrDefault("UUID","");
            if(string.IsNullOrWhiteSpace(UUID)){
                var deviceUniqueId = DeviceExtendedProperties.GetValue("DeviceUniqueId");
                if (deviceUniqueId != null)
                {
                    try
                    {
                        // Turns the device id bytes into lowercase hex with no separators: bytes
                        // 0xAB, 0x01 give "AB-01" and then "ab01". If the value is not a byte
                        // array, ToString throws, and the exception is swallowed.
                        UUID = BitConverter.ToString(deviceUniqueId as byte[]).Replace("-", "").ToLower();
                    }
                    catch { }
                }
                if (string.IsNullOrWhiteSpace(UUID))
                {
                    // Falls back to a random GUID written as 32 lowercase hex digits when no
                    // device id could be read.
                    UUID = Guid.NewGuid().ToString().Replace("-", "").ToLower();
                }
                SettingHelper.AddOrUpdateValue("UUID", UUID);
                // Storing a newly generated id also sets the review counter to 1, which starts the
                // cycle that ReviewTipsCount advances.
                SettingHelper.AddOrUpdateValue(REVIEW_TIPS,1);
            }
            return UUID;
        }

        /// <summary>
        /// Reading this property has a side effect. A stored negative multiple of five returns true
        /// once and stores its absolute value plus one, which restarts the count. For example,
        /// ReviewTipsCount turns 5 into -5; the next read returns true and stores 6; later calls
        /// climb to 10, which becomes -10, and the next read stores 11. A stored zero or positive
        /// value reads false.
        /// </summary>
        public static bool ReviewTips
        {
            get
            {
                var count = SettingHelper.GetValueOrDefault(REVIEW_TIPS, 0);
                if (count < 0)
                {
                    if (count%5 == 0)
                    {
                        SettingHelper.AddOrUpdateValue(REVIEW_TIPS,Math.Abs(count) + 1);
                        return true;
                    }
                    return false;
                }
                return false;
            }
            set
            {
                // Only false has any effect. Storing 0 ends the cycle for good, because
                // ReviewTipsCount ignores counts that are not positive and the getter then reads
                // false. Setting true is ignored.
                if (!value)
                {
                    SettingHelper.AddOrUpdateValue(REVIEW_TIPS,0);
                }
            }
        }

        /// <summary>
        /// Adds one to a positive counter. At a multiple of five it negates the counter instead,
        /// marking a prompt as due: 4 becomes 5, then 5 becomes -5. Zero or negative values are
        /// left alone, so a due prompt stays due until ReviewTips is read.
        /// </summary>
        public static void ReviewTipsCount()
        {
            var count = SettingHelper.GetValueOrDefault(REVIEW_TIPS, 0);
            if (count > 0)
            {
                if (count%5 == 0)
                {
                    SettingHelper.AddOrUpdateValue(REVIEW_TIPS,-count);
                    return;
                }
                SettingHelper.AddOrUpdateValue(REVIEW_TIPS, count+1);
            }
        }

        /// <summary>
        /// Compares the channel with the same literal that GetChannel stores by default when it
        /// reads no channel.txt content.
        /// </summary>
        public static bool IsMarketVersion()
        {
            return "20001" == GetChannel();
        }

        /// <summary>
        /// Resolves the distribution channel once and caches it in the "Channel" setting; later
        /// calls return the cached value directly.
        /// </summary>
        public static string GetChannel()
        {
            var channel = SettingHelper.GetValueOrDefault("Channel","");
            if (!string.IsNullOrWhiteSpace(channel))
            {
                return channel;
            }
            channel = "20001";
            try
            {
                // Reads the whole packaged channel.txt resource and trims it. If the resource is
                // absent or reading throws, the default assigned just above is kept.
                var stream = Application.GetResourceStream(new Uri("channel.txt", UriKind.Relative));
                if(stream != null)
                using (var reader = new StreamReader(stream.Stream))
                {
                    channel = reader.ReadToEnd().Trim();
                }
            }
            catch { }
            // Empty or whitespace content is stored as well, but the next call treats it as
            // missing and reads the resource again.
            SettingHelper.AddOrUpdateValue("Channel",channel);
            return channel;
        }

        /// <summary>
        /// Callback for the statistics request. A null response counts as a failure and starts
        /// another RequestAnalyze. Because i is static and never reset, there are at most ten
        /// retries for the life of the process.
        /// </summary>
        private static void HttpBack(HttpWebRequest request,string response, object[] args)
        {
            if (i < 10&& response == null)
            {
                RequestAnalyze();
                i++;
            }
        }
        /// <summary>
        /// Counts the home feed's page requests in the setting "request_count".
        /// </summary>
        public static void RequestClick()
        {
            SettingHelper.AddOrUpdateValue("request_count", SettingHelper.GetValueOrDefault("request_count", 0) + 1);
        }

        /// <summary>
        /// Builds the statistics URL from ApiStart.stat plus app and device query parameters and
        /// sends it with HttpBack as the callback. It does nothing until ApiStart and its stat URL
        /// are loaded.
        /// </summary>
        public static void RequestAnalyze()
        {
            if (App.Current.ApiStart != null && App.Current.ApiStart.stat != null)
            {
                var url = App.Current.ApiStart.stat;

                // Adds "&" when the stat URL already has a query, so ".../s?a=1" becomes
                // ".../s?a=1&version=..."; otherwise it starts a query with "?".
                if (url.IndexOf("?") >= 0)
                {
                    url += "&";
                }
                else
                {
                    url += "?";
                }
                url += "version=" + App.version;
                url += "&version_code=" + App.versionCode;
                url += "&client_id=" + App.clientId;
                // Only platform, brand, model and manufacturer are escaped; the other values are
                // appended as they are.
                url += "&platform=" + System.Uri.EscapeDataString(App.platform);
                url += "&uuid=" + GetUUID();
                url += "&channel=" + GetChannel();
                url += "&brand=" + System.Uri.EscapeDataString(DeviceStatus.DeviceManufacturer);
                url += "&model=" + System.Uri.EscapeDataString(DeviceStatus.DeviceName);
                url += "&manufacturer=" + System.Uri.EscapeDataString(DeviceStatus.DeviceManufacturer);
                url += "&os=" + App.os;
                // Uses the runtime's OSVersion, for example 8.0.10211.0.
                url += "&os_version=" + Environment.OSVersion.Version;
                url += "&os_apilevel=0";
                var size = GetDisplaySize();
                url += "&screen_width=" + (int)size.Width;
                url += "&screen_height=" + (int)size.Height;
                // The imei parameter is always sent empty.
                url += "&imei=";
                HttpHelper.Request(url,HttpBack);
            }
        }

        /// <summary>
        /// Removes every back-stack entry except the oldest, then goes back to that one. With 3
        /// entries, --count gives 2 and then 1 (two removals), stops at 0, and GoBack returns to
        /// the last remaining entry. With 1 entry nothing is removed and GoBack still runs. With 0
        /// entries, CanGoBack is false and nothing happens.
        /// </summary>
        public static void GoHome(NavigationService service)
        {
            int count = service.BackStack.Count();
            while ((--count) > 0)
            {
                service.RemoveBackEntry();
            }
            if (service.CanGoBack)
                service.GoBack();
        }

        /// <summary>
        /// Checks max before min, so when min is greater than max, values above max give max and
        /// every other value gives min. The int overload below behaves the same way.
        /// </summary>
        public static double clamp(double value, double min, double max)
        {
            if (value > max)
                return max;
            if (value < min)
                return min;
            return value;
        }

        public static int clamp(int value, int min, int max)
        {
            if (value > max)
                return max;
            if (value < min)
                return min;
            return value;
        }

        public static bool IsDarkTheme
        {
            get
            {
                // Reads the phone theme resource PhoneDarkThemeVisibility; Visible means the dark
                // theme is active.
                return ((Visibility)System.Windows.Application.Current.Resources["PhoneDarkThemeVisibility"]) == Visibility.Visible;
            }
        }

        public static System.Windows.Media.Color hsvToRgb(double h, double s, double v)
        {
            // Adapted for pseudocode from http://en.wikipedia.org/wiki/HSV_color_space#Conversion_from_HSV_to_RGB
            // Arguments given h = [0, 360] and s, v = [0, 100]. Returns an RGB color containing r, g, b = [0, 255].
            h = Math.Max(0, Math.Min(360, h)); s = Math.Max(0, Math.Min(100, s)); v = Math.Max(0, Math.Min(100, v));

            double r, g, b;

            s /= 100; v /= 100;

            // Zero saturation gives a gray, with all three channels equal to v. For v=50, 127.5
            // rounds to even, giving 128 for r, g and b.
            if (s == 0)
            {
                r = v;
                g = v;
                b = v;
                return Color.FromArgb(0xFF, (byte)Math.Round(r * 255), (byte)Math.Round(g * 255), (byte)Math.Round(b * 255));
            }

            // Splits the hue into a 60-degree sector i and the fraction f inside it: h=90 gives
            // 1.5, so i=1 and f=0.5.
            h /= 60;
            double i = Math.Floor(h);
            double f = h - i;
            // p is the lowest channel value for the sector, q the falling one and t the rising
            // one. With s=1, v=1 and f=0.5, p=0, q=0.5 and t=0.5.
            double p = v * (1 - s);
            double q = v * (1 - s * f);
            double t = v * (1 - s * (1 - f));

            // Each sector assigns v, p, q and t to r, g and b. For h=120 (i=2, f=0), r=p=0, g=v=1
            // and b=t=0, which is pure green. Sector 5 falls through to default.
            switch ((int)i)
            {
                case 0:
                    r = v;
                    g = t;
                    b = p;
                    break;

                case 1:
                    r = q;
                    g = v;
                    b = p;
                    break;

                case 2:
                    r = p;
                    g = v;
                    b = t;
                    break;

                case 3:
                    r = p;
                    g = q;
                    b = v;
                    break;

                case 4:
                    r = t;
                    g = p;
                    b = v;
                    break;

                default:
                    r = v;
                    g = p;
                    b = q;
                    break;
            }
            return Color.FromArgb(0xFF, (byte)Math.Round(r * 255), (byte)Math.Round(g * 255), (byte)Math.Round(b * 255));
        }

        /// <summary>
        /// Replaces the English placeholder texts on app bar buttons and menu items with localized
        /// AppResource strings; any other text is left unchanged. Because it matches on the current
        /// text, a second call changes nothing unless a localized string happens to equal a key. A
        /// null bar is ignored.
        /// </summary>
        public static void LoaclizedApplicationBar(IApplicationBar bar)
        {
            if (bar != null)
            {
                foreach (ApplicationBarIconButton btn in bar.Buttons)
                {
                    switch(btn.Text){
                        case "home":btn.Text=AppResource.BarHome;
                            break;
                        case "colors":btn.Text=AppResource.BarColors;
                            break;
                        case "reflash":btn.Text=AppResource.BarReflash;
                            break;
                        case "retry":btn.Text=AppResource.BarRetry;
                            break;
                        case "send":btn.Text=AppResource.BarSend;
                            break;
                        case "subscribe":btn.Text=AppResource.BarSubscribe;
                            break;
                        case "view":btn.Text=AppResource.BarView;
                            break;
                        case "share":btn.Text = AppResource.OauthShare;
                            break;
                        case "love":btn.Text = AppResource.BarLove;
                            break;
                        case "help":btn.Text = AppResource.OauthHelp;
                            break;
                        case "sync":btn.Text = AppResource.BarSync;
                            break;
                        case "download": btn.Text = AppResource.BarDownload; 
                            break;
                        case "feedback":btn.Text = AppResource.MainFeedback;
                            break;
                        case "over":btn.Text = AppResource.BarFinaish;
                            break;
                        case "top": btn.Text = AppResource.BarTop;
                            break;
                        case "back":btn.Text = AppResource.BarBack;
                            break;
                        case "more":btn.Text = AppResource.MainEtc;
                            break;
                    }
                }
                // Menu keys map separately from button keys: "share" uses MenuShare here but
                // OauthShare on a button.
                foreach (ApplicationBarMenuItem menu in bar.MenuItems)
                {
                    switch(menu.Text){
                        case "info": menu.Text = AppResource.BarInfo;
                            break;
                        case "share": menu.Text = AppResource.MenuShare;
                            break;
                        case "skydrive": menu.Text = AppResource.DetailUploadToSkydrive;
                            break;
                        case "home": menu.Text = AppResource.BarHome;
                            break;
                        case "lockscreen": menu.Text = AppResource.SetLockScreen;
                            break;
                        case "more": menu.Text = AppResource.MainEtc;
                            break;
                        case "puzzle": menu.Text = AppResource.Puzzle;
                            break;
                        case "silderauto": menu.Text = AppResource.SilderAuto;
                            break;
                        case "filter": menu.Text = AppResource.FilterDiy;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the third app bar button (index 2) between cancel-love and love, text and icon
        /// together, based on item.user.love.status. The bar must have at least three buttons. A
        /// null item leaves the bar untouched.
        /// </summary>
        public static void ChangeBarImg(IApplicationBar btn, ApiItem item)
        {
            if (item == null) return;
            var iconBtn = btn.Buttons[2] as ApplicationBarIconButton;
            if (item.user.love.status)
            {
                iconBtn.Text = AppResource.Cancel;
                iconBtn.IconUri = new Uri("/icon/love_cancel.png", UriKind.Relative);
            }
            else
            {
                iconBtn.Text = AppResource.BarLove;
                iconBtn.IconUri = new Uri("/icon/love.png", UriKind.Relative);
            }
            btn = null;
            item = null;
        }


        /// <summary>
        /// Pins a secondary tile for the category id found in url, unless a tile for the same List
        /// page already exists. Tile content comes from the server's tile API when it returns
        /// exactly one entry. Otherwise it uses a local image, count 0 and the given title. A url
        /// without a positive tid does nothing.
        /// </summary>
        public static void CreateTile(string url, string title)
        {
            int tid = 0;
            if (regex.IsMatch(url))
            {
                // For "...?tid=12", Groups[1] is "12" and tid becomes 12.
                tid = int.Parse(regex.Match(url).Groups[1].Value);
            }
            if (tid > 0)
            {
                // This navigation uri also serves as the key for finding an existing tile, so tid
                // 12 pins /pages/List.xaml?ctid=12.
                var uri = new Uri(string.Format("/pages/List.xaml?ctid={0}", tid), UriKind.Relative);
                // Subscribing happens before the existing-tile check, so trying to pin an already
                // pinned category still re-registers it with the push service.
                Subscribe(tid, uri);
                var shell = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString() == uri.ToString());
                if (shell == null)
                {
                    // Logs an analytics event with the title and records the tile through
                    // LoveDataContext.SetTile before the network reply arrives.
                    UmengSDK.UmengAnalytics.onEvent("108", title);
                    LoveDataContext.SetTile(tid, url, title);
                    var tiledata = new StandardTileData()
                                       {
                                           BackgroundImage = new Uri("/icon/tile_image.png", UriKind.Relative),
                                           Count = 0,
                                           Title = title
                                       };
                    // The ctid field holds the id wrapped in a one-element array encoded by
                    // JsonTryParse, whereas PostSubscription and CheckTile send plain ids.
                    var id = JsonTryParse.Encode(new int[] { tid });
                    var dic = new Dictionary<string, string> { { "ctid", id } };
                    var http = new HttpPost();
                    http.BackJson += json =>
                        {
                            var data = JsonTryParse.Parse<List<ApiTileData>>(json);
                            if (data != null && data.Count == 1)
                            {
                                ShellTile.Create(uri, data[0].data);
                                // LevelTime records when a tile built by the server was created;
                                // UpdateSecondTile resets it to DateTime.MinValue.
                                SettingHelper.AddOrUpdateValue("LevelTime", DateTime.Now);
                            }
                            else
                            {
                                // A null reply, or a reply with any count other than one, falls
                                // back to the local tile data.
                                ShellTile.Create(uri,tiledata);
                            }
                           
                        };
                    http.PostUrl(App.Current.ApiRoot.mpns.api.tile,dic);

                }
                else
                {
                    MessageBox.Show(AppResource.TileExists);
                }
            }
        }

        /// <summary>
        /// Registers the tile for category tid with the push channel's uri.
        /// </summary>
        static void PostSubscription(int tid, Uri channelUri, Uri uri)
        {
            var http = new HttpPost();
            var dic = new Dictionary<string, string>();
            dic.Add("ctid", tid.ToString());
            dic.Add("url", channelUri.ToString());
            dic.Add("tile", uri.ToString());
            // Sends ctid, the channel uri and the tile's navigation uri to the mpns endpoint
            // through PostUrl2, without a reply handler.
            http.PostUrl2(App.Current.ApiRoot.mpns.api.mpns, dic);
        }

        /// <summary>
        /// The channel name is shared with CheckTile, so both work on the same push channel. An
        /// existing channel with a uri registers at once with it. A new channel, or one whose uri
        /// has not arrived yet, registers only when its uri arrives in ChannelUriUpdated.
        /// </summary>
        public static void Subscribe(int tid, Uri uri)
        {
            var channel = HttpNotificationChannel.Find("www.selrovio.com");
            if (channel != null)
            {
                if (channel.ChannelUri == null)
                {
                    // This handler is never detached, so every later uri update on this channel
                    // object posts the subscription again.
                    channel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>((s, e) =>
                    {
                        PostSubscription(tid, e.ChannelUri, uri);
                    });
                    return;
                }
                PostSubscription(tid, channel.ChannelUri, uri);
                return;
            }
            channel = new HttpNotificationChannel("www.selrovio.com");
            channel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>((s, e) =>
            {
                PostSubscription(tid, e.ChannelUri, uri);
            });
            // Open raises ChannelUriUpdated, so the handler above must be attached before this
            // call to receive the first uri.
            channel.Open();
            var uris = new Collection<Uri>();
            // Binding shell tiles with the server-listed hosts lets pushed tile updates load
            // remote images from those hosts.
            foreach (var url in App.Current.ApiRoot.mpns.tile)
            {
                uris.Add(new Uri(url, UriKind.Absolute));
            }
            channel.BindToShellTile(uris);
            // Toast binding follows the "ToastSwitch" setting, which defaults to on.
            if (SettingHelper.GetValueOrDefault("ToastSwitch", true))
            {
                channel.BindToShellToast();
            }

        }

        /// <summary>
        /// When ApiRoot.filter is set, reports every pinned category tile, along with the push
        /// channel uri and the toast setting, to the server's tile endpoint. Local tile records are
        /// first pruned to the same ids. Any exception from the steps inside is swallowed.
        /// </summary>
        public static void CheckTile()
        {
            if (App.Current.ApiRoot.filter)
            {
                try
                {
                    var regex = new Regex(@"tid=(\d+)", RegexOptions.IgnoreCase);
                    var tiles = new Dictionary<int, string>();
                    foreach (var shell in ShellTile.ActiveTiles)
                    {
                        // Matching uses the unescaped uri, but the stored value is the uri as it
                        // stands; /pages/List.xaml?ctid=12 is stored under key 12.
                        var url = Uri.UnescapeDataString(shell.NavigationUri.ToString());
                        if (regex.IsMatch(url))
                        {
                            var tid = int.Parse(regex.Match(url).Groups[1].Value);
                            // Two tiles with the same id make Add throw; the outer catch swallows
                            // it, which ends the whole check before anything is posted.
                            tiles.Add(tid, shell.NavigationUri.ToString());
                        }
                    }
                    // Passes the ids of the tiles that are still pinned to
                    // LoveDataContext.ClearTile.
                    LoveDataContext.ClearTile(tiles.Keys.ToList());
                    var channel = HttpNotificationChannel.Find("www.selrovio.com");
                    if (channel != null)
                    {
                        if (channel.ChannelUri != null)
                        {
                            var http = new HttpPost();
                            // Each tile becomes a form field "tiles[id]" holding its navigation
                            // uri, such as tiles[12]=/pages/List.xaml?ctid=12. The "url" and
                            // "toast" ("1" or "0") fields are added beside them.
                            var dic = tiles.ToDictionary(k => string.Format("tiles[{0}]", k.Key), v => v.Value);
                            dic.Add("url", channel.ChannelUri.ToString());
                            var toast = SettingHelper.GetValueOrDefault("ToastSwitch", true);
                            dic.Add("toast", toast ? "1" : "0");
                            http.PostUrl2(App.Current.ApiRoot.mpns.api.tile, dic);
                        }
                        else
                        {
                            // A channel found without a uri is closed rather than waited on, so a
                            // later call here or in Subscribe opens a fresh one.
                            channel.Close();
                        }
                    }
                    else
                    {
                        channel = new HttpNotificationChannel("www.selrovio.com");
                        // The post waits for the new channel's uri. The closure captures the tiles
                        // dictionary, so the ids collected above are the ones sent.
                        channel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>((s, e) =>
                        {
                            var http = new HttpPost();
                            var dic = tiles.ToDictionary(k => string.Format("tiles[{0}]", k.Key), v => v.Value);
                            dic.Add("url", e.ChannelUri.ToString());
                            var toast = SettingHelper.GetValueOrDefault("ToastSwitch", true);
                            dic.Add("toast", toast ? "1" : "0");
                            http.PostUrl2(App.Current.ApiRoot.mpns.api.tile, dic);
                        });
                        // Channel errors are received and ignored.
                        channel.ErrorOccurred +=new EventHandler<NotificationChannelErrorEventArgs>((s,e)=>{
                            
                        });
                        channel.Open();
                        var uris = new Collection<Uri>();
                        foreach (var url in App.Current.ApiRoot.mpns.tile)
                        {
                            uris.Add(new Uri(url, UriKind.Absolute));
                        }
                        // When the server lists no hosts, tiles are bound without any remote-image
                        // hosts.
                        if (uris.Count > 0)
                        {
                            channel.BindToShellTile(uris);
                        }
                        else
                        {
                            channel.BindToShellTile();
                        }
                        if (SettingHelper.GetValueOrDefault("ToastSwitch", true))
                        {
                            channel.BindToShellToast();
                        }
                    }
                }
                catch {}
            }

        }

        /// <summary>
        /// Shows a MessagePrompt with no action buttons, a black background at alpha 0x70 and font
        /// size 48. It returns the prompt so the caller can Hide it later. A null context leaves
        /// DataContext unset.
        /// </summary>
        public static MessagePrompt Popup(string title, object body, object context)
        {
            var colorPrompt = new MessagePrompt();
            colorPrompt.Body = body;
            colorPrompt.Title = title;
            if (context != null)
            {
                colorPrompt.DataContext = context;
            }
            colorPrompt.ActionPopUpButtons.Clear();
            colorPrompt.Background = new SolidColorBrush(Color.FromArgb(0x70, 0, 0, 0));
            colorPrompt.FontSize = 48;
            colorPrompt.Show();
            return colorPrompt;
        }


        /// <summary>
        /// Breadth-first search below root that returns the nearest descendant of type T, or null
        /// if none matches. Within a level, children are checked from last to first, and root
        /// itself is never tested.
        /// </summary>
        public static T FindChildOfType<T>(DependencyObject root) where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// 自定义弹出框
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="msgText"></param>
        public static CustomMessageBox MsgBoxShow(string caption, string leftContent, string rightContent, string msgText)
        {
            SystemTray.Opacity = 0.99;

            CustomMessageBox MsgBox = new CustomMessageBox();
            // Button contents and text come from the arguments. The box is shown at once and
            // returned so the caller can handle its result.
            MsgBox.Message = (@msgText).ToString();
            MsgBox.Caption = caption;
            MsgBox.LeftButtonContent = @leftContent;
            MsgBox.RightButtonContent = @rightContent;
            MsgBox.Show();


            return MsgBox;
        }

        #region 浏览分类获取url

        /// <summary>
        /// Returns the browse entry's api URL, or null when the id is unknown or ApiRoot is not
        /// loaded, because the resulting exception is caught.
        /// </summary>
        public static string GetUrl(string id)
        {
            try
            {
                var item = App.Current.ApiRoot.browse.FirstOrDefault(a => a.id == id);
                return item.api;
            }
            catch { }
            return null;
        }

        #endregion

        /// <summary>
        /// Goes through the dispatcher, so it can be called from any thread; the popup opens after
        /// the current dispatcher work. Only second[0] is used, as the display time in seconds, and
        /// without it the message stays 3 seconds. Tapping the message hides it early and stops the
        /// timer.
        /// </summary>
        public static void ShowMsg(string msg, params double[] second)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                popup = new Popup();

                MsgControl mc = new MsgControl();

                mc.txtMsg.Text = msg;
                popup.Child = mc;


                popup.Opened += new EventHandler((s1, e1) =>
                {
                    DispatcherTimer timer = new DispatcherTimer();
                    if (second.Length == 0)
                        timer.Interval = TimeSpan.FromSeconds(3);
                    else
                        if (second.Length != 0)
                            timer.Interval = TimeSpan.FromSeconds(second[0]);
                    timer.Tick += new EventHandler((s2, e2) =>
                    {
                        timer.Stop();
                        // Hides the popup taken from the event sender, so a later ShowMsg that
                        // replaces the static popup does not affect this one.
                        mc.HidMsg(s1 as Popup);
                    });
                    timer.Start();
                    mc.tagGrid.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>((s2, e2) =>
                    {
                        try
                        {
                            timer.Stop();
                            mc.HidMsg(s1 as Popup);
                        }
                        catch { }
                    });
                });
                popup.IsOpen = true;
            });

        }

        /// <summary>
        /// Works like the overload above, except that colors paints the message background.
        /// </summary>
        public static void ShowMsg(string msg, Color colors, params double[] second)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                popup = new Popup();

                MsgControl mc = new MsgControl();
                mc.Background = new SolidColorBrush(colors);
                mc.txtMsg.Text = msg;
                popup.Child = mc;

                popup.Opened += new EventHandler((s1, e1) =>
                {
                    DispatcherTimer timer = new DispatcherTimer();
                    if (second.Length == 0)
                        timer.Interval = TimeSpan.FromSeconds(3);
                    else
                        if (second.Length != 0)
                            timer.Interval = TimeSpan.FromSeconds(second[0]);
                    timer.Tick += new EventHandler((s2, e2) =>
                    {
                        timer.Stop();
                        mc.HidMsg(s1 as Popup);
                    });
                    timer.Start();

                    mc.tagGrid.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>((s2, e2) =>
                    {
                        try
                        {
                            timer.Stop();
                            mc.HidMsg(s1 as Popup);
                        }
                        catch { }
                    });
                });
                popup.IsOpen = true;
            });

        }


        #region
        /// <summary>
        /// With "del", deletes the "jsondata" file if it exists. Any other string replaces the
        /// file's content with its UTF-8 bytes, so the literal text "del" can never be stored.
        /// </summary>
        public static void HandleUserData(string ctr)
        {
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            if (ctr == "del")
            {
                if (iso.FileExists("jsondata")) iso.DeleteFile("jsondata");
                return;
            }
            using (var stream = new IsolatedStorageFileStream("jsondata", System.IO.FileMode.Create, iso))
            {
                var str = Encoding.UTF8.GetBytes(ctr);
                stream.Write(str, 0, str.Length);
            }
        }
        /// <summary>
        /// Stores or loads the single "img" file. If str[0] is "save", b is written over the file;
        /// if it is "get", the method returns a BitmapImage read from the file, or null when the
        /// file is missing or unreadable. str must hold at least one element, and b is unused on
        /// "get".
        /// </summary>
        public static BitmapImage HandleUserData(byte[] b, params string[] str)
        {
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            if (str[0] == "save")
            {
                using (var stream = new IsolatedStorageFileStream("img", System.IO.FileMode.Create, iso))
                {
                    stream.Write(b, 0, b.Length);
                }
            }
            else if (str[0] == "get")
            {
                if (iso.FileExists("img"))
                {
                    try
                    {
                        using (var stream = new IsolatedStorageFileStream("img", System.IO.FileMode.Open, iso))
                        {
                            var image = new BitmapImage();
                            image.SetSource(stream);
                            return image;
                        }
                    }
                    catch { }
                }
                else
                {
                    return null;
                }
            }

            iso.Dispose();
            return null;
        }
        #endregion

        /// <summary>
        /// Slides the grid up 20 pixels on each 5 ms tick and closes the popup when the top margin
        /// reaches -180. That happens on the ninth tick (-20, -40, ... -180).
        /// </summary>
        public static void Hiddle(Popup popup, Grid cc)
        {
            int num = 0;

            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(5);
            timer.Tick += new EventHandler((s1, e1) =>
            {
                num -= 20;
                cc.Margin = new Thickness(0, num, 0, 0);
                if (num == -180)
                {
                    timer.Stop();
                    popup.IsOpen = false;
                }
            });
            timer.Start();

        }

        /// <summary>
        /// Binds the shared data to grid with the signed-in user's profile and counters. When no
        /// user is signed in, the grid is only cleared.
        /// </summary>
        public static void RequestLove(Grid grid)
        {
            // Clearing first makes the binding refresh when the same data object is assigned again
            // at the end.
            grid.DataContext = null;
            var nullImg = new List<String>();
            if (App.Current.oAuth.available())
            {
                data.face = App.Current.oAuth.oAuth.face;
                data.name = App.Current.oAuth.oAuth.name;
                // is_vip is a bool, so the path becomes /icon/vip_True.png or /icon/vip_False.png.
                data.vip_img = "/icon/vip_" + App.Current.oAuth.oAuth.is_vip + ".png";

                if (App.Current.oAuth.oAuth.is_vip)
                {
                    data.deadTime = string.Format("会员到期时间：{0}",App.Current.oAuth.oAuth.vip_info.deadline);
                    data.vipTips = data.deadTime;
                }
                else
                {
                    data.vipTips = "您当前还不是VIP用户";
                }
                data.Count = data.Count;
                data.Lumit = data.Lumit;
                data.imgList.Clear();
                // Connected accounts get their colored icon and come first; unconnected ones get
                // the _off icon and are appended after them. Source a with a token and source b
                // without one give oauth_a.png, then oauth_b_off.png.
                foreach (UserOAuth oauth in App.Current.oAuth.oAuth.oauth)
                {
                    if (!string.IsNullOrEmpty(oauth.access_token))
                    {
                        data.imgList.Add("/icon/oauth/oauth_" + oauth.source + ".png");
                    }
                    else
                    {
                        nullImg.Add("/icon/oauth/oauth_" + oauth.source + "_off.png");
                    }
                }
                data.imgList.AddRange(nullImg);
                // The five entries are created only once, in a fixed order that the callback below
                // writes by index, so that order must stay in step with it.
                if (data.lovedList.Count == 0)
                {
                    data.lovedList.Add(new Loved() { Count = "0/0", Title = AppResource.BarLove });
                    data.lovedList.Add(new Loved() { Count = "0", Title = AppResource.BarDownload });
                    data.lovedList.Add(new Loved() { Count = "0", Title = AppResource.EtcShare });
                    data.lovedList.Add(new Loved() { Count = "0", Title = AppResource.Puzzle });
                    data.lovedList.Add(new Loved() { Count = "0", Title = "上传" });
                }
                // Updates happen on the dispatcher because data drives bound UI. A null request or
                // an unparsable response keeps the earlier counts.
                HttpHelper.Request(App.Current.ApiRoot.user.counter, (request, response, args) =>
                {
                    try
                    {
                        if (request != null)
                        {
                            var item = JsonTryParse.Parse<ApiLove>(response);
                            if (item != null)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        // Love shows the count over toplimit, such as 3/50.
                                        data.lovedList[0].Count = item.loved.count+"/"+item.loved.toplimit;
                                        data.lovedList[1].Count = item.download.count.ToString();
                                        data.lovedList[2].Count = item.share.count.ToString();
                                        data.lovedList[3].Count = item.puzzle.count.ToString();
                                        data.lovedList[4].Count = item.upload.count.ToString();
                                        data.Count = item.loved.count;
                                        data.Lumit = item.loved.limit.ToString();
                                        data.colName = item.loved.colName;
                                    });
                            }
                        }
                    }
                    catch { }
                });
                // Bound before the counter request answers, so zeros or earlier counts show until
                // the callback fills them in.
                grid.DataContext = data;
            }
        }

        /// <summary>
        /// Serializes items with DataContractJsonSerializer into path in isolated storage,
        /// replacing any existing file. Null items write nothing, and any failure is swallowed.
        /// </summary>
        public static void Write<T>(string path, T items)
        {
            try
            {
                if (items != null)
                {
                    var iso = IsolatedStorageFile.GetUserStoreForApplication();
                    using (var stream = new IsolatedStorageFileStream(path, System.IO.FileMode.Create, iso))
                    {
                        var json = new DataContractJsonSerializer(typeof(T));
                        json.WriteObject(stream, items);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 左右滑动跳转页面的操作
        /// </summary>
        /// <param name="list"></param>
        /// <param name="item"></param>
        public static void NaviSilderViewPage(IList<ApiItem> list, ApiItem item, string url)
        {
            // Passes the list, the selected item, its index and the next-page url to DetailPage
            // through App.Current.Put. An empty list or a null item does nothing. An item not in
            // the list is stored with index -1.
            if (list.Count > 0 && item != null)
            {
                App.Current.Put("next", url);
                App.Current.Put("list", list);
                App.Current.Put("item", item);
                App.Current.Put("Index", list.IndexOf(item));
                NaviToPage("/DetailPage.xaml");
            }
            list = null;
            item = null;
            url = null;
        }

        /// <summary>
        /// Unregisters the periodic wallpaper task unless the device is low-memory; errors are
        /// ignored.
        /// </summary>
        public static void RemoveTask()
        {
            try
            {
                if (!App.Current.IsLowMemory)
                {
                    var task = ScheduledActionService.Find("WP7AutoWallpaper") as PeriodicTask;
                    if (task != null)
                    {
                        ScheduledActionService.Remove("WP7AutoWallpaper");
                    }
                }            
            }
            catch { }
        }

        //检测后台播放是否开启
        public static void CheckPeriodAndToast()
        {
            // Makes sure the periodic wallpaper task exists whenever "timeType" (default 1) is
            // non-zero. If the system rejects a new task as disabled or over the limit, recognized
            // by the exception text, a 6-second message shows. A task that exists but is no longer
            // scheduled is removed, and the same message shows. Low-memory devices only refresh
            // the live tile.
            try
            {
                if (!App.Current.IsLowMemory)
                {
                    if (SettingHelper.GetValueOrDefault("timeType", 1) != 0)
                    {
                        var task = ScheduledActionService.Find("WP7AutoWallpaper") as PeriodicTask;

                        if (task == null)
                        {
                            task = new PeriodicTask("WP7AutoWallpaper")
                            {
                                Description = "爱壁纸HD"
                            };
                            try
                            {
                                ScheduledActionService.Add(task);
                            }
                            catch (InvalidOperationException exception)
                            {
                                if (exception.Message.Contains("BNS Error: The action is disabled"))
                                {
                                    Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                                }
                                if (exception.Message.Contains("BNS Error: The maximum number of ScheduledActions of this type have already been added."))
                                {
                                    Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                                }
                            }
                            catch (SchedulerServiceException) { }
                        }
                        else if (!task.IsScheduled)
                        {
                            ScheduledActionService.Remove("WP7AutoWallpaper");
                            Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                        }
                    }
                }
                else
                {
                    Common.UpdateTitle();
                }
            }
            catch { }
        }

        //设置壁纸之后检测是否开启后台播放
        public static void CheckPeriod()
        {
            // Runs the same checks as CheckPeriodAndToast, but also refreshes the live tile
            // through UpdateTitle before ensuring the task. When timeType is 0 on a normal device,
            // nothing is done.
            try
            {
                if (!App.Current.IsLowMemory)
                {
                    if (SettingHelper.GetValueOrDefault("timeType", 1) != 0)
                    {
                        Common.UpdateTitle();
                        var task = ScheduledActionService.Find("WP7AutoWallpaper") as PeriodicTask;

                        if (task == null)
                        {
                            task = new PeriodicTask("WP7AutoWallpaper")
                            {
                                Description = "爱壁纸HD"
                            };
                            try
                            {
                                ScheduledActionService.Add(task);
                            }
                            catch (InvalidOperationException exception)
                            {
                                if (exception.Message.Contains("BNS Error: The action is disabled"))
                                {
                                    Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                                }
                                if (exception.Message.Contains("BNS Error: The maximum number of ScheduledActions of this type have already been added."))
                                {
                                    Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                                }
                            }
                            catch (SchedulerServiceException) { }
                        }
                        else if (!task.IsScheduled)
                        {
                            ScheduledActionService.Remove("WP7AutoWallpaper");
                            Common.ShowMsg("后台任务被禁止或超出限定数量（系统限制最多六个后台任务可运行），请到『设置』=》『应用程序』=》『后台任务』进行更改设置。", 6);
                        }
                    }
                }
                else
                {
                    Common.UpdateTitle();
                }
            }
            catch { }
        }

        /// <summary>
        /// Downloads tile content from the mpns tile API and applies it to the first active tile,
        /// which is the app's own tile. Nothing happens without a loaded mpns API or without any
        /// active tile.
        /// </summary>
        public static void UpdateTitle()
        {
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.mpns != null && App.Current.ApiRoot.mpns.api != null)
            {
                var tile = ShellTile.ActiveTiles.FirstOrDefault();
                if (tile != null)
                {
                    var wc = new WebClient();
                    string url = string.Empty;
                    if (CheckOSVersion.IsTargetedVersion)
                    {
                        // The tile URL is a format string: its {0} becomes 1 on the targeted OS
                        // version, which reads flip tile JSON, and 0 otherwise, which reads
                        // standard tile JSON.
                        url = string.Format(App.Current.ApiRoot.mpns.api.tile, 1);
                    }
                    else
                    {
                        url = string.Format(App.Current.ApiRoot.mpns.api.tile, 0);
                    }
                    wc.OpenReadAsync(new Uri(url, UriKind.Absolute));
                    wc.OpenReadCompleted += new OpenReadCompletedEventHandler((s1, e1) =>
                    {
                        try
                        {
                            if (e1.Error == null && e1.Result != null)
                            {
                                if (CheckOSVersion.IsTargetedVersion)
                                {
                                    var fileData = JsonTryParse.Parse<FlipTileData>(e1.Result);
                                    // The first update uses the local bigtile image for both wide
                                    // faces and accepts relative image uris.
                                    CheckOSVersion.UpdateFlipTile(
                                        new Uri("/", UriKind.Relative),
                                        new Uri(fileData.SmallBackgroundImage, UriKind.RelativeOrAbsolute),
                                        new Uri(fileData.BackgroundImage, UriKind.RelativeOrAbsolute),
                                        new Uri(fileData.BackBackgroundImage, UriKind.RelativeOrAbsolute),
                                        new Uri("/bigtile.png", UriKind.Relative),
                                        new Uri("/bigtile.png", UriKind.Relative));
                                    // One second later, a second update swaps in the server's wide
                                    // images, this time requiring absolute uris.
                                    var dispatcherTimer = new DispatcherTimer();
                                    dispatcherTimer.Interval = TimeSpan.FromMilliseconds(1000);
                                    dispatcherTimer.Tick += new EventHandler((s2, e2) =>
                                        {
                                            dispatcherTimer.Stop();
                                            CheckOSVersion.UpdateFlipTile(
                                            new Uri("/", UriKind.Relative),
                                            new Uri(fileData.SmallBackgroundImage, UriKind.Absolute),
                                            new Uri(fileData.BackgroundImage, UriKind.Absolute),
                                            new Uri(fileData.BackBackgroundImage, UriKind.Absolute),
                                            new Uri(fileData.WideBackgroundImage, UriKind.Absolute),
                                            new Uri(fileData.WideBackBackgroundImage, UriKind.Absolute));
                                        });
                                    dispatcherTimer.Start();
                                }
                                else
                                {
                                    // Older versions parse a StandardTileData from the same
                                    // response.
                                    var tiledata = JsonTryParse.Parse<StandardTileData>(e1.Result);
                                    tile.Update(tiledata);
                                }
                            }
                        }
                        catch (Exception e) { }
                    });

                    // Runs right after the download starts rather than in its callback, so
                    // secondary tiles are refreshed even if the request fails.
                    Common.UpdateSecondTile();
                }
            }
        }

        /// <summary>
        /// Resets LevelTime to DateTime.MinValue, then runs the scheduled agent's secondary-tile
        /// update directly from the app.
        /// </summary>
        public static void UpdateSecondTile()
        {
            SettingHelper.AddOrUpdateValue("LevelTime", DateTime.MinValue);
            var update = new WP7_ChangeTileSchedule.ScheduledAgent();
            update.UpdateSecondTile(true, false);
        }

        /// <summary>
        /// Looks up an item by number, with result replacing "{id}" in more.number_download. A
        /// non-empty reply opens DetailPage on its first item, with the whole list stored beside
        /// it. An empty or unparsable reply shows the not-found message. A null request shows
        /// nothing.
        /// </summary>
        public static void SearchFromId(string result)
        {
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.more != null && App.Current.ApiRoot.more.number_download != null)
            {
                var url = App.Current.ApiRoot.more.number_download.Replace("{id}", result);
                HttpHelper.Request(url, (request, response, args) =>
                {
                    if (request != null)
                    {
                        var item = JsonTryParse.Parse<ApiList>(response);
                        if (item != null && item.data != null && item.data.Count > 0)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                App.Current.Put("list", item.data);
                                App.Current.Put("Index", 0);
                                App.Current.Put("item", item.data[0]);
                                NaviToPage("/DetailPage.xaml");
                            });
                            return;
                        }

                        ShowMsg(AppResource.SchNotFind);
                    }
                });
            }
        }

        /// <summary>
        /// Releases an Image's bitmap by clearing its UriSource and the Image's Source. An object
        /// that is not an Image, or an Image without a BitmapImage source, is left alone.
        /// </summary>
        public static void UnLoadImg(object obj)
        {
            try
            {
                var image = obj as Image;
                var bitmap = image.Source as BitmapImage;
                if (bitmap == null) return;
                bitmap.UriSource = null;
                image.Source = null;
            }
            catch { }
        }

        /// <summary>
        /// 前wp7 wp8判断
        /// </summary>
        public static bool IsWp8
        {
            get
            {
                // True for any OS version from 8.0 up, for example 8.0.10211.0 or 8.10.
                var vision = new Version(8,0);
                return Environment.OSVersion.Version >= vision;
            }
        }

        /// <summary>
        /// 提示登录
        /// </summary>
        /// <param name="msg"></param>
        public static void ShowLoginTips(string msg,IApplicationBar bar = null)
        {
            // Shows the login prompt in the shared popup, with msg inserted into the LoginUser
            // text, and hides the app bar until a button is pressed. Cancel hides the prompt.
            // Login sets Choose to ExitAndLogin and opens the browser login page with tag=login
            // before closing the popup.
            try{
                popup = new Popup();
                TipsControl tc = new TipsControl();
                tc.txtMsg.Text = string.Format(AppResource.LoginUser, msg);
                tc.btnCalcel.Click += new RoutedEventHandler((s1, e1) =>
                {
                    tc.Hid(popup);
                    if(bar != null)
                        bar.IsVisible = true;
                    tc = null;
                });
                tc.btnLogin.Click += new RoutedEventHandler((s1, e1) =>
                {
                    App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                    NaviToPage("/WebBrowserLogin.xaml?tag=login");
                    if(bar != null)
                        bar.IsVisible = true;
                    popup.IsOpen = false;
                    tc = null;
                    popup = null;
                });
                popup.Child = tc;
                popup.IsOpen = true;
                if(bar != null)
                    bar.IsVisible = false;
            }catch{}
        }

        /// <summary>
        /// True only when a user is signed in and marked as VIP.
        /// </summary>
        public static bool IsVip
        {
            get
            {
                if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// 启动5次弹。
        /// </summary>
        public static void ShowReview()
        {
                // While "IsReview" (default true) holds, a call that finds user_count below 4 only
                // increments it. The call that finds 4 shows the prompt after 500 ms instead,
                // without incrementing, so every later call shows it again until the user picks
                // review or none. Calls one to four store 1 to 4, and the fifth shows the prompt.
                if(SettingHelper.GetValueOrDefault("IsReview",true)){
                if (SettingHelper.GetValueOrDefault("user_count", 0) == 4)
                {
                    var timeExit = new System.Windows.Threading.DispatcherTimer();
                    timeExit.Interval = System.TimeSpan.FromMilliseconds(500);
                    timeExit.Tick += new EventHandler((s1, e1) =>
                    {
                        timeExit.Stop();
                        var btnLove = new ReviewTips();
                        btnLove.Click += delegate(object ss, RoutedEventArgs ee)
                        {
                            // Reads the static colorPrompt, which is assigned when the prompt is
                            // shown below, before any click can happen.
                            Coding4Fun.Toolkit.Controls.MessagePrompt prompt = colorPrompt as Coding4Fun.Toolkit.Controls.MessagePrompt;

                            prompt.Hide();
                            var tag = (string)(ss as Button).Tag;
                            switch (tag)
                            {
                                case ("review"):
                                    // Review ends these launch prompts, logs an analytics event
                                    // and opens the marketplace review page.
                                    SettingHelper.AddOrUpdateValue("IsReview", false);
                                    UmengSDK.UmengAnalytics.onEvent("110", "好评弹框");
                                    MarketplaceReviewTask review = new MarketplaceReviewTask();
                                    review.Show();
                                    break;
                                case ("none"):
                                    SettingHelper.AddOrUpdateValue("IsReview", false);
                                    // None also stores 0 in the review counter, which stops the
                                    // prompts that follow a successful save.
                                    ReviewTips = false;
                                    break;
                            }
                        };
                        colorPrompt = Popup(null,btnLove,null);
                    });
                    timeExit.Start();
                    return;
                }
                        int count = SettingHelper.GetValueOrDefault("user_count", 0);
                        ++count;
                        SettingHelper.AddOrUpdateValue("user_count", count);
                   
                }
        }

        /// <summary>
        /// The prompt opened by ShowReview, kept so that its button handler can hide it.
        /// </summary>
        private static MessagePrompt colorPrompt = null;



        /// <summary>
        /// Depth-first, pre-order search: children are checked first to last, and each child's
        /// subtree is searched before the next sibling. The first match in tree order is returned.
        /// The element passed in is never tested itself.
        /// </summary>
        public static T FindFirstElementInVisualTree<T>(DependencyObject parentElement) where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(parentElement);
            if (count == 0) return null;

            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parentElement, i);

                if (child != null && child is T)
                {
                    return (T)child;
                }

                var result = FindFirstElementInVisualTree<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }


        /// <summary>
        /// Shows a horizontal toast with white text reporting whether a save succeeded. When a
        /// success toast completes, ShowReviewsTips may follow with the review prompt.
        /// </summary>
        public static void ShowSaveMessage(bool succeeded)
        {
            var prompt = new Coding4Fun.Toolkit.Controls.ToastPrompt();
            prompt.Foreground = new SolidColorBrush(Colors.White);

            prompt.TextOrientation = Orientation.Horizontal;
            if (succeeded)
            {
                prompt.Title = AppResource.DetailSucceeded;
                prompt.Message = AppResource.DetailSucceedText;
                prompt.Completed += delegate(object ss, PopUpEventArgs<string, PopUpResult> ee)
                {
                    ShowReviewsTips();
                };
            }
            else
            {
                prompt.Title = AppResource.DetailFailed;
                prompt.Message = AppResource.DetailFailText;
            }
            prompt.Show();
        }


        /// <summary>
        /// Reading ReviewTips uses up a due prompt. Either choice stores 0 in the counter, which
        /// ends the cycle. The local colorPrompt is captured by the click handler and assigned when
        /// the prompt is shown, before any click can occur.
        /// </summary>
        private static void ShowReviewsTips()
        {
            if (ReviewTips)
            {
                Coding4Fun.Toolkit.Controls.MessagePrompt colorPrompt = null;
                var btnLove = new ReviewTips();
                btnLove.Click += delegate(object ss, RoutedEventArgs ee)
                {
                    Coding4Fun.Toolkit.Controls.MessagePrompt prompt = colorPrompt as Coding4Fun.Toolkit.Controls.MessagePrompt;

                    prompt.Hide();
                    var tag = (string)(ss as Button).Tag;
                    switch (tag)
                    {
                        case ("review"):
                            ReviewTips = false;
                            UmengSDK.UmengAnalytics.onEvent("110", "好评弹框");
                            MarketplaceReviewTask review = new MarketplaceReviewTask();
                            review.Show();
                            break;
                        case ("none"):
                            ReviewTips = false;
                            break;
                    }
                };
                colorPrompt = Popup(null, btnLove, null);
            }
        }

        /// <summary>
        /// Builds a DataTemplate with a centered TextBlock showing msg. msg is inserted directly
        /// into the XAML attribute, so it must not contain double quotes, ampersands or '&lt;', or
        /// loading fails.
        /// </summary>
        public static DataTemplate GetTemplate(string msg)
        {
            string xaml = @"<DataTemplate      
            xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""     
            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">  
               <TextBlock Text="""+msg+@""" HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </DataTemplate>";
            return System.Windows.Markup.XamlReader.Load(xaml) as DataTemplate;
        }

        /// <summary>
        /// Paths are relative to /pages, so "/DetailPage.xaml" navigates to /pages/DetailPage.xaml.
        /// </summary>
        public static void NaviToPage(string url){
            App.Current.RootFrame.Navigate(new Uri(string.Format("/pages{0}", url), UriKind.Relative));
        }
    }
}
