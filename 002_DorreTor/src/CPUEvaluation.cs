/*
 * Runs the startup splash page: the constructor paints the splash image and shows either a loading
 * message or rotating tips, and OnNavigatedTo starts both the PrireLor component and the data
 * load. Data loads as a chain through HttpComplate, with args[0] naming the stage. KStart builds
 * the init request, KInit parses ApiInit and requests the root data, and KRoot parses ApiRoot and
 * finishes. LoadingChait can jump straight to the root request when saved settings allow it. The
 * page leaves for MainPage through NavigationGoHome, which waits until both dataFinish (set at
 * KRoot) and sdkFinish (set when PrireLor finishes) are true, unless type is still None at KRoot
 * or the user taps through.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Tasks;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.scroll;
using UmengSDK;
using prirelor;

namespace DorreTor
{
    /// <summary>
    /// Records what PrireLor_Shown reported: One for typ 1, Two for typ 2 or 3, None when nothing
    /// is shown; KRoot navigates at once only while it is None.
    /// </summary>
    public enum WelType
    {
        None,
        One,
        Two
    }

    public partial class Welcome : PhoneApplicationPage
    {
        /* Constraint KStart web url for prepare data.
         *
         */
        const int KStart = 0x1001;

        /// <summary>
        /// Stage tags are passed as args[0] through HttpHelper.Request into HttpComplate: KStart
        /// builds the init URL, KInit handles the init reply and KRoot the root reply.
        /// </summary>
        const int KInit = 0x1002;

        const int KRoot = 0x1003;

        /// <summary>
        /// Index into the '|'-separated tip list; it is advanced before each display, so with 3
        /// tips and a random start of 1 the ticks show 2, 0, 1, and the start tip comes last in the
        /// cycle.
        /// </summary>
        int tipIndex = 0;

        /// <summary>
        /// Display size from Common.GetDisplaySize, set only on a New navigation; both URL builders
        /// truncate it to int and would read a zero size if run before that.
        /// </summary>
        Size disp;

        WelType type = WelType.None;

        /// <summary>
        /// Set true once root data is parsed; it also gates PrireLor_Click, which ignores clicks
        /// until then.
        /// </summary>
        bool dataFinish = false;

        /// <summary>
        /// Set true when PrireLor reports finish or the tap animation completes; NavigationGoHome
        /// needs this and dataFinish together.
        /// </summary>
        bool sdkFinish = false;

        /// <summary>
        /// Rotates tips every second; stopped at the KRoot stage and set to null when the page
        /// leaves the journal.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        public Welcome()
        {
            InitializeComponent();
            type = WelType.None;
            try
            {
                // Paints the bundled splash image as the background; any failure here or below is
                // swallowed by the empty catch, which leaves the page without background or
                // message.
                ImageBrush brush = new ImageBrush();
                BitmapImage bitmap = new BitmapImage();
                StreamResourceInfo info = Application.GetResourceStream(new Uri("SplashScreenImage.jpg", UriKind.Relative));
                bitmap.SetSource(info.Stream);
                brush.ImageSource = bitmap;
                LayoutRoot.Background = brush;

                // The saved status flag is written true only after a root reply whose inverted
                // filter is true; until then a plain loading message is shown instead of tips.
                bool status = SettingHelper.GetValueOrDefault<bool>("status", false);
                if (!status)
                {
                    txtMessage.Text = AppResource.WelcomeLoading;
                    sb1.Begin();
                }
                else
                {
                    string[] tips = AppResource.WelcomeTip.Split(new char[] { '|' });
                    // A single tip is shown once at index 0; with several, txtMessage stays unset
                    // until the first tick a second later.
                    if (tips.Length == 1)
                    {
                        txtMessage.Text = tips[tipIndex];
                        sb1.Begin();
                    }
                    else
                    {
                        Random random = new Random();
                        // Next excludes its upper bound, so the start index is always a valid
                        // array index.
                        tipIndex = random.Next(0, tips.Length);
                        timer.Interval = TimeSpan.FromMilliseconds(1000);
                        timer.Tick += (s, e) =>
                        {
                            tipIndex++;
                            // Wraps to the first tip after the last, e.g. with 3 tips index 2
                            // advances to 3 and is reset to 0.
                            if (tipIndex >= tips.Length)
                            {
                                tipIndex = 0;
                            }
                            txtMessage.Text = tips[tipIndex];
                            sb1.Begin();
                        };
                        timer.Start();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Releases the background and image source once the page is dropped from the back stack;
        /// nulling timer makes the KRoot stage skip its Stop call.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                if (LayoutRoot.Background != null)
                {
                    LayoutRoot.Background = null;
                }
                if (image != null && image.Source != null)
                {
                    BitmapImage empty = new BitmapImage();
                    empty.UriSource = null;
                    image.Source = empty;
                    image.Source = null;
                }
                timer = null;
            }
            catch { }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // Setup runs only on a New navigation, not when the page is returned to.
                if (e.NavigationMode == NavigationMode.New)
                {
                    runProcess.Text = AppResource.AppLoading;
                    // disp must be set before LoadingChait, since both URL builders read it.
                    disp = Common.GetDisplaySize();
                    if (NavigationService.CanGoBack)
                    {
                        // Removes the previous back-stack entry so Back doesn't return to the page
                        // that navigated here.
                        NavigationService.RemoveBackEntry();
                    }

                    // A 'from' query key sends event 100 with an extra label; otherwise event 100
                    // is sent alone.
                    if (NavigationContext.QueryString.ContainsKey("from"))
                    {
                        UmengAnalytics.onEvent("100", "磁贴");
                    }
                    else
                    {
                        UmengAnalytics.onEvent("100");
                    }

                    // Device and app details for PrireLor.initialized; uuid is the MD5 of
                    // Common.GetUUID(), and the manufacturer and device name are URL-escaped.
                    Params param = new Params()
                    {
                        _appkey = "YOUR_PRIRELOR_APPKEY",
                        uuid = MD5.GetMd5String(Common.GetUUID()),
                        os_version = Environment.OSVersion.Version.ToString(),
                        brand = Uri.EscapeDataString(DeviceStatus.DeviceManufacturer),
                        channel = Common.GetChannel(),
                        is_vip = SettingHelper.GetValueOrDefault<int>("Is_Vip", 0),
                        screen_height = 800,
                        screen_width = 480,
                        version = App.version,
                        versionCode = App.versionCode,
                        folder = "WelFolder",
                        model = Uri.EscapeDataString(DeviceStatus.DeviceName),
                        width = App.Current.Host.Content.ActualWidth,
                        height = App.Current.Host.Content.ActualHeight
                    };
                    PrireLor.initialized(param);

                    SimpleOnPrirelorEventListener listener = new SimpleOnPrirelorEventListener();
                    listener.click += PrireLor_Click;
                    // Marks the component finished and tries to leave; navigation still waits for
                    // dataFinish.
                    listener.finish += () =>
                    {
                        sdkFinish = true;
                        NavigationGoHome();
                    };
                    listener.shown += PrireLor_Shown;

                    // Starts PrireLor on the image control with the listener, then begins the data
                    // load alongside it.
                    PrireLor.Handle(image, 6000, listener);
                    LoadingChait();
                }
            }
            catch { }
        }

        /// <summary>
        /// Handles a click reported by PrireLor, acting only after the root data has loaded;
        /// "custom" looks up an item list by id, "link" opens a page or the browser.
        /// </summary>
        private void PrireLor_Click(string type, string link, string link_type, string custom)
        {
            try
            {
                if (!dataFinish)
                {
                    return;
                }
                // Clearing the flag first blocks repeated clicks and stops NavigationGoHome from
                // leaving; an early return below also leaves it false.
                dataFinish = false;

                switch (type)
                {
                    case "custom":
                        if (App.Current.ApiRoot == null || App.Current.ApiRoot.more == null || App.Current.ApiRoot.more.number_download == null)
                        {
                            return;
                        }
                        // The custom value fills the {id} slot, e.g. a template ending "id={id}"
                        // with custom "42" becomes "id=42".
                        string url = App.Current.ApiRoot.more.number_download.Replace("{id}", custom);
                        HttpHelper.Request(url, (request, backJson, obj) =>
                        {
                            ApiList list = JsonTryParse.Parse<ApiList>(backJson);
                            // On a non-empty list the list, index 0 and first item are stored and
                            // Detail opened on the UI thread; an empty or unparsable reply shows
                            // SchNotFind instead.
                            if (list != null && list.data != null && list.data.Count > 0)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    App.Current.Put("list", list.data);
                                    App.Current.Put("Index", 0);
                                    App.Current.Put("item", list.data[0]);
                                    Common.NaviToPage("/Detail.xaml");
                                });
                                return;
                            }
                            Common.ShowMsg(AppResource.SchNotFind);
                        });
                        break;
                    case "link":
                        if (string.IsNullOrEmpty(link))
                        {
                            return;
                        }
                        // link_type "1" stores the link under "url" and opens the Helper page
                        // tagged wel; "2" opens the system browser; any other value does nothing.
                        if (link_type == "1")
                        {
                            App.Current.Put("url", link);
                            Common.NaviToPage("/Helper.xaml?tag=wel");
                        }
                        else if (link_type == "2")
                        {
                            new WebBrowserTask() { Uri = new Uri(link, UriKind.Absolute) }.Show();
                        }
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies PrireLor's shown report: sets the info text and type and marks
        /// App.Current.LodingImg; when nothing is shown type returns to None.
        /// </summary>
        private void PrireLor_Shown(bool isShow, string view_info, int typ)
        {
            if (isShow)
            {
                txtWel.Text = view_info;
                // Typ values other than 1, 2 or 3 leave type as it was.
                switch (typ)
                {
                    case 1:
                        this.type = WelType.One;
                        break;
                    case 2:
                    case 3:
                        this.type = WelType.Two;
                        break;
                }
                // The click animation runs only when the info text is not blank.
                if (!string.IsNullOrEmpty(txtWel.Text.Trim()))
                {
                    sb_click.Begin();
                }
                App.Current.LodingImg = true;
                return;
            }
            this.type = WelType.None;
            App.Current.LodingImg = false;
        }

        /// <summary>
        /// Takes the saved path only when Expires lies in the future, the saved VersionCode is 39
        /// and ApiStart and ApiInit are both set, then requests root data directly. Otherwise it
        /// falls back to RequestStart, removing Expires unless only the API objects were missing;
        /// any exception also falls back.
        /// </summary>
        private void LoadingChait()
        {
            try
            {
                // A missing key gives DateTime.MinValue, which is always in the past, so the full
                // start chain runs.
                DateTime expires = SettingHelper.GetValueOrDefault<DateTime>("Expires", DateTime.MinValue);
                if (DateTime.Now < expires)
                {
                    if (SettingHelper.GetValueOrDefault<int>("VersionCode", 0) == 39)
                    {
                        if (App.Current.ApiStart != null && App.Current.ApiInit != null)
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                runProcess.Text = AppResource.RequestIndex;
                            });
                            string url = GetUrl();
                            HttpHelper.Request(url, HttpComplate, KRoot);
                        }
                        else
                        {
                            RequestStart();
                        }
                    }
                    else
                    {
                        SettingHelper.RemoveKey("Expires");
                        RequestStart();
                    }
                }
                else
                {
                    SettingHelper.RemoveKey("Expires");
                    RequestStart();
                }
            }
            catch
            {
                RequestStart();
            }
        }

        private void RequestStart()
        {
            Dispatcher.BeginInvoke(() =>
            {
                runProcess.Text = AppResource.RequestFirst;
            });
            // Calls HttpComplate directly with the non-null string "KStart" so the null check
            // passes; that branch ignores the response and reads App.Current.ApiStart.init, so
            // ApiStart must already be set.
            HttpComplate(null, "KStart", new object[] { KStart });
        }

        /// <summary>
        /// Shared callback for every stage; a null response at any stage hands control to
        /// RetryMethod on the UI thread.
        /// </summary>
        private void HttpComplate(HttpWebRequest request, string response, object[] args)
        {
            if (response == null)
            {
                Dispatcher.BeginInvoke(() => RetryMethod());
                return;
            }

            // The casts truncate, e.g. a width of 480.6 becomes 480.
            int width = (int)disp.Width;
            int height = (int)disp.Height;

            switch ((int)args[0])
            {
                case KStart:
                    string url = App.Current.ApiStart.init;
                    // Joins with '&' when init already has a query, else '?': "init?a=1" gives
                    // "init?a=1&version=…", while "init" gives "init?version=…".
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
                    url += "&platform=" + Uri.EscapeDataString(App.platform);
                    url += "&uuid=" + Common.GetUUID();
                    url += "&channel=" + Common.GetChannel();
                    url += "&brand=" + Uri.EscapeDataString(DeviceStatus.DeviceManufacturer);
                    url += "&model=" + Uri.EscapeDataString(DeviceStatus.DeviceName);
                    url += "&manufacturer=" + Uri.EscapeDataString(DeviceStatus.DeviceManufacturer);
                    url += "&os=" + Uri.EscapeDataString(App.os);
                    url += "&os_version=" + Uri.EscapeDataString(Environment.OSVersion.ToString());
                    url += "&screen_width=" + width;
                    url += "&screen_height=" + height;
                    // The bizhi size here repeats the screen size; the root URL takes its bizhi
                    // size from ApiInit instead.
                    url += "&bizhi_width=" + width;
                    url += "&bizhi_height=" + height;
                    HttpHelper.Request(url, HttpComplate, KInit);
                    // The status text change is queued on the UI thread after the request is
                    // issued.
                    Dispatcher.BeginInvoke(() =>
                    {
                        runProcess.Text = AppResource.DataFirst;
                    });
                    break;

                case KInit:
                    try
                    {
                        // A parse exception is swallowed and ApiInit keeps its earlier value; a
                        // null result leads to the retry prompt.
                        App.Current.ApiInit = JsonTryParse.Parse<ApiInit>(response);
                    }
                    catch { }
                    // If init fails to parse no root request is made, and a retry prompt is
                    // offered instead.
                    if (App.Current.ApiInit != null)
                    {
                        HttpHelper.Request(GetUrl(), HttpComplate, KRoot);
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(() => RetryMethod());
                        return;
                    }
                    Dispatcher.BeginInvoke(() =>
                    {
                        runProcess.Text = AppResource.RequestIndex;
                    });
                    break;

                case KRoot:
                    try
                    {
                        App.Current.ApiRoot = JsonTryParse.Parse<ApiRoot>(response);
                        if (App.Current.ApiRoot == null)
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                runProcess.Text = "初始化数据失败";
                                RetryMethod();
                            });
                            return;
                        }
                        // The parsed filter flag is inverted; the status and notification steps
                        // below run only when the inverted value is true.
                        App.Current.ApiRoot.filter = !App.Current.ApiRoot.filter;
                        Dispatcher.BeginInvoke(() =>
                        {
                            runProcess.Text = AppResource.RequestMData;
                            dataFinish = true;
                            // With type None the page goes straight to MainPage without waiting
                            // for sdkFinish; otherwise it hides the busy UI and, a second later,
                            // plays sb2 and tries NavigationGoHome.
                            if (type == WelType.None)
                            {
                                Common.NaviToPage("/MainPage.xaml");
                                dataFinish = false;
                            }
                            else
                            {
                                busyIndicator.IsRunning = false;
                                messageGrid.Opacity = 0;
                                DispatcherTimer delay = new DispatcherTimer();
                                delay.Interval = TimeSpan.FromMilliseconds(1000);
                                delay.Tick += (s1, e1) =>
                                {
                                    delay.Stop();
                                    sb2.Begin();
                                    NavigationGoHome();
                                };
                                delay.Start();
                            }
                            // timer is null once the page has left the journal.
                            if (timer != null)
                            {
                                timer.Stop();
                            }
                        });
                    }
                    catch { }

                    // Runs on the callback thread after the UI work is queued; a swallowed
                    // exception above still lets these checks run.
                    if (App.Current.ApiRoot == null || !App.Current.ApiRoot.filter)
                    {
                        return;
                    }

                    // Saving true makes later launches show tips instead of the loading message.
                    SettingHelper.AddOrUpdateValue<bool>("status", App.Current.ApiRoot.filter);
                    // An existing channel is closed when it has no ChannelUri, or closed after
                    // SetTileImage when CheckTileImage accepts the mpns tile; otherwise its toast
                    // binding is matched to the ToastSwitch setting, which defaults to true.
                    HttpNotificationChannel channel = HttpNotificationChannel.Find("www.selrovio.com");
                    if (channel != null)
                    {
                        if (channel.ChannelUri == null)
                        {
                            channel.Close();
                        }
                        else if (LoveDataContext.CheckTileImage(App.Current.ApiRoot.mpns.tile))
                        {
                            channel.Close();
                            LoveDataContext.SetTileImage(App.Current.ApiRoot.mpns.tile);
                        }
                        else
                        {
                            bool toastSwitch = SettingHelper.GetValueOrDefault<bool>("ToastSwitch", true);
                            if (channel.IsShellToastBound != toastSwitch)
                            {
                                if (toastSwitch)
                                {
                                    channel.BindToShellToast();
                                }
                                else
                                {
                                    channel.UnbindToShellToast();
                                }
                            }
                        }
                    }
                    Common.ReviewTipsCount();
                    break;
            }
        }

        private void RetryMethod()
        {
            // Only the left button resends the start request tagged KStart, re-entering the chain
            // at HttpComplate; the other button leaves the page on the splash with no further
            // loading.
            MyStatic.Cancel();
            Common.MsgBoxShow(AppResource.AppTitle, AppResource.Retry, AppResource.Cancel, AppResource.WelNetError).Dismissed += (s1, e1) =>
            {
                if (e1.Result == CustomMessageBoxResult.LeftButton)
                {
                    HttpHelper.Request("http://api.wallpaper.example/wp7_v3.php", HttpComplate, KStart);
                }
            };
        }

        /// <summary>
        /// Builds the root-data URL and needs both ApiStart and ApiInit set; width and height come
        /// from disp, while the screen and bizhi parameters both use ApiInit's bizhi size.
        /// </summary>
        private string GetUrl()
        {
            string uuid = Common.GetUUID();
            string channel = Common.GetChannel();
            int width = (int)disp.Width;
            int height = (int)disp.Height;

            string url = App.Current.ApiStart.data;
            if (url.IndexOf("?") >= 0)
            {
                url += "&";
            }
            else
            {
                url += "?";
            }
            url += "model_id=" + App.Current.ApiInit.model_id;
            url += "&width=" + width;
            url += "&height=" + height;
            url += "&client_id=" + App.clientId;
            url += "&channel_id=" + channel;
            url += "&uuid=" + uuid;
            url += "&language=" + AppResource.Culture.Name;
            url += "&bizhi_width=" + App.Current.ApiInit.bizhi_width;
            url += "&bizhi_height=" + App.Current.ApiInit.bizhi_height;
            url += "&screen_width=" + App.Current.ApiInit.bizhi_width;
            url += "&screen_height=" + App.Current.ApiInit.bizhi_height;
            url += "&version_code=" + App.versionCode;
            return url;
        }

        /// <summary>
        /// One second after sb2 ends, hides the info text if it is not blank and tries to leave;
        /// navigation still needs both flags.
        /// </summary>
        private void sb2_Completed_1(object sender, EventArgs e)
        {
            DispatcherTimer delay = new DispatcherTimer();
            delay.Interval = TimeSpan.FromMilliseconds(1000);
            delay.Tick += (s1, e1) =>
            {
                delay.Stop();
                if (!string.IsNullOrEmpty(txtWel.Text.Trim()))
                {
                    sb_hide.Begin();
                }
                NavigationGoHome();
            };
            delay.Start();
        }

        private void Grid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            sb2_ory.Begin();
        }

        private void sb2_ory_Completed_1(object sender, EventArgs e)
        {
            // Forces both flags so NavigationGoHome leaves even if the root data has not arrived.
            sdkFinish = true;
            dataFinish = true;
            NavigationGoHome();
        }

        /// <summary>
        /// The gate to MainPage: both flags must be true, and resetting them afterwards makes later
        /// calls from the timers or listener do nothing unless the flags are set again.
        /// </summary>
        private void NavigationGoHome()
        {
            if (dataFinish && sdkFinish)
            {
                Common.NaviToPage("/MainPage.xaml");
                dataFinish = false;
                sdkFinish = false;
                App.Current.LodingImg = false;
            }
        }
    }
}
