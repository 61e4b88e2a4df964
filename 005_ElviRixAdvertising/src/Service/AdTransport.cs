/*
 * Sends ad service requests over HTTPS, either as a GET carrying its parameters in the query
 * string or as a form-encoded POST whose body is built on the UI dispatcher. BeginRequest creates
 * one HttpWebRequest per instance through CreateHttpWebRequest, which calls BuildUrl. A POST then
 * writes its body in BeginGetRequestStreamCallback before asking for the response, while a GET
 * asks at once. Both paths finish in the inherited RequestCallback, and failures while building
 * the body end the request through EndRequest. Method, ApplicationId, UnitId and AdId should be
 * set before BeginRequest, because the URL, the branch taken and the signature are all derived
 * from them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    ///  ad service http post request transport
    /// </summary>
    internal class AdTransport : RestTransport
    {
        /// <summary>
        /// create
        /// </summary>    
        public AdTransport(XLiveService service)
            : base(service)
        {
            // Makes BuildUrl use the https scheme and append APIPort to the host.
            IsSecureTransport = true;
        }

        /// <summary>
        /// domain name
        /// </summary>
        protected override string DomainName
        {
            get { return "ad.example"; }
        }

        /// <summary>
        /// method POST or GET
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// app id
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// unit id
        /// </summary>
        public string UnitId { get; set; }

        /// <summary>
        /// ad id
        /// </summary>
        public string AdId { get; set; }

        /// <summary>
        /// Separate from the base class's private request field; it is created once and then
        /// reused, so a second BeginRequest on the same instance works with the same
        /// HttpWebRequest.
        /// </summary>
        private HttpWebRequest _request;

        /// <summary>
        /// plain string
        /// </summary>
        private string _plainString = string.Empty;

        /// <summary>
        /// Begin Request
        /// </summary>
        public override void BeginRequest()
        {
            // Must run first, because the request's Method, which picks the branch below, is only
            // set inside it.
            CreateHttpWebRequest();

            if (_request.Method == "POST")
            {
                // The body is written only after the request stream arrives, so the content type
                // has to be set before the stream is requested.
                _request.ContentType = "application/x-www-form-urlencoded";
                _request.BeginGetRequestStream(BeginGetRequestStreamCallback, _request);
            }
            else
            {
                // For any method other than POST, the parameters already sit in the URL, so the
                // response is requested directly.
                _request.BeginGetResponse(RequestCallback, _request);
            }
        }

        /// <summary>
        /// Request Callback
        /// </summary>
        private void BeginGetRequestStreamCallback(IAsyncResult asyncResult)
        {
            // The body is assembled on the UI dispatcher because the screen size below is read
            // from Application.Current.Host.Content; any exception inside is caught there and ends
            // the request.
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                    {
                        try
                        {

                            var request = asyncResult.AsyncState as HttpWebRequest;

                            if (request != null)
                            {
                                var stream = request.EndGetRequestStream(asyncResult);
                                // Null keys and values become empty strings; if two keys then
                                // collide, ToDictionary throws and the catch below ends the
                                // request.
                                Dictionary<string, string> result = Parameters.ToDictionary(
                                    item => item.Key ?? "",
                                    item => item.Value ?? ""
                                    );
                                // Screen size, the debug flag and a UTC tick stamp are added after
                                // the caller's parameters; if the caller already supplied one of
                                // these keys, Add throws and the request ends with the HTTP error.
                                double actualWidth = Application.Current.Host.Content.ActualWidth;
                                double actualHeight = Application.Current.Host.Content.ActualHeight;

                                result.Add("OSWidth", actualWidth.ToString(CultureInfo.InvariantCulture));
                                result.Add("OSHeight", actualHeight.ToString(CultureInfo.InvariantCulture));
                                if (DebugMode)
                                {
                                    result.Add("IsDebug", "true");
                                }
                                // The tick stamp changes with every request, so the body and its
                                // signature differ even when the parameters repeat.
                                string ticks = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
                                result.Add("_", ticks);


                                _plainString = AesEncryption.GetPlainString(result);

                                // A sign field is appended only when all three ids are non-blank;
                                // otherwise the body goes out unsigned.
                                if (!string.IsNullOrWhiteSpace(ApplicationId) &&
                                !string.IsNullOrWhiteSpace(UnitId) &&
                                !string.IsNullOrWhiteSpace(AdId))
                                {
                                    // ApplicationId must parse as a Guid; if it does not, the
                                    // constructor throws and the catch ends the request with the
                                    // HTTP error.
                                    Guid appId = new Guid(ApplicationId);

                                    // The "N" format gives 32 hex digits with no hyphens, and that
                                    // string is used as the IV.
                                    string iv = appId.ToString("N");
                                    // The key is always 16 characters, eight from AdId followed by
                                    // eight from UnitId; for AdId "abc" and UnitId "1234567890" it
                                    // is "abc0000012345678".
                                    string key = Sub(AdId) + Sub(UnitId);
                                    string aesValue = AesEncryption.EncryptAes(_plainString, key, iv);

                                    _plainString = _plainString + "&sign=" + aesValue;


                                }
                                // The body is sent as UTF-8, and the stream is closed before the
                                // response is requested below, which completes the body.
                                var data = Encoding.UTF8.GetBytes(_plainString);
                                stream.Write(data, 0, data.Length);
                                stream.Close();
                            }
                            if (request != null)
                            {
                                request.BeginGetResponse(RequestCallback, request);
                            }

                        }
                        catch (Exception)
                        {
                            // Any failure while building or writing the body is reported as the
                            // generic HTTP error with an empty result string.
                            AsyncProcessResult processResult = ErrorHandler.MakeErrorResult(ErrorHandler.HttpError);
                            EndRequest(processResult, "");

                        }
                    });
        }

        /// <summary>
        /// create http web request
        /// </summary>
        private void CreateHttpWebRequest()
        {
            // Creating the request only once keeps repeated calls from building a second request
            // and URL for the same instance.
            if (_request != null) return;

            string url = BuildUrl();

            _request = WebRequest.Create(url) as HttpWebRequest;
            // With a blank Method, the request keeps WebRequest's default GET method, and BuildUrl
            // has already put the parameters in the query string, because a null or blank Method
            // is not "POST".
            if (!string.IsNullOrWhiteSpace(Method) && _request != null)
            {
                _request.Method = Method;
            }
            if (_request == null)
            {
                throw new Exception("Http Web Request create failed.");
            }
        }

        /// <summary>
        /// sub key or iv
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string Sub(string value)
        {
            // Brings a value to exactly eight characters: null gives all zeros, longer values keep
            // their first eight characters, and shorter ones are right-padded with '0', so "ab"
            // becomes "ab000000".
            String defaultS = "00000000";
            if (value == null)
            {
                return defaultS;
            }
            int len = value.Length;
            if (len >= 8)
            {
                defaultS = value.Substring(0, 8);
            }
            else
            {
                defaultS = value;
                for (int i = 0; i < (8 - len); i++)
                {
                    defaultS = defaultS + "0";
                }
            }

            return defaultS;
        }

        /// <summary>
        /// build request url
        /// </summary>
        public string BuildUrl()
        {
            var dictionary = new Dictionary<string, string>();
            StringBuilder sb = new StringBuilder();

            // The port is appended only for https; plain http falls back to the scheme's default
            // port.
            sb.Append(IsSecureTransport ? "https://" : "http://");
            sb.Append(DomainName);

            if (IsSecureTransport)
            {
                sb.Append(":" + APIPort);
            }

            sb.Append("/");
            sb.Append(Command);

            // For POST the URL ends after Command, and all parameters travel in the body built by
            // BeginGetRequestStreamCallback.
            if (Method != "POST")
            {
                sb.Append("?");

                // Each pair is escaped into the query and also stored unescaped in dictionary; a
                // duplicate key makes dictionary.Add throw.
                foreach (var pair in Parameters)
                {
                    sb.Append(Uri.EscapeDataString(pair.Key ?? ""));
                    sb.Append("=");
                    sb.Append(Uri.EscapeDataString(pair.Value ?? ""));
                    sb.Append("&");

                    dictionary.Add(pair.Key ?? "", pair.Value ?? "");
                }

                double actualWidth = Application.Current.Host.Content.ActualWidth;
                double actualHeight = Application.Current.Host.Content.ActualHeight;
                sb.Append(string.Format("OSWidth={0}&OSHeight={1}&", actualWidth, actualHeight));

                dictionary.Add("OSWidth", actualWidth.ToString(CultureInfo.InvariantCulture));
                dictionary.Add("OSHeight", actualHeight.ToString(CultureInfo.InvariantCulture));


                if (DebugMode)
                {
                    sb.Append("IsDebug=true&");
                    dictionary.Add("IsDebug", "true");
                }

                // The tick stamp is the last query pair and, unlike every pair before it, has no
                // trailing '&'.
                string ticks = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);

                sb.AppendFormat("_={0}", ticks);
                dictionary.Add("_", ticks);

                // In the GET path, _plainString is rebuilt from the same pairs that went into the
                // query string.
                _plainString = AesEncryption.GetPlainString(dictionary);
            }

            return sb.ToString();
        }
    }
}
