/*
 * Sends GET requests that accept gzip and carry a user agent built from App.clientId and
 * App.version. When set, a device_id query value and the app cookie are added. HttpCallBack reads
 * the body into a string and passes it to the caller's delegate along with the extra arguments. A
 * request that gets no response is retried once after one second through Request2. Because
 * Request2 disables further retries, a second failure reaches the delegate with null json.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using UmengSDK.Third.Gzip;
using System.Windows.Threading;
using System.IO;

namespace DorreTor.module
{
    public class HttpHelper
    {
        /// <summary>
        /// Carries the request, callback, caller arguments and decoded body from BeginGetResponse
        /// to HttpCallBack.
        /// </summary>
        public class HttpState
        {
            public string url;

            // request state
            public HttpWebRequest request;

            public bool canRetry = true;

            public ComplateDelegate complate;

            public object[] state;

            public string json;
        }
        public delegate void ComplateDelegate(HttpWebRequest request, string json, object[] args);

        public static void Request(string url, ComplateDelegate dele, params object[] args)
        {
            try {
                if (string.IsNullOrEmpty(url)) return;
                if (SettingHelper.GetValueOrDefault<int>("Device_Id", 0) > 0)
                {
                    // Appends with "&", so url must already have a query string: "...?p=1" becomes
                    // "...?p=1&device_id=7".
                    url += "&device_id=" + SettingHelper.GetValueOrDefault<int>("Device_Id", 0);
                }

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
                request.Headers[HttpRequestHeader.UserAgent] = string.Format("DorreTorHD/{0}/{1}/480*800", App.clientId, App.version);
                if (App.Current.Cookie != null)
                {
                    request.CookieContainer = new CookieContainer();
                    // A fresh container scopes the shared cookie to this url's host.
                    request.CookieContainer.Add(new Uri(url), App.Current.Cookie);
                }

                request.BeginGetResponse(HttpCallBack, new HttpState
                {
                    request = request,
                    complate = dele,
                    state = args,
                    url = url
                });
            }
            catch { }
            
        }

        /// <summary>
        /// Same as Request, except canRetry is false, so a failure goes to the delegate instead of
        /// scheduling another retry.
        /// </summary>
        private static void Request2(string url, ComplateDelegate dele, params object[] args)
        {
            try {
                if (string.IsNullOrEmpty(url)) return;
                if (SettingHelper.GetValueOrDefault<int>("Device_Id", 0) > 0)
                {
                    url += "&device_id=" + SettingHelper.GetValueOrDefault<int>("Device_Id", 0);
                }

                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
                request.Headers[HttpRequestHeader.UserAgent] = string.Format("DorreTorHD/{0}/{1}/480*800", App.clientId, App.version);
                if (App.Current.Cookie != null)
                {
                    request.CookieContainer = new CookieContainer();
                    request.CookieContainer.Add(new Uri(url), App.Current.Cookie);
                }

                request.BeginGetResponse(HttpCallBack, new HttpState
                {
                    request = request,
                    complate = dele,
                    state = args,
                    url = url,
                    canRetry = false
                });
            }
            catch { }
            
        }
        static void HttpCallBack(IAsyncResult result)
        {
            var state = result.AsyncState as HttpState;
            HttpWebResponse response = null;
            try {
                response = state.request.EndGetResponse(result) as HttpWebResponse;
                // Any Content-Encoding header at all is treated as gzip. The compressed body is
                // read by its Length in a single Read call.
                string isZip = response.Headers[HttpRequestHeader.ContentEncoding];
                using (Stream responseStream = response.GetResponseStream())
                {
                    if (isZip != null)
                    {
                        var b = new byte[responseStream.Length];
                        responseStream.Read(b, 0, b.Length);
                        state.json = GZipStream.UncompressString(b);
                    }
                    else
                    {
                        using (StreamReader reader = new StreamReader(responseStream))
                        {
                            state.json = reader.ReadToEnd();
                        }
                    }
                }
            }  catch (Exception){ }

            // A retry happens only when no response arrived. A response whose body failed to
            // decode still goes to the delegate, with null json.
            if (response == null && state.canRetry)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {

                    // The timer is created on the UI thread and stops after its first tick, so the
                    // retry runs once.
                    DispatcherTimer dt = new DispatcherTimer();
                    dt.Interval = TimeSpan.FromMilliseconds(1000);
                    dt.Tick += (s1, e1) =>
                    {
                        Request2(state.url, state.complate, state.state);
                        dt.Stop();
                    };
                    dt.Start();
               });
            
            }else{

            // The delegate runs on the response thread, not on the dispatcher, and any exception
            // it throws is swallowed.
            if (state.complate != null)
            {

                try
                {
                    state.complate(state.request, state.json, state.state);
                }
                catch (Exception) { }
            }
            }
            if (response != null)
                response.Close();
        }

        /// <summary>
        /// Copies what remains of stream into a MemoryStream in 1024-byte chunks and rewinds it to
        /// 0. Neither stream is disposed here.
        /// </summary>
        public static Stream ConvertStreamToMemory(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            byte[] b = new byte[1024];
            int r = 0;
            while ((r = stream.Read(b, 0, 1024)) > 0)
            {
                ms.Write(b, 0, r);
            }
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }


    }
}
