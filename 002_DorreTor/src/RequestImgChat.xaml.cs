/*
 * A chat page for one image-help request, taken from the App store entry "chat".
 * RequestImgDataChat loads the thread's posts and supplies sendUrl. Sending adds a local entry for
 * the current user to rData at once, then posts the text to sendUrl. The two menu items either top
 * the request, updating top_hits, or reload the thread. Which one runs is chosen by comparing the
 * item's text with the localized labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DorreTor.data;
using DorreTor.module;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.oauth;

namespace DorreTor
{
    public partial class RequestImgChat : PhoneApplicationPage
    {
        /// <summary>
        /// When no item is stored under "chat", Data and DataContext stay null, and the send and
        /// menu handlers return early.
        /// </summary>
        public ApiImageHelper.ImgData imgData;
        RequestImgDataChat Data;
        HttpPost post;

        public RequestImgChat()
        {
            InitializeComponent();
            post = new HttpPost();
            imgData = App.Current.Get<ApiImageHelper.ImgData>("chat");
            if (imgData != null)
            {
                // Creating the view model starts loading the thread's posts right away.
                Data = new RequestImgDataChat(imgData.posts);
            }
            this.DataContext = Data;
            InitAppBar();
            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
        }

        /// <summary>
        /// The labels set here are compared in ApplicationBarMenuItem_Click, so the menu order and
        /// texts must stay matched.
        /// </summary>
        void InitAppBar()
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.BarSend;
            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.BarTop;
            (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = AppResource.BarReflash;
        }
        void SendMsg(string msg)
        {
            // The send address comes from the last thread response; SenddM lists a message only once
            // it has arrived.
            if (!string.IsNullOrEmpty(Data.sendUrl))
            {
                IDictionary<string, string> para = new Dictionary<string, string>();
                para.Add("content", msg);
                post.PostUrl(Data.sendUrl, para);
            }
            // Runs whether or not a post was made, clearing the input and moving focus off the
            // text box.
            ScrollToEnd();
            txtInput.Text = "";
            this.Focus();
        }
        void ScrollToEnd()
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // Deferred through the dispatcher so it runs after the entry just added. It
                // scrolls to the last item in the list.
                lbContent.ScrollIntoView(lbContent.Items[lbContent.Items.Count - 1]);
            });
        }
        void SenddM()
        {
            if (Data == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(txtInput.Text.Trim()))
            {
                Common.ShowMsg(AppResource.JutMsgContent);
                return;
            }
            // sendUrl is set only after a thread reply has been parsed. Before that, a wait
            // message is shown and nothing is added.
            if (string.IsNullOrEmpty(Data.sendUrl))
            {
                Common.ShowMsg("正在加载，请稍后再试");
                return;
            }
            ApiRequestImgChat.ImgRequestData item = new ApiRequestImgChat.ImgRequestData();
            item.content = txtInput.Text.Trim();
            DateTime dt = DateTime.Now;
            // The timestamp is month/day hour:minute without zero padding. For example, 14:05 on 7
            // March gives "3/7 14:5".
            item.created = string.Format("{0}/{1} {2}:{3}", dt.Month, dt.Day, dt.Hour, dt.Minute);
            item.face = App.Current.oAuth.oAuth.face;
            item.nick_name = App.Current.oAuth.oAuth.name;
            // The entry is shown locally before the server post, using the signed-in user's face
            // and name. The thread is not reloaded after sending.
            Data.rData.Add(item);
            SendMsg(txtInput.Text.Trim());
        }
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            SenddM();
        }

        void post_BackJson(string json)
        {
            // Detaches itself so each top click handles exactly one reply.
            post.BackJson -= new PostBackJson(post_BackJson);
            ApiTop top = JsonTryParse.Parse<ApiTop>(json);
            if (top != null && top.state == 0 && top.count >= 0)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    // Updates top_hits on the UI thread, so bindings on the shared item refresh.
                    imgData.top_hits = top.count;
                });
                Common.ShowMsg(AppResource.SchRefSuccess);
            }
        }

        private void lbContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resets the selection right away, so the messages behave as non-selectable rows.
            lbContent.SelectedIndex = -1;
        }

        private void txtInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SenddM();
            }
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;
            if (imgData == null || Data == null)
            {
                return;
            }
            // The label text picks the action: BarTop tops the request, and any other item, the
            // refresh item, reloads the thread.
            if (item.Text == AppResource.BarTop)
            {
                //top 
                IDictionary<string, string> paras = new Dictionary<string, string>();
                paras.Add("top", "1");
                post.PostUrl(imgData.top, paras);
                post.BackJson += new PostBackJson(post_BackJson);
            }
            else
            {
                // Passing true replaces the list from the first page. The success message shows at
                // once, before the reply arrives.
                Data.request(imgData.posts, true);
                Common.ShowMsg(AppResource.JutRefashSuccess);
                this.Focus();
            }
        }
    }
}
