/*
 * Pages a ranking list into `Tops`. `requestTop` is guarded only by `Busy` and logs an analytics
 * event for each request sent. The callback parses an `ApiList` and on the UI thread sets
 * `Tops.Url`, appends items and mirrors the next-page link into `topUrl`. A second posted action
 * then clears `Busy`.
 */
using System;
using System.Windows;
using DorreTor.module;

namespace DorreTor.data
{
    public class TopData:NotifyBaseClass
    {
        public ImageCollection Tops { get; set; }
        public string topUrl;

        public TopData()
        {
            Tops = new ImageCollection();
        }

        public void requestTop(string url)
        {
            // There is no empty-URL check here, unlike the other loaders.
            if (Busy)
            {
                return;
            }
            UmengSDK.UmengAnalytics.onEvent("104", "排行榜");
            Busy = true;
            HttpHelper.Request(url, (rq, rs, arg) =>
            {
                if (rs!=null)
                {
                  var list=JsonTryParse.Parse<api.ApiList>(rs);
                    Deployment.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        if (list == null)
                        {
                            return;
                        }
                        // A response without a link sets the next URL to null.
                        Tops.Url = list.link != null ? list.link.next : null;
                        // list is checked for null above, so an unparsable response adds nothing.
                        foreach (var item in list.data)
                        {
                            Tops.Add(item);
                        }
                        // Reset first, so a page without a link clears the previous next-page URL.
                        topUrl = null;
                        if (list.link!=null)
                        {
                            topUrl = list.link.next;
                        }
                    }));
                }
                // Posted after the data action and also when the response is null, so `Busy`
                // clears once the callback has run.
                Deployment.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    Busy = false;
                }));
            });
        }
    }
}
