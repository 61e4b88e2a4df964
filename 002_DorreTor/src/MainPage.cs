/*
 * Drives the app's main pivot page, which shows recommended images, categories, community shares,
 * the user area, recommended apps and extra items. The constructor binds a MainData instance as
 * the DataContext and subscribes to its urlEmpty callback. OnNavigatedTo starts the first home
 * request on a timer and hooks mData_comput, which then checks messages, tiles and versions once.
 * Each pivot item asks MainData for its data only the first time it is shown. The application bar
 * is rebuilt by InitAppBar whenever login state or overlays change, and its handlers dispatch on
 * the item's Text. Back-key handling closes overlays in a fixed priority order before the app may
 * exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using DorreTor.oauth;
using Coding4Fun.Toolkit.Controls;
using DorreTor.ctrls;
using System.ComponentModel;
using System.Windows.Threading;
using DorreTor.data;
using DorreTor.module;
using System.IO.IsolatedStorage;
using DorreTor.scroll;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using DorreTor.api;
using Telerik.Windows.Controls;
using System.IO;
using System.Windows.Resources;
using Coding4Fun.Toolkit.Controls.Common;
using DorreTor.lang;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls.Primitives;
using UmengSDK;
using System.Windows.Media.Effects;

namespace DorreTor
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            // Builds the XAML tree first, so the list and pivot fields exist before any MainData
            // callback touches them.
            InitializeComponent();
            //初始化数据层
            this.mData = new MainData();
            // Every binding on the page resolves against this MainData instance, so the page and
            // its lists share the same collections (Recommend1, Categories, UserShare and so on).
            this.DataContext = this.mData;
            //绑定数据层接口方法
            //元数据请求返回
            this.mData.urlEmpty += new DorreTor.data.MainData.UrlEmpty(this.mData_urlEmpty);

            //非正式服,去掉上传按钮
            if (!App.Current.ApiRoot.filter)
            {
                this.ApplicationBar.Buttons.RemoveAt(0);
            }

            // 初始化工具条
            this.InitAppBar();
        }
        //初始化工具条
        private void InitAppBar()
        {
            try
            {
                // A fresh bar is created on every call rather than edited, so each rebuild
                // reflects the current filter flag and login state with no duplicated items.
                this.ApplicationBar = new ApplicationBar();
                this.ApplicationBar.Opacity = 0.75;
                // Wires the handler that raises opacity to 1 while the menu is open and drops it
                // to 0.5 when closed; 0.75 is only the value until the first state change.
                this.ApplicationBar.StateChanged += this.ApplicationBar_StateChanged;


                // The search icon button is added only when the API root's filter flag is set, so
                // with the flag off the bar has no icon buttons at all.
                if (App.Current.ApiRoot.filter)
                {
                    var gosearch = new ApplicationBarIconButton(new System.Uri("/icon/search.png", UriKind.Relative));
                    gosearch.Click += this.ApplicationBarIconButton_Click;
                    gosearch.Text = AppResource.BarSearch;
                    this.ApplicationBar.Buttons.Add(gosearch);
                }

                // Menu contents depend on login: a logged-in user gets bind, logout and settings,
                // and a guest gets login, register and settings. The go-to-top item is appended in
                // both cases.
                if (App.Current.oAuth.available())
                {
                    var change = new ApplicationBarMenuItem(AppResource.OauthSet);
                    // All menu items share ApplicationBarMenuItem_Click, which tells them apart by
                    // their Text, so these resource strings must stay distinct.
                    change.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(change);


                    var exit = new ApplicationBarMenuItem(AppResource.OauthExit);
                    exit.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(exit);

                    var Set = new ApplicationBarMenuItem(AppResource.MainEtcSettings);
                    Set.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(Set);
                }
                else
                {
                    var goLogin = new ApplicationBarMenuItem(AppResource.MainEtcLogin);
                    goLogin.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(goLogin);

                    // The register item has no branch of its own in ApplicationBarMenuItem_Click;
                    // it falls through to Exit, which for a guest navigates to the registration
                    // page.
                    var registerItem = new ApplicationBarMenuItem(AppResource.MainEtcRegist);
                    registerItem.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(registerItem);


                    var Set = new ApplicationBarMenuItem(AppResource.MainEtcSettings);
                    Set.Click += this.ApplicationBarMenuItem_Click;
                    this.ApplicationBar.MenuItems.Add(Set);
                }

                var gotop = new ApplicationBarMenuItem(AppResource.GoTop);
                gotop.Click += this.ApplicationBarMenuItem_Click;
                this.ApplicationBar.MenuItems.Add(gotop);

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Page data layer, created in the constructor and used as DataContext; it is never
        /// replaced, so handlers may rely on it being non-null.
        /// </summary>
        private MainData mData;
        /// <summary>
        /// Login header shown in the user list when the user is not logged in.
        /// </summary>
        private LoginControl lc;
        /// <summary>
        /// Header for a logged-in user; ExitMethod sets it to null, and BackChange recreates it
        /// after a login through the exit flow.
        /// </summary>
        private UserTrueControl uc;
        /// <summary>
        /// One-shot guard for adSp_Loaded so the VIP ad removal runs at most once per page
        /// instance.
        /// </summary>
        private bool b;

        //需要响应的链接为空
        private void mData_urlEmpty(int tag)
        {
            try
            {
                // The tag is chosen by MainData. -1 means the home data came back empty, 0, 1 and
                // 4 belong to pivot lists, and 10 asks for the banner ad.
                switch (tag)
                {
                    case -1://首页数据为空
                        // A one-second delay before showing the full-screen image; the timer stops
                        // itself on the first tick, so it runs once.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = TimeSpan.FromMilliseconds(1000);
                        timer.Tick += (s1, e1) =>
                        {
                            timer.Stop();
                            // Only shows the overlay if an ApiItem was stored under "item" in the
                            // app-wide store; otherwise nothing happens.
                            var item = App.Current.Get<ApiItem>("item");
                            if (item != null)
                            {
                                // Closes any open shared popup first, so the overlay and the popup
                                // are never both open.
                                if (Common.popup != null)
                                {
                                    Common.popup.IsOpen = false;
                                    Common.popup = null;
                                }
                                var m = new ImageMain();
                                // Waits until the image has actually loaded before starting the
                                // intro storyboard and swapping in the image page's own
                                // application bar.
                                m.img.ImageOpened += (s2, e2) =>
                                {
                                    this.Dispatcher.BeginInvoke(() =>
                                    {
                                        m.sb.Begin();
                                        this.ApplicationBar = HelperOperate.ImageMainBar();
                                    });
                                };
                                // Tapping the overlay restores the normal bar and removes the
                                // overlay, which is assumed to be the last child of LayoutRoot.
                                m.tap += () =>
                                {
                                    this.InitAppBar();
                                    LayoutRoot.Children.Remove(LayoutRoot.Children.Last());
                                };
                                // Added as the last child so OnNavigatedTo and OnBackKeyPress can
                                // detect it with LayoutRoot.Children.Last().
                                this.LayoutRoot.Children.Add(m);
                            }
                        };
                        timer.Start();
                        break;
                    case 0://发现
                        // Switches the recommend list to on-demand automatic virtualization, so
                        // scrolling near the end raises DataRequested and
                        // lbRecommend_DataRequested_1 loads the next page.
                        this.lbRecommend.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.OnDemandAutomatic;
                        break;
                    case 1://社区
                        this.lbShare.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.OnDemandAutomatic;
                        // Same paging mode for the community list, plus a text template shown when
                        // the list has no items.
                        this.lbShare.EmptyContentTemplate = Common.GetTemplate("没有数据");
                        break;
                    case 4: //应用
                        // The app list's empty-content template comes from the grd element's
                        // resources, keyed "template".
                        this.appList.EmptyContentTemplate = this.grd.Resources["template"] as DataTemplate;
                        break;
                    case 10:

                        try
                        {
                            // Logged-in VIP users get no banner; the early return also skips the
                            // break, which is harmless inside the switch.
                            if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                            {
                                return;
                            }
                            var advContorl = new ElviRix.Advertising.AdControl
                            {
                                IsBackgroundTransparent = true,
                                AdUnitId = "YOUR_AD_UNIT_ID",
                                ApplicationId = "YOUR_APPLICATION_ID",
                                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                                Type = ElviRix.Advertising.AdType.Banner,
                                Margin = new System.Windows.Thickness(0, 5, 0, 0)
                            };
                            // Inserted at index 1 of advSp, so whatever sits at index 0 stays
                            // above the banner.
                            this.advSp.Children.Insert(1, advContorl);
                        }
                        catch
                        {

                        }
                        break;

                }
            }
            catch (Exception ex)
            {

            }
        }

        //显示工具条
        private void ApplicationVis()
        {
            // Only makes the bar visible; it never hides it, and it does nothing when there is no
            // bar.
            if (this.ApplicationBar != null && !this.ApplicationBar.IsVisible)
            {
                this.ApplicationBar.IsVisible = !this.ApplicationBar.IsVisible;
            }
        }

        // 重写访问
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            switch (e.NavigationMode)
            {
                // First arrival at the page, as opposed to coming back from another page.
                case NavigationMode.New:
                    //去掉开始跳转页面
                    this.NavigationService.RemoveBackEntry();

                    //延时0.8秒获取数据
                    DispatcherTimer timer = new DispatcherTimer();
                    // The first data request waits 800 ms; the timer stops on its first tick, so
                    // the request runs once.
                    timer.Interval = TimeSpan.FromMilliseconds(800);

                    timer.Tick += delegate(object s1, EventArgs e1)
                    {
                        timer.Stop();
                        if (App.Current.ApiRoot != null)
                        {
                            // Subscribes before the request so mData_comput runs when MainData
                            // raises comput; mData_comput unsubscribes itself, which limits the
                            // message and version checks to one run.
                            this.mData.comput += new DorreTor.data.MainData.Comput(this.mData_comput);

                            // Loads the home recommendations from the API root's home URL, and
                            // only when an API root exists.
                            this.mData.RequestRecommond(App.Current.ApiRoot.home);
                        }

                        //json持久化
                        DispatcherTimer dt = new DispatcherTimer();
                        // A further two-second delay before the API root is persisted as JSON,
                        // keeping that work out of the first load.
                        dt.Interval = TimeSpan.FromMilliseconds(2000);
                        dt.Tick += delegate(object s2, EventArgs e2)
                        {
                            dt.Stop();
                            JsonTryParse.Echo(App.Current.ApiRoot);
                        };
                        dt.Start();

                        // Moves old IsolatedStorageSettings entries into SettingHelper on a
                        // background worker.
                        this.PourintoSetts();
                    };

                    timer.Start();
                    UmengSDK.UmengAnalytics.onEvent("101", "进入");
                    break;
                case NavigationMode.Back:
                case NavigationMode.Refresh:


                    // If the image overlay is still on top, the bar it installed is kept.
                    // Otherwise the normal bar is rebuilt, because login state may have changed on
                    // the page we came back from, and App.Current.Clear() is called.
                    if (!(this.LayoutRoot.Children.Last() is ImageMain))
                    {
                        this.InitAppBar();
                        App.Current.Clear();
                    }

                    //根据后退的数据,检查刷新
                    if (this.mData.Recommend1.Count == 0)
                    {
                        //没有数据
                        this.mData.request(App.Current.ApiRoot);
                    }

                    UmengSDK.UmengAnalytics.onEvent("101", "返回");

                    // Acts on the ChooseType state that other pages left in
                    // App.Current.oAuth.Choose, then resets it.
                    this.BackChange();

                    // Makes sure the bar is visible again in case another flow hid it.
                    this.ApplicationVis();

                    break;
                case NavigationMode.Forward:

                    break;
            }
        }

        private void EnableButns(bool enable)
        {

            // Enables or disables every icon button on the current bar; menu items are left
            // untouched.
            foreach (ApplicationBarIconButton appl in this.ApplicationBar.Buttons)
            {
                appl.IsEnabled = enable;
            }
        }

        private void PourintoSetts()
        {

            try
            {
                IsolatedStorageSettings iss = IsolatedStorageSettings.ApplicationSettings;
                // Runs only when the legacy settings store has at least one entry.
                if (iss != null && iss.Count > 0)
                {
                    //迁移数据
                    BackgroundWorker bw = new BackgroundWorker();

                    bw.DoWork += (s1, e1) =>
                    {
                        try
                        {
                            // Copies each key with its runtime type into SettingHelper, then
                            // clears the old store. A null value throws at GetType, which ends the
                            // loop in the catch, so Clear is skipped and the old entries stay.
                            foreach (var key in iss.Keys)
                            {
                                SettingHelper.AddOrUpdateValue(key, iss[key], iss[key].GetType());
                            }
                            iss.Clear();
                        }
                        catch
                        {

                        }
                    };

                    bw.RunWorkerAsync();

                }
            }
            catch
            {

            }
        }

        //获取消息并检查更新
        void mData_comput()
        {
            // Waits one second after MainData's comput signal before the message, tile and version
            // checks begin.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1000);
            timer.Tick += delegate(object s1, EventArgs e1)
            {
                timer.Stop();
                // Unsubscribes first, so repeated comput signals do not repeat these checks.
                mData.comput -= mData_comput;
                // Fetches the server's message list; the callback compares it with the message
                // files cached under "message" to work out the unread badge count.
                HttpHelper.Request(App.Current.ApiRoot.more.message, new HttpHelper.ComplateDelegate(delegate(HttpWebRequest request, string response, object[] args)
                {
                    if (response != null)
                    {
                        // ms starts as the full server list, and every message that already has a
                        // cached file is removed from it, leaving only new messages.
                        List<ApiMoreMsg> ms = JsonTryParse.Parse<List<ApiMoreMsg>>(response);

                        if (ms != null)
                        {
                            using (var user = IsolatedStorageFile.GetUserStoreForApplication())
                            {

                                System.Action action = null;

                                // Creates the cache folder on first use, so GetFileNames below
                                // always has a directory to search.
                                if (!user.DirectoryExists("message"))
                                {
                                    user.CreateDirectory("message");
                                }
                                string[] files = user.GetFileNames(System.IO.Path.Combine("message", "*"));

                                int num = 0;



                                foreach (string file in files)
                                {
                                    //检查是否存在信息

                                    var fileName = System.IO.Path.Combine("message", file);

                                    try
                                    {
                                        // Each cached file holds one serialized ApiMoreMsg. If
                                        // opening or parsing fails, including when Parse returns
                                        // null and Msg.id is read, the catch skips that file.
                                        var stream = new IsolatedStorageFileStream(fileName, System.IO.FileMode.OpenOrCreate, user);

                                        var Msg = JsonTryParse.Parse<ApiMoreMsg>(stream);
                                        stream.Close();

                                        // A cached message matches a server message only when id,
                                        // title and show_time are all equal.
                                        ApiMoreMsg m = ms.FirstOrDefault(a => a.id == Msg.id && a.title == Msg.title && a.show_time == Msg.show_time);

                                        if (m != null)
                                        {
                                            // A cached message still marked IsNoReader counts
                                            // toward the badge; a read one does not.
                                            if (Msg.IsNoReader)
                                            {
                                                num++;
                                            }
                                            //移除缓存数据
                                            ms.Remove(m);
                                        }
                                        else
                                        {
                                            if (ms.Count > 0)
                                            {
                                                num++;//有消息,并没有删除该缓存数据
                                            }
                                            // A cached file with no matching server message is
                                            // deleted, so the cache only holds messages the server
                                            // still returns.
                                            user.DeleteFile(fileName);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                                //未读设置数量
                                num += ms.Count;
                                // Example: the server returns 3 messages, 2 are cached (one
                                // unread, one read), so num is 1 after the loop; the 1 uncached
                                // message raises it to 2 and the badge shows 2. With num at 0 the
                                // badge is hidden through opacity.
                                if (num == 0)
                                {
                                    action = () =>
                                    {
                                        this.tify.Opacity = 0;
                                    };
                                }
                                else
                                {
                                    action = () =>
                                    {
                                        this.tify.Opacity = 1;
                                        this.tify.Content = num;
                                    };
                                }
                                // The badge is a UI element, so the change is queued on the page's
                                // dispatcher rather than made inside the HTTP callback.
                                this.Dispatcher.BeginInvoke(action);



                                //未加载项目
                                foreach (ApiMoreMsg m in ms)
                                {
                                    // Writes each message not yet cached to its own file named by
                                    // id; new messages count as unread on this first pass through
                                    // num += ms.Count.
                                    JsonTryParse.Write<ApiMoreMsg>("message", m.id, m);
                                }
                            }
                        }
                    }
                }));

                //检查更新
                Common.CheckTile();
                Common.CheckPeriod();
                Common.RequestAnalyze();


                // When Common.IsWp8 is set, the user is offered the marketplace page instead of
                // the server version check.
                if (Common.IsWp8)
                {
                    MessageBoxResult result = MessageBox.Show(AppResource.WP8Change, AppResource.AppTitle, MessageBoxButton.OKCancel);

                    if (result == MessageBoxResult.OK)
                    {
                        MarketplaceDetailTask m = new MarketplaceDetailTask();
                        m.ContentType = MarketplaceContentType.Applications;
                        m.Show();
                    }
                }
                else
                {
                    HttpHelper.Request(App.Current.ApiRoot.more.version, delegate(HttpWebRequest request, string response, object[] args)
                    {
                        if (response != null)
                        {
                            try
                            {
                                ApiVersion version = JsonTryParse.Parse<ApiVersion>(response);

                                // Prompts only when the server's version_code is greater than
                                // App.versionCode; equal or lower codes, or an unparsable
                                // response, do nothing.
                                if (version != null && version.version_code > App.versionCode)
                                {
                                    this.Dispatcher.BeginInvoke(() =>
                                    {
                                        MessageBoxResult mResult = MessageBox.Show(version.descripation, AppResource.NewVesion, MessageBoxButton.OKCancel);

                                        if (mResult == MessageBoxResult.OK)
                                        {
                                            // The recommend and category lists are cleared before
                                            // leaving for the update.
                                            this.mData.Recommend1.Clear();
                                            this.mData.Categories.Clear();
                                            int iChannel = 0;
                                            // An unparsable channel leaves iChannel at 0, which
                                            // takes the browser branch. Only channels above 85000
                                            // open the marketplace detail page.
                                            int.TryParse(Common.GetChannel(), out iChannel);
                                            if (iChannel > 85000)
                                            {
                                                Microsoft.Phone.Tasks.MarketplaceDetailTask m = new MarketplaceDetailTask();
                                                m.ContentType = MarketplaceContentType.Applications;
                                                m.Show();
                                            }
                                            else
                                            {
                                                WebBrowserTask task = new WebBrowserTask();
                                                task.Uri = new Uri("http://www.wallpaper.example/wp.html");
                                                task.Show();
                                            }
                                        }
                                    });
                                }
                            }
                            catch
                            {

                            }
                        }
                    });
                }
            };

            timer.Start();

        }

        //返回播放后改变
        private void BackChange()
        {
            // Choose is a hand-off flag that other pages set before navigating back here; each
            // case reacts to it and the flag is reset to Ignore at the end in every case.
            switch (App.Current.oAuth.Choose)
            {
                //登陆退出页面
                case ChooseType.UserPageExit:
                    App.Current.oAuth.Choose = ChooseType.Ignore;
                    // Logs out here because the user page asked for it on exit.
                    ExitMethod();
                    break;
                //退出再登录
                case ChooseType.ExitAndLogin:
                    //退出中登陆已经成功
                    if (App.Current.oAuth.available())
                    {
                        // A login that finished during the exit-and-login flow installs the
                        // logged-in header the first time, or just reloads its favourite data when
                        // it already exists.
                        if (this.uc == null)
                        {
                            this.uc = new UserTrueControl();
                            browseList.ListHeaderContent = this.uc;
                        }
                        else
                        {
                            this.uc.RequestLoveData();
                        }
                    }
                    break;
                //社区分享后登陆
                case ChooseType.SharePageBack:
                    break;
                //分享登陆返回
                case ChooseType.ShareLoginBack:
                    break;
                //收藏登陆后
                case ChooseType.LoveLoginBack:
                    break;
                //清单换肤变化
                case ChooseType.UserPageChange:
                    break;
            }

            App.Current.oAuth.Choose = ChooseType.Ignore;
        }

        #region 事件
        //分类列表项点击
        private void categoryList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            try
            {
                // Guards against taps that arrive with no selection.
                if (this.categoryList.SelectedItem == null)
                {
                    return;
                }

                ApiHomeCate item = this.categoryList.SelectedItem as ApiHomeCate;

                // The category URL and name are escaped before going into the query string so that
                // characters such as & or ? in them cannot break the parameters.
                Common.NaviToPage("/List.xaml?url=" +
                    HttpUtility.UrlEncode(item.url) + "&title=" + Uri.EscapeDataString(item.name) + "&cate=0");

                //存储纪录
                var list = SettingHelper.GetValueOrDefault<List<ApiHomeCate>>("cate_order", new List<ApiHomeCate>());
                var old = list.FirstOrDefault(a => a.url == item.url);
                // Marks the item visible before it is stored, so the saved recent-category entries
                // carry vis = true.
                item.vis = true;
                if (old == null)
                {
                    list.Insert(0, item);
                    SettingHelper.AddOrUpdateValue<IEnumerable<ApiHomeCate>>("cate_order", list.Take(3));
                }
                else
                {
                    list.Remove(old);
                    list.Insert(0, item);
                    SettingHelper.AddOrUpdateValue<IEnumerable<ApiHomeCate>>("cate_order", list.Take(3));
                }

            }
            catch
            {

            }
        }

        //转换百分比
        private int ProcessContract(int n1, int n2)
        {
            try
            {
                // Converts n1/n2 to a whole percentage. Example: 1 and 3 give 0.333…, rounded to
                // 0.33, then 33. When n2 is 0 the float division yields NaN or infinity, ToDecimal
                // throws, and the method returns 0.
                decimal ds = System.Convert.ToDecimal((float.Parse(n1.ToString()) / float.Parse(n2.ToString())));
                int ds2 = System.Convert.ToInt32(Math.Round(ds, 2) * 100);
                return ds2;
            }
            catch
            {

            }

            // Fallback result for any failed conversion, such as a zero divisor.
            return 0;

        }

        //清空缓存
        private void ClearCacheMethod()
        {
            //获取文件并删除
            var iO = IsolatedStorageFile.GetUserStoreForApplication();
            // With an image cache present, files are deleted on a background worker that reports
            // percentage progress to a wait indicator.
            if (iO.DirectoryExists("ImageCache"))
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerReportsProgress = true;
                bw.DoWork += (s1, e1) =>
                {
                    var delpath = System.IO.Path.Combine("ImageCache", "*");
                    var files = iO.GetFileNames(delpath);
                    // Progress is measured against the last index, so the final file reports 100.
                    // With a single file, b is 0 and ProcessContract returns 0.
                    int b = files.Length - 1;
                    for (int i = 0; i < files.Length; i++)
                    {
                        bw.ReportProgress(this.ProcessContract(i, b));
                        var fn = System.IO.Path.Combine("ImageCache", files[i]);
                        iO.DeleteFile(fn);
                    }
                };
                // Runs after all deletions: it shows the success message, hides the wait
                // indicator, runs a garbage collection and releases the store.
                bw.RunWorkerCompleted += (s1, e1) =>
                {
                    Common.ShowMsg(AppResource.ClearSuccess);
                    MyStatic.Cancel();
                    GC.Collect();
                    iO.Dispose();
                };
                bw.ProgressChanged += (s1, e1) =>
                {
                    // Updates the wait text with the current percentage at opacity 0.6.
                    MyStatic.WaitState(AppResource.HasClear + e1.ProgressPercentage + "%", 0.6);
                };

                bw.RunWorkerAsync();
                return;
            }
            else
            {
                // With no cache folder there is nothing to delete; a three-second timer still
                // closes the wait indicator and shows the success message, so the user sees the
                // same result.
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(3000);
                timer.Tick += (s1, e1) =>
                {
                    timer.Stop();
                    MyStatic.Cancel();
                    Common.ShowMsg(AppResource.ClearSuccess);
                };
                timer.Start();
            }

            try
            {
                // Removes the stored startup, expiry and init entries from SettingHelper; any
                // failure is ignored.
                SettingHelper.RemoveKey("ApiStart");
                SettingHelper.RemoveKey("Expires");
                SettingHelper.RemoveKey("ApiInit");
            }
            catch
            {

            }

        }

        //清除过期缓存
        private void ClearCacheMethod2()
        {
            // Same background pattern as ClearCacheMethod, but it removes only stale images and
            // shows no progress.
            var iO = IsolatedStorageFile.GetUserStoreForApplication();
            if (iO.DirectoryExists("ImageCache"))
            {
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += (s1, e1) =>
                {
                    var delpath = System.IO.Path.Combine("ImageCache", "*");
                    var files = iO.GetFileNames(delpath);
                    for (int i = 0; i < files.Length; i++)
                    {
                        var fn = System.IO.Path.Combine("ImageCache", files[i]);

                        // A file is removed when it has not been accessed for 15 whole days or
                        // more, by TimeSpan.Days; a file last accessed 14.9 days ago stays.
                        if ((DateTime.Now - iO.GetLastAccessTime(fn)).Days >= 15) //15天未访问.去掉
                        {
                            iO.DeleteFile(fn);
                        }
                    }
                };



                bw.RunWorkerCompleted += (s1, e1) =>
                {
                    GC.Collect();
                    iO.Dispose();

                    //删除完毕存储日期
                    SettingHelper.AddOrUpdateValue<DateTime>("AutoClearTime", DateTime.Now.Date);
                };

                bw.RunWorkerAsync();

            }
        }

        //重写回退事件
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // Back is handled by priority: close the image-search panel, confirm while background
            // downloads remain, close the image overlay, close the shared popup, and last an
            // optional exit prompt. Only the first matching case applies.
            try
            {
                if (SearchDrayImg.isHandle)
                {
                    SearchDrayImg.HideDray();
                    this.ApplicationBar.IsVisible = true;
                    // Cancelling the navigation keeps the app open and only closes the panel.
                    e.Cancel = true;
                }
                else if (App.Current.backs.Count != 0)
                {
                    // Pending background downloads, counted in App.Current.backs, make the user
                    // confirm the exit; anything but OK cancels it.
                    if (MessageBox.Show("后台下载队列中还有未下载完的图片,退出将取消下载 ,确定退出？",
                        AppResource.AppTitle, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        e.Cancel = true;
                    }
                }
                else if (this.LayoutRoot.Children.Last() is ImageMain)
                {
                    e.Cancel = true;
                    var m = this.LayoutRoot.Children.Last() as ImageMain;
                    // Plays the hide animation, then removes the overlay 200 ms later so the
                    // animation can finish before the element disappears.
                    m.sbHide.Begin();

                    DispatcherTimer t = new DispatcherTimer();
                    t.Interval = TimeSpan.FromMilliseconds(200);
                    t.Tick += (s1, e1) =>
                    {
                        t.Stop();
                        this.InitAppBar();
                        this.LayoutRoot.Children.Remove(this.LayoutRoot.Children.Last());
                    };
                    t.Start();
                }
                else if(Common.popup!=null&&Common.popup.IsOpen)
                {
                    Common.popup.IsOpen = false;
                    Common.popup = null;
                    this.ApplicationBar.IsVisible = true;
                    e.Cancel = true;
                }
                else if (SettingHelper.GetValueOrDefault<bool>("ExitSwitch", true))
                {
                    MessageBoxResult t = MessageBox.Show(AppResource.MainExit, AppResource.AppTitle, MessageBoxButton.OKCancel);
                    if (t == MessageBoxResult.OK)
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch
            {

            }

        }

        //浏览我的信息正在播放列表
        private void browserList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {

            try
            {
                // Items in the user list are GenData entries whose tag selects the action.
                GenData data = this.browseList.SelectedItem as GenData;

                if (data == null)
                {
                    return;
                }

                // Every action here needs a login; a guest gets the login prompt named after the
                // tapped item.
                if (!App.Current.oAuth.available())
                {
                    Common.ShowLoginTips(data.name, this.ApplicationBar);
                    return;
                }

                // These five tags share one list page, which receives the tag as its parameter.
                if (data.tag == "love" || data.tag == "down" || data.tag == "share" || data.tag == "puzzle" || data.tag == "tag")
                {
                    //收藏和下载
                    Common.NaviToPage("/UserGenList.xaml?tag=" + data.tag);
                }
                else if (data.tag == "face")
                {
                    //修改头像
                    UploadFace.MoifyUserFace(uc);
                }
                else if (data.tag == "vip")
                {
                    //会员专区
                    Common.NaviToPage("/vip_page.xaml");
                }
                else if (data.tag == "set")
                {
                    Common.NaviToPage("/WebBrowserLogin.xaml?tag=bind");
                }
                else if (data.tag == "upload")
                {
                    Common.NaviToPage("/UploadImg.xaml");
                }

                else if (data.tag == "privacy")
                {
                    // The privacy page is open only to VIP users; others are offered the VIP page.
                    if (App.Current.oAuth.oAuth.is_vip)
                    {
                        Common.NaviToPage("/MyPrivacy.xaml");
                    }
                    else
                    {
                        if (MessageBox.Show("此功能为付费会员功能，购买后才能使用，是否购买？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            Common.NaviToPage("/vip_page.xaml");
                        }
                    }
                }
                else if (data.tag == "focus" || data.tag == "focusTag")
                {
                    // Packs the follow-list API URLs for tags, users and fans into an object
                    // stored under "aouth" for the follow page to read.
                    AouthData servicer = new AouthData
                    {
                        follow = new AFollow
                        {
                            tag = new ATag { api = App.Current.ApiRoot.user.follow.tag.list },
                            user = new AUser { api = App.Current.ApiRoot.user.follow.user.list },
                            fans = new AFans { api = App.Current.ApiRoot.user.follow.fans }
                        }
                    };
                    App.Current.Put("aouth", servicer);
                    Common.NaviToPage("/FouceTagPage.xaml?from=" + data.tag);
                }
            }
            catch
            {

            }

        }

        //绑定登录按钮
        private void login__BtnClick(string tag)
        {
            // The tag tells the login page which mode to open in, such as login, bind or regist.
            Common.NaviToPage("/WebBrowserLogin.xaml?tag=" + tag);
        }

        //导航到新页面
        private void NaviToPage(string url)
        {
            Common.NaviToPage(url);
        }

        private void Exit()
        {

            // A logged-in user must confirm before logging out. A guest is sent to registration
            // with Choose set to ExitAndLogin, so that a successful sign-up is picked up by
            // BackChange on return.
            if (App.Current.oAuth.available())
            {
                if (MessageBox.Show(AppResource.ExitTure, AppResource.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    this.ExitMethod();
                }
            }
            else
            {
                //没有账户去注册
                App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                this.NaviToPage("/WebBrowserLogin.xaml?tag=regist");
            }


        }

        //退出
        private void ExitMethod()
        {

            try
            {
                // Drops the logged-in header and shows a new login control in its place.
                this.uc = null;
                this.browseList.ListHeaderContent = null;
                this.browseList.ListHeaderContent = new LoginControl();

                // Logs out before rebuilding the bar, because InitAppBar chooses its menu items
                // from the current login state.
                App.Current.oAuth.logout();
                this.InitAppBar();
                // Leaves the state at ExitAndLogin so that a later login, on returning to this
                // page, installs the logged-in header again.
                App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
            }
            catch
            {

            }
        }



        private void lbRecommend_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.lbRecommend.SelectedItem as ApiItem;

            if (item != null)
            {
                // App.Current.IsTap, when set, turns this tap into a favourite instead of opening
                // the viewer, and the flag is cleared so the next tap opens the image normally.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    //图片收藏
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
                    //图片浏览
                    Common.NaviSilderViewPage(mData.Recommend1, item, mData.url);
                }
            }
        }

        //点击更多
        private void etcList_Itemtap(object sender, ListBoxItemTapEventArgs e)
        {
            try
            {
                if (this.etcList.SelectedItem == null)
                {
                    return;
                }
                var etcItem = this.etcList.SelectedItem as EtcItem;

                // Keys map to actions; keys with no case of their own open the generic Etc page
                // with the key as its tag.
                switch (etcItem.key)
                {
                    case "review":
                        UmengSDK.UmengAnalytics.onEvent("110", "首页更多");
                        Common.ReviewTips = false;
                        MarketplaceReviewTask task = new MarketplaceReviewTask();
                        task.Show();
                        break;
                    case "clearCache":
                        // Clearing only starts when the left (Yes) button dismisses the custom
                        // box.
                        CustomMessageBox message = Common.MsgBoxShow(AppResource.AppTitle, AppResource.Yes, AppResource.No, AppResource.IstrueClearCache);
                        message.Dismissed += (s1, e1) =>
                        {
                            if (e1.Result == CustomMessageBoxResult.LeftButton)
                            {
                                UmengSDK.UmengAnalytics.onEvent("114", "手动清空缓存");
                                MyStatic.WaitState(AppResource.ClearNow, 0.6);
                                this.ClearCacheMethod();
                            }
                            else
                            {
                                // On No, the system tray is made transparent again.
                                SystemTray.Opacity = 0;
                            }
                        };

                        break;
                    case "helper":
                        this.NaviToPage("/Helper.xaml?tag=more");
                        break;
                    case "setup":
                        this.NaviToPage("/Setting.xaml");
                        break;
                    case "feed":
                        this.NaviToPage("/FeedBack.xaml");
                        break;
                    case "requestImg":
                        if (App.Current.oAuth.available())
                        {
                            UmengSDK.UmengAnalytics.onEvent("119", "求图");
                            this.NaviToPage("/RequestImg.xaml");
                        }
                        else
                        {
                            Common.ShowLoginTips(AppResource.JutRequestImg, this.ApplicationBar);
                        }

                        break;
                    case "member":
                        if (App.Current.oAuth.available())
                        {
                            this.NaviToPage("/vip_page.xaml");
                        }
                        else
                        {
                            Common.ShowLoginTips(AppResource.VIP, this.ApplicationBar);
                        }
                        break;
                    case "backdown":
                        this.NaviToPage("/BackImgs.xaml");
                        break;
                    // An item with an empty key opens the image-and-text page.
                    case "":
                        this.NaviToPage("/ImageAndText.xaml");
                        break;
                    case "SImg":
                        // Image search needs a login and VIP; a guest gets the login prompt and a
                        // non-VIP user is offered the VIP page.
                        if (App.Current.oAuth.available())
                        {
                            if (App.Current.oAuth.oAuth.is_vip)
                            {
                                SearchDrayImg.ChooseImg(this.ApplicationBar);
                            }
                            else
                            {
                                if (MessageBox.Show("您还不是VIP会员，去了解一下VIP会员吧", "以图识图", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                                {
                                    Common.NaviToPage("/vip_page.xaml");
                                }
                            }
                        }
                        else
                        {
                            Common.ShowLoginTips("以图识图(VIP)", this.ApplicationBar);
                        }

                        break;
                    default:
                        this.NaviToPage("/Etc.xaml?tag=" + etcItem.key);
                        break;
                }
                // Clears the selection so the same item can be tapped again, since a null
                // selection makes the handler return early.
                this.etcList.SelectedItem = null;
            }
            catch
            {

            }

        }



        private void lbRecommend_DataRequested_1(object sender, EventArgs e)
        {
            //url请求
            mData.RequestRecommond(mData.url);
        }

        //工具条点击
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Buttons are told apart by their Text, which must match the resource strings used
            // when they were created.
            ApplicationBarIconButton item = sender as ApplicationBarIconButton;

            if (item.Text == AppResource.BarSearch)
            {
                Common.NaviToPage("/SearchTag.xaml");
            }
            else if (item.Text == AppResource.BarGood)
            {
                UmengSDK.UmengAnalytics.onEvent("110", "首页工具条");
                MarketplaceReviewTask task = new MarketplaceReviewTask();
                task.Show();
            }
        }



        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            // Dispatch is by Text. Any item not matched here, such as logout or register, falls to
            // Exit.
            ApplicationBarMenuItem item = sender as ApplicationBarMenuItem;

            if (item.Text == AppResource.MainEtcLogin)
            {
                App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                this.NaviToPage("/WebBrowserLogin.xaml?tag=login");
            }
            else if (item.Text == AppResource.MainEtcSettings)
            {
                this.NaviToPage("/Setting.xaml");
            }
            else if (item.Text == AppResource.OauthSet)
            {
                this.NaviToPage("/WebBrowserLogin.xaml?tag=bind");
            }
            else if (item.Text == AppResource.GoTop)
            {
                // Scrolls back to the first recommend item, and only when the list has data.
                if (this.mData != null && this.mData.Recommend1 != null && this.mData.Recommend1.Count > 0)
                {
                    this.lbRecommend.BringIntoView(this.mData.Recommend1[0]);
                }
            }
            else
            {
                this.Exit();
            }
        }



        private void pivot_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            int index = pivot.SelectedIndex;
        }


        //工具条改变
        private void ApplicationBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            if (e.IsMenuVisible)
            {
                this.ApplicationBar.Opacity = 1;
            }
            else
            {
                this.ApplicationBar.Opacity = 0.5;
            }
        }
        #endregion

        //点击消息提示
        private void Tile_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Hands the badge control and its count to the message list page through the app
                // store. Convert.ToInt32 turns a null Content into 0, and any other failure still
                // leads to navigation.
                App.Current.Put("tify", this.tify);
                App.Current.Put("MsgCount", System.Convert.ToInt32(tify.Content));
            }
            catch
            {

            }
            this.NaviToPage("/MsgList.xaml");
        }

        //杂项立体模块点击
        private void RadDataBoundListBox_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            try
            {
                // Reads the data item from the container the tap came from rather than from
                // SelectedItem.
                DorreTor.data.EtcItem item = (e.Item as RadVirtualizingDataControlItem).AssociatedDataItem.Value as DorreTor.data.EtcItem;

                if (item.key == "img_text")
                {
                    // "img_text" loads a list from the API and opens the slider viewer on its
                    // first item with the next-page link.
                    HttpHelper.Request(App.Current.ApiRoot.more.image_text, (r, s, o) =>
                    {
                        // Parsing and navigation run on the UI dispatcher because they touch pages
                        // and message boxes.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            //反序列化
                            ApiList list = JsonTryParse.Parse<ApiList>(s);

                            if (list != null && list.data != null && list.data.Count > 0)
                            {
                                Common.NaviSilderViewPage(list.data, list.data[0], list.link.next);
                            }
                            else
                            {
                                Common.ShowMsg("没有数据!");
                            }
                        });

                    });
                }
                else
                {
                    // Other keys open the browser page; key and title are escaped for the query
                    // string.
                    Common.NaviToPage("/Browsers.xaml?tag=" +
                        Uri.EscapeDataString(item.key) + "&title=" + Uri.EscapeDataString(item.Title));
                }
            }
            catch
            {

            }
        }

        //清除选中项
        private void ClearItem(PivotItem pi)
        {
            // Only the shown pivot item's content stays visible, so the content of the other items
            // is collapsed.
            foreach (object o in this.pivot.Items)
            {
                PivotItem p = o as PivotItem;
                if (pi != p)
                {
                    (p.Content as UIElement).Visibility = Visibility.Collapsed;
                }
                else
                {
                    (p.Content as UIElement).Visibility = Visibility.Visible;
                }
            }
        }

        //触发加载app页面
        private void pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // Switching pivot items always scrolls the recommend list back to its first item.
            if (this.mData.Recommend1.Count > 0)
            {
                this.lbRecommend.BringIntoView(this.mData.Recommend1[0]);
            }

            int index = this.pivot.SelectedIndex;

            // An index of -1 means no selected item, so nothing is loaded.
            if (index == -1)
            {
                return;
            }

            this.ClearItem(e.Item);

            // Each item loads its data only while its collection is empty, so returning to an item
            // reuses what was already loaded. Index 0 needs no work here.
            switch (index)
            {
                default:
                    break;
                case 1:
                    this.ApplicationBar.IsVisible = true;
                    if (this.mData.Categories.Count == 0)
                    {
                        this.mData.RequestCate(App.Current.ApiRoot);
                    }
                    break;
                case 2:
                    this.ApplicationBar.IsVisible = true;
                    if (this.mData.UserShare.Count == 0)
                    {
                        this.mData.LoadUserShare(Common.GetUrl("user_share"));
                    }
                    break;
                //需要登录的页面
                case 3:
                    this.ApplicationBar.IsVisible = true;
                    // The user area is built once: a guest gets the login header with Choose set
                    // to ExitAndLogin, and a logged-in user gets the user header after
                    // Refl(false). Both paths then load the menu entries through LoadGen.
                    if (this.mData.genList.Count == 0)
                    {
                        //未登录过
                        if (!App.Current.oAuth.available())
                        {
                            this.lc = new LoginControl();
                            App.Current.oAuth.Choose = ChooseType.ExitAndLogin;
                            this.browseList.ListHeaderContent = lc;
                        }
                        else
                        {
                            this.uc = new UserTrueControl();

                            App.Current.oAuth.Refl(false);
                            this.browseList.ListHeaderContent = this.uc;
                        }
                        this.mData.LoadGen();
                    }
                    else
                    {
                        // On later visits a logged-in user's favourites are reloaded only when
                        // RequestRefrash is set; uc is expected to exist from the first visit.
                        if (App.Current.oAuth.available() && App.Current.oAuth.RequestRefrash)
                        {
                            this.uc.RequestLoveData();
                        }
                    }
                    break;
                case 4:
                    if (this.mData.AppData.Count == 0)
                    {
                        this.mData.LoadAppData();
                    }
                    break;
                case 5:
                    if (this.mData.Etcs.Count == 0)
                    {
                        this.mData.LoadEtcsMore();
                    }
                    break;
            }
        }



        //Banner点击
        private void slideView_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            //跳转Banner页面
            try
            {
                RadSlideView slideView = sender as RadSlideView;

                ApiSilder x = slideView.SelectedItem as ApiSilder;

                if (x == null)
                {
                    return;
                }


                // "special" banners open the special page with escaped detail and name. Other
                // banners pass their URL through the app store to the helper page.
                if (x.type == "special")
                {
                    Common.NaviToPage(string.Format("/Special.xaml?url={0}", Uri.EscapeDataString(x.detail))
                        + "&title=" + Uri.EscapeDataString(x.name));
                }
                else
                {
                    App.Current.Put("Silder", true);
                    App.Current.Put("url", x.url);
                    Common.NaviToPage("/Helper.xaml?tag=adc");
                }

                //广告分析
                HttpHelper.Request(x.analyze, ((request1, response1, args1) =>
                {
                }));

            }
            catch
            {

            }

        }

        //社区刷新数据
        private void lbShare_DataRequested(object sender, EventArgs e)
        {
            // Loads the next community page from the URL MainData saved from the last response.
            this.mData.LoadUserShare(this.mData.Share_Url);
        }
        //社区点击
        private void lbShare_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.lbShare.SelectedItem as ApiItem;

            if (item != null)
            {
                // Same favourite-or-view rule as the recommend list, using the community
                // collection and its paging URL.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    //图片收藏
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
                    //图片浏览
                    Common.NaviSilderViewPage(this.mData.UserShare, item, this.mData.Share_Url);
                }
            }
        }

        //重新加载
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // Shows the loading template while the app list is requested again.
            this.appList.EmptyContentTemplate = App.Current.Resources["lod7"] as DataTemplate;
            this.mData.LoadAppData();
        }


        //社区组队
        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Common.NaviToPage("/UserShareOrderPage.xaml");
        }

        //应用点击
        private void appList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            if (this.appList.SelectedItem == null)
            {
                return;
            }
            AppRecommend app = this.appList.SelectedItem as AppRecommend;
            try
            {
                // The analytics URL is requested only when present, and its failure cannot block
                // navigation.
                if (!string.IsNullOrWhiteSpace(app.analyse))
                {
                    try
                    {
                        HttpHelper.Request(app.analyse, null, null);
                    }
                    catch
                    {

                    }
                }
                // The flag and detail URL are stored in the app store for the helper page, which
                // is opened in detail mode.
                App.Current.Put("recomm_app", true);
                App.Current.Put("url", app.detail_url);

                Common.NaviToPage("/Helper.xaml?tag=detial");
            }
            catch
            {

            }
            // Clearing the selection lets the same app be tapped again.
            this.appList.SelectedItem = null;
        }
        //杂书专题点击
        private void RadDataBoundListBox_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            // The tapped item's DataContext must be an ApiAdvText; anything else is ignored.
            ApiAdvText adv = (e.Item as RadDataBoundListBoxItem).DataContext as ApiAdvText;
            if (adv != null)
            {
                Common.NaviToPage(string.Format("/Special.xaml?url={0}",
                       Uri.EscapeDataString(adv.detail)) + "&title=" + Uri.EscapeDataString(adv.name));
            }
        }

        //会员隐藏广告
        private void adSp_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns early after the first run, since the handler also removes itself from
                // Loaded.
                if (this.b)
                {
                    return;
                }

                this.b = true;
                StackPanel ad = sender as StackPanel;

                if (ad != null)
                {
                    ad.Loaded -= this.adSp_Loaded;

                    if (App.Current.oAuth.available() && App.Current.oAuth.oAuth.is_vip)
                    {

                        // For a logged-in VIP user the first child of the ad panel is removed.
                        ad.Children.RemoveAt(0);
                    }
                }
            }
            catch
            {

            }

        }
    }
}
