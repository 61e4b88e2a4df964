/*
 * Lets a user submit a new feedback message with contact details. The send button builds a form
 * with the device UUID, app version, client id, the trimmed content and contact, and a network
 * flag, then posts it to the ApiRoot.more.feedback address. When that HttpPost raises BackJson,
 * the page unsubscribes, goes back and shows a success message. Without a network it shows an
 * error and goes back; with empty content it warns and focuses the text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Toolkit.Controls;
using System.IO.IsolatedStorage;
using DorreTor.lang;
using System.Collections.Generic;
using DorreTor.module;
using DorreTor.api;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using System.Net.NetworkInformation;
using DorreTor.oauth;
using DorreTor.scroll;
namespace DorreTor
{
    public partial class FeedLogoutBack : PhoneApplicationPage
    {
        public FeedLogoutBack()
        {
            InitializeComponent();
            Common.LoaclizedApplicationBar(this.ApplicationBar);
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title); ;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            RequestChatBaseUrl();
        }

        #region 发送反馈
        /// <summary>
        /// 请求反馈
        /// </summary>

        private void RequestChatBaseUrl()
        {
            // Nothing happens when the feedback address is missing from ApiRoot.
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.more != null && App.Current.ApiRoot.more.feedback != null)
            {
                if (!string.IsNullOrWhiteSpace(txContent.Text.Trim()))
                {
                    // While feedbacking is true, a further tap only shows the in-progress message.
                    if (feedbacking) { MessageBox.Show(AppResource.EtcFeeding); return; }
                    MyStatic.WaitState(AppResource.EtcFeeding, 0.50);
                    // A new HttpPost for each submission keeps the BackJson subscription tied to
                    // this request only.
                    post = new HttpPost();
                    IDictionary<string, string> postDic = new Dictionary<string, string>();
                    postDic.Add("uuid", Common.GetUUID());
                    postDic.Add("version", App.version);
                    postDic.Add("client_id", App.clientId);
                    postDic.Add("content", txContent.Text.Trim());
                    postDic.Add("contact", txContact.Text.Trim());
                    // Without any network connection nothing is posted.
                    if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                    {
                        // The flag is "1" only for Wi-Fi (Wireless80211), and every other
                        // interface type sends "0".
                        if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Wireless80211)
                        {
                            postDic.Add("network", "1");
                        }
                        else
                        {
                            postDic.Add("network", "0");
                        }
                        post.PostUrl(App.Current.ApiRoot.more.feedback, postDic);
                        post.BackJson += new PostBackJson(post_BackJson);
                    }
                    else
                    {
                        Common.ShowMsg(AppResource.AppError);
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            this.NavigationService.GoBack();
                        });
                    }
                }
                else
                {
                    MessageBox.Show(AppResource.EtcFeedEmpty);
                    txContent.Focus();
                }

            }
        }

        void post_BackJson(string json)
        {
            // The handler unsubscribes itself first, so a single response triggers only one GoBack
            // and one message.
            post.BackJson -= new PostBackJson(post_BackJson);
            this.Dispatcher.BeginInvoke(() =>
            {
                this.NavigationService.GoBack();
            });
            Common.ShowMsg(AppResource.SchSendSuccess);
        }
        #endregion


        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Only the content box is emptied; the contact text is kept.
            this.txContent.Text = "";
        }
        bool feedbacking = false;
        HttpPost post;
    }
}
