/*
 * A page that shows a paged list of image-help requests fetched from the server and lets the user
 * post a new one. RequestImgData holds the list and the next-page address, and it loads through
 * HttpHelper. A send posts txtInput's text, and once the reply arrives the list reloads from the
 * first page. Selecting an item either tops it, when the flag b is set, or stores it under "chat"
 * and opens the chat page. DataRequested from lbQiutu appends the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.scroll;
using DorreTor.api;
using DorreTor.oauth;

namespace DorreTor
{
    public partial class RequestImg : PhoneApplicationPage
    {
        public RequestImgData rData;
        /// <summary>
        /// A single HttpPost is shared by sending and topping. Each callback handler attaches to
        /// BackJson per post and detaches itself on its first callback.
        /// </summary>
        public HttpPost post;

        public RequestImg()
        {
            InitializeComponent();
            post = new HttpPost();
            rData = new RequestImgData();
            DataContext = rData;
            InitAppBar();
            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
        }

        void InitAppBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.BarSend;
            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.BarReflash;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.Back:
                    // Only Back navigation triggers a load here, and only when the list is still
                    // empty. Otherwise the list is kept as it was left.
                    if (rData.Data.Count == 0)
                    {
                        RefashData(false);
                    }
                    break;
            }
        }
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            SwendMsg();
        }
        void SwendMsg()
        {
            try
            {
                // Input is trimmed, so whitespace-only text shows a prompt and nothing is sent.
                if (string.IsNullOrEmpty(txtInput.Text.Trim()))
                {
                    Common.ShowMsg(AppResource.JutMsgContent);
                    return;
                }
                // The whole chain ApiRoot.more.imagehelp must be present. If any part is null,
                // nothing is sent and the typed text stays.
                if (App.Current.ApiRoot != null && App.Current.ApiRoot.more != null && App.Current.ApiRoot.more.imagehelp != null)
                {
                    IDictionary<string, string> para = new Dictionary<string, string>();
                    para.Add("content", txtInput.Text.Trim());
                    post.PostUrl(App.Current.ApiRoot.more.imagehelp, para);
                    post.BackJson += new PostBackJson(post_BackJson);
                    txtInput.Text = "";
                    // Moves focus off the text box after the input is cleared.
                    this.Focus();
                }
            }
            catch
            {
            }
        }

        void post_BackJson(string json)
        {
            post.BackJson -= new PostBackJson(post_BackJson);
            // After any send reply, the list is reloaded with b false, which clears it and refills
            // it from the first page so the new request appears.
            RefashData(false);
        }
        void RefashData(bool b)
        {
            // b is passed through to request: false replaces the list and true appends to it.
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.imagehelp != null && App.Current.ApiRoot.imagehelp.api != null)
            {
                rData.request(App.Current.ApiRoot.imagehelp.api, b);
            }
        }
        /// <summary>
        /// Flag read by specialList_SelectionChanged_1. True means top the selected item and false
        /// means open its chat. Grid_Tap_1 sets it and Grid_Tap_2 clears it.
        /// </summary>
        bool b;
        private void Grid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            b = true;
        }

        private void Grid_Tap_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
            b = false;
        }
        /// <summary>
        /// Keeps the item being topped so post_BackJson2 can update its count when the reply
        /// arrives.
        /// </summary>
        ApiImageHelper.ImgData dt;
        private void specialList_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (b)
                {
                    if (lbQiutu.SelectedItem == null)
                    {
                        return;
                    }
                    dt = lbQiutu.SelectedValue as ApiImageHelper.ImgData;
                    IDictionary<string, string> para = new Dictionary<string, string>();
                    para.Add("top", "1");
                    // Posts top=1 to the item's own top address.
                    post.PostUrl(dt.top, para);
                    post.BackJson += new PostBackJson(post_BackJson2);
                    this.Focus();
                    // Resets the flag so the next selection opens a chat unless Grid_Tap_1 runs
                    // again.
                    b = false;
                }
                else
                {
                    if (lbQiutu.SelectedItem == null)
                        return;
                    dt = lbQiutu.SelectedValue as ApiImageHelper.ImgData;
                    if (dt != null)
                    {
                        App.Current.Put("chat", dt);
                        Common.NaviToPage("/RequestImgChat.xaml");
                    }
                }
                // Clearing the selection lets the same item be picked again. The change this
                // causes re-enters the handler with a null SelectedItem and returns early.
                lbQiutu.SelectedItem = null;
            }
            catch
            {
            }
        }
        void post_BackJson2(string json)
        {
            post.BackJson -= new PostBackJson(post_BackJson2);
            ApiTop top = JsonTryParse.Parse<ApiTop>(json);
            // A reply needs state 0 and a count of at least 0. For example, a count of 5 sets
            // dt.top_hits to 5 on the UI thread, and the success message is shown straight from
            // the callback.
            if (top != null && top.state == 0 && top.count >= 0)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    dt.top_hits = top.count;
                });
                Common.ShowMsg(AppResource.SchRefSuccess);
            }
        }

        private void txtInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter sends, just like the send button.
            if (e.Key == Key.Enter)
            {
                SwendMsg();
            }
        }

        private void HyperlinkButton_Click_1(object sender, RoutedEventArgs e)
        {
            Common.NaviToPage("/FeedBack.xaml");
        }

        private void lbQiutu_DataRequested_1(object sender, EventArgs e)
        {
            // Appends the next page from rData.Url, which request moves to link.next after each
            // non-empty page.
            rData.request(rData.Url, true);
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            RefashData(false);
        }
    }

    /// <summary>
    /// View model for the request list. Busy comes from NotifyBaseClass and is set while a load is
    /// in flight.
    /// </summary>
    public class RequestImgData : NotifyBaseClass
    {
        public delegate void Comput();

        public event Comput _Comput;
        /// <summary>
        /// An ObservableCollection, so the bound list updates as items are added or cleared.
        /// </summary>
        public IList<ApiImageHelper.ImgData> Data { get; set; }

        public string Url { get; set; }

        public RequestImgData()
        {
            Data = new ObservableCollection<ApiImageHelper.ImgData>();
            // Url starts as the first-page address when it is configured, and stays null otherwise
            // until a request sets it.
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.imagehelp != null && App.Current.ApiRoot.imagehelp.api != null)
            {
                Url = App.Current.ApiRoot.imagehelp.api;
            }
        }

        public void request(string url, bool b)
        {
            // Busy is set on the calling thread and cleared through the dispatcher on every
            // outcome below.
            Busy = true;
            HttpHelper.Request(url, (request, response, arg) =>
            {
                if (response != null)
                {
                    ApiImageHelper imgHelper = JsonTryParse.Parse<ApiImageHelper>(response);
                    if (imgHelper != null && imgHelper.data != null && imgHelper.data.Length > 0)
                    {
                        // Changes to the collection and to Busy run on the UI thread through the
                        // dispatcher.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // With b true, the page is appended. With b false, the list is cleared
                            // first, so a refresh returning 10 items leaves exactly those 10.
                            if (b)
                            {
                                foreach (var item in imgHelper.data)
                                {
                                    Data.Add(item);
                                }
                            }
                            else
                            {
                                Data.Clear();
                                foreach (var item in imgHelper.data)
                                {
                                    Data.Add(item);
                                }
                            }
                            Busy = false;
                        });
                        // Assigned on the callback thread right away, before the dispatched adds
                        // run. The next page load uses link.next.
                        Url = imgHelper.link.next;
                    }
                    else
                    {
                        // An empty or unparsable reply leaves the list and Url unchanged and only
                        // clears Busy.
                        Deployment.Current.Dispatcher.BeginInvoke(() => { Busy = false; });
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => { Busy = false; });
                }
            });
        }
    }
}
