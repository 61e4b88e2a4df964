/*
 * Holds the data behind several list views: tags, random ("lucky") images, a paged top list and
 * app recommendations. Each request method returns while the shared Busy flag is set, so only one
 * request of any kind runs at a time. It then sets Busy and sends the URL with its RequestType as
 * the only extra argument. HttpComplate picks the JSON contract from that type and hands the
 * parsed object to ComplateRequest on the dispatcher, which appends to the matching collection and
 * clears Busy. Paging of the top list goes through topUrl and ScrollCommand.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using System.Net;
using DorreTor.api;
using System;

namespace DorreTor.data
{
    public class EtcData : NotifyBaseClass
    {
        public const string EtcTags = "tag";
        public const string EtcLucky = "lucky";
        public const string EtcTop = "top";
        public const string EtcReview = "review";
        public const string EtcApp = "app";
        public const string EtcFeedback = "feed";
        public const string EtcAbout = "about";
        public const string EtcUpdate = "update";

        /// <summary>
        /// Passed as args[0] to the HTTP helper and read back to choose both the JSON contract and
        /// the collection to fill.
        /// </summary>
        public enum RequestType
        {
            KTags,
            KLucky,
            KApp,
            KTop
        }

        bool searchempty = false;

        /// <summary>
        /// Read directly from the API root's filter flag on every access.
        /// </summary>
        public bool Searchable
        {
            get
            {
                return App.Current.ApiRoot.filter;
            }
        }

        public bool SearchEmpty
        {
            get
            {
                return searchempty;
            }
            // Raises a change on every set, even when the value is the same.
            set
            {
                searchempty = value;
                this.NotifyPropertyChanged(p => p.SearchEmpty);
            }
        }

        public string Version
        {
            get
            {
                return "1.5";
            }
        }

        /// <summary>
        /// Next-page link of the top list, taken from the last response; it becomes null when a
        /// response has no link, which stops paging.
        /// </summary>
        public string topUrl = null;
        public IList<TagItem> TagData { get; set; }
        public module.ImageCollection TopData { get; set; }
        public module.ImageCollection LuckyData { get; set; }
        public IList<AppRecommend> AppData { get; set; }
        public ScrollViewerMonitor.DelegateCommand ScrollCommand { get; set; }

        public EtcData()
        {
            TagData = new ObservableCollection<TagItem>();
            TopData = new module.ImageCollection();
            LuckyData = new module.ImageCollection();
            AppData = new ObservableCollection<AppRecommend>();
            // Kept in a field so Dispatcher.BeginInvoke can be given a typed delegate with its two
            // arguments.
            ComplateRequestDele = new ComplateRequestDelegate(ComplateRequest);
            // Scroll requests are dropped while busy or when there is no next page, so repeated
            // scroll events during a load don't fetch the same page twice.
            ScrollCommand = new ScrollViewerMonitor.DelegateCommand(obj =>
            {
                if (Busy)
                    return;
                if (String.IsNullOrWhiteSpace(topUrl))
                    return;
                requestTop(topUrl);
            });
        }

        public void requestTag(string url)
        {
            if (Busy)
                return;
            UmengSDK.UmengAnalytics.onEvent("104", "刷新标签");
            Busy = true;
            // Only tags are cleared before a request; the lucky, top and app lists are appended
            // to, so repeated calls accumulate items.
            TagData.Clear();
            SearchEmpty = false;
            module.HttpHelper.Request(url, HttpComplate, RequestType.KTags);
        }

        public void requestLucky(string url)
        {
            if (Busy)
                return;
            UmengSDK.UmengAnalytics.onEvent("104", "试试手气");
            Busy = true;
            module.HttpHelper.Request(url, HttpComplate, RequestType.KLucky);
        }

        public void requestTop(string url)
        {
            if (Busy)
                return;
            UmengSDK.UmengAnalytics.onEvent("104", "排行榜");
            Busy = true;
            module.HttpHelper.Request(url, HttpComplate, RequestType.KTop);
        }

        public void requestApp(string url)
        {
            if (Busy)
                return;
            UmengSDK.UmengAnalytics.onEvent("104", "应用推荐");
            Busy = true;
            module.HttpHelper.Request(url, HttpComplate, RequestType.KApp);
        }

        /// <summary>
        /// Runs on the response thread, so parsing happens here and the collections are only
        /// touched through the dispatcher. If response is null only Busy is cleared, through the
        /// dispatcher, so later requests can still run.
        /// </summary>
        private void HttpComplate(HttpWebRequest request, string response, object[] args)
        {
            if (response != null)
            {
                using (Stream file = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                {
                    switch ((RequestType)args[0])
                    {
                        case RequestType.KTags:
                            {
                                DataContractJsonSerializer dcs = new DataContractJsonSerializer(typeof(ApiTag));
                                ApiTag tag = dcs.ReadObject(file) as ApiTag;
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, tag, args[0]);
                            }
                            break;
                        case RequestType.KLucky:
                            {
                                DataContractJsonSerializer dcs = new DataContractJsonSerializer(typeof(ApiList));
                                ApiList list = dcs.ReadObject(file) as ApiList;
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, list, args[0]);
                            }
                            break;
                        case RequestType.KTop:
                            {
                                DataContractJsonSerializer dcs = new DataContractJsonSerializer(typeof(ApiList));
                                ApiList list = dcs.ReadObject(file) as ApiList;
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, list, args[0]);
                            }
                            break;
                        case RequestType.KApp:
                            {
                                DataContractJsonSerializer dcs = new DataContractJsonSerializer(typeof(ApiRecommend));
                                ApiRecommend list = dcs.ReadObject(file) as ApiRecommend;
                                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, list, args[0]);
                            }
                            break;
                    }
                }
            }
            else
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() => Busy = false);
            }
        }

        private delegate void ComplateRequestDelegate(Object obj, RequestType type);
        private ComplateRequestDelegate ComplateRequestDele;
        /// <summary>
        /// Runs on the UI thread, so the observable collections and SearchEmpty can be changed
        /// here. Busy is cleared at the end for every type.
        /// </summary>
        private void ComplateRequest(Object obj, RequestType type)
        {
            switch (type)
            {
                case RequestType.KTags:
                    ApiTag tag = obj as ApiTag;
                    foreach (TagItem item in tag.data)
                    {
                        TagData.Add(item);
                    }
                    // True only when the tag response brought no items, since the list was cleared
                    // before the request.
                    SearchEmpty = TagData.Count == 0;
                    break;
                case RequestType.KLucky:
                    ApiList list = obj as ApiList;
                    foreach (ApiItem item in list.data)
                    {
                        LuckyData.Add(item);
                    }
                    break;
                case RequestType.KTop:
                    ApiList toplist = obj as ApiList;
                    foreach (var item in toplist.data)
                    {
                        TopData.Add(item);
                    }
                    // Replaced on every top response, so the next scroll follows the newest link
                    // or stops when there is none.
                    topUrl = null;
                    if (toplist.link != null)
                        topUrl = toplist.link.next;
                    break;
                case RequestType.KApp:
                    ApiRecommend alist = obj as ApiRecommend;
                    foreach (AppRecommend item in alist.data)
                    {
                        AppData.Add(item);
                    }
                    break;
            }
            Busy = false;
        }
    }
}
