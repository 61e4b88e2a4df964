/*
 * Shows ads in two WebBrowser template parts that trade roles: the visible one is the "fore"
 * browser and the collapsed one is the "back" browser. Each new ad is loaded into the back browser
 * and, once loaded, swapped to the front, with a slide animation for banners. Initialization runs
 * once per load, from either Loaded or OnApplyTemplate. It gets an AdsManager for the unit id and
 * type, then takes unit settings from AdUnitManager or fetches them. For banners, refreshes are
 * driven by a DispatcherTimer that is paused and resumed by visibility, opacity, frame obscuring,
 * page navigation and Suspend/Resume, keeping the remaining interval across pauses. Unloading
 * detaches all handlers, blanks both browsers and saves the cache config. Asynchronous callbacks
 * are queued onto the UI thread with Dispatcher.BeginInvoke before they touch managers or the
 * visual tree.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Net.NetworkInformation;

namespace ElviRix.Advertising
{
    /// <summary>
    /// The template supplies these named parts, and OnApplyTemplate looks each one up with an 'as'
    /// cast. A missing or differently typed part leaves its field null, and GetForeBrowser and
    /// GetBackBrowser then treat that browser as absent.
    /// </summary>
    [TemplatePart(Name = "browser", Type = typeof(Microsoft.Phone.Controls.WebBrowser))]
    [TemplatePart(Name = "BtnClose", Type = typeof(System.Windows.Controls.Button))]
    [TemplatePart(Name = "browser_second", Type = typeof(Microsoft.Phone.Controls.WebBrowser))]
    [TemplatePart(Name = "back", Type = typeof(System.Windows.Controls.Panel))]
    public class AdControl : AdControlBase
    {
        /// <summary>
        /// Root frame captured on the first initialization. Its Source at that moment is stored in
        /// _applicationPageSourceUri and used to decide whether navigation and obscuring events
        /// concern the page hosting this control.
        /// </summary>
        private PhoneApplicationFrame _applicationFrame;
        /// <summary>
        /// True while the hosting page is current. It is set on initialization, cleared by
        /// DeactivateAdControl and UnloadAdControl, and checked so that activation and deactivation
        /// each run only on a real change.
        /// </summary>
        private Boolean _appIsActive;
        /// <summary>
        /// Manager for this unit id and type. The lifetime handlers re-obtain it through
        /// AdsManager.GetManager whenever it is null, so it can reappear after UnloadAdControl
        /// clears it.
        /// </summary>
        private AdsManager _adsManager;
        private Uri _applicationPageSourceUri;
        /// <summary>
        /// Lets InitializeAdControl run its body once even though both Loaded and OnApplyTemplate
        /// call it. UnloadAdControl resets it so a later Loaded initializes again.
        /// </summary>
        private Boolean _adControlInitialized;
        /// <summary>
        /// Set by Suspend and cleared by Resume. While it is set, RefreshAdAndDisplay does nothing
        /// and Refresh raises an error instead.
        /// </summary>
        private bool _isSuspended;
        /// <summary>
        /// ClickAd sets this before raising the engaged event and clears it before returning, so
        /// handlers of that event read IsEngaged as true.
        /// </summary>
        private bool _isEngaged;

        /// <summary>
        /// True from the moment an ad is navigated into the back browser until the swap finishes or
        /// navigation fails. Refresh rejects manual refreshes while it is set.
        /// </summary>
        private bool _isAnimation;
        /// <summary>
        /// Start of the current timer run. PauseTimer subtracts the time elapsed since then from
        /// the interval to get the time left.
        /// </summary>
        private DateTime _timeAtLastRotation;
        /// <summary>
        /// Created only for banners, in InitializeAdData. Other ad types keep it null, so the timer
        /// methods skip them.
        /// </summary>
        private DispatcherTimer _timer;
        private Panel _back;
        private Button _btnClose;
        /// <summary>
        /// The two browsers alternate. Visibility alone decides which one is fore and which is
        /// back; no separate index is kept.
        /// </summary>
        private WebBrowser _browser, _browserSecond;
        /// <summary>
        /// Used to clear the browsers on unload and to ignore the LoadCompleted events that blank
        /// navigations produce.
        /// </summary>
        private readonly Uri _blankPage = new Uri("about:blank");

        #region Constructors

        /// <summary>
        /// Parameterless constructor used when the control is created from markup. The base class
        /// defaults apply until the properties are set.
        /// </summary>
        public AdControl()
        {
            InitializeControl();
        }

        /// <summary>
        /// Shared by both constructors. Runtime-only handlers and the PropertyMonitor are skipped
        /// inside the designer. The application lifetime handlers added here are removed and
        /// re-added in InitializeAdControl, which keeps a single subscription per handler.
        /// </summary>
        private void InitializeControl()
        {
            // Makes the control pick up the default template defined for AdControl, which is where
            // the named template parts come from.
            this.DefaultStyleKey = typeof(AdControl);
            this.Loaded += new RoutedEventHandler(AdControl_Loaded);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated += new EventHandler<Microsoft.Phone.Shell.DeactivatedEventArgs>(Current_Deactivated);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Activated += new EventHandler<Microsoft.Phone.Shell.ActivatedEventArgs>(Current_Activated);
            if (!DesignerProperties.IsInDesignTool)
            {
                this.Unloaded += new RoutedEventHandler(AdControl_Unloaded);
                this.LayoutUpdated += new EventHandler(AdControl_LayoutUpdated);
                this.SizeChanged += new SizeChangedEventHandler(AdControl_SizeChanged);

                // Feeds opacity and visibility changes of this control into the handlers below,
                // which pause or start the refresh timer.
                PropertyMonitor monitor = new PropertyMonitor(this);
                monitor.OpacityChanged += new PropertyChangedEventHandler<PropertyChangedEventArgs<double>>(_Monitor_OpacityChanged);
                monitor.VisibilityChanged += new PropertyChangedEventHandler<PropertyChangedEventArgs<Visibility>>(_Monitor_VisibilityChanged);
            }
        }

        /// <summary>
        /// When the application is reactivated, the unit is fetched again only if
        /// RemoveExpiredUnits returns true. If the fetch succeeds, the unit is registered and the
        /// manager cache is updated. The current ad is not redisplayed here.
        /// </summary>
        private void Current_Activated(object sender, Microsoft.Phone.Shell.ActivatedEventArgs e)
        {
            if (_adsManager == null)
            {
                _adsManager = AdsManager.GetManager(AdUnitId, Type);
            }

            if (_adsManager != null)
            {
                if (_adsManager.RemoveExpiredUnits(AdUnitId, Type))
                {
                    AdUnit unit = new AdUnit(AdUnitId);
                    unit.GetAds(AdsManager.ApplicationId, (s, args) =>
                    {
                        // Queues the result handling on the control's dispatcher so the managers
                        // are updated on the UI thread.
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            if (args.Result.ReturnValue)
                            {
                                AdUnitManager.AddUnit(unit);
                                _adsManager.UpdateUnitCache(unit);
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Persists the cache configuration when the application is deactivated. The manager is
        /// looked up first, because unload may have cleared the reference.
        /// </summary>
        private void Current_Deactivated(object sender, Microsoft.Phone.Shell.DeactivatedEventArgs e)
        {
            if (_adsManager == null)
            {
                _adsManager = AdsManager.GetManager(AdUnitId, Type);
            }
            if (_adsManager != null)
            {
                AdsCache cache = _adsManager.GetCache(AdUnitId, Type);
                if (cache != null)
                {
                    cache.SaveConfig();
                }
            }
        }

        /// <summary>
        /// Any tap on the control, after base handling, counts as an ad click and goes through
        /// ClickAd.
        /// </summary>
        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            base.OnTap(e);
            this.ClickAd();
        }

        /// <summary>
        /// Passes configuration to the base class, then performs the same event wiring as the
        /// parameterless constructor.
        /// </summary>
        public AdControl(string applicationId, string adUnitId, bool isAutoRefreshEnabled, AdType type)
            : base(applicationId, adUnitId, isAutoRefreshEnabled, type)
        {
            InitializeControl();
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public bool IsEngaged
        {
            get
            {
                return _isEngaged;
            }
        }

        [Browsable(false)]
        public bool IsSuspended
        {
            get
            {
                return _isSuspended;
            }
        }

        [Browsable(false)]
        public bool HasAd
        {
            get
            {
                // An ad counts as shown only if all of these hold: the control is visible, has
                // non-zero opacity and is hit-testable, and its fore browser is visible, carries
                // an AdCacheItem tag, and has a Source that is neither null nor the blank page.
                // With Opacity 0, for example, this returns false even when an ad is loaded.
                if (this.Visibility == Visibility.Visible && Math.Abs(this.Opacity) > 0 && this.IsHitTestVisible)
                {
                    WebBrowser fore = GetForeBrowser();
                    if (fore != null && fore.Visibility == Visibility.Visible)
                    {
                        AdCacheItem item = fore.Tag as AdCacheItem;
                        if (item != null && (fore.Source != null && fore.Source != _blankPage))
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Copied from the unit settings in InitializeAdData and used as the banner timer interval,
        /// both when the timer is created and after each tick.
        /// </summary>
        [Browsable(false)]
        public int AutoRefreshIntervalInSeconds { get; private set; }

        #endregion

        #region Event Handlers

        void AdControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The expected size depends on Type. An unlisted type keeps (0,0), so any real size
            // then collapses the control. Only an exact match with the expected size keeps it
            // visible.
            Size adSize = new Size(0, 0);
            switch (Type)
            {
                case AdType.Banner:
                    adSize = Utility.GetBannerSize();
                    break;
                case AdType.Interstitial:
                    adSize = Utility.GetInterstitialSize();
                    break;
                case AdType.FullScreen:
                    adSize = Utility.GetFullScreenSize();
                    break;
            }

            //check correct size
            if (e.NewSize.Equals(adSize))
                AutoUncollapse();
            else
                AutoCollapse();
        }

        /// <summary>
        /// Covers removal of the control from its parent without an Unloaded event, as happens in
        /// _BtnClose_Click. A null Parent triggers a full unload.
        /// </summary>
        private void AdControl_LayoutUpdated(object sender, EventArgs e)
        {
            //Unity page of windows phong the control will be removed from parent
            if (this.Parent == null)
            {
                UnloadAdControl();
            }
        }




        //When the visibility of the Banner changes, refresh the ad if necessary.
        void _Monitor_VisibilityChanged(object sender, PropertyChangedEventArgs<Visibility> e)
        {
            // Visible restarts the timer and any other visibility pauses it. Both only when
            // auto-refresh is on; StartTimer and PauseTimer further limit this to banners.
            if (e.NewValue == Visibility.Visible)
            {
                if (IsAutoRefreshEnabled)
                {
                    StartTimer();
                }
            }
            else
            {
                if (IsAutoRefreshEnabled)
                {
                    PauseTimer();
                }
            }
        }

        ///When the opacity of the Banner changes, refresh the ad if necessary.
        void _Monitor_OpacityChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            // An opacity of zero pauses the refresh timer; any other value restarts it.
            if (Math.Abs(e.NewValue) <= 0)
            {
                if (IsAutoRefreshEnabled)
                {
                    PauseTimer();
                }
            }
            else
            {
                if (IsAutoRefreshEnabled)
                {
                    StartTimer();
                }
            }
        }

        #endregion

        #region Overrides
        /// <summary>
        /// DisplayAd
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Looks up the template parts. This must happen before InitializeAdControl, which
            // relies on the browser fields and on _back for the design view.
            base.OnApplyTemplate();

            //Get a graphics identifier
            this._back = (this.GetTemplateChild("back") as Panel);
            this._browser = (this.GetTemplateChild("browser") as Microsoft.Phone.Controls.WebBrowser);
            if (this._browser != null)
            {
                // AttachBrowserHandlers later removes and re-adds these same handlers, so each
                // browser still ends up with one subscription per event.
                _browser.LoadCompleted += new LoadCompletedEventHandler(_Browser_LoadCompleted);
                _browser.NavigationFailed += new NavigationFailedEventHandler(_Browser_NavigationFailed);
                // Both browsers start collapsed, so neither is fore at first, and GetBackBrowser
                // returns _browser for the first ad.
                this._browser.Visibility = System.Windows.Visibility.Collapsed;
            }

            this._browserSecond = (this.GetTemplateChild("browser_second") as Microsoft.Phone.Controls.WebBrowser);
            if (this._browserSecond != null)
            {
                _browserSecond.LoadCompleted += new LoadCompletedEventHandler(_Browser_LoadCompleted);
                _browserSecond.NavigationFailed += new NavigationFailedEventHandler(_Browser_NavigationFailed);
                this._browserSecond.Visibility = System.Windows.Visibility.Collapsed;
            }

            this._btnClose = (this.GetTemplateChild("BtnClose") as Button);
            if (this._btnClose != null)
            {
                this._btnClose.Click += new RoutedEventHandler(_BtnClose_Click);
            }

            // Loaded also calls this. The _adControlInitialized flag makes whichever call comes
            // second return early, though LoadDesignView runs both times.
            InitializeAdControl();
        }

        private void _BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Suspend runs first so the timer is paused before the control leaves its parent. It
            // also collapses the control when auto-collapse is enabled.
            Suspend();
            Panel parent = this.Parent as Panel;
            if (parent != null && parent.Children.Contains(this))
            {
                parent.Children.Remove(this);
                _browser.Source = null;
                _browser = null;
                _browserSecond.Source = null;
                _browserSecond = null;

            }
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Checks the base-class parameters, then initializes. On a reload after UnloadAdControl
        /// this runs the full setup again.
        /// </summary>
        private void AdControl_Loaded(object sender, RoutedEventArgs e)
        {
            VerifyRequiredParameters();
            InitializeAdControl();
        }

        private void AdControl_Unloaded(object sender, RoutedEventArgs e)
        {
            UnloadAdControl();
        }

        private void InitializeAdControl()
        {
            LoadDesignView();

            if (!DesignerProperties.IsInDesignTool)
            {
                // Initialization is skipped until both the application id and the unit id are set,
                // and again once it has already run.
                if (AdsManager.ApplicationId == null || AdUnitId == null || _adControlInitialized)
                    return;

                _adControlInitialized = true;

                // Each remove-then-add pair leaves exactly one subscription, whether or not
                // InitializeControl already added the handler or UnloadAdControl removed it.
                Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated -= new EventHandler<Microsoft.Phone.Shell.DeactivatedEventArgs>(Current_Deactivated);
                Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated += new EventHandler<Microsoft.Phone.Shell.DeactivatedEventArgs>(Current_Deactivated);
                Microsoft.Phone.Shell.PhoneApplicationService.Current.Activated -= new EventHandler<Microsoft.Phone.Shell.ActivatedEventArgs>(Current_Activated);
                Microsoft.Phone.Shell.PhoneApplicationService.Current.Activated += new EventHandler<Microsoft.Phone.Shell.ActivatedEventArgs>(Current_Activated);
                AttachBrowserHandlers(_browser);
                AttachBrowserHandlers(_browserSecond);


                if (_adsManager == null)
                {
                    _adsManager = AdsManager.GetManager(AdUnitId, Type);

                }

                // Set before InitializeAdData, because that method may start the timer, and
                // PauseTimer measures elapsed time from this value.
                _timeAtLastRotation = DateTime.Now;

                InitializeAdSize();
                InitializeAdData();


                // The frame's current Source is taken as the hosting page. Later navigation and
                // obscuring events are compared against it.
                if (_applicationFrame == null && !DesignerProperties.IsInDesignTool)
                {
                    _appIsActive = true;

                    _applicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                    if (_applicationFrame != null)
                    {
                        _applicationPageSourceUri = _applicationFrame.Source;
                        _applicationFrame.Navigated += new NavigatedEventHandler(_ApplicationFrame_Navigated);
                        _applicationFrame.Navigating += new NavigatingCancelEventHandler(_ApplicationFrame_Navigating);
                        _applicationFrame.Obscured += new EventHandler<Microsoft.Phone.Controls.ObscuredEventArgs>(_ApplicationFrame_Obscured);
                        _applicationFrame.Unobscured += new EventHandler(_ApplicationFrame_Unobscured);
                    }
                }


            }
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so the remove-then-add pair always
        /// leaves one subscription. A null browser, meaning a missing template part, is ignored.
        /// </summary>
        private void AttachBrowserHandlers(WebBrowser browser)
        {
            if (browser == null)
                return;
            browser.LoadCompleted -= new LoadCompletedEventHandler(_Browser_LoadCompleted);
            browser.LoadCompleted += new LoadCompletedEventHandler(_Browser_LoadCompleted);
            browser.NavigationFailed -= new NavigationFailedEventHandler(_Browser_NavigationFailed);
            browser.NavigationFailed += new NavigationFailedEventHandler(_Browser_NavigationFailed);
        }

        private void InitializeAdSize()
        {
            // Banner and interstitial controls get a fixed Width and Height. FullScreen keeps
            // whatever size layout gives it, so AdControl_SizeChanged collapses it unless that
            // size equals Utility.GetFullScreenSize exactly.
            switch (Type)
            {
                case AdType.Banner:
                    var adSize = Utility.GetBannerSize();
                    Width = adSize.Width;
                    Height = adSize.Height;
                    break;
                case AdType.Interstitial:
                    Size interSize = Utility.GetInterstitialSize();
                    Width = interSize.Width;
                    Height = interSize.Height;
                    break;
                case AdType.FullScreen:
                    break;

            }
        }

        /// <summary>
        /// Two paths. If AdUnitManager already knows the unit, its settings are applied
        /// synchronously. Otherwise the unit is fetched from the server and the same settings are
        /// applied in the callback.
        /// </summary>
        private void InitializeAdData()
        {
            _adsManager.RemoveExpiredUnits(AdUnitId, Type);
            AdUnit unit = AdUnitManager.GetUnit(AdUnitId, Type);
            if (unit != null)
            {
                // Settings from the unit override the control's own IsAutoRefreshEnabled and
                // IsAutoCollapseEnabled values.
                _adsManager.ApendData(unit);
                AutoRefreshIntervalInSeconds = unit.AutoRefreshInterval;

                this.IsAutoRefreshEnabled = unit.IsAutoRefresh;
                this.IsAutoCollapseEnabled = unit.IsAutoCollapse;
                if (Type == AdType.Banner)
                {
                    // Only banners get a timer. An interval of 30 from the unit, for example,
                    // produces a tick every 30 seconds.
                    _timer = new DispatcherTimer()
                    {
                        Interval = TimeSpan.FromSeconds(AutoRefreshIntervalInSeconds)
                    };

                    _timer.Tick += new EventHandler(_Timer_Tick);
                    if (IsAutoRefreshEnabled)
                    {
                        _timer.Start();
                    }
                    // Banners request a fresh ad right away (fromCache false). Other types below
                    // show an ad only if the manager already holds one, and then from the cache.
                    RefreshAdAndDisplay(false);
                }
                else
                {
                    //if have cache
                    if (_adsManager.HasAd())
                    {
                        RefreshAdAndDisplay(true);
                    }
                }

            }
            else
            {
                unit = new AdUnit(AdUnitId);
                // First-time path: the unit settings are not known locally yet, so nothing is
                // displayed until the server answers.
                unit.GetAds(AdsManager.ApplicationId, (s, e) =>
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        if (e.Result.ReturnValue)
                        {
                            AdUnitManager.AddUnit(unit);
                            // On success, the cache is cleared by generation and updated from the
                            // new unit before its data is appended and an ad is shown from the
                            // cache.
                            _adsManager.ClearCacheByGeneration(unit);
                            _adsManager.UpdateUnitCache(unit);

                            AutoRefreshIntervalInSeconds = unit.AutoRefreshInterval;

                            this.IsAutoRefreshEnabled = unit.IsAutoRefresh;
                            this.IsAutoCollapseEnabled = unit.IsAutoCollapse;

                            if (Type == AdType.Banner)
                            {
                                _timer = new DispatcherTimer()
                                {
                                    Interval = TimeSpan.FromSeconds(AutoRefreshIntervalInSeconds)
                                };

                                _timer.Tick += new EventHandler(_Timer_Tick);
                                if (IsAutoRefreshEnabled)
                                {
                                    _timer.Start();
                                }
                            }

                            if (_adsManager != null)
                            {
                                _adsManager.ApendData(unit);

                                RefreshAdAndDisplay(true);

                            }
                        }
                        else if (!_adsManager.HasAd())
                        {
                            AutoCollapse();
                        }

                    });
                });
            }
        }

        /// <summary>
        /// Reverses InitializeAdControl so that a later Loaded can initialize from scratch: frame
        /// handlers, timer, browser handlers, lifetime handlers and flags are all reset.
        /// </summary>
        private void UnloadAdControl()
        {
            if (_applicationFrame != null)
            {
                _applicationFrame.Navigated -= new NavigatedEventHandler(_ApplicationFrame_Navigated);
                _applicationFrame.Navigating -= new NavigatingCancelEventHandler(_ApplicationFrame_Navigating);
                _applicationFrame.Obscured -= new EventHandler<Microsoft.Phone.Controls.ObscuredEventArgs>(_ApplicationFrame_Obscured);
                _applicationFrame.Unobscured -= new EventHandler(_ApplicationFrame_Unobscured);
                _applicationFrame = null;

                _applicationPageSourceUri = null;
            }

            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }

            // The manager reference is dropped here and then looked up again at the end, only so
            // the cache configuration can be saved.
            _adsManager = null;

            if (_browser != null)
            {
                // Blanking the browsers frees the ad pages. Their handlers are removed right
                // afterwards, so these blank loads are not processed.
                _browser.Navigate(_blankPage);
                _browser.Visibility = System.Windows.Visibility.Collapsed;
                _browser.LoadCompleted -= new LoadCompletedEventHandler(_Browser_LoadCompleted);
                _browser.NavigationFailed -= new NavigationFailedEventHandler(_Browser_NavigationFailed);
            }

            if (_browserSecond != null)
            {
                _browserSecond.Navigate(_blankPage);
                _browserSecond.Visibility = System.Windows.Visibility.Collapsed;
                _browserSecond.LoadCompleted -= new LoadCompletedEventHandler(_Browser_LoadCompleted);
                _browserSecond.NavigationFailed -= new NavigationFailedEventHandler(_Browser_NavigationFailed);
            }

            _appIsActive = false;
            _adControlInitialized = false;

            Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated -= new EventHandler<Microsoft.Phone.Shell.DeactivatedEventArgs>(Current_Deactivated);
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Activated -= new EventHandler<Microsoft.Phone.Shell.ActivatedEventArgs>(Current_Activated);


            if (_adsManager == null)
            {
                _adsManager = AdsManager.GetManager(AdUnitId, Type);
            }
            if (_adsManager != null)
            {
                AdsCache cache = _adsManager.GetCache(AdUnitId, Type);
                if (cache != null)
                {
                    cache.SaveConfig();
                }
            }

        }

        /// <summary>
        /// Resumes refreshing only when the hosting page is still the frame's current page, for
        /// example when a popup or the lock screen goes away.
        /// </summary>
        private void _ApplicationFrame_Unobscured(object sender, EventArgs e)
        {
            if (_applicationFrame != null && _applicationFrame.Source == _applicationPageSourceUri)
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Pauses refreshing when something covers the hosting page.
        /// </summary>
        private void _ApplicationFrame_Obscured(object sender, Microsoft.Phone.Controls.ObscuredEventArgs e)
        {
            if (_applicationFrame != null && _applicationFrame.Source == _applicationPageSourceUri)
            {
                PauseTimer();
            }
        }




        private void _ApplicationFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Reactivates only when the sender's Source and the target Uri both equal the hosting
            // page and the control is currently inactive.
            if (((NavigationService)sender).Source == _applicationPageSourceUri &&
                e.Uri == _applicationPageSourceUri &&
                !_appIsActive)
            {
                ActivateAdControl();
            }
        }

        private void _ApplicationFrame_Navigated(object sender, NavigationEventArgs e)
        {
            // Deactivates when the frame navigates from the hosting page to a different Uri while
            // the control is active.
            if (((NavigationService)sender).Source == _applicationPageSourceUri &&
                e.Uri != _applicationPageSourceUri &&
                _appIsActive)
            {
                DeactivateAdControl();
            }
        }

        private void ActivateAdControl()
        {
            // Restarts the refresh timer before marking the control active again.
            if (IsAutoRefreshEnabled)
            {
                StartTimer();
            }

            _appIsActive = true;
        }

        private void DeactivateAdControl()
        {
            // Marks the control inactive and pauses refreshing while its page is not shown.
            _appIsActive = false;
            if (IsAutoRefreshEnabled)
            {
                PauseTimer();
            }
        }

        private void LoadDesignView()
        {
            // Designer-only preview: a logo brush is placed on the back panel and the back browser
            // is collapsed, so the control looks populated without network access.
            if (DesignerProperties.IsInDesignTool)
            {
                if (_back != null)
                {
                    ImageBrush brush = new ImageBrush
                    {
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        ImageSource = new BitmapImage(new Uri("/ElviRix.Advertising;component/Images/logo.png", UriKind.Relative))
                        {
                            CreateOptions = BitmapCreateOptions.None
                        }
                    };
                    _back.Background = brush;

                    WebBrowser browser = GetBackBrowser();
                    if (browser != null)
                    {
                        browser.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }

        private void _Browser_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // A failed ad navigation collapses the control. Clearing the animation flag lets a
            // manual Refresh proceed again.
            AutoCollapse();
            _isAnimation = false;
        }

        private void _Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Restarts the timer that RefreshAdAndDisplay paused while it fetched the ad.
            if (this.IsAutoRefreshEnabled)
            {
                StartTimer();
            }

            //If the two webBrowsers about: blank, the blank page is not monitored and shown
            if (e.Uri != _blankPage)
            {
                // After the delay, the steps must run in this order. NotifyShow reads the tag of
                // the back browser, which holds the just-loaded ad only until
                // ReverseBrowserWithAnimation makes it the fore browser.
                new DelayAction(100).Invoke(
                    () =>
                    {   
                        //Show New Image
                        NotifyShow();
                        //Reverse WebBrowser
                        ReverseBrowserWithAnimation();
                        //Notify user refresh Ad completed
                        RaiseAdCompleted(this);
                    });
                
            }
        }

        /// <summary>
        /// Returns the first visible browser, checking _browser before _browserSecond. It returns
        /// null when neither is visible, as before the first ad loads.
        /// </summary>
        private WebBrowser GetForeBrowser()
        {
            //Forebrowser is now visible
            if (_browser != null && _browser.Visibility == System.Windows.Visibility.Visible)
            {
                return _browser;
            }

            //Forebrowser is now visible
            if (_browserSecond != null && _browserSecond.Visibility == System.Windows.Visibility.Visible)
            {
                return _browserSecond;
            }

            return null;
        }

        /// <summary>
        /// Returns the complement of the fore browser. If _browser is missing or visible, the
        /// result is _browserSecond, which may be null; otherwise it is _browser. While an
        /// animation runs both browsers are visible, so these two methods then report _browser as
        /// fore and _browserSecond as back. The swap code therefore captures both browsers before
        /// changing them.
        /// </summary>
        private WebBrowser GetBackBrowser()
        {
            // Forebrowser is now visible
            if (_browser == null || _browser.Visibility == System.Windows.Visibility.Visible)
            {
                return _browserSecond;
            }
            else
            {
                return _browser;
            }
        }

        /// <summary>
        /// Reverse browser tag and layer
        /// </summary>
        private void ReverseBrowser()
        {
            // Swaps without animation. The fore browser is collapsed, and the back browser is
            // raised, made visible and moved back to offset 0. If RenderTransform is not a
            // CompositeTransform, the cast throws and the empty catch skips only that reset. The
            // animation flag is cleared in every case.
            WebBrowser fore = GetForeBrowser();
            WebBrowser back = GetBackBrowser();

            if (fore != null)
            {
                fore.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (back != null)
            {
                Canvas.SetZIndex(back, 1);
                back.Visibility = System.Windows.Visibility.Visible;
                try
                {//may be the animation is playing
                    ((CompositeTransform)back.RenderTransform).TranslateY = 0;
                }
                catch {}
            }

            _isAnimation = false;
        }

        
        /// <summary>
        /// Reverse browser layer with animation
        /// </summary>
        private void ReverseBrowserWithAnimation()
        {
            // Only banners slide. The incoming back browser starts one banner height above
            // (TranslateY of -h) and both browsers move down by h over 500 ms with exponential
            // ease-out. With an h of 80, for example, back goes from -80 to 0 and fore from 0 to
            // 80. Any exception, or a non-banner type, falls back to the instant ReverseBrowser
            // swap.
            WebBrowser fore = GetForeBrowser();
            WebBrowser back = GetBackBrowser();

            if (fore != null && back != null && Type == AdType.Banner)
            {
                Size adSize = Utility.GetBannerSize();
                try
                {
                    //Ad clip mask
                    this.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(new Point(0, 0), adSize)
                    };

                    ((CompositeTransform)back.RenderTransform).TranslateY = -adSize.Height;
                    // The incoming browser is made visible and placed above the outgoing one
                    // before the storyboard starts, so it slides in over the current ad.
                    back.Visibility = System.Windows.Visibility.Visible;
                    Canvas.SetZIndex(back, 1);
                    Canvas.SetZIndex(fore, 0);

                    DoubleAnimation backAnimation = new DoubleAnimation
                    {
                        To = 0,
                        Duration = TimeSpan.FromMilliseconds(500),
                        EasingFunction = new ExponentialEase
                        {
                            EasingMode = EasingMode.EaseOut
                        }
                    };

                    Storyboard.SetTarget(backAnimation, back);
                    Storyboard.SetTargetProperty(backAnimation, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateY)"));

                    DoubleAnimation foreAnimation = new DoubleAnimation()
                    {
                        To = adSize.Height,
                        Duration = TimeSpan.FromMilliseconds(500),
                        EasingFunction = new ExponentialEase
                        {
                            EasingMode = EasingMode.EaseOut
                        }
                    };

                    Storyboard.SetTarget(foreAnimation, fore);
                    Storyboard.SetTargetProperty(foreAnimation, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateY)"));

                    Storyboard sb = new Storyboard
                    {
                        FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop,
                        Children = 
                        {
                            backAnimation,foreAnimation
                        }
                    };
                    // With FillBehavior.Stop, the animated values revert to their base values when
                    // the storyboard ends. The offsets therefore have to be set explicitly here:
                    // back settles at 0, and fore is collapsed and parked at -h, ready to be the
                    // next incoming browser.
                    sb.Completed += (s, e) =>
                    {
                        ((CompositeTransform)back.RenderTransform).TranslateY = 0;

                        fore.Visibility = Visibility.Collapsed;
                        ((CompositeTransform)fore.RenderTransform).TranslateY = -adSize.Height;

                        _isAnimation = false;
                    };

                    sb.Begin();
                }
                catch 
                {
                    ReverseBrowser();
                }
            }
            else
            {
                ReverseBrowser();
            }
        }

        private void _Timer_Tick(object sender, EventArgs e)
        {
            // A tick while parented fetches a fresh ad and restores the full interval, which
            // PauseTimer may have shortened. If the interval is 30 and a pause cut it to 10, for
            // example, it goes back to 30 here. Without a parent, the control unloads instead.
            if (this.Parent != null)
            {
                RefreshAdAndDisplay(false);
                _timeAtLastRotation = DateTime.Now;
                _timer.Interval = new TimeSpan(0, 0, AutoRefreshIntervalInSeconds);
            }
            else
            {
                if (this.Parent == null)
                {
                    UnloadAdControl();
                }
            }

        }

        private void PauseTimer()
        {
            //Only need Banner, but do not rule it out to meet the overall
            if (Type != AdType.Banner)
                return;

            // Banner-only. Stopping keeps only the remaining time as the next interval. With an
            // interval of 30 s and 12 s since the last rotation, the new interval is 18 s. If the
            // elapsed time is larger than the interval, the difference is not positive and the old
            // interval is kept.
            if (_timer != null && _timer.IsEnabled)
            {
                _timer.Stop();
                TimeSpan timePassedSinceLastRotation = _timer.Interval - (DateTime.Now - _timeAtLastRotation);

                if (timePassedSinceLastRotation.TotalMilliseconds > 0)
                {
                    _timer.Interval = timePassedSinceLastRotation;
                }
            }
        }

        private void StartTimer()
        {
            //Only need Banner, but do not rule it out to meet the overall
            if (Type != AdType.Banner)
                return;
            if (!IsAutoRefreshEnabled)
                return;
            
            // Acts only when a banner has a timer, auto-refresh is on and the timer is stopped.
            // Resetting the timestamp makes the next pause measure from this restart. An 18 s
            // interval paused again after 5 s, for example, becomes 13 s.
            if (_timer != null && !_timer.IsEnabled)
            {
                _timeAtLastRotation = DateTime.Now;
                _timer.Start();
            }
        }

        /// <summary>
        /// Refresh Ad and display
        /// </summary>
        private void RefreshAdAndDisplay(bool fromCache)
        {
            // Suspension, a disabled control or no network end the call silently. A control
            // without a parent unloads. A busy manager skips the request. The timer is paused
            // during the fetch. In the callback, every exit restarts the timer except a successful
            // navigation, where _Browser_LoadCompleted takes over.
            if (_isSuspended)
                return;

            if (!this.IsEnabled || !DeviceNetworkInformation.IsNetworkAvailable)
                return;

            if (this.Parent == null)
            {
                UnloadAdControl();
                return;
            }

            if (_adsManager != null)
            {
                if (!_adsManager.IsBusy)
                {
                    if (IsAutoRefreshEnabled)
                    {
                        PauseTimer();
                    }


                    // fromCache is passed straight to GetAd. The callback result is applied on the
                    // UI thread.
                    _adsManager.GetAd(item =>
                    {
                        this.Dispatcher.BeginInvoke(() =>
                        {

                            if (item != null)
                            {
                                AutoUncollapse();

                                WebBrowser back = GetBackBrowser();
                                if (back == null)
                                {
                                    StartTimer();
                                    return;
                                }

                                WebBrowser fore = GetForeBrowser();
                                // The fetch is treated as a no-op when there is no back browser,
                                // when the fore browser already shows the same local Uri, or when
                                // the item has no local Uri.
                                if (fore != null && (fore.Source == item.LocalUri))
                                {
                                    StartTimer();
                                    return;
                                }

                                if (item.LocalUri == null)
                                {
                                    StartTimer();
                                    return;
                                }

                                RaiseAdRefreshed(this);
                                _isAnimation = true;

                                // The tag carries the AdCacheItem with the new page, so HasAd,
                                // ClickAd and the notify methods can find the ad data of whichever
                                // browser shows it.
                                back.Tag = item;
                                back.Navigate(item.LocalUri);
                            }
                            else
                            {
                                AutoCollapse();
                                StartTimer();
                            }
                        });

                    }, fromCache);

                }
            }
        }

        /// <summary>
        /// Click Ad
        /// </summary>
        private void ClickAd()
        {
            //Send Click Request
            NotifyClick();

            // Handles a tap on the ad. The click is reported first, then the fore browser's
            // ClickMethod decides the action: StorePage opens the store task with ClickUri as the
            // content identifier, and WebPage opens the web browser task with ClickUri as an
            // absolute Uri. Exceptions from creating or showing a task, including a ClickUri that
            // is not absolute, are swallowed before the engaged event is raised.
            WebBrowser fore = GetForeBrowser();
            if (fore != null)
            {
                AdCacheItem item = fore.Tag as AdCacheItem;
                if (item != null)
                {
                    if (item.ClickMethod == AdClickMethod.StorePage)
                    {
                        //Ad action is to open store page

                        try
                        {
                            MarketplaceDetailTask market = new MarketplaceDetailTask
                            {
                                ContentIdentifier = item.ClickUri
                            };
                            market.Show();
                            _isEngaged = true;
                            RaiseIsEngagedChanged(this);
                        }
                        catch { }
                    }
                    if (item.ClickMethod == AdClickMethod.WebPage)
                    {
                        try
                        {
                            WebBrowserTask browser = new WebBrowserTask
                            {
                                Uri = new Uri(item.ClickUri, UriKind.Absolute)
                            };
                            browser.Show();
                            _isEngaged = true;
                            RaiseIsEngagedChanged(this);
                        }
                        catch { }

                    }

                    _isEngaged = false;
                }
            }
        }

        /// <summary>
        /// Send a click ads message to the server
        /// </summary>
        private void NotifyClick()
        {
            // No click is reported on the emulator. Otherwise the ad id and unit id from the fore
            // browser's tag are sent together with the application id and the control's location.
            if (AdControlBase.IsEmulator)
            {
                return;
            }
            WebBrowser fore = GetForeBrowser();
            if (fore != null)
            {
                AdCacheItem item = fore.Tag as AdCacheItem;
                if (item != null)
                {
                    Ad ad = new Ad
                    {
                        Id = item.AdId,
                        UnitId = item.UnitId
                    };
                    ad.Click(AdsManager.ApplicationId, this.Latitude, this.Longitude);
                }
            }
        }

        /// <summary>
        /// Send a show ads message to the server
        /// </summary>
        private void NotifyShow()
        {
            // Reads the back browser because this runs before the swap, while the newly loaded ad
            // is still behind. The emulator is skipped, just as in NotifyClick.
            if (AdControlBase.IsEmulator)
            {
                return;
            }

            WebBrowser back = GetBackBrowser();
            if (back != null)
            {
                AdCacheItem item = back.Tag as AdCacheItem;
                if (item != null)
                {
                    Ad ad = new Ad
                    {
                        Id = item.AdId,
                        UnitId = item.UnitId
                    };
                     ad.Show(AdsManager.ApplicationId, this.Latitude, this.Longitude);
                }
            }

        }
        #endregion

        #region Public Method

        /// <summary>
        /// Refresh ad
        /// </summary>
        public override void Refresh()
        {
            //If disabled or suspended  =》Exit
            if (!this.IsEnabled || _isSuspended)
            {
                // Manual refresh runs these checks in order: disabled or suspended, then no
                // network, then auto-refresh on, then an animation in progress. The first check
                // that fails raises ErrorOccurred with its Error.GetError code and stops. Only
                // when all pass is a fresh, non-cached ad requested.
                RaiseErrorOccurredEvent(this, Error.GetError(10002));
                return;
            }

            //If network is down  =》 Exit
            if (!DeviceNetworkInformation.IsNetworkAvailable)
            {
                RaiseErrorOccurredEvent(this, Error.GetError(10003));
                return;
            }


            //Only when IsAutoRefresh is false , can be refresh
            if (this.IsAutoRefreshEnabled)
            {
                RaiseErrorOccurredEvent(this, Error.GetError(10004));
                return;
            }


            //If In the process of animation,refresh is not allowed
            if (_isAnimation)
            {
                RaiseErrorOccurredEvent(this, Error.GetError(10005));
                return;
            }

            //refresh ad 
            RefreshAdAndDisplay(false);
        }

        /// <summary>
        /// Resume ad
        /// </summary>
        public override void Resume()
        {
            // Acts only on a real change from suspended. The timer restarts, and the control is
            // made visible only when auto-collapse is enabled.
            if (_isSuspended)
            {
                _isSuspended = false;
                if (this.IsAutoRefreshEnabled)
                {
                    StartTimer();
                }
                if (this.IsAutoCollapseEnabled)
                {
                    AutoUncollapse();
                }
            }
        }

        /// <summary>
        /// Suspend ad
        /// </summary>
        public override void Suspend()
        {
            // The mirror of Resume. The timer pauses and keeps its remaining interval, and the
            // control collapses only when auto-collapse is enabled.
            if (!_isSuspended)
            {
                _isSuspended = true;
                if (IsAutoRefreshEnabled)
                {
                    PauseTimer();
                }
                if (IsAutoCollapseEnabled)
                {
                    AutoCollapse();
                }
            }
        }
        #endregion

        #region Protected Method

        /// <summary>
        /// When the type properties change, it needs more validation
        /// </summary>
        /// <returns>Validation result</returns>
        protected override bool OnTypePropertyChanged()
        {

            // Rejects a Type change once a manager for a different type has been obtained. Before
            // any manager exists, every value is accepted.
            if (_adsManager != null && _adsManager.Type != this.Type)
                return false;

            return true;
        }

        /// <summary>
        /// when IsAutoRefresh property changes, it needs some effort
        /// </summary>
        protected override void OnIsAutoRefreshEnabledPropertyChanged()
        {
            // Keeps the timer in step with the property. StartTimer also checks the flag itself,
            // and both timer methods ignore non-banner types.
            if (this.IsAutoRefreshEnabled)
            {
                StartTimer();
            }
            else
            {
                PauseTimer();
            }
        }
        #endregion
        
        /// <summary>
        /// Used when no ad can be shown or the size does not match. It collapses the control
        /// regardless of IsAutoCollapseEnabled, which only Suspend and Resume consult.
        /// </summary>
        private void AutoCollapse()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Used when an ad arrives, the size matches, or the control resumes with auto-collapse
        /// enabled.
        /// </summary>
        private void AutoUncollapse()
        {
            Visibility = Visibility.Visible;
        }

        
    }
}
