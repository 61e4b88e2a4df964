/*
 * The native side of the page bridge used by WebBrowserLogin. Each public method taking string[]
 * can be called by name from page script, and several reply by calling a named JavaScript callback
 * through InvokeScript. It covers dialogs, version and device info, login results, face upload,
 * going back and HTTP GET/POST for the page. Exceptions from the browser and network calls are
 * caught and ignored.
 */
using System;
using System.Windows.Controls;
using System.Net;
using Microsoft.Phone.Controls;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Windows;
namespace DorreTor.oauth
{
    public class ScriptNotify
    {
        private WebBrowser mWeb;
        private UserControl mPage;
        /// <summary>
        /// Serialized to JSON once and handed to the deviceReady callback.
        /// </summary>
        public class WebInfo
        {
            public string client_id { get; set; }
            public int version_code { get; set; }
            public string channel_id { get; set; }
            public Screen screen { get; set; }
            public class Screen
            {
                public int width { get; set; }
                public int height { get; set; }
            }
            public WebInfo()
            {
                this.client_id = App.clientId;
                this.version_code = App.versionCode;
                this.channel_id = "20001";
                this.screen = new Screen
                {
                    width = (int)Application.Current.Host.Content.ActualWidth,
                    height = (int)Application.Current.Host.Content.ActualHeight
                };
            }

        }

        /// <summary>
        /// Built when a ScriptNotify is created, so the screen size is whatever Host.Content
        /// reports at that moment.
        /// </summary>
        string Webinfo = module.JsonTryParse.Encode<WebInfo>(new WebInfo());

        public ScriptNotify(UserControl Page, WebBrowser Web)
        {
            this.mPage = Page;
            this.mWeb = Web;
        }

        public void get_id(string[] args)
        {

        }

        /// <summary>
        /// args[0] is the message and the optional args[1] a callback name, which receives "1" for
        /// OK and "0" otherwise.
        /// </summary>
        public void confirm(string[] args)
        {
            string result = string.Empty;
            if (System.Windows.MessageBox.Show(args[0],"提示",MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                result = "1";
            else
                result = "0";
            if (args.Length == 2)
                InvokeScript(args[1], result);
        }

        public void get_version(string[] args)
        {
            InvokeScript(args[0], App.versionCode.ToString());
        }

        /// <summary>
        /// args[0] is the user JSON passed to OAuth.update. If args[1] parses as true, the root
        /// frame goes back; text other than true or false throws, and the caller's catch absorbs
        /// it.
        /// </summary>
        public void login_succeeded(string[] args)
        {
            byte[] b2 = Encoding.UTF8.GetBytes(args[0]);
            if (args[0] != null)
                App.Current.oAuth.update(args[0]);
            if (args.Length >= 2)
                if (Boolean.Parse(args[1]))
                    if (App.Current.RootFrame.CanGoBack)
                    {
                        App.Current.RootFrame.GoBack();
                    }
        }

        public void login_failed(string[] args)
        {
            App.Current.Put("state", false);
        }

        public void deviceReady(string[] args)
        {
            InvokeScript(args[0], Webinfo);
        }

        public void upload_face(string[] args)
        {
            module.UploadFace.MoifyUserFace(null);
        }

        public void back(string[] args)
        {
            try
            {
                mWeb.InvokeScript("eval", "history.back()");
            }
            catch { }
        }

        public void toast(string[] args)
        {
            DorreTor.module.Common.ShowMsg(args[0]);
        }
        public void alert(string[] args)
        {
            MessageBox.Show(args[0], DorreTor.lang.AppResource.AppTitle, MessageBoxButton.OK);
        }
        /// <summary>
        /// args[0] is the url and args[1] the callback; with no callback, nothing is requested. On
        /// a WebException the error response body is passed to the same callback.
        /// </summary>
        public void http_get(string[] args)
        {
            string html = null;
            if (args.Length >= 2 && !string.IsNullOrWhiteSpace(args[1]))
            {
                try
                {
                    WebClient client = new WebClient();
                    client.DownloadStringAsync(new Uri(args[0], UriKind.Absolute));
                    client.DownloadStringCompleted += new DownloadStringCompletedEventHandler((s1, e1) =>
                    {
                        try
                        {
                            if (e1.Error == null && e1.Result != null)
                            {
                                html = e1.Result;
                                InvokeScript(args[1], html);
                            }
                            else if (e1.Error is WebException)
                            {
                                WebException webException = e1.Error as WebException;
                                using (StreamReader sr = new StreamReader(webException.Response.GetResponseStream()))
                                {
                                    html = sr.ReadToEnd();
                                    InvokeScript(args[1], html);
                                }
                            }
                        }
                        catch { }
                    });
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// args[0] is the url, args[1] the form-encoded body and args[2] the callback. With only
        /// two args, reading args[2] throws, and the outer catch ends the call with no request.
        /// </summary>
        public void http_post(string[] args)
        {
            string html = null;
            try
            {
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadStringCompleted += new UploadStringCompletedEventHandler((s1, e1) =>
                {
                    try
                    {
                        if (e1.Error == null && e1.Result != null)
                        {
                            html = e1.Result;
                            InvokeScript(args[2], html);
                        }
                        else if (e1.Error is WebException)
                        {
                            WebException webException = e1.Error as WebException;
                            using (StreamReader sr = new StreamReader(webException.Response.GetResponseStream()))
                            {
                                html = sr.ReadToEnd();
                                InvokeScript(args[2], html);
                            }
                        }
                    }
                    catch { }
                });
                if (args.Length >= 2 && !string.IsNullOrWhiteSpace(args[2]))
                {
                    client.UploadStringAsync(new Uri(args[0]), args[1]);
                }
            }
            catch { }
        }

        public void remove_all_cookie(string[] args)
        {
        }
        /// <summary>
        /// callback is the name of a page JavaScript function, and msg becomes its arguments.
        /// Script errors are ignored.
        /// </summary>
        private void InvokeScript(string callback, params string[] msg)
        {
            try
            {
                mWeb.InvokeScript(callback, msg);
            }
            catch { }
        }
    }
}
