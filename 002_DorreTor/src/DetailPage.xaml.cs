/*
 * Shows a swipeable detail view of images taken from a shared list, with paging, download,
 * favorite, share, puzzle, a lock-screen style preview and a timed slideshow. The constructor
 * reads the current item and next-page URL from the App.Current store. After each swipe, the new
 * item is written back, the bar, ads and author panel are refreshed, and RequestNextData is called
 * when fewer than three items remain. Downloads go DowloadImg → CheckIsHasLocal → AddQueueItem or
 * RequestImg, sharing the name, saving and library fields. The slideshow loads images into img1
 * and img2 in turn on a DispatcherTimer, driven by index, stop and isone. OnBackKeyPress closes
 * these modes one per press.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using DorreTor.scroll;
using DorreTor.lang;
using DorreTor.api;
using DorreTor.module;
using UmengSDK;
using DorreTor.oauth;
using DorreTor.data;
using DorreTor.ctrls;
using System.Globalization;
using System.Windows.Threading;
using prirelor;

namespace DorreTor
{
    public partial class DetailPage : PhoneApplicationPage
    {
        #region 成员
        /// <summary>
        /// Bound view model: list feeds slideView, Vier is true while the preview is shown, and Ad
        /// feeds the ad control. It is set to null when the page leaves the journal, which
        /// OnBackKeyPress and CheckItemClick check for.
        /// </summary>
        private SilderImgData Data;
        /// <summary>
        /// 下页数据
        /// </summary>
        public string NextUrl { get; set; }
        /// <summary>
        /// True while a next-page request is in flight, so that RequestNextData never starts a
        /// second request. It is cleared on the UI thread.
        /// </summary>
        private bool Busy;
        /// <summary>
        /// Kept equal to slideView.SelectedItem by the swipe handler and stored under "item" in the
        /// app store.
        /// </summary>
        private ApiItem item;                 //当前选择的Item
        /// <summary>
        /// True while the image text panel is collapsed; gridImageText_Tap flips it each time it
        /// chooses the show or hide storyboard.
        /// </summary>
        bool isLap = true;
        /// <summary>
        /// Set by DowloadImg, then read by CheckIsHasLocal (duplicate check), AddQueueItem (queue
        /// entry) and RequestImg (saved picture name).
        /// </summary>
        string name = string.Empty;           //自己所取的图片名字
        /// <summary>
        /// Set in RequestImg before the image loads and cleared when it fails or finishes; while
        /// true, DowloadImg returns at once.
        /// </summary>
        bool saving;            //是否正在下载，防止重复按下载按钮
        /// <summary>
        /// Created in CheckIsHasLocal and used later by RequestImg's ImageOpened handler to save,
        /// so it must exist before RequestImg runs; disposed in OnRemovedFromJournal.
        /// </summary>
        MediaLibrary library;        //定义一个媒体库来保存 
        #endregion
        #region boom效果
        /// <summary>
        /// Slideshow position in Data.list of the image most recently loaded into img1 or img2; the
        /// transition handlers increment it before loading.
        /// </summary>
        private int index;
        /// <summary>
        /// Chooses which storyboard the next slideshow tick plays: naVis when true, naVis2 when
        /// false, toggled on every tick.
        /// </summary>
        bool isone = true;
        /// <summary>
        /// False only while the slideshow runs. BtnClick clears it; the back key and boomGrid taps
        /// set it, and the timer ends on its next tick.
        /// </summary>
        private bool stop = true;
        /// <summary>
        /// Most recent images (at most three) reported by the two PanAndZoomImage ImageOpened
        /// handlers, kept so their bitmaps can be released when the page leaves the journal.
        /// </summary>
        List<System.Windows.Controls.Image> liImg = new List<System.Windows.Controls.Image>();
        List<System.Windows.Controls.Image> liImg2 = new List<System.Windows.Controls.Image>();
        #endregion

        #region 页面处理
        public DetailPage()
        {
            InitializeComponent();
            Data = new SilderImgData();
            this.DataContext = Data;
            // The item the user opened is handed over through the app store and selected, so the
            // slide view starts on it, not on the first list entry.
            item = App.Current.Get<ApiItem>("item");
            slideView.SelectedItem = item;
            Common.LoaclizedApplicationBar(ApplicationBar);
            Common.ChangeBarImg(ApplicationBar, App.Current.Get<ApiItem>("item"));
            // Each finished swipe updates item, the bar and the paging check; this subscription is
            // removed in OnRemovedFromJournal.
            slideView.SlideAnimationCompleted += new EventHandler(slideView_SlideAnimationCompleted);
            adCtor.AdShowing += new AdControl.AdShowingDelegate(adCtor_AdShowing);
            // URL of the next page of the same list. Empty or whitespace means there are no more
            // pages.
            NextUrl = App.Current.Get<string>("next");
        }

        /// <summary>
        /// 请求下一页数据
        /// </summary>
        public void RequestNextData()
        {
            // Guard against overlapping requests: a swipe and the slideshow tick can both call
            // this while a page is still loading.
            if (Busy)
                return;
            UmengAnalytics.onEvent("107", "请求下页");
            // With no next URL, nothing is requested and Busy stays false.
            if (!string.IsNullOrWhiteSpace(NextUrl))
            {
                Busy = true;
                string url = NextUrl;
                // The callback may run off the UI thread, so changes to the bound list and to Busy
                // are marshalled through the Dispatcher.
                HttpHelper.Request(url, (httpRequest, response, args) =>
                {
                    if (response != null)
                    {
                        var text = response.ToString();
                        var li = JsonTryParse.Parse<ApiList>(text);
                        // On a parse failure only Busy is reset; NextUrl keeps the same value, so
                        // a later call requests the same page again.
                        if (li == null)
                        {
                            base.Dispatcher.BeginInvoke(() => { Busy = false; });
                            return;
                        }
                        base.Dispatcher.BeginInvoke(() =>
                        {
                            foreach (var d in li.data)
                            {
                                Data.list.Add(d);
                            }
                        });
                        // NextUrl is replaced on the callback thread at once, while the items are
                        // still queued, so any next call already uses the new page link.
                        NextUrl = li.link.next;
                    }
                    // Queued after the add, so Busy clears only after the new items are in the
                    // list; with a null response this is the only step, and NextUrl is unchanged.
                    base.Dispatcher.BeginInvoke(() =>
                    {
                        Busy = false;
                    });
                });
            }
        }

        /// <summary>
        /// Called before the ad control shows. When Data.RequestAd(item) succeeds, the control's
        /// AdData is replaced with Data.Ad. Both branches return true.
        /// </summary>
        private bool adCtor_AdShowing(AdControl ad)
        {
            if (Data.RequestAd(item))
            {
                adCtor.AdData.Clear();
                foreach (var a in Data.Ad)
                {
                    adCtor.AdData.Add(a);
                }
                return true;
            }
            return true;
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // New navigation waits one second, then enables the page. A Back navigation finishes
            // any favorite or share the user began before being sent to log in.
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    // One-shot timer: the tick stops it first, so ChangeEnable and the image text
                    // setup run once, a second after the page opens.
                    DispatcherTimer dt = new DispatcherTimer();
                    dt.Interval = TimeSpan.FromMilliseconds(1000);
                    dt.Tick += (s1, e1) =>
                    {
                        dt.Stop();
                        ChangeEnable();
                        if (item.image_text != null)
                        {
                            this.gridImageText.Visibility = Visibility.Visible;
                            this.gridImageText.DataContext = item.image_text;
                        }
                        else
                        {
                            this.gridImageText.Visibility = Visibility.Collapsed;
                        }
                    };
                    dt.Start();
                    break;
                case System.Windows.Navigation.NavigationMode.Back: //从登录或分享界面返回
                    CheckItemClick();
                    // Only when the user is now logged in. oAuth.Choose says which action sent
                    // them to login, and it is reset afterwards so the action does not repeat on a
                    // later return.
                    if (App.Current.oAuth.available())
                    {
                        switch (App.Current.oAuth.Choose)
                        {
                            case ChooseType.LoveLoginBack:              //收藏按钮登录后返回--》收藏
                                App.Current.oAuth.Fav(item, ApplicationBar);
                                App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                                break;
                            case ChooseType.ShareLoginBack:             //分享按钮登录后返回-->分享
                                JsonTryParse.ShareType();
                                App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                                break;
                            default:
                                App.Current.oAuth.Choose = ChooseType.Ignore;
                                break;
                        }
                    }
                    break;
            }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                // Cleanup of both lists depends only on liImg2 having entries. Clearing UriSource
                // and Source on each recorded image releases the decoded bitmaps.
                if (liImg2 != null && liImg2.Count > 0)
                {
                    foreach (var q in liImg)
                    {
                        var b = q.Source as BitmapImage;
                        b.UriSource = null;
                        q.Source = null;
                    }
                    foreach (var q in liImg2)
                    {
                        var b = q.Source as BitmapImage;
                        b.UriSource = null;
                        q.Source = null;
                    }
                    liImg.Clear();
                    liImg2.Clear();
                }
                // Releases the media library opened by CheckIsHasLocal, if a download was started.
                if (library != null)
                {
                    library.Dispose();
                    library = null;
                }
                 spCall.Visibility = Visibility.Collapsed;
                 visGrid.Visibility = Visibility.Collapsed;
                slideView.SlideAnimationCompleted -= slideView_SlideAnimationCompleted;
                // A null Data makes OnBackKeyPress return at once and CheckItemClick skip its ad
                // step. The surrounding catch ends cleanup silently at any step that throws.
                Data = null;
                this.DataContext = null;
            }
            catch
            { }
        }

        /// <summary>
        /// slideView滑动动画完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void slideView_SlideAnimationCompleted(object sender, EventArgs e)
        {
            item = slideView.SelectedItem as ApiItem;
            // Stored back so other pages and Love, which reads "item" from the store, act on the
            // image now on screen.
            App.Current.Put("item", item);
            Common.ChangeBarImg(ApplicationBar, item);
            CheckItemClick();
            // Prefetch: with 20 items, landing on index 17 or later (17 >= 20 - 3) asks for the
            // next page before the end is reached.
            int itemIndex = Data.list.IndexOf(item);
            if (itemIndex >= Data.list.Count - 3)
            {
                RequestNextData();
            }
            // Outside preview mode the bar, ad and author panel are refreshed for the new item; in
            // preview they stay hidden.
            if (Data.Vier == false)
            {
                ChangeEnable();
            }
            // The image text is shown only while the bar is visible and the item has image_text;
            // otherwise it stays collapsed.
            if (ApplicationBar.IsVisible)
            {
                if (item.image_text != null)
                {
                    this.gridImageText.Visibility = Visibility.Visible;
                    this.gridImageText.DataContext = item.image_text;
                }
                else
                {
                    this.gridImageText.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                this.gridImageText.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        //图片描述
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries an I_Text.Urls; its link is passed through the "url" store
            // key to the Helper page, opened with tag=detial.
            I_Text.Urls tag = (sender as Button).Tag as I_Text.Urls;
            if (tag != null)
            {
                App.Current.Put("url", tag.link);
                Common.NaviToPage("/Helper.xaml?tag=detial");
            }
        }

        private void gridImageText_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isLap)
            {
                isLap = false;
                this.gridImgTextShow.Begin();
                // Every item in the list is changed, not just the current one, so each slide keeps
                // the same expanded state. height2 "0" marks collapsed and "auto" expanded, and
                // only items in the opposite state are rewritten.
                foreach (var q in Data.list.Where(a => a.image_text != null && a.image_text.height2 == "0"))
                {
                    q.image_text.height1 = "auto";
                    q.image_text.height2 = "auto";
                }
            }else{
                isLap = true;
                this.gridImgTextHide.Begin();
                foreach (var q in Data.list.Where(a => a.image_text != null && a.image_text.height2 == "auto"))
                {
                    // Collapsing gives height1 back a fixed "70" and height2 "0", the values the
                    // expand branch looks for.
                    q.image_text.height1 = "70";
                    q.image_text.height2 = "0";
                }
            }
        }

        private void ChangeEnable()
        {
            try
            {
                // Items that are not enterable get no bar and no ad. Enterable ones get the bar
                // back unless preview mode is active, then the ad and contact panel.
                if (!item.enterable)
                {
                    adCtor.AdHide();
                    ApplicationBar.IsVisible = false;
                }
                else
                {
                    if (ApplicationBar.IsVisible == false && Data.Vier == false)
                    {
                        ApplicationBar.IsVisible = true;
                    }
                    CheckItemClick();
                }
                // The author panel needs author, face and name. Its four counters are always added
                // in the same order: loved, down, share, puzzle.
                if (item.author != null && item.author.face != null && item.author.name != null)
                {
                    ApiDetialUser apidt = new ApiDetialUser();
                    apidt.name = item.author.name;
                    apidt.face = item.author.face;
                    apidt.is_vip = item.author.is_vip;
                    apidt.lovedList.Add(new Loved() { Count = item.counts.loved, Title = "收藏：" });
                    apidt.lovedList.Add(new Loved() { Count = item.counts.down, Title = "下载：" });
                    apidt.lovedList.Add(new Loved() { Count = item.counts.share, Title = "分享：" });
                    apidt.lovedList.Add(new Loved() { Count = item.counts.puzzle, Title = "拼图：" });

                    this.ttGrid.DataContext = apidt;
                    ttPB.Begin();
                }
                else
                {
                    // With no author, the panel is hidden by stopping ttPB and playing ttPB2, but
                    // only if ttPB is running, so an already hidden panel is not animated again.
                    if (ttPB.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                    {
                        ttPB.Stop();
                        ttPB2.Begin();
                    }
                }
            }
            catch
            { }
        }

        private void CheckItemClick()
        {
            if (Data != null)
            {
                // The ad is hidden (true) in preview mode or when the bar is hidden, and reset
                // otherwise; ChangeAdTro decides what each means for this item.
                if (Data.Vier || ApplicationBar.IsVisible == false)
                {
                    ChangeAdTro(true);
                }
                else
                {
                    ChangeAdTro(false);
                }

            }
            try
            {
                // The contact strip is collapsed first and shown again only if the current item
                // has a contact, so the previous item's contact does not stay on screen.
                if (spCall.Visibility == System.Windows.Visibility.Visible)
                {
                    spCall.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (item != null && item.contact != null)
                {
                    spCall.DataContext = item.contact;
                    spCall.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch { }
        }


        /// <summary>
        /// 下载或者收藏按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            try
            {
                ApplicationBarIconButton btn = sender as ApplicationBarIconButton;
                // Buttons are told apart by their localized Text, so changing a resource string
                // changes which branch a button reaches.
                if (btn.Text == AppResource.BarView)
                {
                    this.gridImageText.Visibility = Visibility.Collapsed;
                    ChangeAdTro(true);
                    ViewImg();
                }
                else if (btn.Text == AppResource.MainEtc)
                {//更多详细
                    Common.NaviToPage("/MoreDetailInfo.xaml");
                }
                else if (btn.Text.Equals(AppResource.BarLove) || btn.Text.Equals(AppResource.Cancel))
                {//收藏图片
                    UmengAnalytics.onEvent("116", "浏览页中收藏");
                    Love();
                }
                else if (btn.Text.Equals(AppResource.BarDownload))
                {
                    // The busy indicator started here is stopped by the download path, whether it
                    // ends by queueing, cancelling, failing or saving.
                    radBusy.Content = AppResource.DetailDownloading;
                    this.radBusy.IsRunning = true;
                    DowloadImg();
                }
            }
            catch { }
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                var menu = sender as ApplicationBarMenuItem;
                if (menu.Text.Equals(AppResource.MenuShare))
                {
                    UmengAnalytics.onEvent("117", "分享");
                    this.Share();
                }
                else if (menu.Text.Equals(AppResource.Puzzle))
                {
                    PlayerGame();
                }
                else if (menu.Text.Equals(AppResource.DetailUploadToSkydrive))
                {
                    HelperOperate.UploadSkydrive();
                }
                else if (menu.Text.Equals(AppResource.BarHome))
                {
                    Common.GoHome(NavigationService);
                }
                else if (!menu.Text.Equals(AppResource.FilterDiy))
                {
                    ChangeState();
                }
            }
            catch
            { }
        }


        private void ChangeState()
        {
            // The stored slideshow interval in seconds; a stored 0 or a missing value becomes 3.
            // BtnClick later reads slid.Value as the timer interval.
            if (SettingHelper.GetValueOrDefault<double>("value", 0) == 0)
            {
                this.slid.Value = 3;
            }
            else
            {
                this.slid.Value = SettingHelper.GetValueOrDefault<double>("value", 0);
            }
            // The bar is hidden while the settings panel is open; the back key shows it again when
            // it closes the panel.
            ApplicationBar.IsVisible = false;
            this.gColled.Visibility = Visibility.Visible;
            this.sb_x.Begin();
        }

        //分享图片
        private void Share()
        {
            // Not logged in: Choose is set so that OnNavigatedTo, on the way back from login,
            // calls ShareType without the user asking again.
            if (!App.Current.oAuth.available())
            {//未登录
                App.Current.oAuth.Choose = ChooseType.ShareLoginBack;
                Common.NaviToPage("/WebBrowserLogin.xaml?tag=login");
            }
            else
                JsonTryParse.ShareType();
        }

        //拼图
        private void PlayerGame()
        {
            UmengAnalytics.onEvent("115", "拼图游戏");
            try
            {
                // The original full-size image is loaded on its own. Only when it has opened is it
                // put under "img" and the Puzzle page opened.
                BitmapImage img = new BitmapImage() { UriSource = new Uri(item.image.original, UriKind.Absolute), CreateOptions = BitmapCreateOptions.BackgroundCreation };
                img.ImageOpened += new EventHandler<RoutedEventArgs>((s1, e1) =>
                {
                    try
                    {
                        App.Current.Put("img", s1 as BitmapImage);
                        Common.NaviToPage("/Puzzle.xaml");
                    }
                    catch { }
                });
            }
            catch { }
        }

        /// <summary>
        /// 显示广告
        /// </summary>
        /// <param name="b"></param>
        private void ChangeAdTro(bool b)
        {
            // Items with clickto entries follow the argument: true hides the ad and false resets
            // it. For other items the ad is hidden whenever it IsNormal, whatever the argument.
            if (item.clickto != null && item.clickto != null && item.clickto.Count > 0)
            {
                if (b)
                {
                    adCtor.AdHide();
                }
                else
                {
                    adCtor.AdReset();
                }
                return;
            }
            if (adCtor.IsNormal)
            {
                adCtor.AdHide();
            }
        }
        #region 下载图片
        /// <summary>
        /// 下载图片
        /// </summary>
        private void DowloadImg()
        {
            // A second press while a direct download is running is ignored.
            if (saving)
                return;
            //先判断设备中有没有同名图片
            try
            {
                // The file name is the item number plus ".jpg" (number "123" → "123.jpg"); with no
                // number, the hash code of the original URL is used instead.
                if (string.IsNullOrEmpty(item.number))
                    name = item.image.original.GetHashCode().ToString() + ".jpg";
                else
                    name = item.number + ".jpg";
                CheckIsHasLocal();
            }
            catch (Exception)
            {
                radBusy.IsRunning = false;
                saving = false;
                Common.ShowSaveMessage(false);
            }
        }

        /// <summary>
        /// 判断本地是否有图片
        /// </summary>
        private void CheckIsHasLocal()
        {
            // The library is kept in the field so RequestImg's handler can save into it later.
            library = new MediaLibrary();
            // A duplicate means a saved picture with exactly the same name.
            var savedPicture = library.SavedPictures.FirstOrDefault(a => a.Name == name);
            if (savedPicture != null)
            {
                try
                {
                    Microsoft.Phone.Controls.CustomMessageBox msg = new CustomMessageBox();
                    msg.LeftButtonContent = AppResource.Continue;
                    msg.RightButtonContent = AppResource.Cancel;
                    // Continue downloads again, through the queue for logged-in VIP users or
                    // directly for others; the other button clears the busy state and stops.
                    msg.Dismissed += (s1, e1) =>
                    {
                        if (e1.Result == CustomMessageBoxResult.LeftButton)
                        {
                            if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                            {
                                AddQueueItem();
                            }
                            else
                            {
                                RequestImg();
                            }
                        }
                        else
                        {
                            saving = false;
                            radBusy.Content = AppResource.AppWaiting;
                            radBusy.IsRunning = false;
                            return;
                        }
                    };
                    BitmapImage bb = new BitmapImage();
                    bb.SetSource(savedPicture.GetThumbnail());
                    ShowHasImg sh = new ShowHasImg();
                    sh.img.Source = bb;
                    msg.Content = sh;
                    msg.Show();
                }
                catch
                {
                    // If the confirmation dialog cannot be built, for example because the
                    // thumbnail fails to load, the download goes ahead without asking.
                    if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                    {
                        AddQueueItem();
                    }
                    else
                    {
                        this.RequestImg();
                    }
                }
                return;
            }
            // With no duplicate, logged-in VIP users always go through the background queue and
            // everyone else downloads directly.
            if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
            {
                AddQueueItem();
                return;
            }
            this.RequestImg();
        }

        /// <summary>
        /// 加入下载队列
        /// </summary>
        private void AddQueueItem()
        {
            Common.ShowMsg("已加入下载队列");
            // The queue entry carries the name, the original and small URLs and the dlview URL.
            // The page's busy state is cleared at once, because the queue does the download.
            DownloadQueue.AddItems(new BackDowload() { name = name, original = item.image.original, dlview = item.dlview, small = item.image.small, isPause = false });
            saving = false;
            radBusy.Content = AppResource.AppWaiting;
            radBusy.IsRunning = false;
        }

        /// <summary>
        /// 下载此壁纸
        /// </summary>
        private void RequestImg()
        {
            // Set before loading starts, so DowloadImg rejects repeated presses until one of the
            // handlers clears it.
            saving = true;
            BitmapImage b = new BitmapImage(new Uri(item.image.original, UriKind.Absolute));
            // BackgroundCreation lets the bitmap load without being shown; the save happens in
            // ImageOpened and failure is handled in ImageFailed.
            b.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            b.ImageFailed += (s1, e1) =>
            {
                Common.ShowSaveMessage(false);
                saving = false;
                radBusy.IsRunning = false;
            };
            b.ImageOpened += (s1, e1) =>
            {
                try
                {
                    try
                    {
                        BitmapImage bitmap = s1 as BitmapImage;
                        WriteableBitmap wb = new WriteableBitmap(bitmap);
                        using (var m = new MemoryStream())
                        {
                            // The decoded image is written as JPEG at its own pixel size and
                            // quality 100. The stream is rewound so SavePicture reads it from the
                            // start.
                            wb.SaveJpeg(m, wb.PixelWidth, wb.PixelHeight, 0, 100);
                            m.Seek(0, SeekOrigin.Begin);
                            library.SavePicture(name, m);
                        }

                        Common.ShowSaveMessage(true);
                        // The dlview URL is requested once after a successful save; the empty
                        // callback ignores the result.
                        HttpHelper.Request(item.dlview, (request, response, obj) => { });
                        // DoFirst starts true and is set false after the first successful save.
                        if (SettingHelper.GetValueOrDefault<bool>("DoFirst", true))
                        {
                            radBusy.IsRunning = false;
                            SettingHelper.AddOrUpdateValue<bool>("DoFirst", false);
                        }
                    }
                    catch
                    {
                        Common.ShowSaveMessage(false);
                    }
                }
                finally
                {
                    // Runs whether the save worked or not, so another download can start.
                    saving = false;
                    radBusy.IsRunning = false;
                }
            };
            // The analytics event is logged when the request starts, before its outcome is known.
            UmengAnalytics.onEvent("107", "下载");
        }
        #endregion
        //收藏
        private void Love()
        {
            if (!App.Current.oAuth.available())
            {
                // The same return-after-login route as Share: OnNavigatedTo calls Fav once login
                // succeeds.
                App.Current.oAuth.Choose = ChooseType.LoveLoginBack;    //登陆后返回收藏
                Common.ShowLoginTips(AppResource.BarLove, ApplicationBar);
            }
            else
            {
                // The favorite goes to the item stored under "item", which the swipe handler keeps
                // equal to the visible slide.
                App.Current.oAuth.Fav(App.Current.Get<ApiItem>("item"), ApplicationBar);
            }
        }

        #region 预览按钮的动作
        private void ViewImg()
        {
            UmengAnalytics.onEvent("107", "锁屏预览");
            // The author panel is hidden before the preview overlay starts.
            if (ttPB.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
            {
                ttPB.Stop();
                ttPB2.Begin();
            }
            // Vier marks preview mode; the slide tap and the back key check it to leave preview.
            Data.Vier = true;
            sb1.Begin();
            try
            {
                // UI culture names without "zh-" get the English overlay (canvasE), all others the
                // Chinese one (canvas).
                if (CultureInfo.CurrentUICulture.Name.ToLower().IndexOf("zh-") == -1)
                {
                    this.canvasE.Visibility = System.Windows.Visibility.Visible;
                    txtWeekE.Text = DateTime.Now.DayOfWeek.ToString();
                    var e = DateTime.Now.Day;
                    string sdd = e.ToString();
                    // The day is padded to two digits (5 → "05") and follows the month name
                    // returned by MyStatic.GetMouth.
                    txtDateE.Text = MyStatic.GetMouth(System.Convert.ToInt32(DateTime.Now.Month.ToString())) + " " + (sdd.Length == 1 ? "0" + sdd.ToString() : sdd.ToString());
                    // Only the part of the short time before the first space is kept, so "10:58
                    // AM" shows as "10:58".
                    txtTimeE.Text = DateTime.Now.ToShortTimeString().Split(new char[] { ' ' })[0]; ;
                }
                else
                {
                    this.canvas.Visibility = System.Windows.Visibility.Visible;
                    // Day names come from the UI culture, indexed by DayOfWeek, where Sunday is 0.
                    txtWeek.Text = System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[System.Convert.ToInt32(DateTime.Now.DayOfWeek)];
                    txtDate.Text = DorreTor.data.Convert.Instance.ConvertMethod(DateTime.Now.ToShortDateString()).Substring(5);
                    string[] ts = DateTime.Now.ToShortTimeString().Split(new char[] { ' ' });
                    // If the short time has a space, the part after the first space is shown;
                    // otherwise the whole string is shown.
                    if (ts.Length == 1)
                        txtTime.Text = ts[0];
                    else
                        txtTime.Text = ts[1];
                }
            }
            catch
            {
                // If any date formatting throws, fixed sample texts fill the overlay so it is
                // never blank.
                txtWeek.Text = "星期一";
                txtDate.Text = "八月十六日";
                txtTimeE.Text = "10:11";
                txtWeekE.Text = "Wednesday";
                txtDateE.Text = "August 15";
                txtTimeE.Text = "10:58";
            }
            // The bar is toggled here. Coming from a bar button, it is visible, so this hides it
            // for the preview.
            ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
        }
        #endregion

        #region 页面处理函数
        /// <summary>
        /// Each press closes one layer and cancels the navigation, checked in this order: preview,
        /// expanded ad, settings panel, running slideshow. Last comes the LodingImg redirect.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // Data is null after the page left the journal; then the default back behavior
            // applies.
            if (Data == null)
                return;
            if (Data.Vier)
            {
                Data.Vier = false;
                ApplicationBar.IsVisible = true;
                e.Cancel = true;
                if (item.author != null && item.author.face != null && item.author.name != null)
                {
                    ttPB.Begin();
                }
                this.gridImageText.Visibility = Visibility.Visible;
                return;
            }
            if (adCtor.IsShow)
            {
                adCtor.AdReset2();
                e.Cancel = true;
                return;
            }
            // The settings panel is closed with its storyboard and the bar is shown again.
            if (this.gColled.Visibility == Visibility.Visible)
            {
                sb2_x.Begin();
                e.Cancel = true;
                ApplicationBar.IsVisible = true;
                return;
            }
            if (!stop)
            {
                stop = true;
                ApplicationBar.IsVisible = true;
                // Stepping back selects the last image shown. Example: starting at 4, img1 gets 4
                // and img2 gets 5. After the first transition index is 6 and 6 is loaded into
                // img1, so stopping selects 5. Below 0 it wraps to the last item.
                index--;
                if (index < 0)
                    index = Data.list.Count - 1;
                slideView.SelectedItem = Data.list[index];
                // The slide view comes back 800 ms later, after the selection has moved, and the
                // slideshow grid is hidden at the same time.
                DispatcherTimer er = new DispatcherTimer();
                er.Interval = TimeSpan.FromMilliseconds(800);
                er.Tick += (s1, e1) =>
                {
                    er.Stop();
                    this.slideView.Visibility = Visibility.Visible;
                    this.adCtor.Visibility = Visibility.Visible;
                    boomGrid.Visibility = Visibility.Collapsed;
                };
                er.Start();
                e.Cancel = true;
                return;
            }
            // When LodingImg is set, this page's back entry is removed and the main page opened in
            // place of a normal back step; the flag is cleared so this happens once.
            if (App.Current.LodingImg)
            {
                App.Current.LodingImg = false;
                NavigationService.RemoveBackEntry();
                Common.NaviToPage("/MainPage.xaml");
                e.Cancel = true;
            }
        }
        #endregion

        private void boomGrid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping the slideshow stops it the same way the back key does: it steps index back
            // one, selects that item and restores the slide view after 800 ms.
            if (!stop)
            {
                stop = true;
                ApplicationBar.IsVisible = true;
                index--;
                if (index < 0)
                    index = Data.list.Count - 1;
                slideView.SelectedItem = Data.list[index];
                DispatcherTimer er = new DispatcherTimer();
                er.Interval = TimeSpan.FromMilliseconds(800);
                er.Tick += (s1, e1) =>
                {
                    er.Stop();
                    this.slideView.Visibility = Visibility.Visible;
                    this.adCtor.Visibility = Visibility.Visible;
                    boomGrid.Visibility = Visibility.Collapsed;
                };
                er.Start();
            }
        }

        private void slideView_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Taps on items that are not enterable do nothing, so preview and bar cannot be
            // toggled for them.
            if (!item.enterable)
                return;
            // In preview, a tap leaves it, toggles the bar, restores the ad and author panel, and
            // shows the image text if the item has one.
            if (Data.Vier)
            {
                Data.Vier = false;
                ChangeAdTro(false);
                if (this.ApplicationBar != null)
                {
                    this.ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
                }
                if (item.author != null && item.author.face != null && item.author.name != null)
                {
                    ttPB.Begin();
                }
                if (item.image_text != null)
                {
                    this.gridImageText.Visibility = Visibility.Visible;
                    return;
                }
            }
            else
            {
                if (this.ApplicationBar != null)
                {
                    // Outside preview, a tap toggles the bar. Hiding it also hides the contact
                    // strip, ad, author panel and image text; showing it restores them.
                    Data.Vier = true;
                    this.ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
                    if (!ApplicationBar.IsVisible)
                    {
                        this.spCall.Visibility = Visibility.Collapsed;
                        adCtor.AdHide();
                        if (ttPB.GetCurrentState() == System.Windows.Media.Animation.ClockState.Active)
                        {
                            ttPB.Stop();
                            ttPB2.Begin();
                        }
                        this.gridImageText.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (item.image_text != null)
                        {
                            this.gridImageText.Visibility = Visibility.Visible;
                        }
                        ChangeAdTro(false);
                        if (item.author != null && item.author.face != null && item.author.name != null)
                        {
                            ttPB.Begin();
                        }
                    }
                }
            }
        }

        private void ChangeAppplicationBar()
        {
            // Toggles the bar and resets the ad when the bar becomes visible.
            this.ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
            if (ApplicationBar.IsVisible)
            {
                ChangeAdTro(false);
            }
        }

        private void sb2_Completed_1(object sender, EventArgs e)
        {
            // Collapses the settings panel once the storyboard wired to this handler has finished.
            this.gColled.Visibility = Visibility.Collapsed;
        }

        private void naVis_Completed(object sender, EventArgs e)
        {
            try
            {
                // Detached at once, because each slideshow tick attaches it again before the next
                // run. Otherwise handlers would pile up and index would advance several times per
                // transition.
                naVis.Completed -= naVis_Completed;
                if (img1.Source != null)
                {
                    // The old bitmap's UriSource is cleared before the new one is set, to release
                    // its memory.
                    var b = img1.Source as BitmapImage;
                    b.UriSource = null;
                    img1.Source = null;
                }
                // Advances and loads the next image into img1. At the end of a looping show the
                // tick set index to -1, so this loads item 0; an index past the end throws and is
                // swallowed.
                index++;
                img1.Source = new BitmapImage(new Uri(Data.list[index].image.big, UriKind.Absolute));
            }
            catch { }
        }

        private void naVis2_Completed(object sender, EventArgs e)
        {
            try
            {
                // Same as naVis_Completed for img2 and naVis2: detach, release the old bitmap,
                // then advance index and load.
                naVis2.Completed -= naVis2_Completed;
                if (img2.Source != null)
                {
                    var b = img2.Source as BitmapImage;
                    b.UriSource = null;
                    img2.Source = null;
                }
                index++;
                img2.Source = new BitmapImage(new Uri(Data.list[index].image.big, UriKind.Absolute));
            }
            catch { }
        }

        private void BtnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // A slideshow needs at least two images.
                if (Data.list.Count == 1)
                {
                    Common.ShowMsg("一张图片不能进行幻灯播放");
                    return;
                }
                stop = false;
                this.adCtor.Visibility = Visibility.Collapsed;
                this.slideView.Visibility = Visibility.Collapsed;
                ApplicationBar.IsVisible = false;
                sb2_x.Begin();
                this.boomGrid.Visibility = Visibility.Visible;
                // img1 gets the current image and img2 the next one. If the current image is last,
                // img2 wraps to item 0.
                index = Data.list.IndexOf(item);
                img1.Source = new BitmapImage(new Uri(Data.list[index].image.big, UriKind.Absolute));
                index++;
                if (index == Data.list.Count)
                {
                    index = 0;
                    img2.Source = new BitmapImage(new Uri(Data.list[index].image.big, UriKind.Absolute));
                }
                else
                {
                    img2.Source = new BitmapImage(new Uri(Data.list[index].image.big, UriKind.Absolute));
                }
                // The screen is kept from locking while the slideshow runs; each path that ends
                // the timer turns idle detection back on.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
                DispatcherTimer tims = new DispatcherTimer();
                // The interval is the slider value in seconds, taken once at start, so later
                // slider changes do not affect a running show.
                tims.Interval = TimeSpan.FromSeconds(slid.Value);
                tims.Tick += (s1, e1) =>
                {
                    // stop is checked on each tick, so a stop from the back key or a tap takes
                    // effect on the next tick at the latest.
                    if (stop)
                    {
                        tims.Stop();
                        PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                        ApplicationBar.IsVisible = true;
                        return;
                    }
                    // At the last item the IsSch setting decides: loop by setting index to -1, or
                    // end the show and show the bar again.
                    if (index == Data.list.Count - 1)
                    {
                        //循环
                        if (SettingHelper.GetValueOrDefault<bool>("IsSch", false))
                        {
                            index = -1;
                        }
                        else
                        {
                            tims.Stop();
                            PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                            ApplicationBar.IsVisible = true;
                            return;
                        }
                    }
                    else if (index == Data.list.Count - 3)
                    {
                        RequestNextData();
                    }
                    // Storyboards alternate, and the matching completion handler is attached right
                    // after each one starts.
                    if (isone)
                    {
                        naVis.Begin();
                        naVis.Completed += naVis_Completed;
                        isone = false;
                    }
                    else
                    {
                        naVis2.Begin();
                        naVis2.Completed += naVis2_Completed;
                        isone = true;
                    }
                };
                tims.Start();
            }
            catch { }
        }

        private void PanAndZoomImage_ImageOpened_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Keeps at most the three most recent images, dropping the oldest first, for
                // release in OnRemovedFromJournal.
                if (liImg2.Count == 3)
                {
                    liImg2.RemoveAt(0);
                }
                liImg2.Add(sender as System.Windows.Controls.Image);
            }
            catch
            {
            }
        }

        private void PanAndZoomImage_ImageOpened_2(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same three-image window as the handler above, but for liImg.
                if (liImg.Count == 3)
                {
                    liImg.RemoveAt(0);
                }
                liImg.Add(sender as System.Windows.Controls.Image);
            }
            catch
            {
            }
        }

        private void img1_Unloaded_1(object sender, RoutedEventArgs e)
        {
            // Releases an image as soon as it unloads, through Common.UnLoadImg.
            Common.UnLoadImg(sender);
        }

        private void spCall_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ApiContact data = this.spCall.DataContext as ApiContact;
            if (data != null)
            {
                // A phone number wins over a link. With a link, the URL goes to the Helper page
                // under "url", opened with tag=wel, after the analyze URL is requested.
                if (!string.IsNullOrEmpty(data.phone))
                {
                    PhoneCallTask task = new PhoneCallTask();
                    task.PhoneNumber = data.phone;
                    task.Show();
                }
                else if (!string.IsNullOrEmpty(data.link))
                {
                    App.Current.Put("url", data.link);
                    //计数--点击
                    HttpHelper.Request(data.analyze, (request, response, args) =>
                    {

                    });
                    Common.NaviToPage("/Helper.xaml?tag=wel");
                }
            }
        }

        private void ttGrid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Passes the author's info link under "aoutu_url" and opens AouthPage. It reads
            // item.author directly, so it assumes the author panel is only tappable when an author
            // exists.
            App.Current.Put("aoutu_url",item.author.info);
            Common.NaviToPage("/AouthPage.xaml");
        }
    }
}
