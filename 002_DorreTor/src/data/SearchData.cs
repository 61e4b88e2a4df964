/*
 * Pages through a listing feed. `request` skips the call when `Busy` is set or the URL is empty.
 * The HTTP callback parses an `ApiList` and posts a UI-thread action that appends items and sets
 * title, `tid` and `followed`. That action stores the list and raises `_Comback` when click-to
 * entries exist, then reports through `urlEmpty` whether a next page exists. `RequestAd` rebuilds
 * `Ad` from `search_list`, so it depends on `_Comback` having stored a list first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{
    public class SearchData:NotifyBaseClass
    {

        public delegate void UrlEmpty(int num);

        public event UrlEmpty urlEmpty;

        public event ComputerBack _Comback;

        public IList<ApiItem> Data { get; set; }


        public ApiList search_list { get; set; }
        
        public string Data_Url { get; set; }

        public bool fllowed { get; set; }

        public string tid { get; set; }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value;
            this.NotifyPropertyChanged(p => p.Title);
            }
        }
        public IList<AdData> Ad { get; set; }

        public SearchData()
        {
            Ad = new ObservableCollection<AdData>();
            Data = new   ObservableCollection<ApiItem>();
        }


        public void request(string url)
        {
            // While a request is pending, further calls are dropped rather than queued.
            if (Busy || string.IsNullOrEmpty(url))
            {
                return;
            }
            Busy = true;
            HttpHelper.Request(url, HttpComplate);
        }
        private void HttpComplate(HttpWebRequest request, string response, object[] args)
        {
            if (response != null)
            {
                var ls = JsonTryParse.Parse<ApiList>(response);

                if (ls != null && ls.data != null)
                {  
                    // `ls` and the `list` parameter are the same object, since `ls` is the
                    // argument passed to `BeginInvoke`.
                    System.Action<ApiList> action = (list) =>
                    {
                        fllowed = ls.followed;

                        foreach (var data in list.data)
                        {
                            this.Data.Add(data);
                        }
                        this.Title = list.name;
                        this.tid = list.tid;
                        // `search_list` is set only when click-to entries exist and a handler is
                        // attached, and it stays from an earlier page otherwise.
                        if (ls.clickto != null &&ls.clickto.Count>0&&_Comback!=null)
                        {
                            this.search_list = ls;
                            _Comback();
                        }
                        this.Data_Url = list.link.next;
                        // 0 signals that there is no next page and 1 that more can be loaded.
                        if (string.IsNullOrEmpty(this.Data_Url))
                        {
                            urlEmpty(0);
                        }
                        else
                        {
                            urlEmpty(1);
                        }
                    };
                    // Bound collections and notifying properties are changed on the UI dispatcher,
                    // not on the HTTP callback thread.
                    Deployment.Current.Dispatcher.BeginInvoke(action, ls);
                    
                }
            }
            // This is posted after the data action, so `Busy` clears once the items are appended.
            // It also runs when the response is null or fails to parse.
            Deployment.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                this.Busy = false;

            }));

        }


        /// <summary>
        /// Returns true when at least one ad entry was built. `Ad` is cleared first, so the entries
        /// always come from the current `search_list`.
        /// </summary>
        public bool RequestAd()
        {
            this.Ad.Clear();
            var item = search_list;
            if (item.clickto!=null)
            {
                foreach (var clickto in item.clickto)
                {
                    if (clickto.apps!=null)
                    {
                       // The app title is preferred, and the name is used when the title is null
                       // or empty.
                       var appName = string.IsNullOrEmpty(clickto.apps.title) ? clickto.apps.name : clickto.apps.title;
                        // `wp7_app` wins over `wp7_store`, so each click-to gives at most one app
                        // entry.
                        if (!string.IsNullOrWhiteSpace(clickto.apps.wp7_app))
                        {
                            this.Ad.Add(new AdData()
                            {
                                Name = appName,
                                Analyze = clickto.analyze,
                                Key = "wp7_app",
                                Link = clickto.apps.wp7_app
                            });
                        }
                        else if (!string.IsNullOrWhiteSpace(clickto.apps.wp7_store))
                        {
                            this.Ad.Add(new AdData()
                            {
                                Name = appName,
                                Analyze = clickto.analyze,
                                Key = "wp7_store",
                                Link = clickto.apps.wp7_store
                            });
                        }
                    }

                    // URL entries are added on top of any app entry. For example, an app with
                    // `wp7_app` plus two URLs gives 3 ads.
                    if (clickto.urls!=null)
                    {
                        foreach (var url in clickto.urls)
                        {
                            this.Ad.Add(new AdData()
                            {
                                Name = url.name,
                                Analyze = clickto.analyze,
                                Key = url.key,
                                Link = url.link
                            }); 
                        }
                    }
                }
            }
            return this.Ad.Count > 0; 
        }
    }
}
