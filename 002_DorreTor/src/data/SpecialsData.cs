/*
 * Holds the observable list of specials. `requestSpecial` returns early when `ApiRoot` is null or
 * the list already has entries. Otherwise it sets `Busy` and requests the "special" URL from
 * `Common`. The callback parses an `ApiSpecial` and clears `Busy` on the UI thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{
    public class SpecialsData:NotifyBaseClass
    {
        public IList<SpecialApi.SpecialQ> Specials { get; set; }

        public SpecialsData()
        {
            Specials = new ObservableCollection<SpecialApi.SpecialQ>();
        }

        public void requestSpecial()
        {
            if (App.Current.ApiRoot==null)
            {
                return;
            }
            // Once the list has entries, later calls send nothing, so it loads at most once per
            // instance.
            if (Specials.Count>0)
            {
                return;
            }
            Busy = true;
            HttpHelper.Request(Common.GetUrl("special"), HttpComplate);
        }

        private void HttpComplate(HttpWebRequest request, string response, object[] args)
        {
            if (response != null)
            {
               var list = JsonTryParse.Parse<ApiSpecial>(response);
                
               // Runs only when a response arrived, and `Busy` is cleared here on the UI thread.
               Deployment.Current.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    if (list != null)
                    foreach (var apiSpecial in list.data)
                    {
                    }
                  this.Busy = false;
                }));
            }
        }
    }
}
