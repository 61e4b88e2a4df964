/*
 * Shows the pivot page for the item held in App state under "item". The first pivot item has the
 * item's image, counts, tags and outbound links, and the second lets a logged-in user add tags.
 * MoreInfo bundles three view models that fill observable collections on the UI thread.
 * ItemAndFootData requests the tag list as soon as it is built, while AddTagsData requests the
 * user's tags only when the second pivot item is first opened. SendTag posts a new tag through
 * HttpPost and adds it to both tag lists straight away. When the page leaves the journal, it
 * unloads the image and drops its view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using DorreTor.api;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.oauth;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class MoreDetailInfo : PhoneApplicationPage
    {
        /// <summary>
        /// View model set as DataContext; its headData, Aouth and AddTag parts feed the two pivot
        /// items.
        /// </summary>
        private MoreInfo mData;
        private ApiItem itm;
        /// <summary>
        /// Set once the image finishes opening so OnRemovedFromJournal can unload it; stays null if
        /// it never opened.
        /// </summary>
        private Image img;
        /// <summary>
        /// Keeps a second user-tag request from starting, whether the first is still running or
        /// came back without any MyTags.
        /// </summary>
        private bool userTagsRequested;

        public MoreDetailInfo()
        {
            InitializeComponent();
            // Built before itm is read, but HeadData and ItemAndFootData read the same "item"
            // entry from App state themselves, so page and view models see one item.
            mData = new MoreInfo();
            DataContext = mData;
            itm = App.Current.Get<ApiItem>("item");
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.AddTag;
        }

        /// <summary>
        /// Posts the trimmed text as a tag for this item's group and shows it at once, without
        /// reading the reply. The new tag goes into ThisTags with a random color and into MyTags in
        /// grey, the box is cleared and Vier is set to false. Nothing happens when oAuth is null or
        /// user_id is -1; an exception leaves whatever steps already ran in place.
        /// </summary>
        private void SendTag()
        {
            string tagAdd = txtTag.Text.Trim();
            // Whitespace-only input counts as empty after the trim and only shows a message.
            if (string.IsNullOrEmpty(tagAdd))
            {
                DorreTor.module.Common.ShowMsg("标签不能为空");
                return;
            }
            if (App.Current.oAuth.oAuth != null && App.Current.oAuth.oAuth.user_id != -1)
            {
                try
                {

                    HttpPost post = new HttpPost();
                    IDictionary<string, string> ip = new Dictionary<string, string>();
                    ip.Add("user_id", App.Current.oAuth.oAuth.user_id.ToString());
                    ip.Add("group_id", itm.group_id.ToString());
                    ip.Add("word", tagAdd);
                    post.BackJson += (string json) =>
                    {
                    };
                    this.lbTags.Focus();
                    // PostUrl adds a sig entry to ip and returns once the request stream is
                    // requested, so the lines below run without waiting for the server.
                    post.PostUrl(itm.user.addtag, ip);
                    mData.AddTag.ThisTags.Add(new AddTagsData.AddTags { name = tagAdd, color = mData.AddTag.GetColor() });
                    mData.AddTag.MyTags.Add(new AddTagsData.AddTags { name = tagAdd, color = "#FFA9A9A9" });
                    txtTag.Text = "";
                    mData.AddTag.Vier = false;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Sets whether the user may swipe between pivot items. A fresh visit locks the pivot
        /// unless logged in, while returning only ever unlocks it, so logging in elsewhere and
        /// coming back opens the tag item. Both run through the dispatcher, after this method
        /// returns.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (App.Current.oAuth.available())
                            pivot.IsLocked = false;
                        else
                            pivot.IsLocked = true;
                    });

                    break;
                case NavigationMode.Back:
                    Dispatcher.BeginInvoke(() =>
                    {
                        if (App.Current.oAuth.available())
                        {
                            pivot.IsLocked = false;
                        }
                    });

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs once the page can no longer be returned to; unloads the opened image and clears the
        /// page's references to its view models and item.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                Common.UnLoadImg(img);
                mData = null;
                itm = null;
                DataContext = null;

            }
            catch (Exception)
            {
            }
        

        }

        /// <summary>
        /// While the tag item is shown, Back returns to the first pivot item instead of leaving the
        /// page.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (pivot.SelectedIndex == 1)
            {
                pivot.SelectedIndex = 0;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Loads the user's tags lazily. This happens only when the tag item (index 1) is shown,
        /// the item has an addtag url, MyTags is still empty and no request was made yet. Index -1
        /// occurs while nothing is selected and is ignored.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = pivot.SelectedIndex;
                if (index == -1) return;
                if (index == 1 && itm != null && itm.user != null && itm.user.addtag != null && mData.AddTag.MyTags.Count == 0 && !userTagsRequested)
                {
                    userTagsRequested = true;
                    // Subscribed before the request starts so the reply cannot arrive without a
                    // listener; AddTag_Empty removes itself after the first call.
                    mData.AddTag.Empty += new ThisTagEmpty(AddTag_Empty);
                    mData.AddTag.RequestUserTags(itm.user.addtag);
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Gets true when the item has no tags yet. Removing a new delegate for the same method and
        /// target detaches the one added in pivot_SelectionChanged.
        /// </summary>
        private void AddTag_Empty(bool b)
        {
            mData.AddTag.Empty -= new ThisTagEmpty(AddTag_Empty);
            mData.AddTag.Vier = b;
        }

        private void txtTag_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                SendTag();
            }
        }

        /// <summary>
        /// Tapping one of the user's own tags copies its name into the input so it can be sent for
        /// this item.
        /// </summary>
        private void RadDataBoundListBox_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            if (lbTags.SelectedItem == null)
                return;
            AddTagsData.AddTags data = lbTags.SelectedItem as AddTagsData.AddTags;
            txtTag.Text = data.name;
        }

        private void lbTagsDetial_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            if (lbTagsDetial.SelectedItem == null)
                return;
            ItemAndFootData.ItemData data = lbTagsDetial.SelectedItem as ItemAndFootData.ItemData;
            // Name and url are escaped so characters such as & or = inside them do not split the
            // query string.
            Common.NaviToPage("/Search.xaml?&type=info&clear=one&url=" + Uri.EscapeDataString(data.url) + "&title=" + Uri.EscapeDataString(data.name));
        }

        private void RadDataBoundListBox_ItemTap_2(object sender, ListBoxItemTapEventArgs e)
        {
            RadDataBoundListBox lb = sender as RadDataBoundListBox;
            if (lb.SelectedItem == null)
                return;
            ItemAndFootData.FootData data = lb.SelectedItem as ItemAndFootData.FootData;
            if (data != null && data.url != null)
            {
                // The url is handed over through App state under "url", while the query only
                // carries tag=adc.
                App.Current.Put("url", data.url);
                Common.NaviToPage("/Helper.xaml?tag=adc");
            }
        }

        private void image_ImageOpened_1(object sender, RoutedEventArgs e)
        {
            try
            {
                img = sender as Image;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The single app bar button changes role with the pivot item. On the first item it opens
        /// the tag item if logged in, else shows the login message formatted with the AddTag text.
        /// On the second item it sends the tag.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            try
            {
                switch (pivot.SelectedIndex)
                {
                    case 0:
                        if (App.Current.oAuth.available())
                            pivot.SelectedIndex = 1;
                        else
                        {
                            string s = string.Format(AppResource.LoginUser, AppResource.AddTag);
                            Common.ShowMsg(s);
                        }
                        break;
                    case 1:
                        SendTag();
                        break;
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// Shows the image in DetailPage. If the previous page already is DetailPage it just goes
        /// back. Otherwise it puts a one-element list, index 0 and the item into App state before
        /// navigating.
        /// </summary>
        private void image_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                // ElementAt(0) is the most recent back-stack entry; an empty back stack throws
                // here and the catch leaves the tap without effect.
                string s = (NavigationService.BackStack.ElementAt(0) as JournalEntry).Source.ToString();
                if (s != "/DetailPage.xaml")
                {
                    List<ApiItem> list = new List<ApiItem>();
                    list.Add(itm);
                    App.Current.Put("list", list);
                    App.Current.Put("Index", 0);
                    App.Current.Put("item", itm);
                    Common.NaviToPage("/DetailPage.xaml");
                }
                else
                    NavigationService.GoBack();
            }
            catch (Exception)
            {
            }
        }
    }
    /// <summary>
    /// headData is created first because ItemAndFootData keeps it to set TagTips when no tags come
    /// back.
    /// </summary>
    public class MoreInfo
    {
        public HeadData headData { get; set; }
        public ItemAndFootData Aouth { get; set; }
        public AddTagsData AddTag { get; set; }
        public MoreInfo()
        {
            headData = new HeadData();
            Aouth = new ItemAndFootData(headData);
            AddTag = new AddTagsData();
        }
    }
    /// <summary>
    /// Only TagTips raises change notifications, so number and imgUrl must be set before binding,
    /// which the constructor does. loves is observable, so each count line shows as it is added.
    /// </summary>
    public class HeadData : NotifyBaseClass
    {
        private string _TagTips = AppResource.AboutTag;
        public string TagTips
        {
            get
            {
                return _TagTips;
            }
            set
            {
                _TagTips = value;
                NotifyPropertyChanged("TagTips");
            }
        }
        public string number { get; set; }
        public string imgUrl { get; set; }
        public IList<Loved> loves { get; set; }
        public HeadData()
        {
            loves = new System.Collections.ObjectModel.ObservableCollection<Loved>();
            LoadLovesData(App.Current.Get<ApiItem>("item"));
        }

        /// <summary>
        /// Sets the big image url and adds four count lines of the form label:value, e.g. a
        /// download count of 12 gives "&lt;BarDownload&gt;:12". number gets the PicNumber prefix
        /// only when present and otherwise stays null. Nothing is set when the item or its counts
        /// are null.
        /// </summary>
        public void LoadLovesData(ApiItem item)
        {
            if (item != null && item.counts != null)
            {
                imgUrl = item.image.big;
                if (!string.IsNullOrEmpty(item.number))
                {
                    number = AppResource.PicNumber + item.number;
                }
                this.loves.Add(new Loved { Count = AppResource.BarDownload + ":" + item.counts.down });
                this.loves.Add(new Loved { Count =AppResource.BarLove + ":"+item.counts.loved });
                this.loves.Add(new Loved { Count =AppResource.OauthShare+":"+ item.counts.share });
                this.loves.Add(new Loved { Count = AppResource.Puzzle + ":"+item.counts.puzzle });
            }
        }

    }
    /// <summary>
    /// View model for the first pivot item's tag and link lists; its constructor starts the detail
    /// request whenever an item is in App state.
    /// </summary>
    public class ItemAndFootData
    {
        public IList<ItemData> Item { get; set; }
        public IList<FootData> Foot { get; set; }
        private HeadData hd;
        public ApiItem aItem;
        public ItemAndFootData(HeadData hData)
        {
            hd = hData;
            Item = new System.Collections.ObjectModel.ObservableCollection<ItemData>();
            Foot = new System.Collections.ObjectModel.ObservableCollection<FootData>();
            aItem = App.Current.Get<ApiItem>("item");
            if (aItem != null)
            {
                RequestTags(aItem.detail);
            }
        }
        /// <summary>
        /// Fetches the item's detail JSON and, on the UI thread, adds each tag with a random color
        /// and sets the no-tags tip when none came back. It then flattens clickto so that each url
        /// of each group becomes one FootData. A null or unparsable reply leaves both lists empty
        /// and TagTips at its default.
        /// </summary>
        private void RequestTags(string url)
        {
            HttpHelper.Request(url, (request1, response1, args1) =>
            {
                if (response1 != null)
                {
                    ApiDetail items = JsonTryParse.Parse<ApiDetail>(response1);
                    if (items != null)
                    {
                        // The bound collections are changed only through the UI dispatcher rather
                        // than directly in the HTTP callback.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var item in items.tags.AsEnumerable())
                            {
                                this.Item.Add(new ItemData { name = item.name, url = item.url, color = GetColor() });
                            }
                            if (Item.Count == 0)
                            {
                                hd.TagTips = "暂无标签";
                            }
                            if (aItem.clickto != null)
                            {
                                foreach (var item in aItem.clickto.AsEnumerable())
                                {
                                    foreach (var urlstr in item.urls.AsEnumerable())
                                    {
                                        this.Foot.Add(new FootData { name = urlstr.name, url = urlstr.link, clickto = urlstr.from });
                                    }
                                }
                            }
                        });
                    }

                }
            });
        }
        /// <summary>
        /// One Random per instance, reused for every pick, so picks in quick succession don't share
        /// a time-based seed.
        /// </summary>
        Random random = new Random();
        /// <summary>
        /// Picks one of the 15 listed colors: Next(0, 15) returns 0 to 14, so every entry can come
        /// up, e.g. 3 gives "#60db15".
        /// </summary>
        public string GetColor()
        {

            try
            {
                string[] colors = ("#e6002e #108000 #fd009b #60db15 #0065fd #7c7a00 #076698 #00cccb #009cff #ffa800 #136fb0 #9d0de8 #9d0542 #010858 #ff5c31").Split(' ');
                return colors[random.Next(0, 15)];
            }
            catch (Exception)
            {
                return "#e6002e";
            }
        }
        public class ItemData
        {
            public string color { get; set; }
            public string name { get; set; }
            public string url { get; set; }
        }
        public class FootData
        {
            public string name { get; set; }
            public string url { get; set; }
            public string clickto { get; set; }
        }
    }
    /// <summary>
    /// A DependencyObject so Vier can be a dependency property that bindings observe; Vier defaults
    /// to false. Holds the tags already on this item (ThisTags, random colors) and the user's own
    /// tags (MyTags, grey).
    /// </summary>
    public class AddTagsData : DependencyObject
    {
        public static readonly DependencyProperty VierProperty =
         DependencyProperty.Register("Vier", typeof(bool), typeof(AddTagsData), null);

        /// <summary>
        /// Backing delegate for Empty; the explicit accessors let RequestUserTags invoke it
        /// directly.
        /// </summary>
        ThisTagEmpty et;
        public event ThisTagEmpty Empty
        {
            add
            {
                et += value;
            }
            remove
            {
                et -= value;
            }
        }
        public IList<AddTags> ThisTags { get; set; }
        public IList<AddTags> MyTags { get; set; }
        public ApiItem aItem;
        public bool Vier
        {
            get { return (bool)GetValue(VierProperty); }
            set { SetValue(VierProperty, value); }
        }
        public AddTagsData()
        {
            ThisTags = new System.Collections.ObjectModel.ObservableCollection<AddTags>();
            MyTags = new System.Collections.ObjectModel.ObservableCollection<AddTags>();
        }
        /// <summary>
        /// Parses the reply and, on the UI thread, adds the item's tags to ThisTags and reports
        /// through Empty whether ThisTags is still empty. It then adds the user's tags to MyTags in
        /// grey. A null or unparsable reply adds nothing and never calls Empty, so Vier keeps its
        /// value.
        /// </summary>
        public void RequestUserTags(string url)
        {
            HttpHelper.Request(url, (request1, response1, args1) =>
            {
                if (response1 != null)
                {
                    ApiAddTags items = JsonTryParse.Parse<ApiAddTags>(response1);
                    if (items != null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            try
                            {
                                if (items.image != null)
                                {
                                    foreach (var item in items.image.AsEnumerable())
                                    {
                                        this.ThisTags.Add(new AddTags { name = item.name, color = GetColor() });
                                    }
                                }
                                if (this.ThisTags.Count == 0 && et != null)
                                {
                                    et(true);
                                }
                                else
                                {
                                    et(false);
                                }
                                if (items.user != null)
                                {
                                    foreach (var item in items.user.AsEnumerable())
                                    {
                                        this.MyTags.Add(new AddTags { name = item.name, color = "#FFA9A9A9" });
                                    }
                                }

                            }
                            catch (Exception)
                            {


                            }
                        });
                    }

                }
            });
        }
        Random random = new Random();
        /// <summary>
        /// Same 15-color pick as ItemAndFootData.GetColor, using this instance's own Random.
        /// </summary>
        public string GetColor()
        {

            try
            {
                string[] colors = ("#e6002e #108000 #fd009b #60db15 #0065fd #7c7a00 #076698 #00cccb #009cff #ffa800 #136fb0 #9d0de8 #9d0542 #010858 #ff5c31").Split(' ');
                return colors[random.Next(0, 15)];
            }
            catch (Exception)
            {
                return "#e6002e";
            }
        }
        public class AddTags
        {
            public string color { get; set; }
            public string name { get; set; }
            public string url { get; set; }
        }
    }
}
