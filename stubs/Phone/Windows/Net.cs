// Stand-in for the phone's HTTP classes (System.Net: WebRequest, HttpWebRequest, WebClient), in
// their Silverlight shape: responses are read whole before the callback (so a response stream has
// a Length), cookies go through the request's CookieContainer, and WebClient raises its completion
// events on the UI thread when it was started there. The framework's HttpClient does the work
// (through the proxy that http_proxy/https_proxy name). The framework's own System.Net.Requests
// and System.Net.WebClient are left out of the compile (build/Net.targets) so that these are used.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace System.Net
{
    public enum WebExceptionStatus { Success = 0, ConnectFailure = 2, RequestCanceled = 6, ProtocolError = 7, UnknownError = 16 }

    public class WebException : InvalidOperationException
    {
        public WebException() { }
        public WebException(string message) : base(message) { }
        public WebException(string message, Exception inner) : base(message, inner) { }
        public WebException(string message, Exception inner, WebExceptionStatus status, WebResponse response) : base(message, inner)
        { Status = status; Response = response; }
        public WebExceptionStatus Status { get; }
        public WebResponse Response { get; }
    }

    public abstract class WebResponse : IDisposable
    {
        public virtual long ContentLength { get; protected set; }
        public virtual string ContentType { get; protected set; }
        public virtual Uri ResponseUri { get; protected set; }
        public virtual WebHeaderCollection Headers { get; } = new WebHeaderCollection();
        public abstract Stream GetResponseStream();
        public virtual void Close() { }
        public void Dispose() { Close(); }
    }

    public class HttpWebResponse : WebResponse
    {
        readonly byte[] body;
        internal HttpWebResponse(HttpResponseMessage m, byte[] body, CookieCollection cookies)
        {
            this.body = body;
            StatusCode = m.StatusCode;
            StatusDescription = m.ReasonPhrase;
            ResponseUri = m.RequestMessage?.RequestUri;
            Method = m.RequestMessage?.Method.Method;
            ContentLength = body.Length;
            ContentType = m.Content.Headers.ContentType?.ToString();
            foreach (var h in m.Headers.Concat(m.Content.Headers))
                Headers[h.Key] = string.Join(",", h.Value);
            Cookies = cookies;
        }
        public HttpStatusCode StatusCode { get; }
        public string StatusDescription { get; }
        public string Method { get; }
        public CookieCollection Cookies { get; }
        public override Stream GetResponseStream() { return new MemoryStream(body, false); }
    }

    public abstract class WebRequest
    {
        public virtual string Method { get; set; } = "GET";
        public virtual WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
        public virtual string ContentType { get; set; }
        public virtual Uri RequestUri { get; protected set; }
        /// <summary>
        /// Credentials are never passed on by this stub, so no authentication is sent, unlike the
        /// platform's request, which uses them to answer authentication challenges.
        /// </summary>
        public virtual ICredentials Credentials { get; set; }

        public static WebRequest Create(string requestUriString) { return Create(new Uri(requestUriString)); }
        public static WebRequest Create(Uri requestUri) { return new HttpWebRequest(requestUri); }
        public static HttpWebRequest CreateHttp(string requestUriString) { return new HttpWebRequest(new Uri(requestUriString)); }
        public static HttpWebRequest CreateHttp(Uri requestUri) { return new HttpWebRequest(requestUri); }

        public abstract IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state);
        public abstract Stream EndGetRequestStream(IAsyncResult asyncResult);
        public abstract IAsyncResult BeginGetResponse(AsyncCallback callback, object state);
        public abstract WebResponse EndGetResponse(IAsyncResult asyncResult);
        public abstract void Abort();
    }

    public class HttpWebRequest : WebRequest
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true, AutomaticDecompression = DecompressionMethods.None });
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly BodyStream body = new BodyStream();

        internal HttpWebRequest(Uri uri) { RequestUri = uri; }

        public string Accept { get; set; }
        public string UserAgent { get; set; }
        public CookieContainer CookieContainer { get; set; }
        /// <summary>
        /// AllowReadStreamBuffering is ignored: the stub always reads the whole response before the
        /// callback, whereas on the phone false lets the response stream be read as the data
        /// arrives.
        /// </summary>
        public bool AllowReadStreamBuffering { get; set; } = true;
        /// <summary>
        /// AllowAutoRedirect is ignored here, because the shared client always follows redirects;
        /// the platform's request returns the redirect response itself when this is false.
        /// </summary>
        public bool AllowAutoRedirect { get; set; } = true;
        public bool HaveResponse { get; private set; }
        public bool SupportsCookieContainer { get { return true; } }
        /// <summary>
        /// The value set here is never sent: the request's Content-Length comes from the bytes
        /// written to the request stream, not from this property as on the platform.
        /// </summary>
        public long ContentLength { get; set; }

        /// <summary>The request body, kept when the caller closes it.</summary>
        class BodyStream : MemoryStream
        {
            protected override void Dispose(bool disposing) { }
        }

        class Result : IAsyncResult
        {
            public Task<object> Task;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get { return ((IAsyncResult)Task).AsyncWaitHandle; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return Task.IsCompleted; } }
        }

        static IAsyncResult Start(Func<object> work, AsyncCallback callback, object state)
        {
            var r = new Result { AsyncState = state };
            Dispatcher.RequestStarted();
            r.Task = System.Threading.Tasks.Task.Run(work);
            r.Task.ContinueWith(_ =>
            {
                try { callback?.Invoke(r); }
                finally { Dispatcher.RequestEnded(); }
            });
            return r;
        }

        static object End(IAsyncResult ar)
        {
            try { return ((Result)ar).Task.GetAwaiter().GetResult(); }
            catch (WebException) { throw; }
        }

        public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state) { return Start(() => body, callback, state); }
        public override Stream EndGetRequestStream(IAsyncResult asyncResult) { return (Stream)End(asyncResult); }
        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state) { return Start(Send, callback, state); }
        public override WebResponse EndGetResponse(IAsyncResult asyncResult) { return (WebResponse)End(asyncResult); }
        public override void Abort() { cancel.Cancel(); }

        object Send()
        {
            var m = new HttpRequestMessage(new HttpMethod(Method), RequestUri);
            if (body.Length > 0 || Method != "GET")
            {
                m.Content = new ByteArrayContent(body.ToArray());
                if (ContentType != null) m.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(ContentType);
            }
            foreach (string k in Headers.AllKeys)
            {
                if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (m.Content != null) m.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(Headers[k]);
                }
                else if (!m.Headers.TryAddWithoutValidation(k, Headers[k]) && m.Content != null)
                    m.Content.Headers.TryAddWithoutValidation(k, Headers[k]);
            }
            if (Accept != null) m.Headers.TryAddWithoutValidation("Accept", Accept);
            if (UserAgent != null) m.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
            if (CookieContainer != null)
            {
                var c = CookieContainer.GetCookieHeader(RequestUri);
                if (c != "") m.Headers.TryAddWithoutValidation("Cookie", c);
            }
            HttpResponseMessage resp;
            byte[] bytes;
            try
            {
                resp = http.SendAsync(m, cancel.Token).GetAwaiter().GetResult();
                bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
            catch (OperationCanceledException e) { throw new WebException("The request was canceled.", e, WebExceptionStatus.RequestCanceled, null); }
            catch (Exception e) { throw new WebException(e.Message, e, WebExceptionStatus.ConnectFailure, null); }
            var cookies = new CookieCollection();
            if (resp.Headers.TryGetValues("Set-Cookie", out var set))
                foreach (var s in set)
                {
                    CookieContainer?.SetCookies(RequestUri, s);
                    var jar = new CookieContainer();
                    jar.SetCookies(RequestUri, s);
                    cookies.Add(jar.GetCookies(RequestUri));
                }
            HaveResponse = true;
            var response = new HttpWebResponse(resp, bytes, cookies);
            if ((int)resp.StatusCode >= 400)
                throw new WebException("The remote server returned an error: NotFound.", null, WebExceptionStatus.ProtocolError, response);
            return response;
        }
    }

    public delegate void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e);
    public delegate void OpenReadCompletedEventHandler(object sender, OpenReadCompletedEventArgs e);
    public delegate void UploadStringCompletedEventHandler(object sender, UploadStringCompletedEventArgs e);
    public delegate void DownloadProgressChangedEventHandler(object sender, DownloadProgressChangedEventArgs e);

    public class DownloadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly string result;
        internal DownloadStringCompletedEventArgs(string result, Exception error, bool cancelled, object state) : base(error, cancelled, state) { this.result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class OpenReadCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly Stream result;
        internal OpenReadCompletedEventArgs(Stream result, Exception error, bool cancelled, object state) : base(error, cancelled, state) { this.result = result; }
        public Stream Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class UploadStringCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly string result;
        internal UploadStringCompletedEventArgs(string result, Exception error, bool cancelled, object state) : base(error, cancelled, state) { this.result = result; }
        public string Result { get { RaiseExceptionIfNecessary(); return result; } }
    }

    public class DownloadProgressChangedEventArgs : ProgressChangedEventArgs
    {
        internal DownloadProgressChangedEventArgs(int percent, object state, long received, long total) : base(percent, state) { BytesReceived = received; TotalBytesToReceive = total; }
        public long BytesReceived { get; }
        public long TotalBytesToReceive { get; }
    }

    public class WebClient
    {
        HttpWebRequest current;
        public WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public string BaseAddress { get; set; }
        /// <summary>
        /// Neither AllowReadStreamBuffering nor Credentials is copied to the request in Run, so
        /// both have no effect in this stub, unlike the platform's WebClient.
        /// </summary>
        public bool AllowReadStreamBuffering { get; set; } = true;
        public ICredentials Credentials { get; set; }
        /// <summary>
        /// Starting another operation while IsBusy simply replaces current here, so CancelAsync
        /// then reaches only the newest request; the platform's WebClient throws
        /// NotSupportedException for concurrent operations.
        /// </summary>
        public bool IsBusy { get { return current != null; } }
        public event DownloadStringCompletedEventHandler DownloadStringCompleted;
        public event OpenReadCompletedEventHandler OpenReadCompleted;
        public event UploadStringCompletedEventHandler UploadStringCompleted;
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;

        public void CancelAsync() { current?.Abort(); }

        /// <summary>Sends the request; the completion runs on the UI thread if the call came from it.</summary>
        void Run(Uri uri, string method, byte[] data, Action<HttpWebResponse, Exception, bool> done)
        {
            if (!uri.IsAbsoluteUri && BaseAddress != null) uri = new Uri(new Uri(BaseAddress), uri);
            var ui = Dispatcher.Current.CheckAccess();
            var req = (HttpWebRequest)WebRequest.Create(uri);
            req.Method = method;
            foreach (string k in Headers.AllKeys) req.Headers[k] = Headers[k];
            current = req;
            Task.Run(() =>
            {
                HttpWebResponse resp = null; Exception error = null;
                try
                {
                    if (data != null)
                    {
                        var s = req.EndGetRequestStream(req.BeginGetRequestStream(null, null));
                        s.Write(data, 0, data.Length);
                    }
                    resp = (HttpWebResponse)req.EndGetResponse(req.BeginGetResponse(null, null));
                }
                catch (Exception e) { error = e; }
                bool cancelled = error is WebException we && we.Status == WebExceptionStatus.RequestCanceled;
                Action complete = () => { current = null; done(resp, cancelled ? null : error, cancelled); };
                if (ui) Dispatcher.Current.BeginInvoke(complete);
                else complete();
            });
        }

        string Text(HttpWebResponse r)
        {
            using (var s = r.GetResponseStream()) using (var reader = new StreamReader(s, Encoding)) return reader.ReadToEnd();
        }

        public void DownloadStringAsync(Uri address) { DownloadStringAsync(address, null); }
        public void DownloadStringAsync(Uri address, object userToken)
        {
            Run(address, "GET", null, (r, e, c) => DownloadStringCompleted?.Invoke(this, new DownloadStringCompletedEventArgs(r == null ? null : Text(r), e, c, userToken)));
        }

        public void OpenReadAsync(Uri address) { OpenReadAsync(address, null); }
        public void OpenReadAsync(Uri address, object userToken)
        {
            Run(address, "GET", null, (r, e, c) =>
            {
                // Progress is raised once, at 100 percent, after the whole body has arrived, and
                // only for OpenReadAsync; the platform's WebClient raises it repeatedly as data
                // comes in, for string downloads as well.
                if (r != null) DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(100, userToken, r.ContentLength, r.ContentLength));
                OpenReadCompleted?.Invoke(this, new OpenReadCompletedEventArgs(r?.GetResponseStream(), e, c, userToken));
            });
        }

        public void UploadStringAsync(Uri address, string data) { UploadStringAsync(address, "POST", data, null); }
        public void UploadStringAsync(Uri address, string method, string data) { UploadStringAsync(address, method, data, null); }
        public void UploadStringAsync(Uri address, string method, string data, object userToken)
        {
            Run(address, method ?? "POST", Encoding.GetBytes(data ?? ""), (r, e, c) => UploadStringCompleted?.Invoke(this, new UploadStringCompletedEventArgs(r == null ? null : Text(r), e, c, userToken)));
        }
    }
}
