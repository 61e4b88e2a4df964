/*
 * Favorites page that shows the user's saved wallpapers through a LoveData view model and can copy
 * synced wallpapers into the phone's picture library. A sync first asks the server whether syncing
 * is allowed, then fetches the list and processes the images one at a time. RequestImg either
 * skips a picture already saved under the same name or downloads and saves it, and every step ends
 * in ShowProcess, which advances num and starts the next item. The fields b, num, lsData, library
 * and name are shared along this chain, and b also acts as the cancel switch that the back key
 * clears.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using DorreTor.api;
using DorreTor.module;
using Microsoft.Phone.Shell;
using Microsoft.Live;
using DorreTor.lang;
using DorreTor.scroll;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;

namespace DorreTor.oauth.oauthXaml
{
    public partial class Love : PhoneApplicationPage
    {
        /// <summary>
        /// Replaced by the refresh button; the new instance becomes the data context only after its
        /// first page of items arrives.
        /// </summary>
        private LoveData Data;
        /// <summary>
        /// 阻止线程
        /// </summary>
        private bool b = false;
        /// <summary>
        /// lsData holds the synced items and num is the index of the one being processed; num goes
        /// back to 0 when a run ends.
        /// </summary>
        List<ApiSync.Data> lsData;
        int num;
        private MediaLibrary library;
        private string name;
        public Love()
        {
            InitializeComponent();
            Data = new LoveData();
            Common.LoaclizedApplicationBar(this.ApplicationBar);
            this.DataContext = Data;
        }

        /// <summary>
        /// 导航
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    break;
                case NavigationMode.Back:
                    return;
                default:
                    return;
            }
            // Only a fresh navigation sets the title, with the lumit query value appended in
            // parentheses; returning to the page leaves it unchanged.
            title.Text = AppResource.UserMyLove + string.Format("({0})", base.NavigationContext.QueryString["lumit"]);
            MyStatic.WaitState();
          }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // While a download run is active, back asks for confirmation. OK clears b, so the run
            // stops at its next ShowProcess with a cancel message and the page closes; any other
            // answer cancels the back navigation.
            if (b)
            {
                if (MessageBox.Show(AppResource.DownLever, AppResource.AppTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    b = false;
                    return;
                }
                e.Cancel = true;
            }
        }

        #region 方法

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            if (button.Text == AppResource.BarSync)
            {
                if (MessageBox.Show(AppResource.UserTip, AppResource.AppTitle, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return;
                }
                UmengSDK.UmengAnalytics.onEvent("118","同步我的收藏");
                string url = App.Current.ApiRoot.user.sync_state;
                // Two requests run in sequence: the sync state decides whether the sync list is
                // fetched at all, and when sync is false a message is shown instead.
                HttpHelper.Request(url, (request, response, args) =>
                {
                    if (request != null)
                    {
                        using (Stream stream = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                        {
                            ApiSync data = stream.Parse<ApiSync>();
                            if (data.sync)
                            {
                                string surl = App.Current.ApiRoot.user.sync;
                                HttpHelper.Request(surl, (rs, rp, a) =>
                                {
                                    if (rs != null)
                                    {
                                        using (Stream iestream = new MemoryStream(Encoding.UTF8.GetBytes(rp)))
                                        {
                                            ApiSync dta = iestream.Parse<ApiSync>();
                                            // The download chain touches page controls, so it
                                            // starts on the UI thread, and only when the list has
                                            // at least one item.
                                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                if (dta != null && dta.data != null && dta.data.Count > 0)
                                                {
                                                    lsData = dta.data;
                                                    DownloadImg();
                                                }
                                            });
                                        }
                                    }
                                });
                            }
                            else
                            {
                                Common.ShowMsg(AppResource.UserCaption);
                            }
                        }
                    }
                });
                return;
            }
            if (button.Text == AppResource.OauthHelp)
            {
                // The help text sits in a ScrollViewer so long text can scroll inside the prompt,
                // whose action buttons are removed.
                ScrollViewer sv = new ScrollViewer();
                TextBlock txt = new TextBlock();
                txt.FontSize = 26;
                txt.TextWrapping = TextWrapping.Wrap;
                txt.Text = AppResource.OauthLoveHelp;
                sv.Content = txt;
                var mesPrompt = new Coding4Fun.Phone.Controls.MessagePrompt();
                mesPrompt.ActionPopUpButtons.Clear();
                mesPrompt.Body = sv;
                mesPrompt.Show();
                return;
            }
            if (button.Text == AppResource.BarReflash)
            {
                // The LoveData constructor starts its request at once, and the old list stays
                // visible until Data__Comput swaps the data context.
                Data = new LoveData();
                Data._Comput += new LoveData.Comput(Data__Comput);
            }
        }

        private void Data__Comput()
        {
            // Unsubscribes first, so later pages loaded by scrolling do not reassign the data
            // context.
            Data._Comput -= Data__Comput;
            this.DataContext = Data;
        }

        private void DownloadImg()
        {
            try
            {
                // Hides the bar and shows the progress grid for the whole run, and sets b so
                // ShowProcess keeps going and the back key asks before leaving. Any exception here
                // is swallowed.
                ApplicationBar.IsVisible = false;
                vaGrid.Visibility = Visibility.Visible;
                b = true;
                RequestImg(lsData[num]);
            }
            catch
            {
            }
        }

        private void RequestImg(ApiSync.Data data)
        {
            library = new MediaLibrary();
            // The picture name is the item key plus .jpg in lower case, so key AB12 gives
            // ab12.jpg. When a picture with that name is already in the library, nothing is
            // downloaded and the item only advances the counter.
            name = (data.key + ".jpg").ToLower();
            var result = from Picture pic in library.Pictures where pic.Name == name select pic;
            int ac = result.Count();
            if (ac == 0)
            {
                WebClient wc = new WebClient();
                wc.OpenReadAsync(new Uri(data.url));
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
                //先拿到这个流
                using (Stream stream = e.Result)
                {
                    // The downloaded stream is decoded into a WriteableBitmap and re-encoded as
                    // JPEG at quality 100 before it is saved under the name chosen in RequestImg.
                    WriteableBitmap wb = new WriteableBitmap(480, 800);
                    wb.LoadJpeg(stream);
                    using (MemoryStream readerStream = new MemoryStream())
                    {
                        wb.SaveJpeg(readerStream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                        // SaveJpeg leaves the position at the end of the stream, so it is rewound
                        // for SavePicture to read from the first byte.
                        readerStream.Seek(0, 0);//这个方法有点重要呀
                        library.SavePicture(name, readerStream);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // Runs whether or not the download and save succeeded, so one failed image does not
            // stop the chain.
            ShowProcess();
        }

        private void ShowProcess()
        {
            try
            {
                // num counts finished items; the next item is requested only while items remain
                // and b has not been cleared by the back key.
                num++;
                txtJindu.Text = AppResource.AppWaiting + ProcessContract2(num, lsData.Count) + "%";
                if (num != lsData.Count && b)
                {
                    RequestImg(lsData[num]);
                }
                else
                {
                    // If b is still set, the run reached the end; if it is cleared, the run was
                    // cancelled. In both cases the UI is restored and num and b are reset for the
                    // next sync.
                    if(b){
                    Common.ShowMsg("同步完成");}
                    else
                    {
                        Common.ShowMsg("操作取消");
                    }
                    ApplicationBar.IsVisible = true;
                    vaGrid.Visibility = Visibility.Collapsed;
                    num = 0;
                    b = false;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns n1 as a whole percentage of n2, with the ratio rounded to two decimals first.
        /// For example, 1 of 3 gives 0.333…, which rounds to 0.33 and is returned as 33. Any
        /// conversion error yields 0.
        /// </summary>
        private int ProcessContract2(int n1, int n2)
        {
            try
            {
                decimal db = Convert.ToDecimal((float.Parse(n1.ToString()) / float.Parse(n2.ToString())));
                int rdb = Convert.ToInt32(Math.Round(db, 2) * 100);
                return rdb;
            }
            catch
            {
            }
            return 0;
        }
        #endregion
    }
}
