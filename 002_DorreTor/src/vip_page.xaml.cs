/*
 * Member page showing the signed-in user's face, name, VIP badge and expiry, plus a list of
 * purchasable goods fetched from the server. VipData reads the profile from
 * App.Current.oAuth.oAuth in its constructor and starts the goods request, whose callback adds
 * items on the UI thread. Tapping a good stores its link under "good_url" and opens the browser
 * purchase page; on coming back the page refreshes badge and expiry if the account is now VIP.
 * Removing the page from the journal calls App.Current.Clear().
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using DorreTor.data;

using Telerik.Windows.Controls.Input;


using DorreTor.module;


namespace DorreTor
{
    public partial class vip_page : PhoneApplicationPage
    {
        VipData data;
        public vip_page()
        {
            this.InitializeComponent();

            data = new VipData();
            this.DataContext = data;

            module.Common.LoaclizedApplicationBar(ApplicationBar);

            // Registers the title element as the header for the Telerik slide continuum
            // transition.
            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only on Back navigation is VIP status re-read; a non-VIP account keeps the
            // constructor's values. The badge path embeds the bool, so true gives
            // "/icon/vip_True.png".
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                if (App.Current.oAuth.oAuth.is_vip)
                {
                    data.vip_img = "/icon/vip_" + App.Current.oAuth.oAuth.is_vip + ".png";
                    data.vipTips =  string.Format("到期时间：{0}",App.Current.oAuth.oAuth.vip_info.deadline);
                }
            }
        }

        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            App.Current.Clear();
        }

        void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            Common.GoHome(NavigationService);
        }

        private void Vip_Help(object sender, RoutedEventArgs e)
        {
            module.Common.NaviToPage("/vip_help.xaml");
        }

        //商品点击事件
        private void RadDataBoundListBox_ItemTap_1(object sender, Telerik.Windows.Controls.ListBoxItemTapEventArgs e)
        {
            var item = radGoods.SelectedItem as DorreTor.api.ApiGoods;
            if (item != null)
            {
                // The link is handed over through app state, and the selection is then cleared so
                // the same item can be tapped again.
                App.Current.Put("good_url", item.link);
                module.Common.NaviToPage("/WebBrowserLogin.xaml?tag=buy");
            }
            radGoods.SelectedItem = null;
        }
    }

   /// <summary>
   /// Bound view model: vip_img and vipTips raise change notifications only when the value actually
   /// changes, while face and name are set once in the constructor and goods notifies through its
   /// collection.
   /// </summary>
   public class VipData : NotifyBaseClass
    {
        public string img;
        public string _vipTips;

        public string face { get; set; }

        public string name { get; set; }

        public string vip_img
        {
            get
            {
                return img;
            }
            set
            {
                if (img != value)
                {
                    img = value;
                    NotifyPropertyChanged("vip_img");
                }
            }
        }

        public string vipTips
        {
            get
            {
                return _vipTips;
            }
            set
            {
                if (_vipTips != value)
                {
                    _vipTips = value;
                    NotifyPropertyChanged("vipTips");
                }
            }
        }

        public IList<DorreTor.api.ApiGoods> goods { get; set; }

        public VipData()
        {
            goods = new ObservableCollection<DorreTor.api.ApiGoods>();

            face = App.Current.oAuth.oAuth.face;
            name = App.Current.oAuth.oAuth.name;
            // A non-VIP account yields "/icon/vip_False.png".
            vip_img ="/icon/vip_" + App.Current.oAuth.oAuth.is_vip + ".png";

            if (App.Current.oAuth.oAuth.is_vip)
            {
                vipTips = string.Format("会员到期时间：{0}", App.Current.oAuth.oAuth.vip_info.deadline);
            }
            else
            {
                vipTips = lang.AppResource.NoVip;
            }
            var api = App.Current.ApiRoot.user.goods;

            DorreTor.module.HttpHelper.ComplateDelegate list = (request, response, args) =>
             {
                 // An empty response, or a list that fails to parse or is empty, leaves goods
                 // empty; otherwise items are added through the dispatcher because a bound
                 // collection must be changed on the UI thread.
                 if (!string.IsNullOrEmpty(response))
                 {
                     var arr = module.JsonTryParse.Parse<List<DorreTor.api.ApiGoods>>(response);
                     if (arr != null && arr.Count > 0)
                     {
                         System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                         {
                             foreach (var item in arr)
                             {
                                 goods.Add(item);
                             }
                         });
                     }
                 }
             };

            // The request returns before the goods arrive, so the list fills after construction
            // has finished.
            module.HttpHelper.Request(api, list);

        }
    }
}
