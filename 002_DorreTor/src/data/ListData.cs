/*
 * Loads paged item lists from a JSON API into bindable collections: a "hot" list, a "newest" list,
 * tags and color filters. start clears the hot, tag and color lists and fetches a hot page. The
 * first hot response also fills tags and colors and sets the first newest URL. Each later response
 * appends its items and stores the next-page link. The Busy flag allows one request at a time, and
 * all collection changes run on the UI dispatcher.
 */
namespace DorreTor.data
{
    using DorreTor.api;
    using DorreTor.lang;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;
    using System.Net;

    /// <summary>
    /// The constructor creates the lists as ObservableCollection instances, so adding items
    /// notifies bound views by itself; only Title raises change notification explicitly.
    /// </summary>
    public class ListData : NotifyBaseClass
    {
        /// <summary>
        /// Raised only when the first hot page comes back with no items.
        /// </summary>
        public delegate void ListEmptyDelegate();

        private string title;

        public enum TRequestType
        {
            KNewest,
            KHot,
            KTag
        }

        /// <summary>
        /// Called with true when the first hot page has tags and with false when it has none.
        /// </summary>
        public delegate void TagsTabDelegate(bool has);

        /// <summary>
        /// Raised with the list's type when a response has no next-page link, meaning that list has
        /// no more pages.
        /// </summary>
        public delegate void UrlEmpty(TRequestType type);

        public ListData()
        {
            // Shown until the first parsed response replaces it with the category name.
            title = AppResource.AppTitle;
            NewestList = new ObservableCollection<ApiItem>();
            HotList = new ObservableCollection<ApiItem>();
            TagList = new ObservableCollection<TagItem>();
            Colors = new ObservableCollection<SelectColor>();
        }

        public event UrlEmpty urlEmpty;

        public System.Collections.Generic.IList<ApiItem> NewestList { get; set; }
        public System.Collections.Generic.IList<ApiItem> HotList { get; set; }
        public System.Collections.Generic.IList<TagItem> TagList { get; set; }

        public event TagsTabDelegate TagsTabEvent;
        public event ListEmptyDelegate OnListEmpty;

        /// <summary>
        /// Next-page URLs. NewestList_Url is first taken from the first hot response's url.newest,
        /// and after that from each newest page's link.next.
        /// </summary>
        public string NewestList_Url { get; set; }
        public string HotList_Url { get; set; }

        /// <summary>
        /// Clearing HotList first makes the response take the first-page branch, so tags and colors
        /// are rebuilt.
        /// </summary>
        public void start(string url)
        {
            HotList.Clear();
            TagList.Clear();
            Colors.Clear();
            request(url, TRequestType.KHot);
        }

        /// <summary>
        /// Fetches the next page from the stored URL. After urlEmpty that URL is null or empty, so
        /// the call returns at once.
        /// </summary>
        public void request(TRequestType type)
        {
            switch (type)
            {
                case TRequestType.KNewest:
                    request(NewestList_Url, DorreTor.data.ListData.TRequestType.KNewest);
                    break;
                case TRequestType.KHot:
                    request(HotList_Url, DorreTor.data.ListData.TRequestType.KHot);
                    break;
            }
        }

        public void request(string url, TRequestType type)
        {
            // A call made while another is in flight is dropped, not queued. Because of this,
            // every exit path in the callback must clear Busy, or all later requests are blocked.
            if (Busy || string.IsNullOrEmpty(url)) return;
            Busy = true;
            module.HttpHelper.Request(url, delegate(HttpWebRequest request, string json, object[] arg)
            {
                // Runs on the UI dispatcher because it changes bound collections and Title.
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    if (!string.IsNullOrEmpty(json))
                    {
                        ApiCateItem item = module.JsonTryParse.Parse<ApiCateItem>(json);
                        if ((item != null) && (item.echo_message != null) && (item.echo_message.data != null))
                        {
                            module.Common.ShowMsg(item.echo_message.data, new double[0]);
                        }
                        // A null parse result only clears Busy. Any server message has already
                        // been shown above.
                        if (item == null)
                        {
                            Busy = false;
                            return;
                        }
                        // A missing data, url or link member throws here. The catch still clears
                        // Busy, and any items added before the throw stay in the lists.
                        try
                        {
                            Title = item.name;
                            switch (type)
                            {
                                case TRequestType.KHot:
                                    // An empty HotList marks the first page. For example, after
                                    // start the first response fills tags and colors, while a
                                    // later page with 20 items already loaded goes straight to the
                                    // append loop.
                                    if (HotList.Count == 0)
                                    {
                                        if ((item.tags != null) && (item.tags.Count > 0))
                                        {
                                            foreach (TagItem item2 in item.tags)
                                            {
                                                TagList.Add(item2);
                                            }
                                            if (TagsTabEvent != null)
                                            {
                                                TagsTabEvent(true);
                                            }
                                        }
                                        else if (TagsTabEvent != null)
                                        {
                                            TagsTabEvent(false);
                                        }
                                        if ((item.colorlist != null) && (item.colorlist.Count > 0))
                                        {
                                            foreach (ApiList.Color color in item.colorlist)
                                            {
                                                Colors.Add(new SelectColor { 
                                                    Image = string.Format("/icon/color/{0}.png", color.name),
                                                    Url = color.url
                                                });
                                            }
                                        }
                                        NewestList_Url = item.url.newest;
                                        // Notified only on the first page. An empty later page
                                        // just adds nothing.
                                        if ((item.data.Count == 0) && (OnListEmpty != null))
                                        {
                                            OnListEmpty();
                                        }
                                    }
                                    foreach (ApiItem item3 in item.data)
                                    {
                                        HotList.Add(item3);
                                    }
                                    // Replaced on every page. If the value is empty, the next
                                    // request(KHot) does nothing and listeners are told through
                                    // urlEmpty.
                                    HotList_Url = item.link.next;
                                    if (string.IsNullOrEmpty(HotList_Url) && (urlEmpty != null))
                                    {
                                        urlEmpty(TRequestType.KHot);
                                    }
                                    break;

                                case TRequestType.KNewest:
                                    foreach (ApiItem item4 in item.data)
                                    {
                                        NewestList.Add(item4);
                                    }
                                    NewestList_Url = item.link.next;
                                    if (string.IsNullOrEmpty(NewestList_Url) && (urlEmpty != null))
                                    {
                                        urlEmpty(TRequestType.KNewest);
                                    }
                                    break;
                            }
                            Busy = false;
                        }
                        catch (Exception)
                        {
                            Busy = false;
                        }
                    }
                    else
                    {
                        Busy = false;
                    }
                });
            }, new object[0]);
        }

        /// <summary>
        /// The setter raises change notification through an expression that names the property.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                this.NotifyPropertyChanged(p => p.Title);
            }
        }

        /// <summary>
        /// Filled from the first hot response. Each icon path is built from the color name, so a
        /// color named "red" becomes "/icon/color/red.png".
        /// </summary>
        public System.Collections.Generic.IList<SelectColor> Colors { get; set; }
    }
}
