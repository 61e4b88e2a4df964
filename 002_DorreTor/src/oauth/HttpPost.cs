/*
 * Sends signed, form-encoded POST requests and hands the reply text to BackJson subscribers.
 * PostUrl or PostUrl2 signs the parameters into postData, copies the app cookie into the request
 * and opens the request stream. requestCallback then writes postData and starts the response, and
 * responseCallback reads it and raises BackJson. postData is a single field, so a second call
 * before the stream callback replaces the first call's body. Failures at any step are swallowed
 * and BackJson is then not raised.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;
using UmengSDK.Third.Gzip;

namespace DorreTor.oauth
{
    public class HttpPost
    {
        /// <summary>
        /// Written by PostUrl or PostUrl2 and read later in requestCallback.
        /// </summary>
        public string postData = string.Empty;
        /// <summary>
        /// Raised from responseCallback without going through the dispatcher.
        /// </summary>
        public event PostBackJson BackJson;


        /// <summary>
        /// POST提交
        /// </summary>
        /// <param name="url">请求地址</param>
        /// <param name="param">请求参数</param>
        public void PostUrl(string url, IDictionary<string, string> param)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));

            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            if (App.Current.Cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(url, UriKind.Absolute), App.Current.Cookie);
            }
            postData = sigParams(param);
            request.BeginGetRequestStream(new AsyncCallback(requestCallback), request);

        }

        /// <summary>
        /// Same as PostUrl except that it asks for a gzip reply.
        /// </summary>
        public void PostUrl2(string url, IDictionary<string, string> param)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(new Uri(url));
            request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip";
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";

            if (App.Current.Cookie != null)
            {
                request.CookieContainer = new CookieContainer();
                request.CookieContainer.Add(new Uri(url, UriKind.Absolute), App.Current.Cookie);
            }
            postData = sigParams(param);
            request.BeginGetRequestStream(new AsyncCallback(requestCallback), request);

        }

        private void requestCallback(IAsyncResult result)
        {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)result.AsyncState;

                    using (var requestStream = request.EndGetRequestStream(result))
                    {
                        var postBytes = Encoding.UTF8.GetBytes(postData);
                        requestStream.Write(postBytes, 0, postBytes.Length);
                    }
                    // The response is requested through the dispatcher only after the body is
                    // written and the stream closed.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                              {
                                  request.BeginGetResponse(new AsyncCallback(responseCallback), request);
                              });
                }
                catch (Exception)
                {
                }
        }

        private void responseCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);

                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    // 取得服务器返回的数据; a gzip reply (PostUrl2 asks for one) is unpacked as in HttpHelper.
                    string responseText = response.Headers[HttpRequestHeader.ContentEncoding] == null ? reader.ReadToEnd()
                        : GZipStream.UncompressString(((MemoryStream)HttpHelper.ConvertStreamToMemory(reader.BaseStream)).ToArray());
                    if (BackJson != null)
                    {
                        BackJson(responseText);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sorts the keys and joins each key and raw value as key=value with no separator. It
        /// appends the client secret and stores the lowercase MD5 as sig in the caller's
        /// dictionary. Example: user_id 5, group_id 9 and word a sign "group_id=9user_id=5word=a"
        /// plus the secret. The returned body lists every entry, sig included, in dictionary order,
        /// with only the values escaped.
        /// </summary>
        public string sigParams(IDictionary<string, string> Params)
        {
            var m_paraNames = from o in Params orderby o.Key select o;
            var sb = new StringBuilder();
            foreach (var param in m_paraNames)
            {
                sb.Append(param.Key);
                sb.Append("=");
                sb.Append(param.Value);
            }
            sb.Append("YOUR_CLIENT_SECRET"); // 加入安全码
            Params["sig"] = DorreTor.module.MD5.GetMd5String(sb.ToString()).ToLower(); // 进行md5运行，获取签名。
            return string.Join("&", Params.Select(o => string.Format("{0}={1}", o.Key, Uri.EscapeDataString(o.Value))).ToArray());
        }


        /// <summary>
        /// Issues a GET and reads the reply to its end without passing it on; errors are ignored.
        /// </summary>
        public static void GetUrl(string url)
        {
            WebClient wc = new WebClient();
            wc.OpenReadAsync(new Uri(url, UriKind.Absolute));
            wc.OpenReadCompleted += (s1, e1) =>
            {
                try
                {
                    using (StreamReader read = new StreamReader(e1.Result))
                    {
                        string s2 = read.ReadToEnd();
                    }
                }
                catch (Exception)
                {

                }
            };
        }
    }

}
