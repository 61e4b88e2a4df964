/*
 * Supplies ads for one ad unit and type by combining newly announced ads with a disk-backed cache.
 * All managers share a static list of AdsCache objects, one per UnitId and Type; the first manager
 * for a pair creates and loads it, and every cache is saved when the app closes or hits an
 * unhandled exception. ApendData queues new ads. GetAd then either downloads the next source ad
 * and saves it to disk and the cache, or rotates through the cache in the unit's stored display
 * order. After a display, GetPreloadAdCore downloads the next queued ad in the background, and
 * IsBusy limits this to one preload at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Microsoft.Phone.Shell;
namespace ElviRix.Advertising
{
    /// <summary>
    /// 广告管理(添加/获取广告)
    /// </summary>
    class AdsManager
    {
        /// <summary>
        /// 放置缓存管理器
        /// </summary>
        static readonly List<AdsCache> Caches;
        /// <summary>
        /// Holds one manager per UnitId and Type for Interstitial and FullScreen ads, so their
        /// source list and queue last between requests; Banner managers are never stored here.
        /// </summary>
        static readonly List<AdsManager> ManagerCache;

        /// <summary>
        /// 应用程序Id
        /// </summary>
        public static string ApplicationId { get; set; }

        /// <summary>
        /// 是否正在工作中
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// 广告单元Id
        /// </summary>
        public string UnitId { get; private set; }

        /// <summary>
        /// 广告类型
        /// </summary>
        internal AdType Type { get; private set; }

        static AdsManager()
        {
            Caches = new List<AdsCache>();
            ManagerCache = new List<AdsManager>();
            // Subscribed once in the static constructor, so every cache in Caches is saved on app
            // close and on any unhandled exception.
            PhoneApplicationService.Current.Closing += Current_Closing;
            Application.Current.UnhandledException += Current_UnhandledException;
        }

        /// <summary>
        /// 在关闭程序的时候保存本地缓存
        /// </summary>
        static void Current_Closing(object sender, ClosingEventArgs e)
        {
            foreach (var cache in Caches)
            {
                cache.Save();
            }
        }

        /// <summary>
        /// 在发生未知错误的时候保存本地缓存
        /// </summary>
        static void Current_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            foreach (var cache in Caches)
            {
                cache.Save();
            }
        }

        /// <summary>
        /// 获取广告管理器
        /// </summary>
        public static AdsManager GetManager(string unitId, AdType type)
        {
            // A Banner request always gets a new manager, although that manager still shares the
            // static cache for its unit. Interstitial and FullScreen return the stored instance
            // and create it on first request. Any other AdType throws.
            switch (type)
            {
                case AdType.Banner:
                    return new AdsManager(unitId, type);
                case AdType.Interstitial:
                case AdType.FullScreen:
                    var manager = ManagerCache.FirstOrDefault(m => m.UnitId == unitId && m.Type == type);
                    if (manager == null)
                    {
                        manager = new AdsManager(unitId, type);
                        ManagerCache.Add(manager);
                    }
                    return manager;
                default:
                    throw new ArgumentException("Invalid type.");
            }
        }

        /// <summary>
        /// 存放广告资源
        /// </summary>
        readonly List<Ad> _source = new List<Ad>();
        /// <summary>
        /// Holds the ads added by ApendData in arrival order. GetAdCore removes the head after each
        /// successful save, and GetPreloadAdCore reads the head to choose what to preload.
        /// </summary>
        readonly Queue<Ad> _displayQueue = new Queue<Ad>();

        /// <summary>
        /// 当前广告索引
        /// </summary>
        int _currentSourceIndex = -1;
        /// <summary>
        /// Position in the cache's OrderedUnitAdsList of the ad this manager last chose. It stays
        /// -1 until an ad is chosen or the position is restored from AdOffset.
        /// </summary>
        int _currentCacheIndex = -1;

        /// <summary>
        /// 构造函数
        /// </summary>
        AdsManager(string unitId, AdType type)
        {
            UnitId = unitId;
            Type = type;
            // Only the first manager for a UnitId and Type creates, loads and registers the cache
            // and seeds its index from the saved offset. Later managers find the shared cache and
            // start at -1.
            var cache = GetCache(unitId, type);
            if (cache == null)
            {
                cache = new AdsCache(unitId, type);
                cache.Load();

                // Expired entries are pruned before the cache is registered for other managers to
                // use.
                this.RemoveExpiredAds(cache);
                _currentCacheIndex = cache.AdOffset.Offset;
                Caches.Add(cache);
            }
        }

        #region internal method

        /// <summary>
        /// True only when the shared cache for this manager's unit holds at least one item; ads
        /// still waiting in the source list do not count.
        /// </summary>
        internal bool HasAd()
        {
            var cache = GetCache(this.UnitId, Type);
            if (cache == null)
            {
                return false;
            }
            else
            {
                return cache.Count > 0;
            }
        }

        /// <summary>
        /// 移除过期的广告单元
        /// </summary>
        internal bool RemoveExpiredUnits(string unitId, AdType type)
        {
            var cache = GetCache(unitId, type);
            // When the cache's ValidateTime has passed, the stored display order is cleared and
            // saved, and this manager's unit is dropped from AdUnitManager. Returns true only in
            // that case.
            if (cache != null && cache.ValidateTime < DateTime.Now)
            {
                cache.OrderedUnitAdsList.Clear();
                cache.SaveUnit();
                var unit = AdUnitManager.GetUnit(this.UnitId, this.Type);
                if (unit != null)
                {
                    AdUnitManager.RemoveUnit(unit);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新缓存中的单元预定顺序展示Id
        /// </summary>
        internal void UpdateUnitCache(AdUnit unit)
        {
            var cache = this.GetCache(unit.UnitId, unit.Type);
            if (cache != null)
            {
                // The old and new display orders are compared as the concatenation of their ad ids
                // in sequence. A reorder such as 1,2 becoming 2,1 changes the string and triggers
                // a rebuild.
                var sb = new StringBuilder();
                var sb2 = new StringBuilder();

                foreach (var cacheAdId in cache.OrderedUnitAdsList)
                {
                    sb.Append(cacheAdId);
                }
                foreach (var unitAd in unit.Ads)
                {
                    sb2.Append(unitAd.Id);
                }
                if (sb.ToString() != sb2.ToString())//检测到新的广告列表
                {
                    cache.OrderedUnitAdsList.Clear();//移除旧的广告次序
                    this.RefreshUnitCacheAndResetDisplayOrder(unit, cache);//增加新的广告次序
                }
            }
        }

        /// <summary>
        /// 刷新缓存中的单元展示信息，并重置播放顺序
        /// </summary>
        private void RefreshUnitCacheAndResetDisplayOrder(AdUnit unit, AdsCache cache)
        {
            // Copies the unit's ad ids in order into the cache and saves them before the offset is
            // reset.
            cache.OrderedUnitAdsList.Clear();
            foreach (var unitAd in unit.Ads)
            {
                cache.OrderedUnitAdsList.Add(unitAd.Id);
            }
            cache.SaveUnit();
            this.ResetDisplayOrder(cache);
        }

        private void ResetDisplayOrder(AdsCache cache)
        {
            // An offset of -1 makes GetFromCache ignore the stored position and continue from this
            // manager's own _currentCacheIndex.
            cache.AdOffset.Offset = -1;//重置广告的偏移量
            cache.SaveConfig();
        }

        /// <summary>
        /// 基于Unit配置检查并清除广告缓存
        /// </summary>
        internal void ClearCacheByGeneration(AdUnit unit)
        {
            // A cached generation lower than the unit's marks the stored ads as stale, so all
            // items are dropped and the unit is unregistered. The unit's generation is then copied
            // and the cache saved whether or not anything was removed.
            var cache = this.GetCache(unit.UnitId, unit.Type);
            if (cache != null && unit.Cache != null)
            {
                if (cache.Count > 0 && cache.Generation < unit.Cache.Generation)
                {
                    // The increment clause runs i-- then i++, so i stays 0 and each pass removes
                    // the first item until the cache is empty.
                    for (var i = 0; i < cache.Count; i--, i++)
                    {
                        cache.RemoveAt(i);
                    }
                    AdUnitManager.RemoveUnit(unit);//过期则移除该广告单元，以备重载
                }
                cache.Generation = unit.Cache.Generation;
                cache.Save();
            }
        }

        internal bool IsSameDisplayOrder(AdUnit unit)
        {
            // Compares the ad ids of cached items, in the cache's own order, with the unit's ad
            // ids. Returns false when no cache exists for the unit.
            var cache = GetCache(unit.UnitId, unit.Type);
            if (cache != null)
            {
                var cachedIdSequence = new StringBuilder();
                foreach (var cacheItem in cache)//广告列表
                {
                    cachedIdSequence.Append(cacheItem.AdId);
                }

                var unitAdIdSequence = new StringBuilder();
                foreach (var ad in unit.Ads)
                {
                    unitAdIdSequence.Append(ad.Id);
                }
                return cachedIdSequence.ToString() == unitAdIdSequence.ToString();
            }
            return false;
        }


        /// <summary>
        /// 获取广告缓存
        /// </summary>
        internal AdsCache GetCache(String unitId, AdType type)
        {
            // Finds the shared cache by type and unit id; returns null when no manager has created
            // it yet.
            return Caches.FirstOrDefault(cache => cache.Type == type && cache.UnitId == unitId);
        }

        #endregion

        /// <summary>
        /// 移除过期 广告(资源)
        /// </summary>
        void RemoveExpiredAds(AdsCache cache)
        {
            // Drops items cached more than 7 days ago or lacking a LocalUri or ClickUri. For
            // example, an item cached 8 days ago gives an 8-day span, which compares greater than
            // the timeout.
            var now = DateTime.Now;
            var timeout = TimeSpan.FromDays(7);
            for (var i = 0; i < cache.Count; i++)
            {
                var cd = cache[i];
                var time = now.Subtract(cd.Time);
                if (TimeSpan.Compare(time, timeout) > 0
                    || cd.LocalUri == null
                    || String.IsNullOrWhiteSpace(cd.ClickUri))
                {
                    cache.RemoveAt(i);
                    // Steps back after RemoveAt because the next item has shifted into index i and
                    // would otherwise be skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// 添加广告数据
        /// </summary>
        public void ApendData(AdUnit unit)
        {
            // A null unit is ignored, and ads of another type or unit id are skipped.
            if (unit == null)
            {
                return;
            }

            var cache = this.GetCache(unit.UnitId, this.Type);
            foreach (var ad in unit.Ads)
            {
                if (ad.Type == Type && ad.UnitId == UnitId)
                {
                    //查看资源队列中是否存在相同的内容，或者缓存中是否存在已经下载的相同内容
                    var containsInSource = this._source.Any(d => d.ContentUri == ad.ContentUri);
                    var containsInCache = cache.Any(c => c.Uri == ad.ContentUri);
                    // An ad whose ContentUri is already in the source list or already cached is
                    // not added again, so the source list holds each content URI once.
                    if (!containsInSource && !containsInCache)
                    {
                        _displayQueue.Enqueue(ad);
                        this._source.Add(ad);
                    }
                }
            }
        }

        Ad GetNextSourceAd()
        {
            if (IsBusy)
            {
                return null;
            }

            if (_source.Count > 0)
            {
                // The index only grows, so once every source ad has been handed out each call
                // returns null and GetAd falls back to the cache. While a preload runs, the IsBusy
                // check also returns null.
                _currentSourceIndex++;

                if (_currentSourceIndex < 0 || _currentSourceIndex >= _source.Count)
                {
                    return null;
                }

                var ad = _source[_currentSourceIndex];
                return ad;
            }
            return null;
        }

        public void GetAd(AdsCacheCallback callback, bool fromCache = false)
        {
            // With fromCache set, a cached ad is shown first and a background preload is started.
            // The source list is tried only when the cache yields nothing.
            if (fromCache)
            {
                var cacheItem = GetFromCache();
                if (cacheItem != null)
                {
                    if (callback != null)
                    {
                        callback.Invoke(cacheItem);
                    }
                    GetPreloadAdCore();
                    return;
                }
            }

            var sourceAd = GetNextSourceAd();
            if (sourceAd != null)//从广告源中获取
            {
                GetAdCore(sourceAd, callback, false);
            }
            else//从缓存中获取
            {
                // The callback receives null when the cache is missing or empty, or when its next
                // ordered id has no matching item.
                var cacheItem = GetFromCache();
                if (callback != null)
                {
                    callback.Invoke(cacheItem);
                }
            }
        }

        /// <summary>
        /// Returns the cached item for the ad if one exists. Otherwise it downloads the content
        /// with AdsService and delivers the result in the completion callback. isPreload marks
        /// background downloads, which pass no callback and clear IsBusy when done.
        /// </summary>
        void GetAdCore(Ad ad, AdsCacheCallback callback, bool isPreload)
        {
            if (ad == null)
            {
                throw new ArgumentNullException("ad");
            }

            if (ad.Type != this.Type && callback != null)
            {
                callback.Invoke(null);
            }

            var cacheItem = this.GetFromCache(ad);
            if (cacheItem == null)
            {
                var service = new AdsService(ad.ContentUri);

                service.GetAd((e) =>
                {
                    // Image ads ignore the downloaded text and are shown through a generated HTML
                    // page that references the image URI. Other ads use the downloaded content as
                    // it is.
                    var content = ad.ContentType == AdContentType.Image ? GenerateLocalHtmlForAdImage(ad) : e.Content;
                    if (e.Result && !String.IsNullOrWhiteSpace(content))
                    {
                        cacheItem = new AdCacheItem
                                         {
                                             Content = content,
                                             Time = DateTime.Now,
                                             AdId = ad.Id,
                                             UnitId = ad.UnitId,
                                             Type = ad.Type,
                                             Uri = ad.ContentUri,
                                             ClickUri = ad.ClickUri,
                                             ClickMethod = ad.ClickMethod
                                         };

                        //判断是否存在，并进行保存
                        var cache = this.GetCache(ad.UnitId, ad.Type);
                        if (cache != null)
                        {
                            var cachedCacheItem = cache.FirstOrDefault(c => c.Uri == ad.ContentUri);
                            if (cachedCacheItem == null)
                            {
                                // The item is written to disk first and added to the in-memory
                                // cache only if that succeeds. A failed save hands null to the
                                // callback.
                                var saved = cache.SaveAdCacheItem(cacheItem);
                                if (saved)//在磁盘上保存成功并且加入缓存
                                {
                                    cache.Add(cacheItem);

                                    if (_displayQueue.Count > 0)
                                    {
                                        // Treats the queue head as the ad just downloaded and
                                        // removes it, so the next preload moves on.
                                        _displayQueue.Dequeue();
                                    }

                                    if (!isPreload)
                                    {
                                        // A foreground download becomes the current position in
                                        // the display order and immediately starts preloading the
                                        // next queued ad. IndexOf yields -1 if the ad id is not in
                                        // the stored order.
                                        _currentCacheIndex = cache.OrderedUnitAdsList.IndexOf(cacheItem.AdId);
                                        cache.AdOffset.Offset = _currentCacheIndex;
                                        GetPreloadAdCore();
                                    }
                                }
                                else
                                {
                                    cacheItem = null;
                                }
                            }
                            else
                            {
                                // The same content URI is already cached, so that existing item is
                                // returned instead of saving a duplicate.
                                cacheItem = cachedCacheItem;
                            }
                        }
                        else
                        {
                            cacheItem = null;
                        }
                    }

                    if (isPreload)
                    {
                        // Cleared whether or not the download succeeded, which lets the next
                        // GetPreloadAdCore or GetNextSourceAd call proceed.
                        this.IsBusy = false;
                    }

                    if (callback != null)
                    {
                        callback.Invoke(cacheItem);
                    }
                });
            }
            else
            {
                // For an ad that is already cached, the preload of the next queued ad starts
                // before the callback runs synchronously.
                this.GetPreloadAdCore();
                if (callback != null)
                {
                    callback.Invoke(cacheItem);
                }
            }
        }

        /// <summary>
        /// Builds a page with no margins or scrolling in which the ad image fills the full width.
        /// The ContentUri is written directly into the img src attribute.
        /// </summary>
        private string GenerateLocalHtmlForAdImage(Ad ad)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<html>");
            {
                builder.Append("<head>");
                {
                    builder.Append("<title>");
                    builder.Append("</title>");
                    builder.Append("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">");
                    builder.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" />");
                    builder.Append("<style type=\"text/css\">");
                    {
                        builder.Append("* { margin: 0; padding: 0 }");
                        builder.Append("img { border:0; width: 100% }");
                    }
                    builder.Append("</style>");
                }
                builder.Append("</head>");
                builder.Append("<body style=\"overflow:hidden\" scroll=\"no\">");
                {
                    builder.AppendFormat("<img src=\"{0}\"/>", ad.ContentUri);
                }
                builder.Append("</body>");
            }
            builder.Append("</html>");
            return builder.ToString();
        }

        void GetPreloadAdCore()
        {
            Ad ad = null;
            if (_displayQueue.Count > 0)
            {
                // Only the queue head is considered, and it stays queued until GetAdCore saves it.
                ad = _displayQueue.Peek();
            }

            if (IsBusy)
            {
                ad = null;
            }

            if (ad != null)
            {
                var cachedItem = this.GetFromCache(ad);
                if (cachedItem == null)
                {
                    // Set before the download starts, so GetNextSourceAd and further preloads wait
                    // until the completion callback in GetAdCore clears it.
                    IsBusy = true;
                    GetAdCore(ad, null, true);
                }
            }
        }

        AdCacheItem GetFromCache(Ad ad)
        {
            // Ads of another type are never served from this manager's cache.
            if (ad.Type != Type)
            {
                return null;
            }

            var cache = GetCache(ad.UnitId, ad.Type);
            var item = cache.FirstOrDefault(a => a.Type == ad.Type && a.Uri == ad.ContentUri);
            if (item != null)
            {
                // Finding a cached ad also moves the shared offset to its position, so a later
                // GetFromCache() continues the rotation after it. For example, if the ad is at
                // index 1, the next rotation shows index 2.
                _currentCacheIndex = cache.OrderedUnitAdsList.IndexOf(item.AdId);
                cache.AdOffset.Offset = _currentCacheIndex;//记录最后选取计数的位置
            }
            return item;
        }

        /// <summary>
        /// Advances round-robin through the cache's OrderedUnitAdsList and returns the cached item
        /// with that id, or null if none matches.
        /// </summary>
        AdCacheItem GetFromCache()
        {
            var cache = GetCache(this.UnitId, Type);
            if (cache != null)
            {
                if (cache.Count > 0)
                {
                    // A stored offset of 0 or more overrides this manager's index. With 3 ordered
                    // ids, offset 2 becomes 3, which is out of range and wraps to 0; offset 0
                    // becomes 1.
                    if (cache.AdOffset.Offset >= 0)
                    {
                        _currentCacheIndex = cache.AdOffset.Offset;
                    }
                    _currentCacheIndex++;
                    if (_currentCacheIndex < 0 || _currentCacheIndex >= cache.OrderedUnitAdsList.Count)
                    {
                        _currentCacheIndex = 0;
                    }
                    // Written back to the shared cache so other managers for the same unit
                    // continue from here.
                    cache.AdOffset.Offset = _currentCacheIndex;
                    if(cache.OrderedUnitAdsList.Count > 0)
                    {
                        var selectedAdId = cache.OrderedUnitAdsList[_currentCacheIndex];
                        return cache.FirstOrDefault(t => t.AdId == selectedAdId);
                    }
                }
            }
            return null;
        }
    }
}
