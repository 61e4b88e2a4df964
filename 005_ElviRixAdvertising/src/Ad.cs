/*
 * Describes one ad returned for an ad unit and reports clicks and displays of it through the
 * shared advertising service, passing the ad itself plus the caller's application id and
 * coordinates.
 */
using System;

namespace ElviRix.Advertising
{
    internal class Ad : AsyncObject
    {
        public Ad()
        {
        }

        public string UnitId { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Gets the type of the ad.
        /// </summary>
        public AdType Type { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public AdContentType ContentType { get; set; }

        public Uri ContentUri { get; set; }

        public AdClickMethod ClickMethod { get; set; }

        public string ClickUri { get; set; }

        public string Tag { get; set; }

        internal void Click(string applicationId, double latitude, double longitude)
        {
            // The last argument is null, so no completion callback is handed to the service here.
            Service.XLiveServiceManager.AdvertisingService.ClickAd(this, applicationId, latitude, longitude, null);
        }

        internal void Show(string applicationId, double latitude, double longitude)
        {
            Service.XLiveServiceManager.AdvertisingService.ShowAd(this, applicationId, latitude, longitude, null);
        }
    }
}
