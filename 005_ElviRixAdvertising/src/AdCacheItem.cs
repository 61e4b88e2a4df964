/*
 * Holds one downloaded ad as it is stored in the local cache, and converts it to and from an Ad
 * XML element with one child per property. ToXml writes every child, with empty text for a null
 * Uri, ClickUri, LocalUri or LocalId. FromXml reads them back and returns null when a required
 * child is missing or a type or URI value does not parse. Both comparison methods order items by
 * cache Time: Compare puts the oldest first and CompareTo puts the newest first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
namespace ElviRix.Advertising
{
    /// <summary>
    /// 表示广告缓存的数据项
    /// </summary>
    class AdCacheItem: IComparer<AdCacheItem>, IComparable<AdCacheItem>
    {
        /// <summary>
        /// 广告的内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 广告Id
        /// </summary>
        public string AdId { get; set; }

        /// <summary>
        /// 广告单元Id
        /// </summary>
        public string UnitId { get; set; }

        /// <summary>
        /// 广告类型
        /// </summary>
        public AdType Type { get; set; }

        /// <summary>
        /// 包含广告资源的远端Uri
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// 广告客户的点击链接
        /// </summary>
        public string ClickUri { get; set; }

        /// <summary>
        /// 在客户端点击广告之后的操作
        /// </summary>
        public AdClickMethod ClickMethod { get; set; }
       
        /// <summary>
        /// 缓存时间
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// 使用本地存储对象表示的 Uri
        /// </summary>
        public Uri LocalUri { get; set; }

        /// <summary>
        /// 本地存储标识Id
        /// </summary>
        public string LocalId { get; set; }

        /// <summary>
        /// Writes the nine properties as child elements in a fixed order. Time uses the invariant
        /// culture so FromXml can parse it back under any regional settings.
        /// </summary>
        public XElement ToXml()
        {
            var element = new XElement("Ad");
            var adId = new XElement("AdId") { Value = AdId };
            var unitId = new XElement("UnitId") { Value = UnitId };
            var type = new XElement("Type") { Value = Type.ToString() };
            var uri = new XElement("Uri") { Value = Uri == null ? "" : Uri.ToString() };
            var clickUri = new XElement("ClickUri") { Value = ClickUri == null ? "" : ClickUri.ToString(CultureInfo.InvariantCulture) };
            var clickMethod = new XElement("ClickMethod") { Value = ClickMethod.ToString() };
            var time = new XElement("Time") { Value = Time.ToString(CultureInfo.InvariantCulture) };
            var localUri = new XElement("LocalUri") { Value = LocalUri == null ? "" : LocalUri.ToString() };
            var localId = new XElement("LocalId") { Value = LocalId == null ? "" : LocalId.ToString(CultureInfo.InvariantCulture) };
            element.Add(adId);
            element.Add(unitId);
            element.Add(type);
            element.Add(uri);
            element.Add(clickUri);
            element.Add(clickMethod);
            element.Add(time);
            element.Add(localUri);
            element.Add(localId);
            return element;
        }

        /// <summary>
        /// Needs the AdId, UnitId, Type, Uri, ClickUri, ClickMethod and LocalUri children and
        /// returns null if any is absent. Time and LocalId are optional; when missing they keep
        /// their defaults, DateTime.MinValue and null.
        /// </summary>
        public static AdCacheItem FromXml(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var adIdElement = element.Element("AdId");
            if (adIdElement == null)
            {
                return null;
            }

            var unitIdElement = element.Element("UnitId");
            if (unitIdElement == null)
            {
                return null;
            }

            var typeElement = element.Element("Type");
            if (typeElement == null)
            {
                return null;
            }

            var uriElement = element.Element("Uri");
            if (uriElement == null)
            {
                return null;
            }

            var clickUriElement = element.Element("ClickUri");
            if (clickUriElement == null)
            {
                return null;
            }

            var clickMethodElement = element.Element("ClickMethod");
            if (clickMethodElement == null)
            {
                return null;
            }

            var localUriElement = element.Element("LocalUri");
            if (localUriElement == null)
            {
                return null;
            }

            var cacheItem = new AdCacheItem
            {
                AdId = adIdElement.Value,
                UnitId = unitIdElement.Value
            };

            // The enum name is matched case-insensitively. An unknown name makes Enum.Parse throw,
            // and the catch turns that into a null result instead of letting the exception reach
            // the caller.
            try
            {
                cacheItem.Type = (AdType)System.Enum.Parse(typeof(AdType), typeElement.Value, true);
            }
            catch
            {
                return null;
            }

            Uri uri;
            // The remote content URI must parse as absolute, such as an http address; a relative
            // value rejects the whole item.
            if (!Uri.TryCreate(uriElement.Value, UriKind.Absolute, out uri))
            {
                return null;
            }

            cacheItem.Uri = uri;
            cacheItem.ClickUri = clickUriElement.Value;
            cacheItem.ClickMethod = (AdClickMethod)Enum.Parse(typeof(AdClickMethod), clickMethodElement.Value, true);
            Uri localUri;
            // LocalUri must parse as relative, so a path-like value is accepted while an absolute
            // address rejects the item.
            if (!Uri.TryCreate(localUriElement.Value, UriKind.Relative, out localUri))
            {
                return null;
            }

            cacheItem.LocalUri = localUri;
            var timeElement = element.Element("Time");
            if (timeElement != null)
            {
                // Parsed with the invariant culture to match the text that ToXml writes.
                cacheItem.Time = DateTime.Parse(timeElement.Value, CultureInfo.InvariantCulture);
            }

            var localIdElement = element.Element("LocalId");
            if (localIdElement != null)
            {
                cacheItem.LocalId = localIdElement.Value;
            }

            return cacheItem;
        }

        /// <summary>
        /// Ascending by cache time: a negative result means x was cached before y.
        /// </summary>
        public int Compare(AdCacheItem x, AdCacheItem y)
        {
            return DateTime.Compare(x.Time, y.Time);
        }

        /// <summary>
        /// The arguments to DateTime.Compare are swapped, so sorting with this method puts the most
        /// recently cached item first. A null other compares as equal.
        /// </summary>
        public int CompareTo(AdCacheItem other)
        {
            if (other == null)
            {
                return 0;
            }
            return DateTime.Compare(other.Time, this.Time);
        }
    }
}
