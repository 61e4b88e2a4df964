/*
 * Loads one special page. `request` skips the call while `Busy` is set or the URL is empty. The
 * HTTP callback parses an `ApiSpecial`, keeps it in `spList` and posts `ComplateRequest` to the UI
 * thread. `ComplateRequest` fills `Header`, adds ads when click-to entries exist, appends items,
 * records the next-page URL, raises `urlEmpty` on the last page and only then clears `Busy`.
 * `Headers` is the notifying title/description/image block with its own ad list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{
    public class SpecialData:NotifyBaseClass
    {
        public delegate void UrlEmpty();

        /// <summary>
        /// A typed delegate is needed because `Dispatcher.BeginInvoke` with arguments takes a
        /// `Delegate`.
        /// </summary>
        private delegate void ComplateRequestDelegate(ApiSpecial list);

        public event UrlEmpty urlEmpty;

        public IList<ApiItem> Data { get; set; }
        public ApiSpecial spList { get; set; }
        public string Data_Url { get; set; }
        public Headers Header { get; set; }

        /// <summary>
        /// Built once in the constructor and reused for every response.
        /// </summary>
        private ComplateRequestDelegate ComplateRequestDele;
        public SpecialData()
        {
            Header = new Headers();
            Data = new ObservableCollection<ApiItem>();
            this.ComplateRequestDele = new ComplateRequestDelegate(ComplateRequest);
        }


        public void request(string url)
        {
            if (Busy || string.IsNullOrEmpty(url))
            {
                return;
            }
            Busy = true;
            HttpHelper.Request(url, HttpComplate);
        }
        private void HttpComplate(HttpWebRequest request, string response, object[] args)
        {
            // Busy is cleared in ComplateRequest, or here when there is no usable response.
            if (response != null)
            {
               // If parsing fails, list is null and Busy is cleared below.
               var list = JsonTryParse.Parse<ApiSpecial>(response);
               if (list != null)
               {
                // This is stored on the callback thread before posting, and `ComplateRequest`
                // reads its click-to entries.
                spList = list;
               Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, list);
               // Returning here leaves `Busy` set until `ComplateRequest` has finished adding
               // items.
               return;
               }
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => { this.Busy = false; });
        }


        private void ComplateRequest(ApiSpecial list)
        {

            this.Header.Title = list.name;
            this.Header.Description = list.description;
            this.Header.Image = list.image;
            // Ads are built only when the click-to list has at least one entry.
            if (spList.clickto!=null&&spList.clickto.Count>0)
            {
                Header.RequestAd(spList);
            }
            
            foreach (var data in list.data)
            {
                this.Data.Add(data);
            }
            this.Data_Url = list.link.next;
            // Raised only when a handler is attached, and nothing is signalled when more pages
            // remain.
            if (string.IsNullOrEmpty(Data_Url)&&urlEmpty!=null)
            {
                urlEmpty();
            }
            // `Busy` is cleared last, so a new `request` can start only after this page is in
            // `Data`.
            this.Busy = false;
         }
    }

    public class Headers : NotifyBaseClass
    {
        public string image;
        public string title;
        public string description;
        public string Image
        {
            set { image = value;
            this.NotifyPropertyChanged(p => p.Image);
            }
            get { return image; }
        }

        public string Title
        {
            set { title = value;
            this.NotifyPropertyChanged(p => p.Title);
            }
            get { return title; }
        }

        public string Description
        {
            set { description = value;
            this.NotifyPropertyChanged(p => p.Description);
            }
            get { return description; }
        }

        public IList<AdData> Ad { get; set; }

        public Headers()
        {
            Ad = new ObservableCollection<AdData>();
        }

        /// <summary>
        /// Appends to `Ad` without clearing it, so calling it twice duplicates entries.
        /// </summary>
        public void RequestAd(ApiSpecial item)
        {
            if (item.clickto!=null)
            {
                foreach (var clickto in item.clickto)
                {
                    if (clickto.apps!=null)
                    {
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

                    if (clickto.urls!=null)
                    {
                        foreach (var url in clickto.urls)
                        {
                            // Unlike the search ads, URL entries here also carry `From`.
                            this.Ad.Add(new AdData()
                            {
                                Name = url.name,
                                Analyze = clickto.analyze,
                                Key = url.key,
                                Link = url.link,
                                From = url.from
                            }); 
                        }
                    }
                }
            }
        }
    }
}
