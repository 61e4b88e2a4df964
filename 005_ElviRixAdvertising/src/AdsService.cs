/*
 * Fetches an ad as text with one asynchronous HTTP GET to a single Uri and passes the outcome to a
 * delegate supplied by the caller. GetAd starts the request through BeginRequest, which packs the
 * callback and the request into an AdsAsyncState. RequestCallback later unpacks that state and
 * reads the body as UTF-8. It then reports an AdsCompletedEventArgs, which counts as a success
 * only when the body is non-empty.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ElviRix.Advertising
{
    internal class AdsService
    {
        /// <summary>
        /// The Uri is required here, but the public setter can clear it later, so BeginRequest
        /// checks it again.
        /// </summary>
        public AdsService(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            this.Uri = uri;
        }
        public Uri Uri { get; set; }

        /// <summary>
        /// Returns at once. The callback fires later, on the thread that completes the HTTP
        /// response, which need not be the caller's thread.
        /// </summary>
        public void GetAd(AdsCompletedEventHanlder callback)
        {
            this.BeginRequest(callback);
        }

        #region private methods

        private void BeginRequest(AdsCompletedEventHanlder callback)
        {
            if (this.Uri == null)
            {
                throw new InvalidOperationException("Must sepcify uri.");
            }
            
            var httpRequest = (HttpWebRequest)HttpWebRequest.CreateHttp(Uri);
            // The request object travels in the async state because EndGetResponse must be called
            // on the same instance that began the call.
            httpRequest.BeginGetResponse(RequestCallback, new AdsAsyncState(callback,httpRequest));
        }

        private void RequestCallback(IAsyncResult asyncRsult)
        {
            // The result starts as a failure with no text, so every exception path and an empty
            // body report false to the callback.
            var result = new AdsCompletedEventArgs(false, null);
            AdsCompletedEventHanlder callback=null;
            HttpWebResponse httpResponse = null;
            Stream responseStream = null;
            try
            {
                var asyncState = asyncRsult.AsyncState as AdsAsyncState;
                if (asyncState != null){
                    callback = asyncState.Callback;
                    var httpRequest = asyncState.Request;
                    if (httpRequest != null)
                    {
                        httpResponse = httpRequest.EndGetResponse(asyncRsult) as HttpWebResponse;
                        if (httpResponse != null)
                        {
                            responseStream = httpResponse.GetResponseStream();
                            var textReader = new System.IO.StreamReader(responseStream, Encoding.UTF8);
                            var text = textReader.ReadToEnd();
                            if (!string.IsNullOrEmpty(text))
                            {
                                result = new AdsCompletedEventArgs(true, text);
                            }
                        }
                    }
                }
            }
            catch (WebException)//网络相关的错误
            {
            }
            catch (Exception)
            {
                
            }
            finally
            {
                // Both objects are closed whether reading succeeded or threw, and this happens
                // before the callback runs.
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                }
            }
            // If the async state is missing, callback stays null and nobody is notified.
            if (callback != null)
            {
                callback(result);
            }
        }
        #endregion

        /// <summary>
        /// Carries the caller's delegate and the request across the asynchronous call. A null
        /// callback is allowed and only suppresses notification; a null request is rejected.
        /// </summary>
        class AdsAsyncState
        {
            public AdsAsyncState(AdsCompletedEventHanlder callback, HttpWebRequest request)
            {
                if(request==null)
                {
                    throw new ArgumentNullException("request");
                }
                Callback = callback;
                Request = request;
            }
            public AdsCompletedEventHanlder Callback { get; private set; }
            public HttpWebRequest Request { get; private set; }
        }
    }
}
