using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace ElviRix.Advertising
{
    /// <summary>
    /// Define base class of Edge, Fixed and Inline AdControl.
    /// </summary>
    public abstract class AdControlBase : Control
    {
        #region Cached fields

        private static PhoneApplicationFrame _cachedPhoneApplicationFrame;

        /// <summary>
        /// NaN marks "not read yet"; the first access with an Application fills it and it is never
        /// refreshed afterwards.
        /// </summary>
        private static double _cachedScreenWidth = double.NaN; // default.

        private static double _cachedScreenHeight = double.NaN;

        #endregion

        #region Property
        /// <summary>
        /// Identifies the IsBackgroundTransparent Dependency Property.
        /// </summary>
        private static readonly DependencyProperty IsBackgroundTransparentProperty = DependencyProperty.Register("IsBackgroundTransparent", typeof(bool), typeof(AdControlBase), new PropertyMetadata(false, OnIsBackgroundTransparentPropertyChanged));
        
        /// <summary>
        /// Identifies the Type Dependency Property.
        /// </summary>
        private static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(AdType), typeof(AdControlBase), new PropertyMetadata(AdType.Banner, OnTypePropertyChanged));

        /// <summary>
        /// Identifies the Latitude Dependency Property.
        /// </summary>
        private static readonly DependencyProperty LatitudeProperty = DependencyProperty.Register("Latitude", typeof(double), typeof(AdControlBase), new PropertyMetadata(double.NaN, OnLatitudePropertyChanged));

        /// <summary>
        /// Identifies the Longitude Dependency Property.
        /// </summary>
        private static readonly DependencyProperty LongitudeProperty = DependencyProperty.Register("Longitude", typeof(double), typeof(AdControlBase), new PropertyMetadata(double.NaN, OnLongitudePropertyChanged));
        
        /// <summary>
        /// Identifies the AdUnitId Dependency Property.
        /// </summary>
        private static readonly DependencyProperty AdUnitIdProperty = DependencyProperty.Register("AdUnitId", typeof(string), typeof(AdControlBase), new PropertyMetadata(null, OnAdUnitIdPropertyChanged));
        
        /// <summary>
        /// Identifies the ApplicationId Dependency Property.
        /// </summary>
        private static readonly DependencyProperty ApplicationIdProperty = DependencyProperty.Register("ApplicationId", typeof(string), typeof(AdControlBase), new PropertyMetadata(null, OnApplicationIdPropertyChanged));
        
        /// <summary>
        /// Identifies the IsAutoRefreshEnabled Dependency Property.
        /// </summary>
        private static readonly DependencyProperty IsAutoRefreshEnabledProperty = DependencyProperty.Register("IsAutoRefreshEnabled", typeof(bool), typeof(AdControlBase), new PropertyMetadata(true, OnIsAutoRefreshEnabledPropertyChanged));

        /// <summary>
        /// Identifies the IsAutoCollapseEnabled Dependency Property.
        /// </summary>
        private static readonly DependencyProperty IsAutoCollapseEnabledProperty = DependencyProperty.Register("IsAutoCollapseEnabled", typeof(bool), typeof(AdControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Identifies the IsCloseIconEnabled Dependency Property.
        /// </summary>
        private static readonly DependencyProperty IsCloseIconEnabledProperty = DependencyProperty.Register("IsCloseIconEnabled", typeof(bool), typeof(AdControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether the ad control's background is transparent.        
        /// </summary>
        [Description("Enables or disables the transparent background of the ads.")]
        [Category("Advertising")]
        public bool IsBackgroundTransparent
        {
            get { return (bool)GetValue(IsBackgroundTransparentProperty); }
            set
            { 
                SetValue(IsBackgroundTransparentProperty,value); 
            }
        }

        /// <summary>
        /// Gets or sets the type of ad.
        /// </summary>
        [Description("The type of an ad.")]
        [Category("Advertising")]
        public AdType Type
        {
            get { return (AdType)GetValue(TypeProperty); }
            set
            { 
                SetValue(TypeProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets the latitude of the user.  
        /// </summary>
        [Description("The latitude of the user. The location is in the format of a latitude coordinate.")]
        [Category("Advertising")]
        public double Latitude
        {
            get { return (double)GetValue(LatitudeProperty); }
            set
            { 
                SetValue(LatitudeProperty, value); 
            }
        } 

        /// <summary>
        /// Gets or sets the longitude of the user. 
        /// </summary>
        [Description("The longitude of the user. The location is in the format of a longitude coordinate.")]
        [Category("Advertising")]
        public double Longitude
        {
            get { return (double)GetValue(LongitudeProperty); }
            set
            { 
                SetValue(LongitudeProperty, value); 
            }
        } 

        /// <summary>
        /// Gets or sets the ad unit identifier for this AdControlBase instance.
        /// </summary>
        [Description("Gets or sets the ad unit identifier for this AdControlBase instance.")]
        [Category("Advertising")]
        public string AdUnitId
        {
            get { return (string)GetValue(AdUnitIdProperty); }
            set
            { 
                SetValue(AdUnitIdProperty, value); 
            }
        }

        /// <summary>
        /// Gets or sets the application ID. This value is provided when you register your Apps to the Developer center.
        /// </summary>
        [Description("The application ID of the app. This value is provided to you when you register the app with developer center.")]
        [Category("Advertising")]
        public string ApplicationId
        {
            get { return (string)GetValue(ApplicationIdProperty); }
            set
            { 
                SetValue(ApplicationIdProperty, value); 
            }
        }

        public bool IsAutoRefreshEnabled
        {
            get { return (bool)GetValue(IsAutoRefreshEnabledProperty); }
            protected set
            { 
                SetValue(IsAutoRefreshEnabledProperty, value); 
            }
        }

        public bool IsAutoCollapseEnabled
        {
            get { return (bool)GetValue(IsAutoCollapseEnabledProperty); }
            protected set
            { 
                SetValue(IsAutoCollapseEnabledProperty, value); 
            }
        }

        /// <summary>
        /// A third of the cached screen width divided by 3.3; e.g. a width of 480 gives about
        /// 145.5.
        /// </summary>
        internal static double MaxMarginWidth { get { return ScreenWidth / 3.3; } }

        internal static double MaxMarginHeight { get { return ScreenHeight / 3.3; } }

        /// <summary>
        /// Gets or sets a bool value indicating whether a close icon is shown for fixed or edge ad.
        /// </summary>
        [Description("Enables or disables the close button.")]
        [Category("Advertising")]
        public bool IsCloseIconEnabled
        {
            get { return (bool)GetValue(IsCloseIconEnabledProperty); }
            set
            { 
                SetValue(IsCloseIconEnabledProperty, value); 
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Occurs when an error occurs.
        /// </summary>
        public event EventHandler<AdErrorEventArgs> ErrorOccurred;

        /// <summary>
        /// Occurs when ad is refreshed and downloaded successfully.
        /// </summary>
        public event EventHandler AdRefreshed;

        /// <summary>
        /// Occurs when engagement status of fixed/edge ad changes.
        /// </summary>
        public event EventHandler IsEngagedChanged;

        /// <summary>
        /// Occurs when ad is shown and inactive for certain amount of time.
        /// </summary>
        public event EventHandler AdCompleted;
        #endregion

        #region PropertyChanged Method

        private static void OnIsBackgroundTransparentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            AdControlBase adControl = (AdControlBase)dependencyObject;
            
            // In the designer the instance hook is skipped so design-time changes do not run
            // control logic.
            if (DesignerProperties.IsInDesignTool) return;

            adControl.OnIsBackgroundTransparentPropertyChanged();
        }

        private static void OnTypePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            AdControlBase control = (AdControlBase)dependencyObject;
            AdType oldValue = (AdType)e.OldValue;

            if (DesignerProperties.IsInDesignTool) return;

            // Subclasses return false to refuse a Type change once initialized; the old value is
            // restored before throwing so the property does not keep the refused value.
            bool canChangeAdType = control.OnTypePropertyChanged();
            if (!canChangeAdType)
            {
                // Restoring the value re-enters this handler with oldValue as the new value.
                dependencyObject.SetValue(TypeProperty, oldValue);
                throw new InvalidOperationException("Ad Control has already been initialized with a different Type.");
            }
        }

        private static void OnApplicationIdPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            string newValue = e.NewValue as string;

            if (DesignerProperties.IsInDesignTool) return;

            // Null or whitespace ids throw, but the property has already taken the new value.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                throw new ArgumentException("ApplicationId must not be null or empty.");
            }

            // The application id is process-wide in AdsManager; the first non-empty value wins and
            // any different later value is reverted and rejected. Setting the same value again is
            // allowed.
            if (!string.IsNullOrWhiteSpace(AdsManager.ApplicationId) && newValue != AdsManager.ApplicationId)
            {
                dependencyObject.SetValue(ApplicationIdProperty, AdsManager.ApplicationId);
                throw new InvalidOperationException("Ad Control has already been initialized with a different ApplicationId.");
              
            }

            AdsManager.ApplicationId = newValue;
        }

        private static void OnAdUnitIdPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            string newValue = e.NewValue as string;

            if (DesignerProperties.IsInDesignTool) return;

            // Null or whitespace ids throw; any other new id is accepted.
            if (string.IsNullOrWhiteSpace(newValue))
            {
                throw new ArgumentException("AdUnitId must not be null or empty.");
            }           
        }

        private static void OnLatitudePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnLongitudePropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnIsAutoRefreshEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            AdControlBase control = (AdControlBase)dependencyObject;

            if (DesignerProperties.IsInDesignTool) return;

            control.OnIsAutoRefreshEnabledPropertyChanged();
        }

        #endregion

        #region Event relate method

        /// <summary>
        /// A null argument throws rather than raising with no data; the handler is copied to a
        /// local so a concurrent unsubscribe cannot null it between check and call.
        /// </summary>
        internal void RaiseErrorOccurredEvent(object sender, AdErrorEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException();
            }

            EventHandler<AdErrorEventArgs> temp = ErrorOccurred;
            if (temp != null)
            {
                temp(sender, e);
            }
        }

        internal void RaiseAdRefreshed(object sender)
        {
            EventHandler temp = AdRefreshed;
            if (temp != null)
            {
                temp(sender, EventArgs.Empty);
            }
        }

        internal void RaiseIsEngagedChanged(object sender)
        {
            EventHandler temp = IsEngagedChanged;
            if (temp != null)
            {
                temp(sender, EventArgs.Empty);
            }
        }

        internal void RaiseAdCompleted(object sender)
        {
            EventHandler temp = AdCompleted;
            if (temp != null)
            {
                temp(sender, EventArgs.Empty);
            }
        }
        #endregion

        #region Constructor

        protected AdControlBase()
        {
            // The RootFrame variable returns null in VS designer and causes exception in Blend designer. 
            // That is why we need to cache it when the first time it is not null.
            if (_cachedPhoneApplicationFrame == null && !DesignerProperties.IsInDesignTool)
            {
                _cachedPhoneApplicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            }
        }

        /// <summary>
        /// Order matters: ApplicationId goes first because its handler validates against and sets
        /// the shared AdsManager id, and Type last so a subclass's OnTypePropertyChanged sees the
        /// ids already set.
        /// </summary>
        protected AdControlBase(string applicationId, string adUnitId, bool isAutoRefreshEnabled, AdType type)
            : this()
        {
            ApplicationId = applicationId;
            AdUnitId = adUnitId;
            IsAutoRefreshEnabled = isAutoRefreshEnabled;
            Type = type;
        }
        #endregion

        #region Protected Method

        protected void OnIsBackgroundTransparentPropertyChanged()
        {

        }

        protected virtual void OnIsAutoRefreshEnabledPropertyChanged()
        {
        }

        /// <summary>
        /// Subclasses override to reject Type changes; the base always accepts.
        /// </summary>
        protected virtual bool OnTypePropertyChanged()
        {
            return true;
        }
        #endregion

        #region Property

        internal static bool IsEmulator
        {
            // Used to tell the emulator from a real device.
            get { return Microsoft.Devices.Environment.DeviceType == Microsoft.Devices.DeviceType.Emulator; }
        }

        internal static PhoneApplicationFrame CachedPhoneApplicationFrame
        {
            get
            {
                // The RootFrame variable returns null in VS designer and causes exception in Blend designer
                // That is why we need to cache it when the first time it is not null
                if (_cachedPhoneApplicationFrame == null && Application.Current != null && Application.Current.RootVisual != null)
                {
                    _cachedPhoneApplicationFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                }

                return _cachedPhoneApplicationFrame;
            }
        }

        internal static double ScreenWidth
        {
            get
            {  
                // If Application.Current is null this returns NaN and MaxMarginWidth becomes NaN
                // too.
                if (double.IsNaN(_cachedScreenWidth) && Application.Current != null)
                {
                    _cachedScreenWidth = Application.Current.Host.Content.ActualWidth;
                }

                return _cachedScreenWidth;
            }
        }

        internal static double ScreenHeight
        {
            get
            {
                if (double.IsNaN(_cachedScreenHeight) && Application.Current != null)
                {
                    _cachedScreenHeight = Application.Current.Host.Content.ActualHeight;
                }

                return _cachedScreenHeight;
            }
        }

        internal static double OrientaionBasedScreenWidth
        {
            get {
                double width = double.NaN;

                if (CachedPhoneApplicationFrame != null)
                {
                    // Orientation is tested as a flag: any portrait variant uses the cached width,
                    // any other the cached height, swapping axes in landscape. E.g. 480x800 in
                    // landscape gives 800.
                    width = (CachedPhoneApplicationFrame.Orientation & PageOrientation.Portrait) == PageOrientation.Portrait ? ScreenWidth : ScreenHeight;
                }

                // NaN when no phone frame is available, such as in a designer.
                return width;
            }
        }

        internal static double OrientaionBasedScreenHeight
        {
            get
            {
                double height = double.NaN;

                if (CachedPhoneApplicationFrame != null)
                {
                    // Mirror of OrientaionBasedScreenWidth: portrait gives the cached height,
                    // landscape the cached width.
                    height = (CachedPhoneApplicationFrame.Orientation & PageOrientation.Portrait) == PageOrientation.Portrait ? ScreenHeight : ScreenWidth;
                }

                return height;
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Starts the Advertising service.
        /// </summary>
        public abstract void Refresh();

        /// <summary>
        /// Resumes the ad service.
        /// </summary>
        public abstract void Resume();

        /// <summary>
        /// Pauses the ad service.
        /// </summary>
        public abstract void Suspend();

        internal void VerifyRequiredParameters()
        {
            // ApplicationId is read from the shared AdsManager, not this control, so an id set by
            // any other control also satisfies the check.
            if (AdsManager.ApplicationId == null || AdUnitId == null)
            {
                throw new InvalidOperationException("ApplicationId and AdUnitId need to be set before using this control.");
            }
        }

        #endregion
    }
}
