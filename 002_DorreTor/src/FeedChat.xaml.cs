/*
 * Shows one feedback thread as a chat. The constructor takes the ApiFeedback that FeedBack stored
 * under "feed", loads its posts from feedBack.posts and binds them to lbChat; the same response
 * supplies baseUrl for replies and the numeric feedback id used when closing. Sending appends a
 * local bubble and posts the text to baseUrl. Closing or deleting posts a status to the
 * feedback_close address and goes back once the shared HttpPost raises BackJson. Threads with
 * status 6 or 7 get a delete-only app bar with the input box hidden.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.api;
using DorreTor.module;
using DorreTor.lang;
using System.Windows.Threading;
using DorreTor.oauth;
using Coding4Fun.Toolkit.Controls;
using Telerik.Windows.Controls;
namespace DorreTor
{
    public partial class FeedChat : PhoneApplicationPage
    {
        public FeedChat()
        {
            InitializeComponent();
            // Reads the thread that FeedBack.Tile_Click_1 stored before navigating here.
            feedBack = App.Current.Get<ApiFeedback>("feed");
            // A single HttpPost serves sending, closing and deleting, and the close and delete
            // paths attach post_BackJson to its BackJson event.
            post = new HttpPost();
            list = new ObservableCollection<ApiChat.ChatData>();
            if (feedBack != null && feedBack.posts != null)
            {
                // The request only starts here, and its callback adds items on the UI thread
                // later, so setting ItemsSource afterwards still shows them.
                RequestChatContent();
            }
            lbChat.ItemsSource = list;
            InitAppBar();
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title); ;
        }

        ApiFeedback feedBack;
        IList<ApiChat.ChatData> list;
        HttpPost post;

        /// <summary>
        /// Stays -1 until a chat load returns data, and the close and delete requests send whatever
        /// value it holds.
        /// </summary>
        int feedback = -1;

        /// <summary>
        /// Stays empty until a chat load returns data; Seend refuses to send while it is empty.
        /// </summary>
        string baseUrl = "";
        /// <summary>
        /// 初始化菜单
        /// </summary>
        private void InitAppBar()
        {
            // The first icon button serves as either send or delete, and
            // ApplicationBarIconButton_Click_1 tells them apart by comparing its Text with
            // AppResource.BarSend.
            ApplicationBarIconButton ab1 = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            // Statuses 6 and 7 switch the page to delete-only mode: the menu is emptied, the
            // button gets the delete icon and text, and the input box is hidden.
            if (feedBack.status == 6 || feedBack.status == 7)
            {
                this.ApplicationBar.MenuItems.Clear();
                ab1.IconUri = new Uri("/icon/del.png", UriKind.Relative);
                ab1.Text = "删除";
                this.txtInput.Visibility = Visibility.Collapsed;
            }
            else
            {
                // ApplicationBarMenuItem_Click dispatches on these texts, so the labels must stay
                // equal to the BarReflash and BarFinaish resources.
                ab1.Text = AppResource.BarSend;
                var ab2 = this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
                ab2.Text = AppResource.BarReflash;
                (this.ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = AppResource.BarFinaish;
            }
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Clears App.Current's stored values on every navigation away, so the "feed" entry is
            // gone, while this page keeps its own feedBack reference.
            App.Current.Clear();
        }
        #region 获取聊天记录
        /// <summary>
        /// 请求聊天记录
        /// </summary>
        private void RequestChatContent()
        {
            // Called from the constructor and again by the refresh menu item; a callback with a
            // null request is ignored.
            if (feedBack != null && feedBack.posts != null)
            {
                string Api = feedBack.posts;

                HttpHelper.Request(Api, delegate(HttpWebRequest request, string response, object[] args)
                {
                    if (request != null)
                    {
                        ApiChat contents = JsonTryParse.Parse<ApiChat>(response);
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            // A response without data leaves baseUrl, feedback and the list
                            // unchanged.
                            if (contents != null && contents.data != null && contents.data.Length > 0)
                            {
                                baseUrl = contents.api;
                                feedback = contents.feedback;
                                foreach (var item in contents.data)
                                {
                                    // Posts are matched by text alone, so a refresh adds only
                                    // messages whose content is not already shown. For example, a
                                    // "hi" that Seend appended locally is not added a second time
                                    // when it comes back from the server.
                                    if (list.FirstOrDefault(d => d.content == item.content) == null)
                                    {
                                        // Posts by the logged-in user get right-aligned bubbles;
                                        // every other post is left-aligned and has its name
                                        // replaced by the app title in corner brackets.
                                        if (item.user_id == App.Current.oAuth.oAuth.user_id)
                                        {
                                            item.Rect1 = "LowerRight";
                                            item.Rect2 = "Right";
                                        }
                                        else
                                        {
                                            item.Rect1 = "UpperLeft";
                                            item.Rect2 = "Left";
                                            item.name = "『"+AppResource.AppTitle+"』";
                                        }
                                        list.Add(item);
                                    }
                                }
                                ScrollToEnd();
                            }

                        });
                    }
                });
            }
        }
        #endregion

        #region 发送聊天信息
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="msg"></param>

        private void SendMsg(string msg)
        {
            // Seend only lists the message once a reply address is known, so this check posts to
            // that address alone.
            if (!string.IsNullOrEmpty(baseUrl))
            {
                IDictionary<string, string> postDic = new Dictionary<string, string>();
                postDic.Add("content", msg);
                post.PostUrl(baseUrl, postDic);
            }
          
            // Scrolls, clears the input box and moves focus to the list even when baseUrl was
            // empty and nothing was posted.
            ScrollToEnd();
            txtInput.Text = "";
            lbChat.Focus();
        }
        /// <summary>
        /// 滚动到底部
        /// </summary>
        private void ScrollToEnd()
        {
            this.Dispatcher.BeginInvoke(() =>
                {
                    // Queued on the Dispatcher so the list box has processed the latest Add before
                    // it scrolls to the last item.
                    lbChat.ScrollIntoView(lbChat.Items[lbChat.Items.Count - 1]);
                });
        }
        /// <summary>
        /// Checks for non-empty text and a known reply address, then builds the local bubble and
        /// hands the trimmed text to SendMsg.
        /// </summary>
        private void Seend(ApiChat.ChatData chat)
        {
            if (string.IsNullOrEmpty(txtInput.Text.Trim()))
            {
                Common.ShowMsg(AppResource.JutMsgContent);
                return;
            }
            if (string.IsNullOrEmpty(baseUrl))
            {
                Common.ShowMsg("正在加载，请稍后再试");
                return;
            }
            DateTime dt = DateTime.Now;
            // The fields are not padded with zeros, so March 3 at 9:05 becomes "3/3 9:5".
            chat.created = string.Format("{0}/{1} {2}:{3}", dt.Month, dt.Day, dt.Hour, dt.Minute);
            chat.content = txtInput.Text.Trim();
            chat.Rect1 = "LowerRight";
            chat.Rect2 = "Right";
            list.Add(chat);
            SendMsg(txtInput.Text.Trim());
        } 
        #endregion

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ApplicationBarIconButton iconBar = (sender as ApplicationBarIconButton);
            ApiChat.ChatData chat = new ApiChat.ChatData();
            // Any button text other than the send label is treated as delete, which is the only
            // other label InitAppBar gives this button.
            if (iconBar.Text == AppResource.BarSend)
            {
                Seend(chat);
            }
            else
            {
                if (MessageBox.Show("确定删除", AppResource.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    IDictionary<string, string> postDic = new Dictionary<string, string>();
                    // Status "8" is the same value the finish prompt sends when its delete box is
                    // checked.
                    postDic.Add("status", "8");
                    postDic.Add("feedback", this.feedback.ToString());
                    post.PostUrl(App.Current.ApiRoot.more.feedback_close, postDic);
                    post.BackJson += new PostBackJson(post_BackJson);
                }
            }
        }

        void post_BackJson(string json)
        {
            // Removing a new delegate instance works because delegates compare equal by target and
            // method; unsubscribing keeps later posts from triggering another GoBack.
            post.BackJson -= new PostBackJson(post_BackJson);
            this.Dispatcher.BeginInvoke(() =>
            {
                // Queued on the Dispatcher so GoBack runs on the UI thread whichever thread raises
                // BackJson.
                this.NavigationService.GoBack();
            });
        }

        private void txtInput_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the input box sends the message just like the send button.
            if (e.Key == Key.Enter)
            {
                ApiChat.ChatData chat = new ApiChat.ChatData();
                Seend(chat);
            }
        }

        private void lbChat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears the selection at once so that a tapped bubble does not stay highlighted.
            lbChat.SelectedIndex = -1;
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            ApplicationBarMenuItem item = (sender as ApplicationBarMenuItem);
            if (item.Text == AppResource.BarReflash)
            {
                RequestChatContent();
            }
            else if (item.Text == AppResource.BarFinaish)
            {
                // The prompt is shown only when the close address exists; otherwise the menu item
                // does nothing.
                if (
                    App.Current.ApiRoot != null && App.Current.ApiRoot.more != null && App.Current.ApiRoot.more.feedback_close != null)
                {
                    CheckBox cb = new CheckBox();
                    cb.Content = "删除此反馈";
                    MessagePrompt pt = new MessagePrompt();
                    pt.IsCancelVisible = true;
                    pt.Title = "解决问题了？";
                    pt.Body = cb;
                    pt.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>((s1, e1) =>
                    {
                        if (e1.PopUpResult == PopUpResult.Ok)
                        {
                            IDictionary<string, string> postDic = new Dictionary<string, string>();
                            // IsChecked is a nullable bool, and Convert.ToBoolean turns null into
                            // false, so an unset box sends status "6" while a checked box sends
                            // "8".
                            if (Convert.ToBoolean(cb.IsChecked))
                            {
                                postDic.Add("status", "8");
                            }
                            else
                            {
                                postDic.Add("status", "6");
                            }
                            postDic.Add("feedback", this.feedback.ToString());
                            post.PostUrl(App.Current.ApiRoot.more.feedback_close, postDic);
                            post.BackJson += new PostBackJson(post_BackJson);
                        }
                    });
                    pt.Show();
                }
            }
        }
    }
}
