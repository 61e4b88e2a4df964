/*
 * Runs a tag search that fills TagData with tags and HeadItem with preview images for a header.
 * Each call to RequestTags first clears both. It then parses the response on the UI thread in one
 * of two shapes, chosen by isFirst. Afterwards it raises empty with whether any tag arrived. Busy
 * blocks a second request until the first one's UI work is done.
 */
using System.Collections.Generic;
using System.Net;
using System.Windows;
using DorreTor.api;
using DorreTor.module;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Linq;
using System;


namespace DorreTor.data
{
    public class SearchTagData : NotifyBaseClass
    {
        /// <summary>
        /// Raised after the lists are filled: with false when no tags were received, and with true
        /// otherwise.
        /// </summary>
        public event Empty empty;

        public SearchTagData()
        {
            HeadItem = new HeadData();
            TagData = new ObservableCollection<TagItem>();
        }

        public IList<TagItem> TagData { get; set; }
        public HeadData HeadItem { get; set; }

        private bool _SearchEmpty;

        public bool SearchEmpty
        {
            get { return _SearchEmpty; }
            set { _SearchEmpty = value; NotifyPropertyChanged("SearchEmpty"); }
        }


        public void RequestTags(string url, bool isFirst)
        {
            // An empty url, or a request still in progress, makes the call a no-op and leaves the
            // current results in place.
            if (Busy || string.IsNullOrEmpty(url))
            {
                return;
            }
            Busy = true;

            // Old results are cleared before the request is sent, so the view is empty while the
            // new results load.
            TagData.Clear();
            HeadItem.ImgData.Clear();
            HeadItem.Vier = false;
            SearchEmpty = false;
            DorreTor.module.HttpHelper.Request(url, (HttpWebRequest rq, string rs, object[] arg) =>
            {
                // When rs is null, nothing is parsed; only Busy is reset on the dispatcher so
                // later calls can run.
                if (rs != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // With isFirst the body is a bare array of tags with no images, so the
                        // header stays hidden.
                        if (isFirst)
                        {
                            TagItem[] data = JsonTryParse.Parse<TagItem[]>(rs);
                            if (data != null)
                            {
                                foreach (var item in data)
                                {
                                    TagData.Add(item);
                                }
                            }
                            HeadItem.Vier = false;
                        }
                        else
                        {
                            // Otherwise the body is an object holding tags and image data; if it
                            // fails to parse, the header is hidden.
                            ApiSearchTag tag = JsonTryParse.Parse<ApiSearchTag>(rs);
                            if (tag != null)
                            {
                                if (tag.tags != null)
                                {
                                    foreach (var item in tag.tags)
                                    {
                                        TagData.Add(item);
                                    }
                                }
                                if ((tag.data != null) && (tag.data.Count > 0))
                                {
                                    // Only the first three images go to the header, and btnVis is
                                    // set when more exist. For example, 5 results give 3 images
                                    // and a visible button, while exactly 3 give no button.
                                    foreach (var item in tag.data.Take(3))
                                    {
                                        HeadItem.ImgData.Add(item);
                                    }
                                    if (tag.data.Count > 3)
                                    {
                                        HeadItem.btnView.btnVis = true;
                                    }
                                    else
                                    {
                                        HeadItem.btnView.btnVis = false;
                                    }
                                    HeadItem.Vier = true;
                                }
                                else
                                {
                                    HeadItem.Vier = false;
                                }
                            }
                            else
                            {
                                HeadItem.Vier = false;
                            }

                        }

                        // An empty result still resets Busy below, so the next search can run.
                        if (TagData.Count == 0 && empty != null)
                        {
                            empty(false);
                        }
                        else if (empty != null)
                        {
                            empty(true);
                        }
                        Busy = false;
                    }));
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Busy = false;
                    }));
                }
            });

        }
    }
}
