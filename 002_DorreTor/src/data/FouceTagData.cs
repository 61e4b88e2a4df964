/*
 * Pages four lists for a profile detail view: uploads, tags, followed users and fans. The
 * constructor takes the AouthData stored under "aouth" and clears that entry, so it is read once.
 * Each Request method is passed a page URL, usually the matching *_url saved from the last reply.
 * All of them share one Busy flag, so a call made while any request is pending is dropped, not
 * queued. Each reply is parsed on the UI dispatcher, its items are appended, and link.next is
 * saved as the next URL. When that URL is empty, urlEmpty reports which list has no more pages.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Ink;
using System.Collections.ObjectModel;
using DorreTor.ctrls;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{

    public class FouceTagData:NotifyBaseClass
    {
        public event UrlEmpty urlEmpty;

        public FouceTagData()
        {
            // Collections are ObservableCollection so appended pages reach bound lists.
            this.uploads = new ObservableCollection<ApiItem>();
            this.Tags = new ObservableCollection<TagItem>();
            this.Users = new ObservableCollection<OrderItem>();
            this.Fans = new ObservableCollection<OrderItem>();
            this.aData = App.Current.Get<AouthData>("aouth");
            App.Current.Clear("aouth");
        }

        public AouthData aData { get; set; }
        public IList<ApiItem> uploads { get; set; }
        public String upload_url { get; set; }
        public IList<TagItem> Tags { get; set; }
        public String tags_url { get; set; }
        public IList<OrderItem> Users { get; set; }
        public String users_url { get; set; }

        public IList<OrderItem> Fans { get; set; }
        public String fans_url { get; set; }

        #region[更多上传]
        public void RequestUpload(String url)
        {
            if (String.IsNullOrEmpty(url) || this.Busy)
            {
                return;
            }
            // Busy is set before sending, and cleared first in the callback so a failed parse does
            // not block later requests.
            this.Busy = true;
            HttpHelper.Request(url, 
                delegate(System.Net.HttpWebRequest request, String backJson, object[] args)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.Busy = false;
                        ApiList apiList = backJson.Parse<ApiList>();
                        if (apiList != null)
                        {
                            // A parsed reply must carry data and link, or these reads throw on the
                            // UI thread.
                            apiList.data.ForEach(n =>
                            {
                                this.uploads.Add(n);
                            });

                           this.upload_url = apiList.link.next;
                        }
                        // If parsing fails, upload_url keeps its old value, so urlEmpty fires only
                        // when that value was already empty.
                        if (String.IsNullOrEmpty(this.upload_url) && this.urlEmpty != null)
                        {
                            this.urlEmpty.Invoke(GenType.Upload);
                        }
                    });
            });
        }
        #endregion

        #region[更多标签]
        /// <summary>
        /// Works like RequestUpload, but appends to Tags, saves tags_url and reports GenType.Tag.
        /// </summary>
        public void RequestTag(String url)
        {
            if (String.IsNullOrEmpty(url) || this.Busy)
            {
                return;
            }
            this.Busy = true;
            HttpHelper.Request(url,delegate(System.Net.HttpWebRequest request, String backJson, object[] args)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                    ApiTag tag = backJson.Parse<ApiTag>();
                    if (tag != null)
                    {
                        tag.data.ForEach(n =>
                            {
                                this.Tags.Add(n);
                            });
                        this.tags_url = tag.link.next;
                    }
                    if (String.IsNullOrEmpty(this.tags_url) && this.urlEmpty != null)
                    {
                        this.urlEmpty.Invoke(GenType.Tag);
                    }
                });
            });
        }
        #endregion

        #region[更多关注]
        /// <summary>
        /// Works like RequestUpload, but appends users to Users, saves users_url and reports
        /// GenType.Fouce.
        /// </summary>
        public void RequestFouce(String url)
        {
            if (String.IsNullOrEmpty(url) || this.Busy)
            {
                return;
            }
            this.Busy = true;
            HttpHelper.Request(url, delegate(System.Net.HttpWebRequest request, String backJson, object[] args)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                    ApiUserOrder order = backJson.Parse<ApiUserOrder>();
                    if (order != null)
                    {
                        order.data.ForEach(n =>
                            {
                                this.Users.Add(n);
                            });
                        this.users_url = order.link.next;
                    }
                    if (String.IsNullOrEmpty(this.users_url) && this.urlEmpty != null)
                    {
                        this.urlEmpty.Invoke(GenType.Fouce);
                    }
                });
            });
        }
        #endregion

        #region[更多粉丝]
        /// <summary>
        /// Works like RequestFouce with the same reply type, but appends to Fans, saves fans_url
        /// and reports GenType.Fans.
        /// </summary>
        public void RequestFans(String url)
        {
            if (String.IsNullOrEmpty(url) || this.Busy)
            {
                return;
            }
            this.Busy = true;
            HttpHelper.Request(url, delegate(System.Net.HttpWebRequest request, String backJson, object[] args)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.Busy = false;
                    ApiUserOrder order = backJson.Parse<ApiUserOrder>();
                    if (order != null)
                    {
                        order.data.ForEach(n =>
                        {
                            this.Fans.Add(n);
                        });
                        this.fans_url = order.link.next;
                    }
                    if (String.IsNullOrEmpty(this.fans_url) && this.urlEmpty != null)
                    {
                        this.urlEmpty.Invoke(GenType.Fans);
                    }
                });
            });
        }
        #endregion
    }
}
