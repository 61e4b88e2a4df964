/*
 * Fetches one batch of items from a URL and appends it to Luckies, recording an analytics event
 * for each request. A request is skipped while MyStatic.pi.IsVisible is true. The callback sets
 * that flag back to false on the dispatcher, even if the response was null or failed to parse.
 */
namespace DorreTor.data
{
    using DorreTor.api;
    using DorreTor.module;
    using DorreTor.scroll;
    using System.Net;
    using System.Windows;
    using UmengSDK;

    public class LuckyData : NotifyBaseClass
    {

        public ImageCollection Luckies { get; set; }

        public LuckyData()
        {
            Luckies = new ImageCollection();
        }

        public void requestLucky(string url)
        {
            if (MyStatic.pi.IsVisible) return;
            UmengAnalytics.onEvent("104","试试手气");
            Busy = true;
            HttpHelper.Request(url, delegate(HttpWebRequest rq, string rs, object[] arg)
            {
                if (rs != null)
                {
                    ApiList list = module.JsonTryParse.Parse<ApiList>(rs);
                    if (list != null && list.data != null)
                    Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        foreach (ApiItem item in list.data)
                        {
                            Luckies.Add(item);
                        }
                    });
                }
                // Queued after the item-adding delegate, so the flag is reset once the items are
                // added.
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                {
                    MyStatic.pi.IsVisible = false;
                });
            }, new object[0]);
        }
    }
}
