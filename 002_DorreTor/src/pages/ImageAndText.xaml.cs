/*
 * Page that lists image-and-text items from an ImageAndTextData used as its DataContext. A new
 * navigation requests the first page from the api root's image_text url. Each DataRequested event
 * from the list then requests Data.Url. When Data raises emp, the list switches its virtualization
 * mode and gets an empty-content message. Taps either favourite an item or open the slider view on
 * the items loaded so far.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using System.Windows.Threading;
using DorreTor.api;
using System.Windows.Navigation;
using DorreTor.data;
using DorreTor.module;
using UmengSDK;

namespace DorreTor.pages
{
    public partial class ImageAndText : PhoneApplicationPage
    {
        ImageAndTextData Data;
        public ImageAndText()
        {
            InitializeComponent();
            Data = new ImageAndTextData();
            Data.emp += new ImageAndTextData.Emp(Data_emp);
            DataContext = Data;

            // Marks the title element as the header for the slide continuum transition animation.
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.title);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Back navigation keeps the items already loaded, so a request is made only on a new
            // navigation.
            if (e.NavigationMode == NavigationMode.New)
            {
                Data.RequestItem(App.Current.ApiRoot.more.image_text);
            }
        }

        void Data_emp()
        {
            IbList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
            // The template is shown only while the list holds no items.
            IbList.EmptyContentTemplate = Common.GetTemplate("没有数据");
        }

        private void IbList_DataRequested(object sender, EventArgs e)
        {
            // Requests whatever url Data currently holds in Url.
            Data.RequestItem(Data.Url);
        }

        private void IbList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = IbList.SelectedItem as ApiItem;

            if (item != null)
            {
                // A set IsTap flag sends the tap to favouriting and is then cleared; otherwise the
                // tap opens the slider view with Data.Items and Data.Url.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    Common.NaviSilderViewPage(Data.Items, item,Data.Url);
                }
            }
        }
    }
}
