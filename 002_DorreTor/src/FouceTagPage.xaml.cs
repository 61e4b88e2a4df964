/*
 * Provides a four-tab pivot page listing the user's uploads, followed tags, followed users and
 * fans, all bound to one FouceTagData instance. Each tab fills itself the first time it loads,
 * using the base API address from the data object. After that, the list's DataRequested handler
 * pages through the address the data object keeps. When the data object raises urlEmpty for a
 * list, the page sets that list's empty-state text and stops automatic paging. Taps either
 * favourite an upload, open a detail or search page, or follow and unfollow a user through an HTTP
 * post whose JSON reply updates the tapped item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using DorreTor.api;
using DorreTor.module;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.oauth;
using Telerik.Windows.Controls;
using Coding4Fun.Toolkit.Controls;

using Microsoft.Phone.Net.NetworkInformation;

namespace DorreTor
{
    public partial class FouceTagPage : PhoneApplicationPage
    {
        private FouceTagData data;

        public FouceTagPage()
        {
            InitializeComponent();
            this.data = new FouceTagData();
            // The handler is attached before DataContext is set, so list-end notifications from
            // the first requests are not missed.
            this.data.urlEmpty += new UrlEmpty(data_urlEmpty);
            this.DataContext = this.data;
        }


        /// <summary>
        /// Set only when the page is reached with a "from" query. It makes the next LoadedPivotItem
        /// return early, without hiding other tabs or requesting data.
        /// </summary>
        bool isFirst;
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Selection is applied only on fresh navigation, so coming back to the page keeps
            // whatever tab the user was on.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                string url, from;
                if (NavigationContext.QueryString.ContainsKey("tag"))
                {
                    isFirst = false;
                    // With "tag", all pivot items stay and the one whose Tag equals the value is
                    // selected. If none matches, the pivot's default selection stands.
                    url = NavigationContext.QueryString["tag"];
                    foreach (var item in pivot1.Items)
                    {
                        PivotItem pi = item as PivotItem;
                        if (pi.Tag.Equals(url))
                        {
                            this.pivot1.SelectedItem = item;
                        }
                    }
                }
                else if (NavigationContext.QueryString.ContainsKey("from"))
                {
                    isFirst = true;
                    from = NavigationContext.QueryString["from"];
                    // With "from", the first pivot item is removed before matching, so that tab
                    // cannot be shown or selected on this visit.
                    pivot1.Items.RemoveAt(0);
                    foreach (var item in pivot1.Items)
                    {
                        PivotItem pi = item as PivotItem;
                        if (pi.Tag.Equals(from))
                        {
                            this.pivot1.SelectedItem = item;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the data object reports that a list has no more pages. The empty-state
        /// template is set only if the collection is still empty. The virtualization mode becomes
        /// OnDemandManual in every case, so the list no longer requests pages by itself as it
        /// scrolls. Any exception is swallowed.
        /// </summary>
        private void data_urlEmpty(GenType type)
        {
            try
            {
                switch (type)
                {
                    case GenType.Upload:
                        if (this.data.uploads.Count == 0)
                        {
                            this.uploadList.EmptyContentTemplate = Common.GetTemplate("没有上传过壁纸");
                        }
                        this.uploadList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                        break;
                    case GenType.Tag:
                        if (this.data.Tags.Count == 0)
                        {
                            this.tagList.EmptyContentTemplate = Common.GetTemplate(AppResource.NoUserFocus);
                        }
                        this.tagList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                        break;
                    case GenType.Fouce:
                        if (this.data.Users.Count == 0)
                        {
                            this.userList.EmptyContentTemplate = Common.GetTemplate(AppResource.NoTagFocus);
                        }
                        this.userList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                        break;
                    case GenType.Fans:
                        if (this.data.Fans.Count == 0)
                        {
                            this.fansList.EmptyContentTemplate = Common.GetTemplate("当前粉丝关注他");
                        }
                        this.fansList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows the content of the given item and collapses every other item's content. It assumes
        /// every pivot item is a PivotItem whose Content is a UIElement.
        /// </summary>
        void VisControl(PivotItem pi)
        {
            foreach (var item in pivot1.Items)
            {
                var arg = item as PivotItem;
                if (pi != arg)
                {
                    (arg.Content as UIElement).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (arg.Content as UIElement).Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The first fill for each tab uses the api address from aData, and only when its
        /// collection is empty, so coming back to a tab reuses what it already loaded. For example,
        /// opening "fans" with no Fans calls RequestFans(aData.follow.fans.api). Later scrolling
        /// goes through fansList_DataRequested with fans_url.
        /// </summary>
        private void pivot1_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            if (isFirst)
            {
                isFirst = false;
                return;
            }
            VisControl(e.Item);
            string tag = e.Item.Tag.ToString();
            switch (tag)
            {
                case "upload":
                    if (this.data.uploads.Count == 0)
                    {
                        this.data.RequestUpload(this.data.aData.upload.api);
                    }
                    break;
                case "focusTag":
                    if (this.data.Tags.Count == 0)
                    {
                        this.data.RequestTag(this.data.aData.follow.tag.api);
                    }
                    break;
                case "focus":
                    if (this.data.Users.Count == 0)
                    {
                        this.data.RequestFouce(this.data.aData.follow.user.api);
                    }
                    break;
                case "fans":
                    if (this.data.Fans.Count == 0)
                    {
                        this.data.RequestFans(this.data.aData.follow.fans.api);
                    }
                    break;
            }
        }

        private void uploadList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var arg = this.uploadList.SelectedItem as ApiItem;
            if (arg != null)
            {
                // When IsTap is set, the tap counts as a favourite action: the flag is cleared,
                // the event is logged and arg.Fav() is called. Otherwise the slider view opens on
                // the whole upload list, starting at the tapped item.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", ("点击右下角小图片收藏"));
                        arg.Fav();
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Common.NaviSilderViewPage(this.data.uploads, arg, this.data.upload_url);
                }
            }
        }

        /// <summary>
        /// Paging handler. It continues from upload_url rather than from the first-page api
        /// address.
        /// </summary>
        private void uploadList_DataRequested(object sender, EventArgs e)
        {
            this.data.RequestUpload(this.data.upload_url);
        }

        private void tagList_DataRequested(object sender, EventArgs e)
        {
            this.data.RequestTag(this.data.tags_url);
        }

        private void userList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            if (userList.SelectedItem == null)
            {
                return;
            }
            var arg = this.userList.SelectedItem as OrderItem;
            // The target page reads the user's info address from the app store under this key, so
            // the key must match there.
            App.Current.Put("aoutu_url", arg.info_url);
            Common.NaviToPage("/AouthPage.xaml");
            // Clearing the selection lets the same user be tapped again.
            this.userList.SelectedItem = null;
        }

        private void tagList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            if (tagList.SelectedItem == null)
            {
                return;
            }
            var arg = this.tagList.SelectedItem as TagItem;
            // Both values are escaped so characters such as & or = inside them cannot split the
            // query. For example, a name "a&b" becomes "a%26b".
            Common.NaviToPage(string.Format("/Search.xaml?url={0}&title={1}", Uri.EscapeDataString(arg.url), Uri.EscapeDataString(arg.name)));
        }

        private void fansList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            if (fansList.SelectedItem == null)
            {
                return;
            }
            var arg = this.fansList.SelectedItem as OrderItem;
            App.Current.Put("aoutu_url", arg.info_url);
            Common.NaviToPage("/AouthPage.xaml");
            this.fansList.SelectedItem = null;
        }

        private void userList_DataRequested(object sender, EventArgs e)
        {
            this.data.RequestFouce(this.data.users_url);
        }

        private void fansList_DataRequested(object sender, EventArgs e)
        {
            this.data.RequestFans(this.data.fans_url);
        }

        /// <summary>
        /// Posts the user's id to the given follow or unfollow address. The reply is parsed on the
        /// UI thread. On success the item's followed value is replaced with the returned data, so
        /// bound controls update. On failure the server's error text is shown, and an unparseable
        /// reply shows nothing.
        /// </summary>
        private void HandCreateAndRemove(OrderItem aouth, string url)
        {
            IDictionary<string, string> pair = new Dictionary<string, string>();
            pair.Add("user_id", aouth.user_id.ToString());
            HttpPost hp = new HttpPost();
            hp.BackJson += new PostBackJson(delegate(string backJson)
                {
                    Dispatcher.BeginInvoke(() =>
                        {
                            var a = JsonTryParse.Parse<ApiRes>(backJson);
                            if (a != null)
                            {
                                if (a.issuccess)
                                {
                                    Common.ShowMsg("操作成功");
                                    aouth.followed = a.data;
                                }
                                else
                                {
                                    Common.ShowMsg(a.error);
                                }
                            }
                        });
                });
            hp.PostUrl(url, pair);
        }

        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            OrderItem arg = (sender as Tile).Tag as OrderItem;
            if (arg == null)
            {
                return;
            }

            // A followed value of 1 or 2 counts as already following. That path asks for
            // confirmation and unfollows without checking login, while a new follow requires an
            // available OAuth session.
            if (arg.followed == 1 || arg.followed == 2)
            {
                if (MessageBox.Show("是否取消关注?", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    HandCreateAndRemove(arg, App.Current.ApiRoot.user.follow.user.remove);
                }
            }
            else
            {
                if (App.Current.oAuth.available())
                {
                    HandCreateAndRemove(arg, App.Current.ApiRoot.user.follow.user.create);
                }
                else
                {
                    Common.ShowMsg("登录后才能添加关注");
                }
            }
        }
    }
}
