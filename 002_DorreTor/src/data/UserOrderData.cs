/*
 * Loads a ranked user list page by page. RequestUserOrders skips while Busy or given an empty url,
 * then on the UI thread numbers and appends each item, keeps the next-page link in Order_Url, and
 * raises urlEmpty with GenType.Fans whenever no next link is known.
 */
using System.Collections.Generic;
using DorreTor.api;
using DorreTor.module;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorreTor.data
{
    public delegate void UrlEmpty(GenType type);
    public class UserOrderData : DorreTor.data.NotifyBaseClass
    {
        public IList<OrderItem> Orders { get; set; }
        public string Order_Url { get; set; }

        public event UrlEmpty urlEmpty;
        public UserOrderData()
        {
            Orders = new ObservableCollection<OrderItem>();
        }
        public void RequestUserOrders(string url)
        {
            // The catch covers only the synchronous setup; the callback code runs later, outside
            // it.
            try
            {
                if (Busy || string.IsNullOrEmpty(url)) return;
                Busy = true;
                HttpHelper.Request(url, (request, backJson, args) =>
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ApiUserOrder model = JsonTryParse.Parse<ApiUserOrder>(backJson);
                        if (model != null && model.data != null && model.data.Count > 0)
                        {
                            foreach (OrderItem item in model.data)
                            {
                                // num is a 1-based rank running across pages: with 20 orders held,
                                // a page of 3 gets 21, 22 and 23.
                                item.num = Orders.Count + 1;
                                Orders.Add(item);
                            }
                            Order_Url = model.link.next;
                        }
                        // This also runs after a failed or empty page, so a failed first request,
                        // with Order_Url still empty, raises urlEmpty too.
                        if (string.IsNullOrEmpty(Order_Url) && urlEmpty != null)
                        {
                            urlEmpty(GenType.Fans);
                        }
                        Busy = false;
                    });
                });
            }
            catch { }
        }

    }
}
