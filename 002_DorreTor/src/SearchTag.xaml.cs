/*
 * Shows a tag cloud fetched from the API root, searches tags by keyword, and opens tag results,
 * image viewers or an ID search. The constructor binds a SearchTagData instance as DataContext and
 * listens to its empty callback, which stops the busy indicator once a request finishes. Cloud
 * loading, keyword search and the refresh button all go through data.RequestTags, passing true for
 * the cloud and false for a keyword. Taps on tags or images navigate through Common helpers, and
 * an image tap first fetches a fresh list over HTTP.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using DorreTor.lang;
using System.Windows.Navigation;
using System.Windows.Controls.Primitives;
using DorreTor.ctrls;
using DorreTor.module;
using DorreTor.api;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class SearchTag : PhoneApplicationPage
    {
        /// <summary>
        /// Owned by the page and released in OnRemovedFromJournal, after its empty handler is
        /// detached.
        /// </summary>
        data.SearchTagData data;
        //search popup
        Popup popup;
        /// <summary>
        /// Content of the ID-search popup; both references are cleared in its GetOver callback.
        /// </summary>
        SearchIdPage sid;

        public SearchTag()
        {
            InitializeComponent();
            // The data object must exist before it becomes the DataContext and before the handler
            // is attached.
            data = new data.SearchTagData();
            DataContext = data;
            data.empty += new data.Empty(data_empty);
            InitAppBar();
        }

        //初始化首页appbar按钮
        private void InitAppBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.BarReflash;
        }

        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            // A new delegate instance still detaches the handler, because delegate removal matches
            // on target and method.
            data.empty -= new data.Empty(data_empty);
            data = null;
            DataContext = null;
        }

        //跳转加载数据
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only a New navigation loads data, so going back to this page keeps the tags already
            // shown.
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    // If ApiRoot, tag or cloud is missing, nothing is requested and no ad is
                    // added.
                    if ((App.Current.ApiRoot != null && App.Current.ApiRoot.tag != null && App.Current.ApiRoot.tag.cloud != null))
                    {
                        data.RequestTags(App.Current.ApiRoot.tag.cloud, true);
                        // Logged-in VIP users return here, so only other users get the banner ad.
                        if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                        {
                            return;
                        }
                        //ad
                        ElviRix.Advertising.AdControl adControl = new ElviRix.Advertising.AdControl()
                        {
                            IsBackgroundTransparent = true,
                            IsCloseIconEnabled = true,
                            AdUnitId = "YOUR_AD_UNIT_ID",
                            ApplicationId = "YOUR_APPLICATION_ID",
                            VerticalAlignment = VerticalAlignment.Bottom,
                            Type = ElviRix.Advertising.AdType.Banner,
                        };
                        // The ad goes into row 2 of LayoutRoot, aligned to the bottom.
                        Grid.SetRow(adControl, 2);
                        LayoutRoot.Children.Add(adControl);
                    }
                    break;
            }
        }

        private void data_empty(bool b)
        {
            // When b is true the list is rebound to TagData and given its empty template.
            // Otherwise SearchEmpty is set unless HeadItem.Vier is true.
            busyIndicator.IsRunning = false;
            if (b)
            {
                tagList.ItemsSource = data.TagData;
                tagList.EmptyContentTemplate = Application.Current.Resources["lod7"] as DataTemplate;
            }
            else
            {
                if (!this.data.HeadItem.Vier)
                    this.data.SearchEmpty = true;
            }
        }

        //搜索下方的item
        private void tagList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            // The tap is ignored when nothing is selected. Clearing the selection after navigating
            // lets the same tag be tapped again.
            if (tagList.SelectedItem == null)
            {
                return;
            }
            TagItem u = tagList.SelectedItem as TagItem;
            // Both values are escaped so that characters such as & or = in a name cannot split the
            // query string; "a&b" becomes "a%26b".
            Common.NaviToPage(string.Format("/Search.xaml?url={0}&title={1}", Uri.EscapeDataString(u.url), Uri.EscapeDataString(u.name)));
            tagList.SelectedItem = null;
        }

        //输入搜索内容
        private void ChangeYouText()
        {
            // Input that is empty or whitespace-only shows a message and sends no request.
            if (string.IsNullOrWhiteSpace(txKey.Text))
            {
                MessageBox.Show(AppResource.EtcKeyEmpty);
                return;
            }
            // Any exception, for example when ApiRoot or tag is null, is swallowed without
            // feedback.
            try
            {
                if (App.Current.ApiRoot.tag.search != null)
                {
                    this.busyIndicator.IsRunning = true;
                    UmengSDK.UmengAnalytics.onEvent("112", this.txKey.Text.Trim());
                    // The {kw} placeholder is replaced with the trimmed text, so " cat " becomes
                    // "cat" in the request URL.
                    string url = App.Current.ApiRoot.tag.image2.Replace("{kw}", this.txKey.Text.Trim());
                    this.data.RequestTags(url, false);
                }
                this.tagList.Focus();
            }
            catch { }
        }
        private void txKey_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the text box's action button.
            if (e.Key == Key.Enter)
            {
                ChangeYouText();
            }
        }
        private void txKey_ActionButtonTap_1(object sender, EventArgs e)
        {
            ChangeYouText();
        }

        //appbar
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            // Buttons are told apart by their localized text, which InitAppBar set from the same
            // AppResource strings.
            if (button.Text == AppResource.BarReflash)
            {
                if (App.Current.ApiRoot == null || App.Current.ApiRoot.tag == null)
                    return;
                busyIndicator.IsRunning = true;
                // The keyword and the current tags are cleared before the cloud is fetched again.
                txKey.Text = "";
                this.data.TagData.Clear();
                this.data.RequestTags(App.Current.ApiRoot.tag.cloud, true);
            }
            else if (button.Text == AppResource.BarIdSearch)
            {
                //展示界面
                popup = new Popup();
                sid = new SearchIdPage(popup);
                // When the popup finishes, the app bar comes back and a non-empty number is
                // searched by ID. Both references are then dropped.
                sid.GetOver += new Computer(delegate(string number)
                {
                    this.ApplicationBar.IsVisible = true;
                    if (!string.IsNullOrEmpty(number))
                    {
                        Common.SearchFromId(number);
                    }
                    popup = null;
                    sid = null;
                });
                popup.Child = sid;
                popup.IsOpen = true;
                // The app bar stays hidden while the popup is open.
                this.ApplicationBar.IsVisible = false;
            }
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // The request-image area opens only for a logged-in user.
            if (App.Current.oAuth.available())
            {
                Common.NaviToPage("/RequestImg.xaml");
            }
            else
            {
                Common.ShowMsg("登录后才能进入求图区");
            }
        }

        //浏览图片
        private void RadDataBoundListBox_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            try
            {
                // If e.Item is not a RadVirtualizingDataControlItem, the cast yields null and the
                // resulting exception is caught by the outer catch.
                ApiItem ai = (e.Item as RadVirtualizingDataControlItem).AssociatedDataItem.Value as ApiItem;
                if (ai != null && ai.enterable)
                {
                    // When the app-wide IsTap flag is set, the tap marks the item as a favourite
                    // instead of opening it, and the flag is reset.
                    if (App.Current.IsTap)
                    {
                        App.Current.IsTap = false;
                        try
                        {
                            UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                            ai.Fav();
                        }
                        catch { }
                    }
                    else
                    {
                        // This request uses the tag.image template with the untrimmed keyword.
                        string url = App.Current.ApiRoot.tag.image.Replace("{kw}", txKey.Text); ;
                        HttpHelper.Request(url, delegate(HttpWebRequest request, string response, object[] arg)
                        {

                            ApiList li = JsonTryParse.Parse<ApiList>(response);
                            Dispatcher.BeginInvoke(() =>
                            {
                                try
                                {
                                    // The tapped item's position in HeadItem.ImgData picks the
                                    // starting item in the freshly fetched list. If ai is at index
                                    // 2, li.data[2] opens first, and li.link.next is passed on for
                                    // paging. A null list or a bad index is swallowed.
                                    Common.NaviSilderViewPage(li.data, li.data[this.data.HeadItem.ImgData.IndexOf(ai)], li.link.next);
                                }
                                catch { }
                            });
                        });
                    }
                }
                else
                {
                    Common.ShowMsg("不能看");
                }
            }
            catch { }
        }

        //切换
        private void Grid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The current keyword is passed as the title of the KeyImage page.
            Common.NaviToPage("/KeyImage.xaml?title=" + txKey.Text);
        }
    }
}
