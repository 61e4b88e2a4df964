/*
 * Represents one ad unit, validated on construction, with its settings and the ads fetched for it;
 * GetAds checks the application id and hands the unit to the advertising service, and SetAds
 * replaces the held list wholesale.
 */
using System;
using System.Collections.Generic;

namespace ElviRix.Advertising
{
    internal class AdUnit : AsyncObject
    {
        /// <summary>
        /// Starts empty so Ads returns no null before SetAds runs; SetAds later stores whatever
        /// list it is given, null included.
        /// </summary>
        private List<Ad> _ads = new List<Ad>();           

        public AdUnit(string unitId)
        {
            if (string.IsNullOrWhiteSpace(unitId))
            {
                throw new ArgumentNullException("unitId");
            }

            UnitId = unitId;
        }

        public string UnitId { get; private set; }

        public AdType Type { get; set; }

        public int AutoRefreshInterval { get; set; }

        public bool IsDebug { get; set; }

        public bool IsAutoCollapse { get; set; }

        public bool IsAutoRefresh { get; set; }

        public string Tag { get; set; }

        public AdCacheExpiration Cache { get; set; }

        public IEnumerable<Ad> Ads
        {
            get
            {
                return _ads;
            }
        }

        internal void SetAds(List<Ad> list)
        {
            _ads = list;
        }

        public void GetAds(string applicationId, AsyncEventHandler callback)
        {
            if (applicationId == null)
            {
                throw new System.ArgumentNullException("applicationId");
            }

            // Reached only with non-null ids, so this catches empty or whitespace-only values such
            // as " ".
            if (string.IsNullOrWhiteSpace(applicationId))
            {
                throw new System.ArgumentException("applicationId format is invalid.");
            }

            Service.XLiveServiceManager.AdvertisingService.GetAds(this, callback);
        }
    }
}
