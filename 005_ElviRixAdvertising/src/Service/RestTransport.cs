/*
 * Sends a GET request to a fixed https endpoint on port 443 and turns the response into either a
 * body string or an error result. BeginRequest first runs the base BeginRequest, then creates one
 * HttpWebRequest per instance from BuildUrl and waits for the response in RequestCallback. Derived
 * transports also use RequestCallback as their response handler, and it always finishes by handing
 * its result pair to EndRequest.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Net;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// Http Request with RESTful API
    /// </summary>
    internal class RestTransport : XLiveTransport
    {
        /// <summary>
        /// Created once by CreateHttpWebRequest and reused on later BeginRequest calls on the same
        /// instance.
        /// </summary>
        private HttpWebRequest _request;

        /// <summary>
        /// create with service
        /// </summary>    
        internal RestTransport(XLiveService service)
            : base(service)
        {
        }

        /// <summary>
        /// Begin Request
        /// </summary>
        public override void BeginRequest()
        {
            base.BeginRequest();

            CreateHttpWebRequest();
            _request.BeginGetResponse(RequestCallback, _request);
        }

        /// <summary>
        /// create http web request
        /// </summary>
        private void CreateHttpWebRequest()
        {
            if (_request != null) return;

            string url = BuildUrl();

            _request = WebRequest.Create(url) as HttpWebRequest;
            if (_request == null)
            {
                throw new Exception("Http Web Request create failed.");
            }
        }

        /// <summary>
        /// build request url
        /// </summary>
        private string BuildUrl()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("https://");
            sb.Append(DomainName);
            // Port 443 is always written, and every command sits under the method/ path.
            sb.Append(":443");

            sb.Append("/");

            sb.Append("method/");
            sb.Append(Command);
            sb.Append("?");
            foreach (var pair in Parameters)
            {
                sb.Append(Uri.EscapeDataString(pair.Key ?? ""));
                sb.Append("=");
                sb.Append(Uri.EscapeDataString(pair.Value ?? ""));
                sb.Append("&");
            }

            // The debug flag and tick stamp follow the caller's parameters; the tick pair ends the
            // URL with no trailing '&'.
            if (XLiveTransport.DebugMode)
            {
                sb.Append("IsDebug=true&");
            }

            string ticks = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            sb.Append("_=");
            sb.Append(ticks);

            return sb.ToString();
        }

        /// <summary>
        /// http web request callback
        /// </summary>
        protected void RequestCallback(IAsyncResult asynchronousResult)
        {
            // On success processResult stays null and result holds the response body; on failure
            // result stays empty and processResult describes the error.
            AsyncProcessResult processResult = null;
            HttpWebResponse myHttpWebResponse = null;
            Stream myHttpWebResponseStream = null;
            string result = "";
            try
            {
                HttpWebRequest myHttpWebRequest = asynchronousResult.AsyncState as HttpWebRequest;
                if (myHttpWebRequest != null)
                    myHttpWebResponse = myHttpWebRequest.EndGetResponse(asynchronousResult) as HttpWebResponse;

                if (myHttpWebResponse != null)
                {
                    myHttpWebResponseStream = myHttpWebResponse.GetResponseStream();
                    StreamReader streamRead = new StreamReader(myHttpWebResponseStream);

                    result = streamRead.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                // A WebException that carries an HTTP response reports the status code as
                // ErrorCode, for example 404 for Not Found; without a response, as with a
                // connection failure, the generic HTTP error is used.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    HttpStatusCode code = response.StatusCode;
                    processResult = new AsyncProcessResult() { ErrorCode = (int)code, ErrorMessage = ex.Message, InnerException = ex };
                }
                else
                {
                    processResult = ErrorHandler.MakeErrorResult(ErrorHandler.HttpError);
                }
            }
            catch (Exception ex)
            {
                processResult = ErrorHandler.MakeErrorResult(ErrorHandler.ExceptionError);
                // The message and exception are copied only when MakeErrorResult returned an
                // object.
                if (processResult != null)
                {
                    processResult.ErrorMessage = ex.Message;
                    processResult.InnerException = ex;
                }

            }
            finally
            {
                // Both the response and its stream are closed whether or not reading succeeded.
                if (myHttpWebResponse != null)
                    myHttpWebResponse.Close();

                if (myHttpWebResponseStream != null)
                    myHttpWebResponseStream.Close();
            }

            // Reached after every outcome of the try, so the caller always receives either the
            // body or an error result through EndRequest.
            EndRequest(processResult, result);
        }
    }
}
