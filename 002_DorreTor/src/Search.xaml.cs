/*
 * Code-behind for a page that lists items from a URL passed in the query string, through a
 * SearchData object bound as DataContext. Navigation loads the first results when the list is
 * empty, and it can drop back-stack entries. Scrolling asks for more from the stored Data_Url.
 * Taps either favourite an item or open a slider view, and an app-bar button follows or unfollows
 * the tag. When the page leaves the journal, handlers are detached and item images released.
 */
using System.Collections.Generic;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using DorreTor.module;
using DorreTor.ctrls;
using Telerik.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System;
using DorreTor.api;
using DorreTor.data;
using DorreTor.oauth;
using Microsoft.Phone.Shell;

namespace DorreTor
{
    public partial class Search : PhoneApplicationPage
    {
        DorreTor.data.SearchData data;
        /// <summary>
        /// Set once data raises _Comback. While it is set, every back navigation to this page
        /// resets the ad control.
        /// </summary>
        bool b;
        public Search()
        {
            InitializeComponent();
            data = new SearchData();
            data._Comback += new ComputerBack(data__Comback);
            data.urlEmpty += new SearchData.UrlEmpty(data_urlEmpty);
            adCtor.AdShowing += new AdControl.AdShowingDelegate(adCtor_AdShowing);
            DataContext = data;
            InitAppBar();
        }

        private void InitAppBar()
        {
            (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = DorreTor.lang.AppResource.BarHome;
        }

        /// <summary>
        /// Called by data, possibly off the UI thread, so the work goes through the dispatcher. A
        /// num of 0 switches the list's data virtualization to Automatic. Any other value refreshes
        /// the follow button label from data.fllowed, showing the unfollow text when the tag is
        /// already followed.
        /// </summary>
        void data_urlEmpty(int num)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (num == 0)
                {
                    listBox.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                }
                else
                {
                    // The buttons are cleared on type=every pages, so Buttons[0] needs this guard.
                    if (ApplicationBar.Buttons.Count>0)
                    {
                        if (data.fllowed)
                        {
                            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = "取消关注";
                        }
                        else
                        {
                            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = "关注标签";
                        }
                        
                    }                    
                }
            }));
        }

        void data__Comback()
        {
            b = true;
            adCtor.AdReset();
        }


        /// <summary>
        /// When data.RequestAd succeeds, the ad list is replaced with data.Ad; otherwise the
        /// existing entries stay. The ad is allowed to show in both cases.
        /// </summary>
        private bool adCtor_AdShowing(AdControl ad)
        {
            if (data.RequestAd())
            {
                adCtor.AdData.Clear();
                foreach (var item in data.Ad)
                {
                    adCtor.AdData.Add(item);
                }
                return true;
            }
            else
            {
                return true;
            }            
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    // The empty-list check stops a request when data already holds items.
                    if (NavigationContext.QueryString.ContainsKey("url")&&data.Data.Count==0)
                    {
                        data.request(NavigationContext.QueryString["url"]);
                        if (NavigationContext.QueryString.ContainsKey("title"))
                        {
                            data.Title = NavigationContext.QueryString["title"];
                            // type=every pages get no follow button: all app-bar buttons are
                            // removed and the bar is minimized. These pages also log a different
                            // analytics event than other titled pages.
                            if (NavigationContext.QueryString.ContainsKey("type") && NavigationContext.QueryString["type"] == "every")
                            {
                                ApplicationBar.Buttons.Clear();
                                ApplicationBar.Mode = ApplicationBarMode.Minimized;
                                UmengSDK.UmengAnalytics.onEvent("113", NavigationContext.QueryString["title"]);
                            }
                            else
                            {
                                UmengSDK.UmengAnalytics.onEvent("105", NavigationContext.QueryString["title"]);
                            }
                        }else
                        {
                            UmengSDK.UmengAnalytics.onEvent("105");
                        }
                    }
                    
                    // clear=one removes one back-stack entry and clear=two removes two. Neither
                    // applies when a type parameter is present.
                    if (NavigationContext.QueryString.ContainsKey("clear"))
                        {
                            if (NavigationContext.QueryString["clear"] == "one")
                            {
                                if (!NavigationContext.QueryString.ContainsKey("type"))
                                {
                                    NavigationService.RemoveBackEntry();
                                }
                            }
                            else if (NavigationContext.QueryString["clear"] == "two")
                            {
                                if (!NavigationContext.QueryString.ContainsKey("type"))
                                {
                                    NavigationService.RemoveBackEntry();
                                    NavigationService.RemoveBackEntry();
                                }
                            }

                        }
                        break;
                // On return, the ad is reset if _Comback has fired, and the first load is retried
                // if the list is still empty.
                case NavigationMode.Back:
                        if (b)
                        {
                            adCtor.AdReset();
                        }
                        if (NavigationContext.QueryString.ContainsKey("url") && data.Data.Count == 0)
                        {
                            data.request(NavigationContext.QueryString["url"]);
                        }
                        break;                           
            }
        }
       
        /// <summary>
        /// Detaches the handlers and clears each realized item's BitmapImage and Image source. It
        /// then hides the layout and drops data and DataContext.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
             base.OnRemovedFromJournal(e);
            // An exception at any step is swallowed and skips every step after it.
            try
            {
                this.data._Comback -= new ComputerBack(data__Comback);
                adCtor.AdShowing -= new AdControl.AdShowingDelegate(adCtor_AdShowing);
                object[] list = listBox.RealizedItems;
                foreach (var item in list)
                {
                    ApiItem item2 = item as ApiItem;
                    if (item2 != null)
                    {
                        // The container is found by the item's index in data.Data.
                        int i = this.data.Data.IndexOf(item2);
                        RadDataBoundListBoxItem container = listBox.GetContainerFromIndex(i) as RadDataBoundListBoxItem;
                        var image = Common.FindFirstElementInVisualTree<Image>(container);
                        BitmapImage bitmap = image.Source as BitmapImage;
                        bitmap.UriSource = null;
                        image.Source = null;
                    }
                }
                LayoutRoot.Opacity = 0;
                data = null;
                DataContext = null;
            }
            catch { }
        }
        /// <summary>
        /// The first back press closes a visible ad instead of leaving. Otherwise default handling
        /// is cancelled and the page navigates back itself. With no back entry, default handling
        /// runs.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (adCtor.IsShow)
            {
                adCtor.AdReset();
                e.Cancel = true;
            }
            else if (NavigationService.CanGoBack)
            {
                e.Cancel = true;
                NavigationService.GoBack();
            }
        }
        /// <summary>
        /// When App.Current.IsTap is set, the tap is consumed as a favourite: the flag is cleared,
        /// the item is favourited and the selection is cleared, and errors there are ignored.
        /// Otherwise the slider page opens with the whole list, the tapped item and the source URL.
        /// </summary>
        private void listBox_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.listBox.SelectedItem as ApiItem;
            if (item != null)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                        listBox.SelectedItem = null;
                    }
                    catch
                    {}
                }
                else
                {
                    Common.NaviSilderViewPage(data.Data, item, data.Data_Url);
                }
            }
        }
        /// <summary>
        /// Re-requests data.Data_Url whenever the list asks for more data.
        /// </summary>
        private void listBox_DataRequested_1(object sender, System.EventArgs e)
        {
            this.data.request(this.data.Data_Url);
        }

        private void ApplicationBarMenuItem_Click(object sender, System.EventArgs e)
        {
        Common.GoHome(NavigationService);
        }


        /// <summary>
        /// Posts tag_id to the given URL and parses the reply on the UI thread as ApiRes. On
        /// success it shows a message, sets the button label to menuText and stores b as the follow
        /// state. On failure it shows res.error, and an unparseable reply changes nothing. The
        /// parameter b hides the page field of the same name.
        /// </summary>
        public void HandleWay(string url, string menuText,bool b)
        {
            IDictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("tag_id", data.tid);
            HttpPost post = new HttpPost();
            post.BackJson += new PostBackJson((backJson) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    ApiRes res = JsonTryParse.Parse<ApiRes>(backJson);
                    if (res != null)
                    {
                        if (res.issuccess)
                        {
                            Common.ShowMsg("操作成功");
                            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = menuText;
                            data.fllowed = b;
                        }else
                        {
                            Common.ShowMsg(res.error);
                        }
                    }
                }));
            });
            post.PostUrl(url, dic);
        }

        /// <summary>
        /// When the tag is followed, this calls remove and relabels the button for following;
        /// otherwise it calls create and relabels it for unfollowing.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            if (data.fllowed)
            {
                HandleWay(App.Current.ApiRoot.user.follow.tag.@remove, "关注标签", false);
            }
            else
            {
                HandleWay(App.Current.ApiRoot.user.follow.tag.create, "取消关注", true);
            }

        }
    }
}
