/*
 * View model for the favorites list. It loads the first page from the favorites URL when
 * constructed and exposes a scroll command that loads further pages, with each response's next
 * link becoming the URL for the following request. Items are appended on the UI thread, and
 * _Comput is raised after each batch.
 */
using System.Windows;
using DorreTor.data;
using System.IO;
using System.Text;
using DorreTor.module;
using System.Runtime.Serialization.Json;
using DorreTor.api;
namespace DorreTor.oauth.oauthXaml
{
    public class LoveData : NotifyBaseClass
    {
        public delegate void Comput();
        public event Comput _Comput;
        public ImageCollection Data { get; set; }
        public ScrollViewerMonitor.DelegateCommand LoveScrollCommand { get; set; }
        #region 构造函数

        public LoveData()
        {
            Data = new ImageCollection();
            Data.Url = App.Current.ApiRoot.user.favorites;
            request(Data.Url);
            // Scrolling requests nothing while a request is marked busy or once no next link is
            // left.
            LoveScrollCommand = new ScrollViewerMonitor.DelegateCommand((obj) =>
            {
                if (Busy)
                {
                    return;
                }
                if (string.IsNullOrWhiteSpace(Data.Url))
                {
                    return;
                }
                request(Data.Url);
            });
        }

        #endregion
        private void request(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }
            // Busy is set before the request and cleared on the UI thread after the items have
            // been added.
            Busy = true;
            HttpHelper.Request(url, (request, response, args) =>
            {
                if (request != null)
                {
                    using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                    {
                        DataContractJsonSerializer ser=new DataContractJsonSerializer(typeof(ApiLove));
                        ApiLove apilove = ser.ReadObject(stream) as ApiLove;
                        if (apilove != null && apilove.data != null && apilove.data.Count > 0)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                foreach (ApiItem d in apilove.data)
                                {
                                    Data.Add(d);
                                }
                                if (_Comput != null)
                                {
                                    _Comput();
                                }
                                Busy = false;
                            });
                        }
                        // Set on the callback thread as soon as the response is parsed; a missing
                        // link or next value makes Url null, which ends paging.
                        Data.Url = (apilove != null && apilove.link != null) ? apilove.link.next : null;
                    }
                }
            });
        }
    }
}
