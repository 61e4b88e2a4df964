/*
 * Lists a user upload ranking with on-demand paging and lets the user follow or unfollow listed
 * users. The constructor creates UserOrderData, subscribes to its urlEmpty callback and binds it.
 * A New navigation fetches the first page. Each DataRequested event from the list fetches
 * data.Order_Url, until urlEmpty switches paging off. Tapping a user opens their page, and each
 * tile posts a follow or unfollow request and updates the item from the reply.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.module;
using DorreTor.oauth;
using DorreTor.api;
using DorreTor.lang;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class UserShareOrderPage : PhoneApplicationPage
    {
        data.UserOrderData data;
        // 构造函数
        public UserShareOrderPage()
        {
            InitializeComponent();
            data = new data.UserOrderData();
            data.urlEmpty += new data.UrlEmpty(data_urlEmpty);
            DataContext = data;
            // Registers the title as the header element animated by RadSlideContinuumAnimation.
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.title);
        }

        /// <summary>
        /// Called when there are no more pages to fetch; it turns off on-demand loading for the
        /// list and sets the empty-list text.
        /// </summary>
        void data_urlEmpty(DorreTor.data.GenType type)
        {
            lbUsers.DataVirtualizationMode = DataVirtualizationMode.None;
            lbUsers.EmptyContentTemplate = Common.GetTemplate("没有数据");
        }

        /// <summary>
        /// 从上一页跳转的时候触发
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == NavigationMode.New)
            {
                // The first page is loaded only on a New navigation, so returning from a user page
                // keeps the loaded list.
                data.RequestUserOrders(Common.GetUrl("user_upload_ranking"));
            }
        }


        //data bound new
        private void lbUsers_DataRequested_1(object sender, EventArgs e)
        {
            // Order_Url holds the next-page URL kept by the data object.
            data.RequestUserOrders(data.Order_Url);
        }
        //item tap
        private void lbUsers_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            if (lbUsers.SelectedItem == null)
            {
                return;
            }
            OrderItem u = lbUsers.SelectedItem as OrderItem;
            // The user's info URL is handed to the next page through App.Current.Put under this
            // key, not through the query string.
            App.Current.Put("aoutu_url", u.info_url);
            Common.NaviToPage("/AouthPage.xaml");
            lbUsers.SelectedItem = null;
        }

        //添加或取消关注
        private void HandCreateAndRemove(OrderItem aouth, string url)
        {
            // The target user is sent as a single user_id form field.
            IDictionary<string, string> d = new Dictionary<string, string>();
            d.Add("user_id", aouth.user_id.ToString());
            HttpPost post = new HttpPost();
            post.BackJson += delegate(string backJson)
            {
                // The reply is handled on the UI thread, because it shows messages and changes a
                // bound item.
                Dispatcher.BeginInvoke(() =>
                {
                    ApiRes result = JsonTryParse.Parse<ApiRes>(backJson);
                    // A reply that does not parse is ignored without a message.
                    if (result != null)
                    {
                        if (result.issuccess)
                        {
                            Common.ShowMsg("操作成功");
                            // followed takes the value returned by the server, so the tile shows
                            // the new state.
                            aouth.followed = result.data;
                        }
                        else
                            Common.ShowMsg(result.error);
                    }
                });
                
            };
            post.PostUrl(url, d);
        }

        //添加关注
        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            OrderItem aouth = (sender as Coding4Fun.Toolkit.Controls.Tile).Tag as OrderItem;
            if (aouth == null)
            {
                return;
            }
            // A followed value of 1 or 2 counts as already following and needs confirmation to
            // remove. Any other value creates a follow, and only when logged in.
            if (aouth.followed == 1 || aouth.followed == 2)//取消关注
            {
                if (MessageBox.Show("是否取消关注?", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    HandCreateAndRemove(aouth, App.Current.ApiRoot.user.follow.user.remove);
                }
            }
            else//添加关注
            {
                if (App.Current.oAuth.available())
                {
                    HandCreateAndRemove(aouth, App.Current.ApiRoot.user.follow.user.create);
                }
                else
                {
                    Common.ShowMsg("登录后才能添加关注");
                }
            }
        }
    }
}
