/*
 * Keeps a growing, bindable item list loaded page by page from a JSON endpoint. RequestItem skips
 * calls while Busy or with an empty url, appends each fetched page, stores the next-page link in
 * Url, and raises emp once no next link remains. Callers pass Url back in to get the following
 * page.
 */
using System.Collections;
using System.Collections.Generic;
using DorreTor.api;
using DorreTor.module;
using System.Collections.ObjectModel;
using Microsoft.Phone.Scheduler;
using System.Windows;
using System.IO.IsolatedStorage;

namespace DorreTor.data
{
    public class ImageAndTextData : DorreTor.data.NotifyBaseClass
    {
        public IList<ApiItem> Items { get; set; }
        public ImageAndTextData()
        {
            this.Items = new ObservableCollection<DorreTor.api.ApiItem>(); ;
        }

        public string Url { get; set; }
        public delegate void Emp();
        public event Emp emp;

        public void RequestItem(string url)
        {
            if (this.Busy || string.IsNullOrEmpty(url)) return;
            this.Busy = true;

            HttpHelper.Request(url, (request, backJson, args) =>
            {
                // Items is an ObservableCollection, so the append runs on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ApiList model = JsonTryParse.Parse<ApiList>(backJson);
                        if (model != null && model.data != null)
                        {
                            foreach (ApiItem item in model.data) { Items.Add(item); }

                            Url = model.link.next;
                            if (string.IsNullOrEmpty(Url) && emp != null)
                            {
                                emp();
                            }
                        }
                        // Busy clears whether or not parsing worked; after a failed parse Url
                        // keeps its old value, so the same page can be requested again.
                        this.Busy = false;
                    });
            });
        }
    }
}
