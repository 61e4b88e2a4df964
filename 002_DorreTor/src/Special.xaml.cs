/*
 * Code-behind for a page that lists items, through a SpecialData model, from a URL passed in the
 * query string. The first batch is requested when the page is opened, or returned to, with an
 * empty list; later batches come through the list's DataRequested event using the model's stored
 * Data_Url. A tap either calls the item's Fav or opens the slider view over the whole list,
 * depending on a flag in App.Current. When the page leaves the journal it releases item images and
 * drops its model. Ad list taps are reported and opened, and signed-in VIP users have the ad
 * control removed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.data;
using DorreTor.api;
using DorreTor.module;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using UmengSDK;
using System.Data.Linq;
using DorreTor.oauth;
using ElviRix.Advertising;
namespace DorreTor
{
    public partial class Special : PhoneApplicationPage
    {
        bool b = false;
        private SpecialData data
        {
            get;
            set;
        }
        public Special()
        {
            InitializeComponent();
            data = new SpecialData();
            // SpecialData raises urlEmpty to let the page change how the list loads more items.
            data.urlEmpty += new SpecialData.UrlEmpty(data_urlEmpty);
            DataContext = data;
            InitAppBar();
        }

        private void InitAppBar()
        {
            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = DorreTor.lang.AppResource.BarHome;
        }

        private void data_urlEmpty()
        {
            // Switches the list to automatic on-demand mode, in which it raises DataRequested by
            // itself as the end of the list is reached.
            lbSplaite.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.OnDemandAutomatic;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    // Items are requested only while the list is still empty, so a page that
                    // already holds data is not reloaded. The title and the 103 analytics event
                    // apply to new navigations only.
                    if (NavigationContext.QueryString.ContainsKey("url") && data.Data.Count == 0)
                    {
                        data.request(NavigationContext.QueryString["url"]);
                        if (NavigationContext.QueryString.ContainsKey("title"))
                        {
                            data.Header.Title = NavigationContext.QueryString["title"];
                            UmengAnalytics.onEvent("103", NavigationContext.QueryString["title"]);
                        }
                        else
                        {
                            UmengAnalytics.onEvent("103");
                        }
                    }
                    break;
                case NavigationMode.Back:
                    // Returning to a page whose list is still empty requests again; the title is
                    // not set on this path.
                    if (NavigationContext.QueryString.ContainsKey("url") && data.Data.Count == 0)
                    {
                        data.request(NavigationContext.QueryString["url"]);
                    }
                    break;

            }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {    //清理图片资源
                // Only realized containers hold images. For each one, the first Image in its
                // visual tree has its BitmapImage source cleared so the decoded picture can be
                // released.
                var arr = lbSplaite.RealizedItems;
                foreach (var model in arr)
                {
                    ApiItem item = model as ApiItem;
                    if (item != null)
                    {
                        int index = this.data.Data.IndexOf(item);
                        RadDataBoundListBoxItem radItem = lbSplaite.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        Image img = Common.FindFirstElementInVisualTree<Image>(radItem);
                        BitmapImage bm = img.Source as BitmapImage;
                        bm.UriSource = null;
                        img.Source = null;
                    }
                }
                 
                // The page is hidden and its model and data context are dropped after the images;
                // an exception in any earlier step skips these steps.
                this.LayoutRoot.Opacity = 0;
                this.data = null;
                this.DataContext = null;
            }
            catch { }
        }

        private void lbSplaite_ItemTap_1(object sender, Telerik.Windows.Controls.ListBoxItemTapEventArgs e)
        {
            ApiItem item = lbSplaite.SelectedItem as ApiItem;
            if (item != null)
            {
                // IsTap is read and reset here. When it is set, this tap calls Fav and clears the
                // selection instead of navigating, and the next tap navigates unless the flag is
                // set again.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                        lbSplaite.SelectedItem = null;
                    }
                    catch { }
                }
                else
                {
                    Common.NaviSilderViewPage(data.Data, item, data.Data_Url);
                }
            }
        }

        private void lbSplaite_DataRequested_1(object sender, EventArgs e)
        {
            // Loads the next batch from the URL the model keeps, not from the query string.
            data.request(data.Data_Url);
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            Common.GoHome(NavigationService);
        }

        private void Ad_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox lb = sender as ListBox;
                AdData data = lb.SelectedItem as AdData;
                if (data != null)
                {
                    // The tap is reported first by posting the ad's key to its Analyze URL, and
                    // only then is the ad opened.
                    IDictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("key", data.Key);
                    HttpPost http = new HttpPost();
                    http.PostUrl(data.Analyze, dic);
                    // For the key wp7_store, Link is used as a store content identifier. Any other
                    // ad's Link is handed to the Helper page through App.Current under the key
                    // url.
                    if (data.Key == "wp7_store")
                    {
                        Microsoft.Phone.Tasks.MarketplaceDetailTask market = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                        market.ContentIdentifier = data.Link;
                        market.Show();
                    }
                    else
                    {
                        App.Current.Put("url", data.Link);
                        Common.NaviToPage("/Helper.xaml?tag=adc");
                    }
                }
                // Resetting the selection lets the same ad be tapped again; the change event this
                // raises finds no selected item and does nothing.
                lb.SelectedIndex = -1;
            }
            catch { }
        }

        private void AdControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Signed-in VIP accounts get the ad control taken out (a collapsed one shows itself
            // again with its first ad).
            if (App.Current.oAuth.available())
            {
                if (App.Current.oAuth.oAuth.is_vip)
                {
                    ((Panel)(sender as AdControl).Parent).Children.Remove(sender as AdControl);
                }
            }
        }

      
    }
}
