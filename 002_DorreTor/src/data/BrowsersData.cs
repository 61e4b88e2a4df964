/*
 * Backs the browse screens. Each request method fetches one JSON feed with HttpHelper and parses
 * it with JsonTryParse. It then appends the results to an observable collection on the UI
 * dispatcher, so bound lists update. All the methods share the inherited Busy flag, so only one of
 * these requests is in flight at a time, and a call made during another is dropped, not queued.
 * Paged feeds keep the response's next link in Top_Url, Loves_Url or Special_Url for the following
 * call. They raise urlEmpty with a type string when that link comes back empty, and the guess feed
 * raises it when it finishes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;
using Coding4Fun.Toolkit.Controls;
using System.Collections.Generic;


namespace DorreTor.data
{
    public class BrowsersData:NotifyBaseClass
    {
        /// <summary>
        /// Subscribers receive the feed type ("top", "love", "special" or "guess") and, for guess,
        /// an optional message to show.
        /// </summary>
        public delegate void UrlEmpty(string type, params string[] msg);
        /// <summary>
        /// Backing delegate for urlEmpty; the callbacks invoke it directly and test it for null
        /// first, since it stays null while nothing is subscribed.
        /// </summary>
        private UrlEmpty lv;
        public event UrlEmpty urlEmpty
        {
            add { lv += value; }
            remove { lv -= value; }
        }
        //最新
        public IList<TagItem> Everyday { get; set; }
        //排行榜 上升榜
        public IList<ApiItem> Tops { get; set; }
        //排行榜 收藏榜
        public IList<ApiItem> Loves { get; set; }
        //试试手气
        public IList<ApiItem> Luckies { get; set; }
        //推荐专题
        public IList<SpecialApi.SpecialQ> Specials { get; set; }
        //猜你喜欢
        public IList<ApiItem> LikeData { get; set; }
         
        //排行榜 上升榜 url
        public string Top_Url { get; set; }
        //排行榜 收藏榜 url
        public string Loves_Url { get; set; }
        //推荐专题 url
        public string Special_Url { get; set; }
        
        /// <summary>
        /// Read from the app's API root on each access rather than stored here.
        /// </summary>
        public bool Searchable { get { return App.Current.ApiRoot.filter; } }
        private bool searchempty;
        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool SearchEmpty
        {
            set { 
                searchempty = value;
                this.NotifyPropertyChanged(p => p.SearchEmpty);
            }
            get { return searchempty; }
        }

        /// <summary>
        /// The lists are created as ObservableCollection behind IList properties, so the Add calls
        /// in the request callbacks reach bound controls.
        /// </summary>
        public BrowsersData()
        {
            Everyday = new ObservableCollection<TagItem>();
            Tops = new ObservableCollection<ApiItem>();
            Loves = new ObservableCollection<ApiItem>();
            Luckies = new ObservableCollection<ApiItem>();
            Specials = new ObservableCollection<SpecialApi.SpecialQ>();

            LikeData = new ObservableCollection<ApiItem>();
        }

        //请求 每日更新
        public void requestEvery(string url)
        {
            // The analytics event is logged before the Busy and empty-URL checks, so it is
            // recorded even for calls that fetch nothing.
            UmengSDK.UmengAnalytics.onEvent("104", "每日更新");

            if (Busy) return;
            if (!String.IsNullOrEmpty(url))
            {
                Busy = true;
                // The callback runs off the UI thread; a null response means the request failed
                // and nothing is added.
                HttpHelper.Request(url, (request, response, args) =>
                {
                    if (response != null)
                    {
                        var list = JsonTryParse.Parse<TagItem[]>(response);

                        // Collection changes must happen on the UI thread, so the append is queued
                        // on the dispatcher; a null parse result adds nothing.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (list == null) return;
                            foreach (var item in list)
                            {
                                Everyday.Add(item);
                            }
                        });
                    }
                    // Runs on success and failure alike and is queued after the append, so Busy
                    // clears only once the items are in.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Busy = false;
                    });
                });
            }
        }
        //请求 top榜
        public void requestTop(string url)
        {

            // Checked before logging, so dropped calls are not counted as analytics events.
            if (Busy || String.IsNullOrEmpty(url)) return;

            UmengSDK.UmengAnalytics.onEvent("104", "排行榜");

            Busy = true;
            HttpHelper.Request(url, (rq, rs, arg) =>
            {
                if (rs != null)
                {
                    var list = JsonTryParse.Parse<ApiList>(rs);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // A response missing data or link is ignored entirely, leaving Top_Url at
                        // its previous value.
                        if (list == null || list.data == null || list.link == null) return;
                        foreach (ApiItem item in list.data)
                        {
                            Tops.Add(item);
                        }
                        // Stores the next page link for the following call; an empty link means
                        // the last page was reached and listeners get "top".
                        Top_Url = list.link.next;
                        if (string.IsNullOrEmpty(Top_Url) && lv != null)
                        {
                            lv("top");
                        }
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Busy = false;
                });
            });
        }
        //请求 收藏榜
        public void requestLoves(string url)
        {

            if (Busy || String.IsNullOrEmpty(url)) return;

            UmengSDK.UmengAnalytics.onEvent("104", "收藏排行");

            Busy = true;
            HttpHelper.Request(url, (rq, rs, arg) =>
            {
                if (rs != null)
                {
                    var list = JsonTryParse.Parse<ApiList>(rs);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Same paging rule as requestTop, but for Loves, Loves_Url and the "love"
                        // notice.
                        if (list == null || list.data == null || list.link == null) return;
                        foreach (ApiItem item in list.data)
                        {
                            Loves.Add(item);
                        }
                        Loves_Url = list.link.next;
                        if (string.IsNullOrEmpty(Loves_Url) && lv != null)
                        {
                            lv("love");
                        }
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Busy = false;
                });
            });
        }
        //试试手气
        public void requestLucky(string url, RadDataBoundListBox rb)
        {

            if (Busy || String.IsNullOrEmpty(url)) return;

            UmengSDK.UmengAnalytics.onEvent("104", "试试手气");

            Busy = true;
            HttpHelper.Request(url, (rq, rs, arg) =>
            {
                if (rs != null)
                {
                    var list = JsonTryParse.Parse<ApiList>(rs);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (list == null) return;
                        // Each call replaces the previous batch rather than appending, then
                        // rebinds the given list box to the refilled collection.
                        Luckies.Clear();
                        foreach (ApiItem item in list.data)
                        {
                            Luckies.Add(item);
                        }
                        rb.ItemsSource = Luckies;
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Busy = false;
                });
            });
        }
        //推荐专题
        public void requestSpecial(string url)
        {
            if (Busy || String.IsNullOrEmpty(url)) return;

            Busy = true;
            HttpHelper.Request(url, (rq, rs, arg) =>
            {
                if (rs != null)
                {
                    var list = JsonTryParse.Parse<SpecialApi>(rs);

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // An empty data array changes nothing: no items, no new Special_Url and no
                        // "special" notice.
                        if (list != null && list.data != null && list.data.Count > 0)
                        {
                            foreach (SpecialApi.SpecialQ item in list.data)
                            {
                                Specials.Add(item);
                            }
                            Special_Url = list.link.next;
                            if (string.IsNullOrEmpty(Special_Url) && lv != null)
                            {
                                lv("special");
                            }
                        }
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Busy = false;
                });
            });
        }
        //猜你喜欢
        public void RequestGuessData(string guess_api)
        {
            if (Busy ) return;

            Busy = true;
            // Busy is cleared only inside the dispatcher block below, on every path through it.
            HttpHelper.Request(guess_api, (request, response, obj) =>
            {
                var guessDesi = JsonTryParse.Parse<ApiGuess>(response);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // An unparseable response clears Busy and raises no event.
                    if (guessDesi == null)
                    {
                        Busy = false;
                        return;
                    }
                    if (guessDesi.data != null && guessDesi.data.Count > 0)
                    {
                        foreach (var apiItem in guessDesi.data)
                        {
                            LikeData.Add(apiItem);
                        }

                        // Raised with no message arguments when items arrived; the empty cases
                        // below always pass one message, possibly an empty string.
                        if (lv != null) lv("guess");
                    }
                    else
                    {
                        if (lv != null)
                        {
                            // A signed-in user with no results gets the server's echo message or
                            // an empty string; a signed-out user gets the localized login prompt
                            // formatted with the Guess label.
                            if (App.Current.oAuth.available())
                            {
                                lv("guess", guessDesi.echo_message != null ? guessDesi.echo_message.data : "");
                            }
                            else
                            {
                                var tips = String.Format(AppResource.LoginUser, AppResource.Guess);
                                lv("guess", tips);
                            }
                        }
                    }

                    Busy = false;
                });
            });
        }
    }
}
