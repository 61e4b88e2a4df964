/*
 * Keeps a paged, bindable list of ImgState.ISte items and fills it from JSON fetched by URL. If
 * the "SwalSwitch" setting is false (it defaults to true), RequestImgs posts all=1 through
 * HttpPost; otherwise it makes a plain HttpHelper request. Either way the reply is handled on the
 * UI dispatcher: its data is appended to tList, its next-page link is stored in NextUrl, and empty
 * is raised once no next link is known.
 */
using DorreTor.data;
using DorreTor.module;
using DorreTor.oauth;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Windows;
using System.Data.Linq.Mapping;

namespace DorreTor
{
    public class PrivacyListData : NotifyBaseClass
    {
        public IList<ImgState.ISte> tList { get; set; }


        private string title;

        public string Title
        {
            set
            {
                this.title = value;
                this.NotifyPropertyChanged(p => p.Title);
            }
            get { return title; }
        }

        /// <summary>
        /// Next-page link from the last reply. It is replaced only when a reply parses with
        /// non-null data, so a failed parse keeps the previous link.
        /// </summary>
        public string NextUrl { get; set; }

        public PrivacyListData()
        {
            // An ObservableCollection reports each Add, so a bound list grows as pages arrive.
            tList = new ObservableCollection<ImgState.ISte>();
        }

        public void RequestImgs(string url)
        {
            // A null or empty URL means there is no page to fetch, so nothing is requested and
            // empty is not raised.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {

                var dic = new Dictionary<string, string>();
                dic.Add("all", "1");
                HttpPost http = new HttpPost();
                http.BackJson += (json =>
                    {
                        // The UI dispatcher runs the appends, so the collection's change events
                        // are raised on the UI thread.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                var doc = JsonTryParse.Parse<ImgState>(json);
                                if (doc != null && doc.data != null)
                                {
                                    foreach (var item in doc.data)
                                    {
                                        tList.Add(item);
                                    }
                                    this.NextUrl = doc.link.next;
                                }
                                // This also runs when the reply did not parse. With no next link
                                // known, it tells listeners that the list has ended.
                                if (this.empty != null && string.IsNullOrEmpty(this.NextUrl))
                                {
                                    this.empty();
                                }
                            });
                    });
                http.PostUrl(url, dic);
            }
            else
            {
                HttpHelper.Request(url, (request, json, obj) =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            var doc = JsonTryParse.Parse<ImgState>(json);
                            if (doc != null && doc.data != null)
                            {
                                foreach (var item in doc.data)
                                {
                                    tList.Add(item);
                                }
                                this.NextUrl = doc.link.next;
                            }
                            if (this.empty != null && string.IsNullOrEmpty(this.NextUrl))
                            {
                                this.empty();
                            }
                        });
                    });
            }
        }

        public delegate void Emuty();

        public event Emuty empty;
    }
}
