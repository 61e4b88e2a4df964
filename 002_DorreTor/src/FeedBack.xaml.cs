/*
 * Shows a feedback page with two pivot items: the first reacts to string codes delivered to a
 * handler on fh._Select, and the second lists the signed-in user's earlier feedback threads. The
 * history is fetched from the feedback API address in App.Current.ApiRoot, parsed off the UI
 * thread and copied into the shared list through the Dispatcher. Navigation events lock or unlock
 * the history item depending on whether oAuth.available() reports a login. Tapping a thread stores
 * it under the "feed" key before opening FeedChat, and a refresh button exists only while the
 * second item is selected.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Windows.Threading;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.api;
using DorreTor.scroll;
using DorreTor.ctrls;
using Microsoft.Phone.Net.NetworkInformation;
using System.Net.NetworkInformation;
using Microsoft.Phone.Tasks;

namespace DorreTor
{
    public partial class FeedBack : PhoneApplicationPage
    {
        public FeedBack()
        {
            InitializeComponent();
            // pi caches the second pivot item so that OnNavigatedTo can replace or clear its
            // header later; the as-cast gives null if that item is not a PivotItem.
            pi = pivot.Items[1] as PivotItem;
            // The same collection instance is cleared and refilled by RequestHostory, and
            // OnNavigatedFrom clears it and sets it to null when the page is left by back
            // navigation.
            list = new ObservableCollection<api.ApiFeedback>();
            Common.LoaclizedApplicationBar(this.ApplicationBar);
            fh._Select += new Sel(fh__Select);
            // Starts on the first item; OnNavigatedTo moves to the history item when a login is
            // available.
            this.pivot.SelectedIndex = 0;
        }

        /// <summary>
        /// Codes "0", "1", "2" and "3" are handled and any other string is ignored. "3" only
        /// redirects to the login page when no login is available and otherwise does nothing, while
        /// "2" opens the image request page when logged in and shows a message when not.
        /// </summary>
        void fh__Select(string str)
        {
            switch (str)
            {
                case "0":
                    // The tag "more" makes Helper build its FAQ address from the app version and
                    // client id instead of reading a stored address.
                    Common.NaviToPage("/Helper.xaml?tag=more");
                    break;
                case "3":
                    if (!App.Current.oAuth.available())
                    {
                        Common.NaviToPage("/WebBrowserLogin.xaml?tag=login");
                        return;
                    }
                    break;
                case "1":
                    // No ContentIdentifier is set, so the platform task opens the store page of
                    // the running app itself.
                    MarketplaceDetailTask detailTask = new MarketplaceDetailTask();
                    detailTask.ContentType = MarketplaceContentType.Applications;
                    detailTask.Show();
                    break;
                case "2":
                    if (App.Current.oAuth.available())
                    {
                        Common.NaviToPage("/RequestImg.xaml");
                    }
                    else
                    {
                        // AppResource.LoginUser acts as a format string, and JutRequestChat is
                        // inserted at its placeholder.
                        string str1 = string.Format(AppResource.LoginUser, AppResource.JutRequestChat);
                        Common.ShowMsg(str1);
                    }
                    break;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only New and Back navigations are handled; any other navigation mode leaves the
            // pivot as it is.
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    // Without a login the history item is locked so the user cannot swipe to it;
                    // the lock is queued on the pivot's Dispatcher, so it takes effect after this
                    // handler returns.
                    if (!App.Current.oAuth.available())
                    {
                        // The count check makes sure a second item exists before locking the
                        // pivot.
                        if (pivot.Items.Count > 1)
                        {
                            pivot.Dispatcher.BeginInvoke(() =>
                            {
                                pivot.IsLocked = true;
                            });
                        }
                    }
                    else
                    {
                        // Any exception from starting the request or switching the selection is
                        // swallowed, and the page stays on the first item.
                        try
                        {
                            RequestHostory();
                            this.pivot.SelectedIndex = 1;
                        }
                        catch
                        {
                        }
                    }
                    break;
                // Coming back, for example from the login page, reloads the history when a login
                // now exists.
                case NavigationMode.Back:
                    try
                    {
                        if (App.Current.oAuth.available())
                        {
                            this.RequestHostory();
                            // A locked pivot means the page was opened without a login, so only
                            // this first return after logging in sets Choose, gives the history
                            // item a new 57-point title and unlocks it.
                            if (pivot.IsLocked)
                            {
                                App.Current.oAuth.Choose = oauth.ChooseType.ExitAndLogin;
                                TextBlock title = new TextBlock();
                                title.Text = AppResource.JutFeedHostory;
                                title.FontSize = 57;
                                pi.Header = title;
                                pivot.Dispatcher.BeginInvoke(() =>
                                {
                                    pivot.IsLocked = false;
                                });
                            }
                        }
                        else
                        {
                            // Without a login the history item's header is removed.
                            pi.Header = null;
                        }
                    }
                    catch
                    {

                    }
                    break;
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only back navigation drops the list; going forward to FeedChat keeps it, so coming
            // back refills the same collection.
            if (e.NavigationMode == NavigationMode.Back)
            {
                list.Clear();
                list = null;
            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            Common.NaviToPage("/FeedLogoutBack.xaml");
        }

        #region 请求聊天记录
        /// <summary>
        /// Does nothing unless ApiRoot, its feedback entry and that entry's api address are all
        /// non-null. A callback with a null request is ignored, so a failed call leaves the current
        /// list untouched.
        /// </summary>
        private void RequestHostory()
        {
            if (App.Current.ApiRoot != null && App.Current.ApiRoot.feedback != null && App.Current.ApiRoot.feedback.api != null)
            {
                string Api = App.Current.ApiRoot.feedback.api;

                HttpHelper.Request(Api, delegate(HttpWebRequest request, string response, object[] args)
                {

                    if (request != null)
                    {
                        // The response is parsed on the callback's thread, and every change to the
                        // list and the controls is then queued on the Dispatcher.
                        ApiFeedback[] contents = JsonTryParse.Parse<ApiFeedback[]>(response);
                        this.Dispatcher.BeginInvoke(() =>
                        {
                            // A non-empty array replaces the whole list; a null or empty result
                            // clears it and shows the tbVis placeholder instead.
                            if (contents != null && contents.Length > 0)
                            {
                                try
                                {
                                    list.Clear();
                                    foreach (var item in contents)
                                    {
                                        // new_reply takes precedence over status: an item with
                                        // new_reply true and status 6 gets only Soure set, and
                                        // Soure1 stays empty.
                                        if (item.new_reply)
                                        { item.Soure = AppResource.SchNewMsg; }
                                        else if (item.status == 6)
                                        { item.Soure1 = AppResource.SchClosed; }
                                        list.Add(item);
                                    }
                                }
                                catch
                                {
                                }
                                tbVis.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                // list is null once the page has been left by back navigation, and
                                // this check makes a late empty response return without touching
                                // the controls.
                                if (list == null)
                                {
                                    return;
                                }
                                list.Clear();
                                tbVis.Visibility = Visibility.Visible;
                            }
                            // Assigned after every response, so the list box is bound even when
                            // the first load had nothing to show.
                            lbContents.ItemsSource = list;
                        });
                    }
                });
            }
        }
        #endregion


        private void Tile_Click_1(object sender, RoutedEventArgs e)
        {
            // The tile's Tag carries the ApiFeedback it displays; tiles whose Tag is not an
            // ApiFeedback are ignored.
            ApiFeedback item = (sender as Coding4Fun.Toolkit.Controls.Tile).Tag as ApiFeedback;
            if (item != null)
            {
                // FeedChat's constructor reads this value back with Get<ApiFeedback>("feed").
                App.Current.Put("feed", item);
                Common.NaviToPage("/FeedChat.xaml");
            }
        }

        /// <summary>
        /// 防止初始化启动时错误弹出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = this.pivot.SelectedIndex;
            if (index == -1)
            {
                return;
            }
            try
            {
                if (index == 0)
                {
                    // Returning to the first item removes the second app bar button, which only
                    // the branch below adds.
                    if (ApplicationBar.Buttons.Count == 2)
                    {
                        ApplicationBar.Buttons.RemoveAt(1);
                    }
                }
                else
                {
                    // Selecting the history item creates a new refresh button bi and appends it to
                    // the app bar.
                    bi = new ApplicationBarIconButton(new Uri("/icon/refrsh.png", UriKind.Relative));
                    bi.Text = AppResource.BarReflash;
                    bi.Click += new EventHandler(bi_Click);
                    this.ApplicationBar.Buttons.Add(bi);
                }
            }
            catch
            {
            }
        }

        void bi_Click(object sender, EventArgs e)
        {
            this.RequestHostory();
            // The success message is shown as soon as the request is started, not when its
            // response arrives.
            Common.ShowMsg(AppResource.SchRefSuccess);
        }

        /// <summary>
        /// Declared as IList so that OnNavigatedFrom can set it to null.
        /// </summary>
        IList<api.ApiFeedback> list;
        PivotItem pi;
        ApplicationBarIconButton bi;

    }
}
