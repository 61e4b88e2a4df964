/*
 * Runs a Windows Phone pivot page that shows the same source as a hot list, a newest list and a
 * tag list, one of them visible at a time. The constructor keeps the last two pivot items so they
 * can be removed and put back later, creates the ListData view model, hooks its events and makes
 * it the DataContext. OnNavigatedTo takes the hot-list URL from the query string or from a saved
 * tile and returns to the previous page if none is found. Pivot changes, colour choices and tag
 * taps then add or remove pivot items and start requests on the shared ListData.
 * OnRemovedFromJournal unhooks every handler and releases the shown images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using UmengSDK;
using DorreTor.data;
using DorreTor.api;
using DorreTor.lang;
using System.Windows.Controls.Primitives;
using DorreTor.module;
using DorreTor.ctrls;

namespace DorreTor
{
    public partial class List : PhoneApplicationPage
    {
        // 构造函数
        public List()
        {
            InitializeComponent();
            // Both pivot items are captured by position right after InitializeComponent, before
            // any code removes items. Later code adds, inserts and removes these two references,
            // so they must point to the XAML-defined tabs.
            tagPanoramaItem = panorama1.Items[panorama1.Items.Count - 1] as PivotItem;
            tagPanoramaItem2 = panorama1.Items[panorama1.Items.Count - 2] as PivotItem;
            this.data = new ListData();
            // Three view-model events drive the page. TagsTabEvent shows or hides the tag tab,
            // OnListEmpty warns that a colour list is empty, and urlEmpty changes a list's loading
            // mode. OnRemovedFromJournal detaches the same three handlers.
            this.data.TagsTabEvent += new ListData.TagsTabDelegate(data_TagsTabEvent);
            this.data.OnListEmpty += new ListData.ListEmptyDelegate(data_OnListEmpty);
            this.data.urlEmpty += new ListData.UrlEmpty(data_urlEmpty);
            this.DataContext = this.data;
            //本地化 ApplicationBar
            Common.LoaclizedApplicationBar(ApplicationBar);
            // Runs after localisation because it overwrites the first menu item's text with the
            // home label.
            InitAppBar();
            // 效果动画
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
            // 事件
            lbHost.ItemTap += new EventHandler<ListBoxItemTapEventArgs>(lbHost_ItemTap1);
            // DataRequested asks the view model for the next page of the matching list, using that
            // list's stored URL.
            lbHost.DataRequested += new EventHandler<EventArgs>(lbHost_DataRequested_1);
            lbNew.ItemTap += new EventHandler<ListBoxItemTapEventArgs>(lbNew_ItemTap_1);
            lbNew.DataRequested += new EventHandler<EventArgs>(lbNew_DataRequested_1);
            tagList.ItemTap += new EventHandler<ListBoxItemTapEventArgs>(tagList_ItemTap_1);
        }

        /// <summary>
        /// Switches the list named by the request type to the OnDemandManual virtualization mode,
        /// so further pages are no longer fetched automatically. Other request types are ignored.
        /// </summary>
        void data_urlEmpty(ListData.TRequestType type)
        {
            switch (type)
            {
                case ListData.TRequestType.KNewest:
                    lbNew.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.OnDemandManual;
                    break;
                case ListData.TRequestType.KHot:
                    lbHost.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.OnDemandManual;
                    break;
                default:
                    break;
            }
        }

        void data_OnListEmpty()
        {
            MessageBox.Show(AppResource.ListColorsEmpty, AppResource.ListColors, MessageBoxButton.OK);
        }

        void data_TagsTabEvent(bool has)
        {
            try
            {
                // Clearing ItemsSource before assigning HotList again makes the list box rebind
                // even when the same collection instance comes back.
                lbHost.ItemsSource = null;
                lbHost.ItemsSource = this.data.HotList;
                if (has)
                {
                    // Adds the tag tab only when it is not already in the pivot, so repeated
                    // events never insert it twice.
                    if (panorama1.Items.IndexOf(tagPanoramaItem) < 0)
                    {
                        panorama1.Items.Add(tagPanoramaItem);
                    }
                }
                else 
                {
                    // The tag tab is removed only when it is found at an index above zero, and it
                    // is never the first tab.
                    if (panorama1.Items.IndexOf(tagPanoramaItem) > 0)
                    {
                        panorama1.Items.Remove(tagPanoramaItem);
                    }
                }
            }
            catch { }
        }

        private void InitAppBar()
        {
            (ApplicationBar.MenuItems[0] as Microsoft.Phone.Shell.ApplicationBarMenuItem).Text = AppResource.BarHome;
        }

        private ListData data
        {
            get;
            set;
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // Only New and Back navigations do any work here. Every other mode falls through.
                switch (e.NavigationMode)
                {
                    case System.Windows.Navigation.NavigationMode.New:
                        string url = null;
                        string title = null;
                        // Without a "cate" query key, the third app-bar button is removed. The
                        // count check stops a second removal when the page has already dropped it.
                        if (!NavigationContext.QueryString.ContainsKey("cate") && ApplicationBar.Buttons.Count == 3)
                        {
                            ApplicationBar.Buttons.RemoveAt(2);
                        }
                        if (// 主页面
                            NavigationContext.QueryString.ContainsKey("url"))
                        {
                            url = NavigationContext.QueryString["url"];
                            this.data.HotList_Url = url;
                            if (NavigationContext.QueryString.ContainsKey("title"))
                            {
                                title = NavigationContext.QueryString["title"];
                            }
                        }
                        else if (// 磁贴传入.
                            NavigationContext.QueryString.ContainsKey("ctid"))
                        {
                            // A tile id must parse as a positive integer before the saved tile is
                            // looked up. Zero, negative or non-numeric values leave url null, and
                            // the page then goes back.
                            int ctid = 0;
                            if (int.TryParse(NavigationContext.QueryString["ctid"], out ctid) && ctid > 0)
                            {
                                TileData td = LoveDataContext.GetTile(ctid);
                                if (td != null)
                                {
                                    title = td.Title;
                                    url = td.Url;
                                    this.data.HotList_Url = url;
                                    var list = Microsoft.Phone.Shell.ShellTile.ActiveTiles;
                                    // Finds the pinned tile that launched this page by comparing
                                    // its NavigationUri with the page's Source, then resets its
                                    // badge count to zero.
                                    var tile = list.FirstOrDefault(x => x.NavigationUri == NavigationService.Source);
                                    if (null != tile)
                                    {
                                        tile.Update(new Microsoft.Phone.Shell.StandardTileData { Count = 0 });
                                    }
                                    UmengAnalytics.onEvent("109", td.Title);
                                }
                            }
                            Common.RequestAnalyze();
                        }
                        // A missing or blank URL means there is nothing to show. The page
                        // navigates back when the journal allows it, and otherwise stays empty.
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            if (!string.IsNullOrWhiteSpace(title))
                            {
                                this.data.Title = title;
                                UmengAnalytics.onEvent("102", title);
                            }
                            else
                            {
                                UmengAnalytics.onEvent("102");
                            }
                        }
                        else if (this.NavigationService.CanGoBack)
                        {
                            this.NavigationService.GoBack();
                        }
                        break;
                    case System.Windows.Navigation.NavigationMode.Back:
                        // count is recorded in tagList_ItemTap_1. When it was 2, that handler
                        // added tagPanoramaItem2 before opening the tag page, so it is removed
                        // here on return. For example, 2 items grow to 3 on the tap and go back to
                        // 2 after Back.
                        if (count == 2)
                        {
                            panorama1.Items.Remove(tagPanoramaItem2);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                // Removing a newly created delegate works because delegate equality compares the
                // target and the method, so it matches the instance added in the constructor.
                data.TagsTabEvent -= new ListData.TagsTabDelegate(data_TagsTabEvent);
                data.OnListEmpty -= new ListData.ListEmptyDelegate(data_OnListEmpty);
                data.urlEmpty -= new ListData.UrlEmpty(data_urlEmpty);
                lbHost.ItemTap -= new EventHandler<ListBoxItemTapEventArgs>(lbHost_ItemTap1);
                lbHost.DataRequested -= new EventHandler<EventArgs>(lbHost_DataRequested_1);
                lbNew.ItemTap -= new EventHandler<ListBoxItemTapEventArgs>(lbNew_ItemTap_1);
                lbNew.DataRequested -= new EventHandler<EventArgs>(lbNew_DataRequested_1);
                tagList.ItemTap -= new EventHandler<ListBoxItemTapEventArgs>(tagList_ItemTap_1);
                // For each realized item, the matching container is found by its index in the
                // backing collection. Its first Image is located, and both the bitmap's UriSource
                // and the image Source are cleared to release the decoded image.
                var hostData = lbHost.RealizedItems as object[];
                foreach (var o in hostData)
                {
                    var t = o as ApiItem;
                    if (null != t)
                    {
                        var index = this.data.HotList.IndexOf(t);
                        var con = lbHost.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var image = Common.FindFirstElementInVisualTree<Image>(con);
                        var bi = image.Source as BitmapImage;
                        bi.UriSource = null;
                        image.Source = null;
                    }
                }
                var tagData = tagList.RealizedItems as object[];
                foreach (var o in tagData)
                {
                    var t = o as TagItem;
                    if (null != t)
                    {
                        var index = this.data.TagList.IndexOf(t);
                        var con = tagList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var image = Common.FindFirstElementInVisualTree<Image>(con);
                        var bi = image.Source as BitmapImage;
                        bi.UriSource = null;
                        image.Source = null;
                    }
                }
                var newData = lbNew.RealizedItems as object[];
                foreach (var o in newData)
                {
                    var t = o as ApiItem;
                    if (null != t)
                    {
                        var index = this.data.NewestList.IndexOf(t);
                        var con = lbNew.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var image = Common.FindFirstElementInVisualTree<Image>(con);
                        var bi = image.Source as BitmapImage;
                        bi.UriSource = null;
                        image.Source = null;
                    }
                }
                // data is set to null last. The DataRequested handlers check for this null, so
                // late paging requests after removal do nothing.
                this.data = null;
                this.DataContext = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Index 0 shows the hot list, 1 the newest list and 2 the tag list. Any other value hides
        /// all three.
        /// </summary>
        private void Collent(int index)
        {
            lbHost.Visibility = index == 0 ? Visibility.Visible : Visibility.Collapsed;
            lbNew.Visibility = index == 1 ? Visibility.Visible : Visibility.Collapsed;
            tagList.Visibility = index == 2 ? Visibility.Visible : Visibility.Collapsed;
        }

        private void panorama1_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            var index = panorama1.SelectedIndex;
            // With only two pivot items, the second one may be either the newest tab or the tag
            // tab. Its Tag decides which list index applies: "New" gives 1 and anything else gives
            // 2.
            if (panorama1.Items.Count == 2 && index == 1)
            {
                if (e.Item.Tag.Equals("New"))
                {
                    index = 1;
                }
                else
                {
                    index = 2;
                }
            }
            Collent(index);
            switch (index)
            {
                case 1:
                    // The newest list is requested lazily on its first visit, only while it is
                    // still empty.
                    if (this.data.NewestList.Count == 0)
                    {
                        this.data.request(ListData.TRequestType.KNewest);
                    }
                    break;
                case 2:
                    // The tag list is bound on its first visit only. Later visits keep the
                    // existing binding.
                    if (null == tagList.ItemsSource)
                    {
                        tagList.ItemsSource = this.data.TagList;
                    }
                    break;
                default:
                    break;
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            var tab = sender as Microsoft.Phone.Shell.ApplicationBarIconButton;
            // Buttons are told apart by their localised Text, so these comparisons depend on the
            // same resource strings used to localise the bar.
            if (tab.Text == AppResource.BarColors)
            {
                // The app bar stays hidden while the colour popup is open. It is shown again when
                // a colour is picked or Back closes the popup.
                ApplicationBar.IsVisible = false;
                ColorSelector cs = new ColorSelector();
                cs.colorList.ItemsSource = this.data.Colors;
                cs.SelectionChanged += new SelectionChangedEventHandler(colorList_SelectionChanged);
                popup = new Popup();
                popup.Child = cs;
                popup.IsOpen = true;
            }
            else if (tab.Text == AppResource.BarSubscribe)
            {
                if (NavigationContext.QueryString.ContainsKey("ctid"))
                {
                    int ctid = 0;
                    // With a tile id present, the tile is rebuilt from the stored TileData.
                    // Otherwise it is built from the url and title query values.
                    if (int.TryParse(NavigationContext.QueryString["ctid"], out ctid))
                    {
                        TileData td = LoveDataContext.GetTile(ctid);
                        if (td != null)
                        {
                            Common.CreateTile(td.Url, td.Title);
                        }
                    }
                }
                else
                {
                    Common.CreateTile(NavigationContext.QueryString["url"], NavigationContext.QueryString["title"]);
                }
            }
        }

        private void colorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any selection closes the popup and restores the app bar before the selection is
                // examined.
                if (null != popup && popup.IsOpen)
                {
                    popup.IsOpen = false;
                    popup = null;
                    ApplicationBar.IsVisible = true;
                }
                var lb = sender as ListBox;
                // Resetting SelectedIndex to -1 at the end raises this handler again. This guard
                // ends that second call before it can reload anything.
                if (lb.SelectedIndex == -1) return;
                var sc = lb.SelectedItem as SelectColor;
                // Jumps to the first tab so the reloaded hot list is visible.
                panorama1.SelectedIndex = 0;
                // Choosing a colour other than the first one titles the hot tab with the colours
                // label and removes the second tab. Choosing index 0 restores the tops header and
                // puts that tab back at position 1, but only while the header is not already the
                // tops label.
                if (panorama1.Items.Count == 3 && lb.SelectedIndex != 0)
                {
                    hot.Header = AppResource.BarColors;
                    panorama1.Items.Remove(tagPanoramaItem2);
                }
                else if (panorama1.Items.Count == 2 && lb.SelectedIndex == 0 && !hot.Header.Equals(AppResource.ListTops))
                {
                    hot.Header = AppResource.ListTops;
                    panorama1.Items.Insert(1, tagPanoramaItem2);
                }
                // The new URL is stored before start so that later DataRequested paging uses the
                // same source.
                this.data.HotList_Url = sc.Url;
                this.data.start(sc.Url);
                lb.SelectedIndex = -1;
            }
            catch { }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The context menu's Tag carries the TagItem whose url and name become the new tile.
            var mi = sender as Microsoft.Phone.Controls.MenuItem;
            var t = mi.Tag as TagItem;
            Common.CreateTile(t.url, t.name);
        }

        private void lbNew_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            var item = lbNew.SelectedItem as ApiItem;
            if (null != item)
            {
                // App.Current.IsTap is a one-shot flag. When set, it is cleared and the tap
                // favourites the item instead of opening it. Exceptions from Fav are swallowed.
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
                else {
                    // Passes the whole list, the tapped item and the list's URL, so the viewer
                    // page has the context to browse the list.
                    Common.NaviSilderViewPage(this.data.NewestList, item, this.data.NewestList_Url);
                }
            }
        }

        private void lbHost_ItemTap1(object sender, ListBoxItemTapEventArgs e)
        {
            var item = lbHost.SelectedItem as ApiItem;
            if (null != item)
            {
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
                    Common.NaviSilderViewPage(this.data.HotList, item, this.data.HotList_Url);
                }
            }
        }

        private void tagList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            if (null == tagList.SelectedItem)
            {
                return;
            }
            // Saves the current item count for OnNavigatedTo's Back case. The second tab is then
            // added back if it was removed, so returning here restores the full pivot.
            count = panorama1.Items.Count;
            if (panorama1.Items.Count == 2)
            {
                panorama1.Items.Add(tagPanoramaItem2);
            }
            var item = tagList.SelectedItem as TagItem;
            // The tag's url and title are escaped so they pass through the query string intact,
            // and they arrive in a new List page as its "url" and "title" keys.
            Common.NaviToPage("/List.xaml?url=" + Uri.EscapeDataString(item.url) + "&title=" + Uri.EscapeDataString(item.name));
        }

        private void lbNew_DataRequested_1(object sender, EventArgs e)
        {
            // Skips paging once OnRemovedFromJournal has set data to null.
            if (null != this.data)
            {
                this.data.request(this.data.NewestList_Url, ListData.TRequestType.KNewest);
            }
        }

        private void lbHost_DataRequested_1(object sender, EventArgs e)
        {
            if (null != this.data)
            {
                this.data.request(this.data.HotList_Url, ListData.TRequestType.KHot);
            }
        }

        /// <summary>
        /// Pivot item count saved at the last tag tap. It stays 0 until a tag is tapped.
        /// </summary>
        private int count = 0;
        private PivotItem tagPanoramaItem;
        private PivotItem tagPanoramaItem2;
        private Popup popup;

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            Common.GoHome(this.NavigationService);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // While the colour popup is open, Back closes it, shows the app bar again and cancels
            // leaving the page.
            if (null != popup && popup.IsOpen)
            {
                popup.IsOpen = false;
                popup = null;
                ApplicationBar.IsVisible = true;
                e.Cancel = true;
            }
        }

    }
}
