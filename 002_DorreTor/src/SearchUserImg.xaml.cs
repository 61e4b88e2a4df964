/*
 * Shows a user's image list bound to SearchUserImgData. A tap either favourites the image, when
 * the app's IsTap flag is set, or opens the slider view on the list at that item. When the page
 * leaves the navigation journal, it detaches the tap handler and clears every realized image. It
 * then drops its data and DataContext and forces a garbage collection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using DorreTor.data;
using DorreTor.api;
using DorreTor.module;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class SearchUserImg : PhoneApplicationPage
    {
        private SearchUserImgData data;
        public SearchUserImg()
        {
            InitializeComponent();
            this.data = new SearchUserImgData();
            this.DataContext = this.data;
        }

        private void irList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var arg = this.irList.SelectedItem as ApiItem;
            if (arg != null)
            {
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
                    Common.NaviSilderViewPage(this.data.irList, arg, "");
                }
            }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                // Detaching first keeps a late tap from reaching the list while its data is being
                // dropped.
                irList.ItemTap -= irList_ItemTap;
                var arg = irList.RealizedItems;
                foreach (var item in arg)
                {
                    ApiItem a = item as ApiItem;
                    if (a != null)
                    {
                        // The container is looked up by the item's position in the data list, then
                        // searched for its first Image element.
                        int index = this.data.irList.IndexOf(a);
                        var container = irList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;

                        var img = Common.FindFirstElementInVisualTree<Image>(container);
                        // Each image is pointed at an empty bitmap and then at nothing, so it no
                        // longer references the picture it showed.
                        var bi = new BitmapImage();
                        bi.UriSource = null;
                        img.Source = bi;
                        img.Source = null;
                    }
                }
                this.data = null;
                this.DataContext = null;
                // An exception partway through is swallowed, which leaves later images and the
                // data reference as they were.
                GC.Collect();
            }
            catch { }
        }
    }
}
