using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.oauth;
using DorreTor.scroll;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using UmengSDK;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using AppAllianceSDK;

namespace DorreTor
{
    public partial class App : Application
    {
        /// <summary>
        /// Base endpoint and client identity constants. versionCode is also stored as "VersionCode"
        /// whenever ApiInit is first set.
        /// </summary>
        public const string baseUrl = "http://api.selrovio.example/wp7_v3.php";
        /// <summary>
        /// 上传时用到
        /// </summary>
        public const int versionCode = 39;
        /// <summary>
        /// 上传时用到
        /// </summary>
        public const string version = "3.6.3";
        public const string clientId = "1003";
        public const string platform = "wp";
        public const string os = "wp7";

        public const string defaultChannel = "20001";
        public const string channelName = "www.selrovio.example";

        /// <summary>
        /// True when total device memory is under 256 MB. For example, 268435456 bytes / 1024 /
        /// 1024 = 256, which is not low.
        /// </summary>
        public bool IsLowMemory;
        /// <summary>
        /// 下载图片view参数
        /// </summary>
        public bool IsTap;
        /// <summary>
        /// livebox连接
        /// </summary>
        public Microsoft.Live.LiveConnectSession LiveSession { get; set; }

        /// <summary>
        /// 已经进入壁纸预览页
        /// </summary>
        public bool LodingImg { get; set; }
        /// <summary>
        /// 第三方oauth2登录
        /// </summary>
        public OAuth oAuth { get; set; }

        private Cookie cookie;
        public Cookie Cookie
        {
            get { return cookie; }
            set { cookie = value; }
        }

        /// <summary>
        /// 下载壁纸
        /// </summary>
        public IList<BackDowload> backs;

        /// <summary>
        /// 启动类
        /// </summary>
        public DorreTor.api.ApiStart ApiStart { get; set; }
        private DorreTor.api.ApiInit apiInit;
        /// <summary>
        /// 初始化信息类
        /// </summary>
        public DorreTor.api.ApiInit ApiInit
        {
            // Falls back to the persisted copy only while no instance is held. A stored null keeps
            // later reads retrying settings.
            get
            {
                if (apiInit == null)
                {
                    apiInit = SettingHelper.GetValueOrDefault<DorreTor.api.ApiInit>("ApiInit", null); 
                }
                return apiInit;
            }
            set
            {
                // Write-once: only the first non-null assignment is kept and persisted; later
                // values are ignored. Setting null never clears it.
                if (apiInit == null && value != null)
                {

                    apiInit = value;
                    try
                    {
                        SettingHelper.AddOrUpdateValue<int>("VersionCode", versionCode);
                        SettingHelper.AddOrUpdateValue<DorreTor.api.ApiInit>("ApiInit", value);
                        // Expiry is local time plus value.expires seconds. For example, expires
                        // 3600 means one hour from now.
                        SettingHelper.AddOrUpdateValue<DateTime>("Expires",DateTime.Now.AddSeconds(value.expires));
                        SettingHelper.AddOrUpdateValue<int>("Device_Id", value.device_id);
                    }
                    catch
                    {
                    }

                }
            }

        }
        /// <summary>
        /// 壁纸源数据
        /// </summary>
        public ApiRoot ApiRoot { get; set; }


        /// <summary>
        /// Simple cross-page store. It must be created in the constructor before any Put or Get
        /// call.
        /// </summary>
        private Dictionary<string,object> Dictionaries;

        public Dictionary<string,int> SourceIds;
        public void Put(string key, object value)
        {
            if (Dictionaries.ContainsKey(key))
            {
                Dictionaries[key] = value;
                return;
            }
            Dictionaries.Add(key,value);
        }
        /// <summary>
        /// A missing key returns default(T). A stored value of another type makes the cast throw.
        /// </summary>
        public T Get<T>(string key)
        {
            if (Dictionaries.ContainsKey(key))
            {
                return (T)Dictionaries[key];
            }
            return default(T);
        }
        public void Clear()
        {
            if (Dictionaries != null)
            {
                Dictionaries.Clear();
            }
        }
        public void Clear(string key)
        {
            if (Dictionaries!=null && Dictionaries.ContainsKey(key))
            {
                    Dictionaries.Remove(key);
            }
        }

        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }
        private bool isfirst=true;
        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Must run before InitializePhoneApplication, which reads IsLowMemory to decide on the
            // waiting background.
            IsLowMemory = DeviceStatus.DeviceTotalMemory / 1024 / 1024 < 256;
            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
            ApiStart = new ApiStart();
            // Handle unhandled exceptions
            Current.UnhandledException += Application_UnhandledException;


            
            backs = new ObservableCollection<BackDowload>();
            //手机上革命性的改变了动画操作，让每一个消息项更好的交互
            Telerik.Windows.Controls.InteractionEffectManager.AllowedTypes.Add(
                typeof(Telerik.Windows.Controls.RadDataBoundListBoxItem));

            SourceIds = new Dictionary<string, int>();
            Dictionaries = new Dictionary<string, object>();
            oAuth = new OAuth();
            // Picks the text color from the red channel of the host background, so a black
            // background gets the dark value.
            if (Application.Current.Host.Background.R == 0)
            {
                MyStatic.strcolor = "#FF3F3F3F";
            }
            else
            {
                MyStatic.strcolor = "#FFe0e0e0"; 
            }
            if (SettingHelper.GetValueOrDefault<bool>("MemSwitch",false))
            {
                MemoryDiagnostics.MemoryDiagnosticsHelper.Start(TimeSpan.FromMilliseconds(500), true);
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            UmengAnalytics.setDebug(false);
            UmengAnalytics.onLaunching("YOUR_UMENG_APP_KEY", new string[] { Common.GetChannel() });
            AppAlliance.Init("YOUR_APPALLIANCE_APP_ID", App.version);
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            oAuth = new OAuth();
            // After tombstoning the process restarted, so fields come back from page state.
            // ApiInit accepts the value because the fresh instance holds none.
            if (!e.IsApplicationInstancePreserved)
            {
                ApiStart = (PhoneApplicationService.Current.State["start"] as DorreTor.api.ApiStart);
                ApiRoot = (PhoneApplicationService.Current.State["root"] as ApiRoot);
                ApiInit = (PhoneApplicationService.Current.State["init"] as ApiInit);
                SourceIds = (PhoneApplicationService.Current.State["ids"] as Dictionary<string, int>);
                if (Application.Current.Host.Background.R == 0)
                {
                    MyStatic.strcolor = "#FF3F3F3F";
                }
                else
                {
                    MyStatic.strcolor = "#FFe0e0e0";
                }
            }
            AppAllianceSDK.AppAlliance.OnActivated("YOUR_APPALLIANCE_APP_ID", App.version);
            Common.RequestAnalyze();
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Ensure that required application state is persisted here.
            PhoneApplicationService.Current.State["start"] = ApiStart;
            PhoneApplicationService.Current.State["root"] = ApiRoot;
            PhoneApplicationService.Current.State["init"] = ApiInit;
            PhoneApplicationService.Current.State["ids"] = SourceIds;

            //app联盟SDK
            AppAlliance.OnDeActivated();
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {

        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {

            // An unhandled exception has occurred; break into the debugger
            e.Handled = true;
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }


        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash screen to
            // remain active until the application is ready to render.
            RootFrame = new RadPhoneApplicationFrame(); 
            // A saved "Language" setting overrides the phone's UI culture.
            string key = "Language";
            string lan = SettingHelper.GetValueOrDefault<string>(key, CultureInfo.CurrentUICulture.Name);
            CultureInfo ci = new CultureInfo(lan);
            AppResource.Culture = ci;
            // On low-memory devices a themed waiting image is shown as the frame background during
            // every navigation.
            if (IsLowMemory)
            {
                background = new ImageBrush();
                background.ImageSource = new BitmapImage(new Uri(string.Format("/icon/waiting_{0}.jpg",Common.IsDarkTheme?"dark":"light"), UriKind.Relative));
                background.Stretch = Stretch.UniformToFill;
                RootFrame.Navigating += RootFrame_Navigating;
            }
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;
            // Ensure we don't initialize again
        }

        private ImageBrush background;
        void RootFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            RootFrame.Background = background;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The root visual is set only once. The handler stays attached on low-memory devices
            // so the background is cleared after each navigation.
            if (isfirst)
            {
                isfirst = false;
                // Set the root visual to allow the application to render
                if (RootVisual != RootFrame)
                    RootVisual = RootFrame;
                if (!IsLowMemory)
                {
                    RootFrame.Navigated -= CompleteInitializePhoneApplication;
                }
            }
            RootFrame.Background = null;
        }

        #endregion

        /// <summary>
        /// 显示我的
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_Tap_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
            IsTap = true;
        }
    }
}
