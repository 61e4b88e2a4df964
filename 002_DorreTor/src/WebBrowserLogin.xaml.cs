/*
 * Hosts a web browser that shows the service's user pages and connects them to native code. On a
 * new navigation it creates a ScriptNotify for this page and browser, then picks the start url
 * from the "tag" query value. For "buy" and "bind", the cookie is appended as lwc. Page script
 * sends JSON, which is deserialized to UserItem; its method name is looked up on ScriptNotify by
 * reflection and invoked with its args. The last url navigated to is kept in refashUr for the
 * refresh button and for reloading after a face upload.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using System.Net;
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Reflection;
using DorreTor.module;
using DorreTor.oauth;
namespace DorreTor
{
    public partial class WebBrowserLogin : PhoneApplicationPage
    {
        /// <summary>
        /// Built anew on each fresh navigation and used as the target of every script call.
        /// </summary>
        public ScriptNotify sn;
        /// <summary>
        /// Updated on each navigation that isn't a javascript: url; reloaded by the refresh button
        /// and after a face upload.
        /// </summary>
        string refashUr;

        public WebBrowserLogin()
        {
            InitializeComponent();
            Common.LoaclizedApplicationBar(ApplicationBar);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var type = e.NavigationMode;
            if (type == NavigationMode.New)
            {
                sn = new ScriptNotify(this, webBrowser);
                // Without a "tag" value the browser stays blank.
                if (!NavigationContext.QueryString.ContainsKey("tag"))
                    return;
                string v = NavigationContext.QueryString["tag"];
                switch (v)
                {
                    case "login":
                        webBrowser.Source = new Uri(App.Current.ApiRoot.user.login);
                        break;
                    case "regist":
                        webBrowser.Source = new Uri(App.Current.ApiRoot.user.register);
                        break;
                    case "buy":
                        // A stored good_url wins. Otherwise ApiRoot.user.goods is used, but only
                        // when every link in that chain and the cookie are non-null; if neither
                        // holds, nothing loads.
                        if (App.Current.Get<string>("good_url") != null)
                        {
                            // The base url must already carry a query string, since "&lwc=" is
                            // appended. For example, "…/buy?x=1" becomes "…/buy?x=1&lwc=" plus the
                            // cookie value.
                            string urlstr = string.Format("{0}&lwc={1}", App.Current.Get<string>("good_url"), App.Current.Cookie.Value);
                            webBrowser.Source = new Uri(urlstr);
                        }
                        else if (App.Current.ApiRoot != null && App.Current.ApiRoot.user != null && App.Current.ApiRoot.user.goods != null && App.Current.Cookie != null)
                        {
                            string urlstr = string.Format("{0}&lwc={1}", App.Current.ApiRoot.user.goods, App.Current.Cookie.Value);
                            webBrowser.Source = new Uri(urlstr);
                        }
                        break;
                    case "bind":
                        try
                        {
                            // The cookie is added only if the account url has no "&lwc" yet; any
                            // exception leaves the browser unchanged.
                            if (App.Current.Cookie != null && App.Current.ApiRoot.user.account.IndexOf("&lwc") == -1)
                            {
                                string urlstr = string.Format("{0}&lwc={1}", App.Current.ApiRoot.user.account, App.Current.Cookie.Value);
                                webBrowser.Navigate(new Uri(urlstr, UriKind.Absolute));
                            }
                        }
                        catch { }
                        break;
                }
            }
        }
        private void webBrowser_Navigating_1(object sender, NavigatingEventArgs e)
        {
            busy.IsIndeterminate = true;
            string url = e.Uri.AbsoluteUri;
            // javascript: urls are cancelled before refashUr is touched, so refresh never replays
            // them.
            if (url.Contains("javascript:"))
            {
                e.Cancel = true;
                return;
            }
            refashUr = url;
            // The bar stays hidden while a page loads and is shown again in LoadCompleted.
            base.ApplicationBar.IsVisible = false;
        }
        private void webBrowser_ScriptNotify_1(object sender, NotifyEventArgs e)
        {
            try
            {
                byte[] b2 = Encoding.UTF8.GetBytes(e.Value);
                using (MemoryStream stream1 = new MemoryStream(b2))
                {
                    DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(UserItem));
                    var userItem = ser.ReadObject(stream1) as UserItem;
                    // The face-upload handler is attached before the call is made, so it is
                    // already in place when the upload completes.
                    if (userItem.method == "upload_face")
                    {
                        UploadFace.fs += new UploadFace.FaceSuccess(UploadFace_fs);
                    }
                    Type mtype = typeof(ScriptNotify);
                    // GetMethod matches a public ScriptNotify method by exact name. For an unknown
                    // name it returns null and Invoke throws, which the catch swallows. args goes
                    // in as the single parameter, so each target takes string[].
                    MethodInfo method = mtype.GetMethod(userItem.method);
                    method.Invoke(sn, new object[] { userItem.args });

                }
            }
            catch { }
        }

        void UploadFace_fs()
        {
            try
            {
                // Detaches itself so each upload reloads the page once, using the last recorded
                // url.
                UploadFace.fs -= new UploadFace.FaceSuccess(UploadFace_fs);
                webBrowser.Navigate(new Uri(refashUr));
            }
            catch
            { }
        }
        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            try
            {
                // Shows the loaded page's title; if script cannot run, the old text stays.
                txtState.Text = webBrowser.InvokeScript("eval", "String(document.title)").ToString();
            }
            catch { }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ApplicationBarIconButton ab=sender as ApplicationBarIconButton;
            // The two bar buttons are told apart by their localized text: Back runs the page's
            // history.back(), any other button reloads refashUr.
            if (ab.Text == lang.AppResource.BarBack)
            {
                webBrowser.InvokeScript("eval", "history.back()").ToString();
            }
            else if (refashUr != null)
            {
                webBrowser.Navigate(new Uri(refashUr));
            }
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            busy.IsIndeterminate = false;
            base.ApplicationBar.IsVisible = true;
        }
    }
}
