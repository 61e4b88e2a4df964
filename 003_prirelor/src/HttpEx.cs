/*
 * Wraps the library's three network calls: a form POST whose reply is ignored, a GET whose body
 * text is handed to a callback, and a download that writes a URL's content into isolated storage
 * under the URL's hash. Each call starts asynchronously and returns at once, and results arrive on
 * callbacks. The request callbacks catch and drop their exceptions, so a failure shows only as a
 * callback that never runs or a file that never appears.
 */
using System;
using System.Net;
using System.Windows;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
namespace prirelor
{
    public class HttpEx
    {
        /// <summary>
        /// Holds the body for the POST in flight. Because it is one static field, overlapping
        /// PostUrl calls share it.
        /// </summary>
        static string postData = string.Empty;
        /// <summary>
        /// Sends postStr to url as a URL-encoded form. The body is written later in
        /// requestCallback, once the request stream is ready.
        /// </summary>
        public static void PostUrl(string url,string postStr)
        {
            HttpWebRequest webrequest = WebRequest.CreateHttp(new Uri(url));
            webrequest.Method = "POST";
            webrequest.ContentType = "application/x-www-form-urlencoded";
            postData = postStr;
            webrequest.BeginGetRequestStream(new AsyncCallback(requestCallback), webrequest);
        }
    
        private static void requestCallback(IAsyncResult result)
        {
            try
            {
                // The request was passed as the async state, so the callback recovers it here.
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                using (Stream postStream = request.EndGetRequestStream(result))
                {
                    // The body is written as UTF-8 bytes.
                    byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                    postStream.Write(byteArray, 0, byteArray.Length);
                }
                // The response is requested only after the using block has closed the body stream,
                // and that request is started through the UI dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    request.BeginGetResponse(new AsyncCallback(responseCallback), request);
                });
            }catch (Exception)
            {
            }
        }
        private static void responseCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest webrequest = (HttpWebRequest)result.AsyncState;
                HttpWebResponse webResponse = (HttpWebResponse)webrequest.EndGetResponse(result);
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    // The reply text is read and then dropped; nothing here uses it.
                    string str = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Fetches url and stores its body in folder under the decimal string of CacheEx.Hash(url).
        /// PrireLor.setImage looks up the same name from show_image.
        /// </summary>
        public static void dowload(String url, String folder)
        {
            try
            {
                WebClient client = new WebClient();
                client.OpenReadCompleted += (object s1, OpenReadCompletedEventArgs e1) =>{
                    // Errors and cancellations leave the cache untouched.
                    if (e1.Error != null || e1.Cancelled)
                    {
                        return;
                    }
                    using (Stream fileStream = e1.Result)
                    {
                        // A null or empty body writes no file, so the image counts as not cached.
                        if (fileStream != null && fileStream.Length > 0)
                        {
                            if (!CacheEx.file.DirectoryExists(folder))
                            {
                                CacheEx.file.CreateDirectory(folder);
                            }
                            string file = Path.Combine(folder,CacheEx.Hash(url).ToString());
                            // The file is opened with OpenOrCreate, and the body is copied in from
                            // its start.
                            using (IsolatedStorageFileStream isoFileStream = new IsolatedStorageFileStream(file, FileMode.OpenOrCreate, CacheEx.file))
                            {
                                fileStream.CopyTo(isoFileStream);
                            }
                        }
                    }
                };
                client.OpenReadAsync(new Uri(url, UriKind.Absolute));
            }
            catch (Exception) 
            {
            }
        }
        /// <summary>
        /// Carries a GET's request, callback and caller arguments through BeginGetResponse to
        /// HttpCallBack, which also fills in json.
        /// </summary>
        public class HttpState
        {
            public string url;
            public HttpWebRequest request;
            public ComplateDelegate complate;
            public object[] state;
            public String json;
            public bool b = true;
        }
        /// <summary>
        /// Callback signature for Request: the request, the response body text, and the extra
        /// arguments given to Request.
        /// </summary>
        public delegate void ComplateDelegate(HttpWebRequest request, String json, object[] args);

        /// <summary>
        /// Starts a GET on url and later calls dele with the body. A null or empty url returns at
        /// once, and dele is never called.
        /// </summary>
        public static void Request(String url, ComplateDelegate dele, params object[] args)
        {
            try
            {
                if (string.IsNullOrEmpty(url)) { return; }
                HttpWebRequest request = (WebRequest.Create(url)) as HttpWebRequest;
                request.BeginGetResponse(new AsyncCallback(HttpCallBack), new HttpState
                {
                    request = request,
                    complate = dele,
                    state = args,
                    url = url,
                });
            }
            catch (Exception)
            {
            }
        }

        private static void HttpCallBack(IAsyncResult result)
        {
            HttpState state = result.AsyncState as HttpState;
            HttpWebResponse response = null;
            try
            {
                // A non-success status makes EndGetResponse throw a WebException. That lands in
                // the empty catch, so dele is not called.
                response = state.request.EndGetResponse(result) as HttpWebResponse;
                using (var stream = response.GetResponseStream())
                {
                    using (var sr = new StreamReader(stream))
                    {
                        state.json = sr.ReadToEnd();
                    }
                }
                // dele is called directly from the completion callback, without going through the
                // dispatcher. It runs before the response is closed, and any exception it throws
                // is caught below.
                if (state.complate != null)
                {
                    state.complate(state.request, state.json, state.state);
                }
                if (response != null)
                {
                    response.Close();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
