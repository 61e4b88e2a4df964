/*
 * Holds the state of a paged keyword image search: the title, the url of the next page and the
 * items loaded so far. RequestImgs puts the keyword into the url and fetches it. On the UI thread
 * it then appends the items, stores the response's next link as the new url, and raises empty when
 * no next link is left. Pages are fetched one at a time by calling RequestImgs again.
 */
using System;
using System.Windows;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor
{
    public class SearchKey : DorreTor.data.NotifyBaseClass
    {

        /// <summary>
        /// Takes no arguments; listeners read KeyList and Title themselves.
        /// </summary>
        public delegate void Empty();

        public event Empty empty;

        string title;

        public string Title
        {
            get { return title; }
            set
            {
                // Skips the change notification when the same title is set again.
                if (title != value)
                {
                    title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public SearchKey()
        {
            // An ObservableCollection, so bound lists see each appended item.
            KeyList = new System.Collections.ObjectModel.ObservableCollection<ApiItem>();
        }
        /// <summary>
        /// 图片数据项
        /// </summary>
        public System.Collections.Generic.IList<ApiItem> KeyList { get; set; }

        /// <summary>
        /// 请求url
        /// </summary>
        public string Key_Url { get; set; }

        /// <summary>
        /// 请求图片
        /// </summary>
        public void RequestImgs()
        {
            if (!string.IsNullOrEmpty(Key_Url))
            {
                // Only the first url is expected to carry {kw}; on later pages Replace finds
                // nothing and leaves the next link as it is. A null Title removes the placeholder.
                string url = Key_Url.Replace("{kw}", Title);
                HttpHelper.Request(url, (request, json, obj) =>
                {


                    if (!string.IsNullOrEmpty(json))
                    {
                        ApiList list = JsonTryParse.Parse<ApiList>(json);
                        if (list != null)
                        {
                            if (list.data != null)
                            {
                                // Items are added on the UI dispatcher because KeyList is bound to
                                // the page, and Key_Url is updated there too.
                                Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    foreach (ApiItem item in list.data)
                                    {
                                        KeyList.Add(item);
                                    }
                                    // An empty next link ends the paging, since RequestImgs then
                                    // returns at once.
                                    Key_Url = list.link.next;
                                    if (string.IsNullOrEmpty(Key_Url))
                                    {
                                        if (empty != null)
                                        {
                                            empty();
                                        }
                                    }

                                    if (list.echo_message != null && list.echo_message.data != null)
                                    {
                                        Common.ShowMsg(list.echo_message.data);
                                    }
                                }));
                            }
                        }
                    }
                });
            }
        }

    }
}
