/*
 * A Windows Phone page that shows a user's own picture lists (favourites, downloads, shares,
 * puzzles, tagged pictures) on five pivot tabs. Each tab has a RadDataBoundListBox bound to a
 * collection on a shared UserGenData object. The first page of a list is fetched when its tab
 * loads, and later pages are fetched through DataRequested. The UserGenData urlEmpty event tells
 * the page when a list has run out. Two app-bar commands act on this data: a sync that copies
 * every favourite into a local LoveDataDb and queues it for download, and a batch delete of
 * downloads. A fields-based chain (RequestImg, wc_OpenReadCompleted, ShowProcess) saves pictures
 * to the media library one at a time. The busy indicator and the b flag mark whether such work is
 * running.
 */
using DorreTor.api;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.oauth;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using UmengSDK;

namespace DorreTor
{
    public partial class UserGenList : PhoneApplicationPage
    {
        /// <summary>
        /// Source of all five list collections and their next-page URLs; it is also the page's
        /// DataContext. It is set to null when the page leaves the journal, so no handler may run
        /// after that.
        /// </summary>
        UserGenData Data;
        /// <summary>
        /// The two buttons captured from the "ap2" bar. bar1 is the normal button and bar2 is the
        /// check-mode button, and the page swaps between them when batch delete is entered or left.
        /// </summary>
        IApplicationBarIconButton bar1, bar2;

        public UserGenList()
        {
            InitializeComponent();

            Data = new UserGenData();
            DataContext = Data;
            // Subscribed before any request goes out, so a list that comes back empty on its first
            // page still gets its empty-content text.
            Data.urlEmpty += new UserGenData.UrlEmpty(Data_urlEmpty); 

            // The page starts with the "ap2" bar until a tab loads and picks its own bar.
            Bar2();
        }

        /// <summary>
        /// Must run while the current bar is "ap2" with at least two buttons, because it reads
        /// Buttons[0] and Buttons[1]. It keeps references to both buttons and then removes the
        /// second one, so only the normal button shows until check mode re-adds bar2.
        /// </summary>
        private void InitBar()
        {
            bar1 = ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            bar2 = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            ApplicationBar.Buttons.RemoveAt(1);
        }

        /// <summary>
        /// Bar1 and Bar2 replace the page's ApplicationBar with a bar from page resources. The bar
        /// is made visible again because CheckLimit and pivot_LoadedPivotItem may have hidden it.
        /// </summary>
        private void Bar1()
        {
            ApplicationBar = (ApplicationBar)Resources["ap1"];
            ApplicationBar.IsVisible = true;
        }

        private void Bar2()
        {
            ApplicationBar = (ApplicationBar)Resources["ap2"];
            ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Builds an empty-list template at run time: a centred TextBlock showing msg. msg is
        /// pasted as raw text into the XAML attribute. A quote, '&lt;' or '&amp;' in it would make
        /// XamlReader.Load throw, and the caller's catch would swallow that, so no template would
        /// be set.
        /// </summary>
        private DataTemplate GetTemplate(string msg)
        {
            string xaml = @"<DataTemplate         
            xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""     
            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">  
               <TextBlock Text=""" + msg + @""" HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </DataTemplate>";
            return (DataTemplate)XamlReader.Load(xaml);
        }

        /// <summary>
        /// Handles UserGenData.urlEmpty for one list type. The empty-content text is set only when
        /// that collection holds no items, so a list that ran out after some pages keeps its items
        /// and gets no message. Any exception is swallowed.
        /// </summary>
        void Data_urlEmpty(GenType type)
        {
            try
            {
                GenType t = type;
                switch (t)
                {
                    case GenType.Love:
                        if (Data.LoveData.Count == 0)
                        {
                            loveList.EmptyContentTemplate = GetTemplate(AppResource.NoHeartPic);
                        }
                        // In RadDataBoundListBox, Automatic mode does not raise DataRequested.
                        // Switching to it stops this list from asking for more pages once its URL
                        // is exhausted. The same step is repeated for each list type below.
                        loveList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                        break;

                    case GenType.Down:
                        if (Data.DownData.Count == 0)
                        {
                            downList.EmptyContentTemplate = GetTemplate(AppResource.NoDownPic);
                        }
                        downList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                        break;

                    case GenType.Share:
                        if (Data.ShareData.Count == 0)
                        {
                            shareList.EmptyContentTemplate = GetTemplate(AppResource.NoSharePic);
                        }
                        shareList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                        break;

                    case GenType.Puzzle:
                        if (Data.PuzzleData.Count == 0)
                        {
                            puzzleList.EmptyContentTemplate = GetTemplate(AppResource.NoPuzzlePic);
                        }
                        puzzleList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                        break;

                    case GenType.Tag:
                        if (Data.TagData.Count == 0)
                        {
                            tagList.EmptyContentTemplate = GetTemplate("您还没有给任何图添加过标签");
                        }
                        tagList.DataVirtualizationMode = DataVirtualizationMode.Automatic;
                        break;
                }
            }
            catch
            {           
            }           
        }

        /// <summary>
        /// The tab can be preselected only on fresh navigation. Back and other modes return early,
        /// so a page restored from the back stack keeps its current tab.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    break;

                case System.Windows.Navigation.NavigationMode.Back: return;

                default: return;
            }

            // The "tag" query value is matched against each PivotItem's Tag. For example, "down"
            // selects the item whose Tag equals "down". If nothing matches, the loop ends with tag
            // equal to pivot.Items.Count.
            if (NavigationContext.QueryString.ContainsKey("tag"))
            {
                string tagName = NavigationContext.QueryString["tag"];
                int tag = 0;

                for (; tag < pivot.Items.Count; tag++)
                {
                    if (((PivotItem)pivot.Items[tag]).Tag.Equals(tagName))
                    {
                        break;
                    }
                }

                pivot.SelectedIndex = tag;
            }            
        }

        /// <summary>
        /// Shows only the list at the given pivot index (0 love, 1 down, 2 share, 3 puzzle, 4 tag)
        /// and collapses the other four. An index outside 0 to 4 hides all of them.
        /// </summary>
        private void Collapsed(int index)
        {
            loveList.Visibility= index== 0 ? Visibility.Visible:Visibility.Collapsed;
            downList.Visibility = index == 1 ? Visibility.Visible : Visibility.Collapsed;
            shareList.Visibility = index == 2 ? Visibility.Visible : Visibility.Collapsed;
            puzzleList.Visibility = index == 3 ? Visibility.Visible : Visibility.Collapsed;
            tagList.Visibility = index == 4 ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Content_Loaded
        /// <summary>
        /// 允许RadDataBoundListBox回收利用本身相片大小,这样程序跑起来更流畅且省电
        /// </summary>
        private void ClearData()
        {
            // A single try covers all five lists. An exception on any item, such as a null
            // container, image or BitmapImage, stops the clearing of that list and of every list
            // after it.
            try
            {
                object[] ao = loveList.RealizedItems;
                foreach (object o in ao)
                {
                    ApiItem itm = o as ApiItem;
                    if (itm != null)
                    {
                        // RealizedItems only gives data items, so the item's position in the bound
                        // collection is used to fetch its visual container. That container is then
                        // searched for its first Image.
                        int index = Data.LoveData.IndexOf(itm);
                        var item = loveList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var img = item.FindFirstElementInVisualTree<Image>();
                        var x = img.Source as BitmapImage;
                        // Setting UriSource to null before detaching the source releases the
                        // decoded bitmap, not just the reference to it.
                        x.UriSource = null;
                        img.Source = null;
                    }
                }

                object[] aoDown = downList.RealizedItems;
                foreach (object o in aoDown)
                {
                    ApiItem itm = o as ApiItem;
                    if (itm != null)
                    {
                        int index = Data.DownData.IndexOf(itm);
                        var item = downList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var img = item.FindFirstElementInVisualTree<Image>();
                        var x = img.Source as BitmapImage;
                        x.UriSource = null;
                        img.Source = null;
                    }
                }

                object[] aoShare = shareList.RealizedItems;
                foreach (object o in aoShare)
                {
                    ApiItem itm = o as ApiItem;
                    if (itm != null)
                    {
                        int index = Data.ShareData.IndexOf(itm);
                        var item = shareList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var img = item.FindFirstElementInVisualTree<Image>();
                        var x = img.Source as BitmapImage;
                        x.UriSource = null;
                        img.Source = null;
                    }
                }

                object[] aoPuzzle = puzzleList.RealizedItems;
                foreach (object o in aoPuzzle)
                {
                    ApiItem itm = o as ApiItem;
                    if (itm != null)
                    {
                        int index = Data.PuzzleData.IndexOf(itm);
                        var item = puzzleList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var img = item.FindFirstElementInVisualTree<Image>();
                        var x = img.Source as BitmapImage;
                        x.UriSource = null;
                        img.Source = null;
                    }
                }

                object[] aoTag = tagList.RealizedItems;
                foreach (object o in aoTag)
                {
                    ApiItem itm = o as ApiItem;
                    if (itm != null)
                    {
                        int index = Data.TagData.IndexOf(itm);
                        var item = tagList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                        var img = item.FindFirstElementInVisualTree<Image>();
                        var x = img.Source as BitmapImage;
                        x.UriSource = null;
                        img.Source = null;
                    }
                }
            }
            catch
            {
            }
           
        }
        #endregion

        /// <summary>
        /// Runs each time a pivot tab finishes loading. It shows only that tab's list and picks the
        /// app bar: "love" gets ap1, "down" gets ap2 trimmed by InitBar, and the other tabs keep
        /// whatever bar was last set. The first page is fetched only while the collection is empty,
        /// so coming back to a tab does not reload it. Any exception skips the rest of that tab's
        /// setup.
        /// </summary>
        private void pivot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            try
            {
                Collapsed(pivot.SelectedIndex);
                // Hidden first; Bar1 and Bar2 make the chosen bar visible again. Tabs that call
                // neither leave the bar hidden.
                ApplicationBar.IsVisible = false;
                string s = ((PivotItem)e.Item).Tag.ToString();
                switch (s)
                {
                    case "love":
                        Bar1();
                        if (Data.LoveData.Count == 0)
                        {
                            // ItemsSource is set to null and then reassigned, so the list binds to
                            // the collection afresh before the first page request fills it.
                            loveList.ItemsSource = null;
                            loveList.ItemsSource = Data.LoveData;
                            Data.RequestLove(App.Current.ApiRoot.user.favorites);
                        }
                        break;
                    case "down":
                        Bar2();
                        // Order matters: Bar2 must install ap2 before InitBar reads its two
                        // buttons.
                        InitBar();
                        if (Data.DownData.Count == 0)
                        {
                            downList.ItemsSource = null;
                            downList.ItemsSource = Data.DownData;
                            Data.RequestDown(App.Current.ApiRoot.user.download);
                        }
                        break;
                    case "share":
                        if (Data.ShareData.Count == 0)
                        {
                            shareList.ItemsSource = null;
                            shareList.ItemsSource = Data.ShareData;
                            Data.RequestShare(App.Current.ApiRoot.user.share);
                        }
                        break;
                    case "puzzle":
                        if (Data.PuzzleData.Count == 0)
                        {
                            puzzleList.ItemsSource = null;
                            puzzleList.ItemsSource = Data.PuzzleData;
                            Data.RequestPuzzle(App.Current.ApiRoot.user.puzzle);
                        }
                        break;
                    case "tag":
                        if (Data.TagData.Count == 0)
                        {
                            tagList.ItemsSource = null;
                            tagList.ItemsSource = Data.TagData;
                            Data.RequestTags(App.Current.ApiRoot.user.tag_image);
                        }                        
                        break;
                }
            }
            catch
            {               
            }
        }

        #region LoadData

        /// <summary>
        /// The DataRequested handlers fetch the next page from the URL saved in UserGenData, and
        /// only when the list's own tab is selected. This keeps a list that isn't showing from
        /// sending requests.
        /// </summary>
        private void loveList_DataRequested(object sender, EventArgs e)
        {
            string s = ((PivotItem)pivot.Items[pivot.SelectedIndex]).Tag.ToString();
            if (s == "love")
            {
                Data.RequestLove(Data.Love_Url);
            }
        }

        #endregion

        #region NaviSliderViewPage

        /// <summary>
        /// The tap handlers read the tapped item from SelectedItem. An item that isn't enterable
        /// only shows a message.
        /// </summary>
        private void loveList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {            
            var itm = loveList.SelectedItem as ApiItem;
            if (itm != null && itm.enterable)
            {
                // App.Current.IsTap is a shared one-shot flag. When it is set, this tap is taken
                // as a favourite action: the flag is cleared and the item is favourited, and any
                // failure of Fav is ignored. When it is not set, the tap opens the slider view.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        itm.Fav();
                    }
                    catch { }
                }
                else
                {
                    // The slider page gets the whole collection, the tapped item and the list's
                    // next-page URL, so it can keep paging past what is loaded here.
                    Common.NaviSilderViewPage(Data.LoveData, itm, Data.Love_Url);
                }
            }
            else
            {
                Common.ShowMsg("不能看");
            }
        }

        /// <summary>
        /// Same guard as the love list, checked against the "down" tab.
        /// </summary>
        private void downList_DataRequested(object sender, EventArgs e)
        {
            string s = ((PivotItem)pivot.Items[pivot.SelectedIndex]).Tag.ToString();
            if (s == "down")
            {
                Data.RequestDown(Data.Down_Url);
            }
        }

        /// <summary>
        /// Same tap logic as the love list, applied to the downloads collection and its URL.
        /// </summary>
        private void downList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var itm = downList.SelectedItem as ApiItem;
            if (itm != null && itm.enterable)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        itm.Fav();
                    }
                    catch { }
                }
                else
                {
                    Common.NaviSilderViewPage(Data.DownData, itm, Data.Down_Url);
                }
            }
            else
            {
                Common.ShowMsg("不能看");
            }
        }

        private void shareList_DataRequested(object sender, EventArgs e)
        {
            string s = ((PivotItem)pivot.Items[pivot.SelectedIndex]).Tag.ToString();
            if (s == "share")
            {
                Data.RequestShare(Data.Share_Url);
            }
        }

        /// <summary>
        /// Same tap logic, using the share collection and Share_Url.
        /// </summary>
        private void shareList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var itm = shareList.SelectedItem as ApiItem;
            if (itm != null && itm.enterable)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        itm.Fav();
                    }
                    catch { }
                }
                else
                {
                    Common.NaviSilderViewPage(Data.ShareData, itm, Data.Share_Url);
                }
            }
            else
            {
                Common.ShowMsg("不能看");
            }
        }

        private void puzzleList_DataRequested(object sender, EventArgs e)
        {
            string s = ((PivotItem)pivot.Items[pivot.SelectedIndex]).Tag.ToString();
            if (s == "puzzle")
            {
                Data.RequestPuzzle(Data.Puzzle_Url);
            }
        }

        /// <summary>
        /// Same tap logic, using the puzzle collection and Puzzle_Url.
        /// </summary>
        private void puzzleList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var itm = puzzleList.SelectedItem as ApiItem;
            if (itm != null && itm.enterable)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        itm.Fav();
                    }
                    catch { }
                }
                else
                {
                    Common.NaviSilderViewPage(Data.PuzzleData, itm, Data.Puzzle_Url);
                }
            }
            else
            {
                Common.ShowMsg("不能看");
            }
        }

        /// <summary>
        /// Same tap logic; the tag list pages with Tags_Url.
        /// </summary>
        private void tagList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var itm = tagList.SelectedItem as ApiItem;
            if (itm != null && itm.enterable)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        itm.Fav();
                    }
                    catch { }
                }
                else
                {
                    Common.NaviSilderViewPage(Data.TagData, itm, Data.Tags_Url);
                }
            }
            else
            {
                Common.ShowMsg("不能看");
            }
        }

        private void tagList_DataRequested(object sender, EventArgs e)
        {
            string s = ((PivotItem)pivot.Items[pivot.SelectedIndex]).Tag.ToString();
            if (s == "tag")
            {
                Data.RequestTags(Data.Tags_Url);
            }
        }

        #endregion         

        /// <summary>
        /// 打开 下载中心
        /// </summary>
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // The bar is hidden while the pop-up window is open. window_WindowClosed_1 shows it
            // again.
            ApplicationBar.IsVisible = false;
            window.IsOpen = true;
        }

        /// <summary>
        /// 同步收藏
        /// </summary>
        private void ApplicationBarIconButton_Click_2(object sender, EventArgs e)
        {
            // Sync first asks the server, via sync_state, whether the user may sync. Only after
            // the user confirms in a dialog are the local database and the page chain started.
            // Each branch that ends the flow early turns the busy indicator off.
            UmengAnalytics.onEvent("118", "同步我的收藏");
            CheckLimit("正在检查同步权限,请稍候...", true);
            HttpHelper.Request(App.Current.ApiRoot.user.sync_state, delegate(HttpWebRequest request, string response, object[] args)
            {
                if (response != null)
                {
                    ApiSync inf = JsonTryParse.Parse<ApiSync>(response);
                    // The HTTP callback is not on the UI thread, so the dialog, the busy indicator
                    // and the database setup are all marshalled through the Dispatcher.
                    base.Dispatcher.BeginInvoke(() =>
                    {
                        if (inf.sync)
                        {
                            if (MessageBox.Show(AppResource.UserTip, AppResource.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                            {
                                CheckLimit("正在获取收藏数据，请稍候...", true);
                                lsData = new List<LoveTable>();
                                ld = new LoveDataDb();
                                // Any database left from an earlier run is deleted, so the table
                                // holds only this sync's favourites.
                                if (ld.DatabaseExists())
                                {
                                    ld.DeleteDatabase();
                                }
                                ld.CreateDatabase();

                                // Favourites already loaded on the love tab are stored first.
                                // RequestImgInDB then carries on from Data.nextUrl to fetch only
                                // the pages not yet loaded.
                                foreach (var item in Data.LoveData)
                                {
                                    lsData.Add(new LoveTable()
                                    {
                                        number = item.number,
                                        small = item.image.small,
                                        orangeImg = item.image.original
                                    });
                                }
                                // Rows are only queued here. Nothing is written until
                                // SubmitChanges runs at the end of the page chain.
                                ld.LoveTable.InsertAllOnSubmit(lsData);
                                lsData.Clear();
                                RequestImgInDB(Data.nextUrl);
                            }
                            else
                            {
                                CheckLimit(AppResource.AppWaiting, false);
                            }
                        }
                        else
                        {
                            CheckLimit(AppResource.AppWaiting, false);
                            Common.ShowMsg(AppResource.UserCaption);
                        }
                    });
                }
                else
                {
                    base.Dispatcher.BeginInvoke(() =>
                    {
                        CheckLimit(AppResource.AppWaiting, false);
                    });
                }
            });
        }

        /// <summary>
        /// 下载全部图片，包括缩略图，cache图
        /// </summary>
        private void RequestImgInDB(string nextUrl)
        {
            // Recursively walks the favourites pages and queues each page's rows into ld. When no
            // next URL is left, it submits all rows in one go and hands them to the background
            // download queue.
            if (string.IsNullOrEmpty(nextUrl))
            {              
                ld.SubmitChanges();
                base.Dispatcher.BeginInvoke(() =>
                {
                    CheckLimit("获取数据完成", false);
                    // Rows with an empty number are skipped. Each other row becomes one unpaused
                    // BackDowload entry, and DownloadQueue.BeginDownload starts working through
                    // them.
                    if (ld.LoveTable.Count() > 0)
                    {
                        Common.ShowMsg("已添加到下载管理");
                        foreach (var item in ld.LoveTable)
                        {
                            if (!string.IsNullOrEmpty(item.number))
                            {
                                App.Current.backs.Add(new BackDowload
                                {
                                    name = item.number,
                                    original = item.orangeImg,
                                    small = item.small,
                                    isPause = false
                                });
                            }
                        }
                        DownloadQueue.BeginDownload();
                    }
                    else
                    {
                        // An empty table means the user has no favourites. InitEnd deletes the
                        // database and resets the state.
                        InitEnd("您当前还没有收藏的图片");
                    }
                });
            }
            else
            {
                // Data.nextUrl is read again here. Each response overwrites it with link.next, and
                // that drives the recursion. The chain moves on only when a response has content.
                // An empty response ends the chain and clears the busy indicator.
                string s = Data.nextUrl;
                HttpHelper.Request(s, delegate(HttpWebRequest request, string response, object[] args)
                {
                    if (!string.IsNullOrEmpty(response))
                    {
                        var ai = JsonTryParse.Parse<ApiList>(response);
                        Data.nextUrl = ai.link.next;
                        foreach (var item in ai.data)
                        {
                            // lsData is only a staging list for each page; it is cleared after
                            // every InsertAllOnSubmit, so it never holds more than one page.
                            lsData.Add(new LoveTable()
                            {
                                number = item.number,
                                small = item.image.small,
                                orangeImg = item.image.original
                            });                          
                        }
                        ld.LoveTable.InsertAllOnSubmit(lsData);
                        lsData.Clear();
                        RequestImgInDB(Data.nextUrl);
                    }
                    else
                    {
                        base.Dispatcher.BeginInvoke(() =>
                        {
                            CheckLimit(AppResource.AppWaiting, false);
                        });
                    }
                }); 
            }
        }

        #region 下载 保存相册
        /// <summary>
        /// State shared by the picture-saving chain. processCount counts pictures handled across
        /// all batches and is used to skip rows already done. num indexes the current batch in
        /// lsData. b is true while a save run is active; clearing it cancels the run at the next
        /// step and makes the back key ask before leaving.
        /// </summary>
        int allCount, processCount;
        LoveDataDb ld;
        List<LoveTable> lsData;
        Boolean b;
        int num;

        /// <summary>
        /// Starts the save chain at lsData[num]. lsData must already hold a non-empty batch, or the
        /// indexer throws and the catch ends the run silently.
        /// </summary>
        private void DownloadImg()
        {
            try
            {
                ApplicationBar.IsVisible = false;
                busy.Content = "正在同步...";
                b = true;
                RequestImg(lsData[num]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// name is a field because the WebClient completion handler needs it. That works only
        /// because one picture is in flight at a time: the next RequestImg starts only from
        /// ShowProcess.
        /// </summary>
        MediaLibrary library;
        string name;

        /// <summary>
        /// Saves one row's original image to the phone's media library, unless a picture with the
        /// same name already exists. In that case the row counts as done at once.
        /// </summary>
        private void RequestImg(LoveTable data)
        {
            if (library == null)
            {
                library = new MediaLibrary();
            }
            name = data.number + ".jpg";
            // Duplicates are detected by file name only. For example, number "123" becomes
            // "123.jpg", and any existing picture with that name skips the download.
            int c = library.Pictures.Count(o => o.Name == name);
            if (c == 0)
            {
                WebClient wc = new WebClient();
                // The Completed handler is attached after OpenReadAsync returns. The event is
                // raised later, on completion, so it is not missed.
                wc.OpenReadAsync(new Uri(data.orangeImg, UriKind.Absolute));
                wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            }
            else
            {
                ShowProcess();
            }
        }

        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            try
            {
                // e.Result throws if the download failed. The catch swallows that, and the finally
                // still advances the chain, so one bad picture does not stop the run.
                using (var stream = e.Result)
                {
                    if (stream.Length > 0)
                    {
                        library.SavePicture(name, stream);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                ShowProcess();
            }
        }

        /// <summary>
        /// Advances the chain on the UI thread: it counts the finished picture, updates the
        /// percentage, and then takes the next row in the batch. If b has been cleared, it cancels
        /// through InitEnd. When a batch of up to 60 rows is used up, it loads the next one from
        /// the database, skipping processCount rows.
        /// </summary>
        private void ShowProcess()
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                try
                {
                    num++;
                    processCount++;
                    CheckLimit(string.Format("已完成：{0}% ({1}/{2})", ProcessContract2(processCount, allCount), processCount, allCount), true);
                    // The b test comes after the batch check, so a cancel is noticed only once the
                    // current picture has finished.
                    if (num < lsData.Count && b)
                    {
                        RequestImg(lsData[num]);
                    }
                    else if (!b)
                    {
                        InitEnd("操作取消");
                    }
                    else
                    {
                        lsData.Clear();
                        // Batches are read fresh from ld.LoveTable. For example, after 60
                        // pictures, Skip(60).Take(60) yields rows 61 to 120. An empty result means
                        // every row is done.
                        lsData = ld.LoveTable.Skip(processCount).Take(60).ToList();
                        if (lsData.Count > 0)
                        {
                            num = 0;
                            RequestImg(lsData[num]);
                        }
                        else
                        {
                            InitEnd("同步完成");
                        }
                    }
                }
                catch { }
            });
        }

        /// <summary>
        /// Returns n1/n2 as a whole percentage rounded to two decimals first. For example, 1/3 =
        /// 0.3333 rounds to 0.33 and gives 33, while 2/3 gives 67. When n2 is 0 the float result is
        /// Infinity or NaN, Convert.ToDecimal throws, and 0 is returned.
        /// </summary>
        private int ProcessContract2(int n1, int n2)
        {
            try
            {
                decimal d = System.Convert.ToDecimal(float.Parse(n1.ToString()) / float.Parse(n2.ToString()));
                int result = System.Convert.ToInt32(Math.Round(d, 2) * 100);
                return result;
            }
            catch { }
            return 0;
        }

        /// <summary>
        /// The parameter b shadows the field b, so this only sets the busy text and spinner and
        /// never changes the save-run state. The app bar is hidden while busy and shown again
        /// otherwise.
        /// </summary>
        private void CheckLimit(string msg, bool b)
        {
            busy.Content = msg;
            // IsRunning is assigned only when it actually changes, which avoids restarting the
            // indicator's animation on each progress update.
            if (!busy.IsRunning.Equals(b))
            {
                busy.IsRunning = b;
            }
            if (b)
            {
                ApplicationBar.IsVisible = false;
            }
            else
            {
                ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Ends a sync or save run: it clears the counters and the staging list, deletes and
        /// disposes the local database, restores the bar and the idle detection, and shows msg. A
        /// single try covers every step, so a failure in one step, such as ld still being null,
        /// skips all the steps after it.
        /// </summary>
        private void InitEnd(string msg)
        {
            try
            {
                b = false;
                num = 0;
                processCount = 0;
                lsData.Clear();
                ld.DeleteDatabase();
                ld.Dispose();
                ApplicationBar.IsVisible = true;
                busy.IsRunning = false;
                // Restored to Enabled so the phone can sleep again once the run is over.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Enabled;
                Common.ShowMsg(msg);
                if (library != null)
                {
                    library.Dispose();
                    library = null;
                }
            }
            catch
            {
            }
        }

        private void window_WindowClosed_1(object sender, WindowClosedEventArgs e)
        {
            ApplicationBar.IsVisible = true;
        }

        private void Grid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            window.IsOpen = false;
        }
        #endregion

        #region 返回键
        /// <summary>
        /// While a save run is active (b is true), the user must confirm before leaving. Cancelling
        /// the dialog keeps the page. Otherwise, if the downloads tab is in check mode, Back only
        /// leaves check mode and restores the normal button.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {            
            base.OnBackKeyPress(e);
            if (b)
            {
                if (MessageBox.Show(AppResource.DownLever,AppResource.AppTitle,MessageBoxButton.OKCancel)!=MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }
            }
            else
            {
                // Index 1 is the downloads tab, the one that enters check mode.
                if (pivot.SelectedIndex == 1 && downList.IsCheckModeActive)
                {
                    downList.IsCheckModeActive = false;
                    ApplicationBar.Buttons.Clear();
                    ApplicationBar.Buttons.Add(bar1);
                    e.Cancel = true;
                }
            }
        }
        #endregion

        #region 已取消导航回收资源
        /// <summary>
        /// When the page is removed from the back stack, it releases the media library and the list
        /// images. Data and DataContext are then set to null, so the collections can be collected;
        /// errors during this clean-up are ignored.
        /// </summary>
        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                if (library != null)
                {
                    library.Dispose();
                    library = null;
                }
                ClearData();

                Data = null;
                DataContext = null;
            }
            catch
            {
            }          
        }
        #endregion

        /// <summary>
        /// 批量删除我的下载
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Enters multi-select on the downloads list and swaps the bar to the single
            // delete-confirm button kept in bar2.
            downList.IsCheckModeActive = true;
            ApplicationBar.Buttons.Clear();
            ApplicationBar.Buttons.Add(bar2);
        }

        /// <summary>
        /// Deletes the checked downloads on the server, and removes them from the local collection
        /// only when the server reports state 0.
        /// </summary>
        private void ApplicationBarIconButton_Click_3(object sender, EventArgs e)
        {
            try
            {
                int counts = downList.CheckedItems.Count();
                if (counts > 0)
                {
                    Common.ShowMsg("正在删除,请稍候...");
                    // counts is reused: first it tests that something is checked, then it numbers
                    // the form keys from 0.
                    counts = 0;
                    IDictionary<string, string> requestRemoveIds = new Dictionary<string, string>();
                    List<ApiItem> aiList = new List<ApiItem>();
                    foreach (object o in downList.CheckedItems)
                    {
                        ApiItem item = o as ApiItem;
                        if (item != null)
                        {
                            aiList.Add(item);
                            // Each checked item becomes an indexed form field. For two items this
                            // gives "group_ids[0]" and "group_ids[1]", each holding that item's
                            // group_id.
                            requestRemoveIds.Add("group_ids[" + counts + "]", item.group_id.ToString());
                            counts++;
                        }
                    }
                  
                    HttpPost hp = new HttpPost();
                    hp.BackJson += new PostBackJson(delegate(string getBackJson)
                    {
                        base.Dispatcher.BeginInvoke(() =>
                        {
                            var am = JsonTryParse.Parse<ApiResult>(getBackJson);
                            // A null parse result, from an unreadable or missing response, shows
                            // no message. Either way, check mode is left and the normal button is
                            // restored.
                            if (am != null && am.state == 0)
                            {
                                foreach (ApiItem item in aiList)
                                {
                                    Data.DownData.Remove(item);
                                }
                                aiList.Clear();
                                Common.ShowMsg("操作成功");
                            }
                            else if (am != null)
                            {
                                Common.ShowMsg(am.info);
                            }
                            downList.IsCheckModeActive = false;
                            ApplicationBar.Buttons.Clear();
                            ApplicationBar.Buttons.Add(bar1);
                        });
                    });
                    hp.PostUrl(App.Current.ApiRoot.user.remove_download, requestRemoveIds);
                }
                else
                {
                    Common.ShowMsg("选择项不能为空");
                }
            }
            catch { }
        }
    }
}
