namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// XLive Service Manager
    /// </summary>
    internal static class XLiveServiceManager
    {
        private static AdvertisingService _advertisingService;

        /// <summary>
        /// advertising service
        /// </summary>
        internal static AdvertisingService AdvertisingService
        {
            // Created on first access and reused afterwards.
            get { return _advertisingService ?? (_advertisingService = new AdvertisingService()); }
        }
    }
}
