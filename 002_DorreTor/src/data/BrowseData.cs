/*
 * Holds the browse screens' lists as bindable collections and fills them from JSON over HTTP. Each
 * request method passes a url to HttpHelper.Request and parses the reply string with
 * DataContractJsonSerializer in the callback. It then queues two dispatcher actions: first one
 * adding the parsed items to its collection, then one clearing Busy. Busy is shared, so while one
 * request of any kind is out, the methods that check it return at once. The top and loved lists
 * page by keeping the reply's next link in the collection's Url, which the scroll commands pass
 * back to load more.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Net;
using System.Runtime.Serialization.Json;
using DorreTor.api;
using DorreTor.module;
namespace DorreTor.data
{
    public class BrowseData : NotifyBaseClass
    {
        public IList<SpecialApi.SpecialQ> Specials { get; set; }
        public IList<TagItem> TagList { get; set; }
        public ImageCollection Tops { get; set; }
        public TagCollection Everyday { get; set; }
        public ImageCollection Luckies { get; set; }
        public ImageCollection Loves { get; set; }
        //搜索结果
        public IList<TagItem> TagData { get; set; }
        //滚动条监听器
        public ScrollViewerMonitor.DelegateCommand ScrollCommand { get; set; }
        public ScrollViewerMonitor.DelegateCommand ScrollLoved { get; set; }

        public bool Searchable
        {
            // Read live from the API root on each get; no change notice is raised for it here.
            get { return App.Current.ApiRoot.filter; }
        }

        bool searchempty;
        public bool SearchEmpty
        {
            set
            {
                searchempty = value;
                // Raises a change notice, so views bound to the empty-result state update.
                this.NotifyPropertyChanged(p => p.SearchEmpty);
            }
            get
            {
                return searchempty;
            }
        }
    

        public BrowseData()
        {
            // Every list is created here, so bindings and request callbacks find a collection from
            // the start.
            TagList = new ObservableCollection<TagItem>();
            Specials = new ObservableCollection<SpecialApi.SpecialQ>();
            Everyday = new TagCollection();
            Tops = new ImageCollection();
            Luckies = new ImageCollection();
            Loves = new ImageCollection();
            TagData = new ObservableCollection<TagItem>() ;
            // Runs when the monitored scroller fires the command; while a request is out it does
            // nothing, so repeated scroll events don't send the same page twice.
            ScrollCommand = new ScrollViewerMonitor.DelegateCommand((obj) =>
            {
                if (Busy) return;
             
                // An empty or blank Url means no next page is stored, so scrolling loads nothing.
                if (string.IsNullOrWhiteSpace(Tops.Url)) return;
                this.requestTop(Tops.Url);
            });
            ScrollLoved = new ScrollViewerMonitor.DelegateCommand((obj) =>
            {
                // Same rule as ScrollCommand, applied to the loved list and Loves.Url.
                if (Busy) return;
                if (string.IsNullOrWhiteSpace(Loves.Url)) return;
                requestLoves(Loves.Url);
            });
        }
        public void requestEvery(string url)
        {
            // Unlike the other request methods, this one neither checks nor sets Busy before
            // sending; its callback still clears Busy afterwards. A null or empty url sends
            // nothing.
            if (!String.IsNullOrEmpty(url))
            {
                string xurl = url;
                HttpHelper.Request(xurl, (HttpWebRequest request, string response, object[] args) =>
                {

                    if (response != null)
                    {
                        //处理返回数据
                        using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                        {
                            //json
                            DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(TagItem[]));
                            TagItem[] list = js.ReadObject(s) as TagItem[];
                            // The adding is queued to the dispatcher, which runs it on the UI
                            // thread that owns the bound collection.
                            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                foreach (var item in list)
                                {
                                    this.Everyday.Add(item);
                                }
                            });
                        }
                    }
                    // Queued after the add, so on the dispatcher the items are in place before
                    // Busy drops; a null response skips the add but still clears Busy.
                    System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.Busy = false;
                    });
                });
            }
        }
        //搜索热词
        public void requestTag(string url)
        {
            // Returns without touching TagData while busy, so a second search during a request is
            // dropped, not queued.
            if (this.Busy)
            {
                return;
            }
            this.Busy = true;
            // Old results go and SearchEmpty resets before sending, so the view shows neither the
            // last search's hits nor its empty notice while waiting.
            TagData.Clear();
            this.SearchEmpty = false;
            this.Busy = true;
            HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                if (rs != null)
                {
                    //处理返回数据
                    using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(rs)))
                    {
                        //json
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(TagItem[]));
                        // This reply is a bare JSON array of tags, unlike the top, loved and lucky
                        // replies, which are ApiList objects with data and link.
                        TagItem[] list = js.ReadObject(s) as TagItem[];
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in list)
                            {
                                TagData.Add(item);
                            }
                            // Computed after the adds: a reply of [] sets SearchEmpty true, a
                            // reply with 3 tags sets it false.
                            this.SearchEmpty = (TagData.Count == 0);
                        });
                    }
                }
                // A null response leaves TagData empty and SearchEmpty false, then only clears
                // Busy.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                });
            });
        }
        //专题请求
        public void requestSpecial(string url)
        {
            if (this.Busy)
            {
                return;
            }
            // This method appends to Specials without clearing it, so calling it again adds the
            // reply after the earlier entries.
            this.Busy = true;
            HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                if (rs != null)
                {
                    //处理返回数据
                    using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(rs)))
                    {
                        //json
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(SpecialApi.SpecialQ[]));
                        SpecialApi.SpecialQ[] list = js.ReadObject(s) as SpecialApi.SpecialQ[];
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in list)
                            {
                                this.Specials.Add(item);
                            }
                        });
                    }
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                });
            });
        }
        //试试手气
        public void requestLucky(string url)
        {
            if (this.Busy)
            {
                return;
            }
            // The analytics event is sent only when the request actually starts, after the Busy
            // check.
            UmengSDK.UmengAnalytics.onEvent("104", "试试手气");
            this.Busy = true;
            HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                if (rs != null)
                {
                    //处理返回数据
                    using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(rs)))
                    {
                        //json
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(ApiList));
                        ApiList list = js.ReadObject(s) as ApiList;
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // Only the reply's data items are used; its link is ignored here, so
                            // Luckies gets no next-page url.
                            foreach (var item in list.data)
                            {
                                this.Luckies.Add(item);
                            }
                        });
                    }
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                });
            });
        }
        public void requestLoves(string url)
        {
            if (this.Busy)
            {
                return;
            }
            UmengSDK.UmengAnalytics.onEvent("104", "收藏排行");
            this.Busy = true;
            HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                if (rs != null)
                {
                    //处理返回数据
                    using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(rs)))
                    {
                        //json
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(ApiList));
                        ApiList list = js.ReadObject(s) as ApiList;
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in list.data)
                            {
                                this.Loves.Add(item);
                            }
                            // With a link, its next url becomes Loves.Url for ScrollLoved's
                            // following page; without one, Loves.Url keeps its old value.
                            if (list.link != null)
                            {
                                this.Loves.Url = list.link.next;
                            }
                        });
                    }
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                });
            });
        }
        public void requestTop(string url)
        {
            if (this.Busy)
            {
                return;
            }
            UmengSDK.UmengAnalytics.onEvent("104", "排行榜");
            this.Busy = true;
            HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                if (rs != null)
                {
                    //处理返回数据
                    using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(rs)))
                    {
                        //json
                        DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(ApiList));
                        ApiList list = js.ReadObject(s) as ApiList;
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in list.data)
                            {
                                this.Tops.Add(item);
                            }
                            // Same paging as requestLoves: page 1's next link is stored in
                            // Tops.Url, and the next scroll passes it back here to append page 2.
                            if (list.link != null)
                            {
                                this.Tops.Url = list.link.next;
                            }
                        });
                    }
                }
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                });
            });
        }
    }
}
