/*
 * Page that hosts a WebBrowser for the login, registration and account-binding pages and lets
 * those pages call into a ScriptNotify object. The tag query value picks the start page, and
 * Navigating and LoadCompleted toggle the loading indicator and the application bar. Navigated
 * records the current URI, which IsApiPage checks before any script message is acted on. A script
 * message is JSON naming a public method declared on ScriptNotify plus its argument, and that
 * method is invoked by reflection. LoadingState is the bound object whose Vier property drives the
 * progress indicator.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;
using DorreTor.lang;
using DorreTor.module;
using System.Net;
using System.Reflection;

namespace DorreTor.oauth.oauthXaml
{
    public partial class WebBroseLogin : PhoneApplicationPage
    {
        public ScriptNotify sn;
        private LoadingState data;
        String refashUr;
        private Uri currentUri;
        public WebBroseLogin()
        {
            InitializeComponent();
            this.data = new LoadingState();
            this.DataContext = this.data;
            Common.LoaclizedApplicationBar(this.ApplicationBar);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    // Created only on a fresh navigation; every script message is dispatched to
                    // this instance.
                    sn = new ScriptNotify(this, this.webBrowser);
                    string tag = this.NavigationContext.QueryString["tag"];
                    switch (tag)
                    {
                        case "login":
                            this.webBrowser.Source = new Uri(App.Current.ApiRoot.user.login);
                            break;
                        case "regist":
                            this.webBrowser.Source = new Uri(App.Current.ApiRoot.user.register);
                            break;
                        case "bind":
                            try
                            {
                                // The cookie value is appended as the lwc parameter only when a
                                // cookie exists and the account URL does not already contain &lwc;
                                // any exception leaves the browser where it was.
                                if (App.Current.Cookie != null && App.Current.ApiRoot.user.account.IndexOf("&lwc") == -1)
                                {
                                    string host = App.Current.ApiRoot.user.account + "&lwc=" + App.Current.Cookie.Value;
                                    this.webBrowser.Navigate(new Uri(host));
                                }
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case NavigationMode.Back:
                    break;
                default:
                    break;
            }
        }

        private void webBrowser_Navigating_1(object sender, NavigatingEventArgs e)
        {
            string uri = e.Uri.AbsoluteUri;
            if (uri.Contains("javascript:"))//避免刷新脚本接口方法
            {
                e.Cancel = true;
            }
            else
            {
                // Each real navigation shows the progress indicator and hides the bar until
                // LoadCompleted restores them.
                this.refashUr = uri;
                this.data.Vier = true;
                ApplicationBar.IsVisible = false;
            }
        }   
        /// <summary>
        /// 脚本通讯
        /// </summary>
        private void webBrowser_ScriptNotify_1(object sender, NotifyEventArgs e)
        {
            //处理 JavaScript 代码函数的关键点是，传递一个 JSON 字符串，解析并处理它，然后返回一个简单对象的 JSON 字符串给 JavaScript 代码。
            if (!IsApiPage(this.currentUri))
            {
                return;
            }
            // Messages from pages outside the API hosts were dropped above. The payload is parsed
            // as a UserItem, and a missing method name ends the handling.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(e.Value);
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                DataContractJsonSerializer canDeserial = new DataContractJsonSerializer(typeof(UserItem));
                UserItem canItem = canDeserial.ReadObject(ms) as UserItem;
                if (canItem == null || string.IsNullOrEmpty(canItem.method))
                {
                    return;
                }
                Type t = typeof(ScriptNotify);
                // DeclaredOnly limits the lookup to methods written on ScriptNotify itself,
                // excluding inherited ones such as ToString; both instance and static public
                // methods match.
                var method = t.GetMethod(canItem.method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (method == null)
                {
                    return;
                }
                // Exactly one argument is passed, so the target method must take a single
                // parameter compatible with args.
                method.Invoke(sn, new object[] { canItem.args });
            }
        }

        private bool IsApiPage(Uri uri)
        {
            // Relative or missing URIs never qualify.
            if (uri == null || !uri.IsAbsoluteUri)
            {
                return false;
            }
            // A page qualifies when its scheme, host and port match any of the login, register or
            // account roots. The path is not compared, so another path on the same host passes,
            // while the same host on another scheme or port does not.
            string[] roots = new string[] { App.Current.ApiRoot.user.login, App.Current.ApiRoot.user.register, App.Current.ApiRoot.user.account };
            foreach (string root in roots)
            {
                Uri rootUri;
                if (!string.IsNullOrEmpty(root) && Uri.TryCreate(root, UriKind.Absolute, out rootUri)
                    && string.Equals(uri.Scheme, rootUri.Scheme, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(uri.Host, rootUri.Host, StringComparison.OrdinalIgnoreCase)
                    && uri.Port == rootUri.Port)
                {
                    return true;
                }
            }
            return false;
        }

        private void webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Stored first so IsApiPage checks the page that just loaded; reading the title
            // through script can fail, and the failure is ignored.
            this.currentUri = e.Uri;
            try
            {
                txtState.Text = webBrowser.InvokeScript("eval", "String(document.title)").ToString();
            }
            catch
            {
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            if (button.Text == AppResource.BarBack)
            {
                // The back button runs history.back inside the page instead of leaving it.
                string rs = webBrowser.InvokeScript("eval", "history.back()").ToString();
            }
            else //刷新显示登录界面
            {
                // Reloads the last non-script URL seen in Navigating, if there is one.
                if (this.refashUr != null)
                {
                    this.webBrowser.Navigate(new Uri(this.refashUr));
                }
            }
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Ends the loading state begun in Navigating.
            this.data.Vier = false;
            ApplicationBar.IsVisible = true;
        }
    }

    /// <summary>
    /// Dependency object bound as the page's data context, whose Vier property turns the progress
    /// indicator on and off.
    /// </summary>
    public class LoadingState : DependencyObject
    {
        /// <summary>
        /// 显示进度条
        /// </summary>
        public bool Vier
        {
            get { return (bool)GetValue(VierProperty); }
            set { SetValue(VierProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so Vier defaults to false.
        /// </summary>
        public static readonly DependencyProperty VierProperty =
            DependencyProperty.Register("Vier", typeof(bool), typeof(LoadingState), null);


    }
}
