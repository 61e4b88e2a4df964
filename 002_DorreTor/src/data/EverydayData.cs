/*
 * Loads the latest-updates tag feed as soon as an instance is built, using the "everyday" URL from
 * Common.GetUrl, and appends the parsed tags to Everyday on the UI thread.
 */
using System.Windows;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Phone.Tasks;
using DorreTor.api;

namespace DorreTor.data
{
    //最新 data
    public class EverydayData : NotifyBaseClass
    {
        //最新
        public TagCollection Everyday { get; set; }

        public EverydayData()
        {
            Everyday = new TagCollection();
            //开始加载 每日推荐
            var url = Common.GetUrl("everyday");
            // An empty URL skips the request and leaves Everyday empty.
            if (!string.IsNullOrEmpty(url))
            {
                HttpHelper.Request(url, (request, json, args) =>
                {
                    if (json != null)
                    {
                        var list = JsonTryParse.Parse<TagItem[]>(json);
                        // Items are added through the dispatcher, as is the Busy reset.
                        if (list != null)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                foreach (var item in list)
                                {
                                    Everyday.Add(item);
                                }
                            });
                        }
                    }
                    // Runs on success and failure alike; the constructor never sets Busy first, so
                    // this only clears whatever value it already had.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Busy = false;
                    });
                });
            }
        }
    }
}
