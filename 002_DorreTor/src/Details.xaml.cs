/*
 * Shows a zoomable, swipeable image viewer over a list of items handed over through App.Current
 * under the keys "list", "item" and "next", with a DetailsData object as binding context. Pinch,
 * double-tap and drag handlers all work on one shared transform through storyboards, and reset
 * pulls scale and translation back into bounds afterwards. A drag at scale 1 that goes more than
 * 100 pixels sideways plays a slide storyboard, and its completion moves the data to the next or
 * previous item. A single tap starts a 250 ms timer that toggles the application bar, unless a tap
 * on a prompt raised istabprompt first. The download button waits for SaveSource to open, then
 * writes a JPEG to the media library and shows a toast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System.Windows.Threading;
using DorreTor.api;
using DorreTor.ctrls;

namespace DorreTor
{
    public partial class Details : PhoneApplicationPage
    {
        /// <summary>
        /// Binding context for the page, created once in the constructor; its ComplateDetailEvent
        /// is what starts the info animation after a RequestInfo call.
        /// </summary>
        private data.DetailsData data
        {
            get;
            set;
        }

        /// <summary>
        /// Limits the read of the App.Current handoff to the first navigation to this instance, so
        /// coming back from a Search page does not initialise the list again.
        /// </summary>
        bool isfirst = true;
        /// <summary>
        /// A double tap toggles between this scale and 1.
        /// </summary>
        private const double doubleTapScale = 2.0;
        /// <summary>
        /// ScaleX captured at pinch start; DistanceRatio is measured from the start of the pinch,
        /// so each delta multiplies this value rather than the current scale.
        /// </summary>
        double initialScale = 1.0;
        /// <summary>
        /// Set from the query "clear=true" and passed on to Search as "two" instead of "one".
        /// </summary>
        bool isClear = false;
        /// <summary>
        /// Running translation during a drag, seeded from the transform at drag start.
        /// </summary>
        Point point;
        /// <summary>
        /// Item captured when a save starts, so the saved key and the dlview request belong to the
        /// item that was showing when download was pressed.
        /// </summary>
        ApiItem temp;
        /// <summary>
        /// Blocks a second download while one is pending; either image event clears it.
        /// </summary>
        bool saving = false;

        bool isShowInfo2 = false;

        /// <summary>
        /// Acts only on a change. Showing plays showReviews and makes reviewTips visible; hiding
        /// only plays hideReviews. The image stops taking hits while the panel is shown, so
        /// gestures don't reach it.
        /// </summary>
        private bool ShowInfo2
        {
            get
            {
                return isShowInfo2;
            }
            set
            {
                if (isShowInfo2 != value)
                {
                    isShowInfo2 = value;
                    if (isShowInfo2)
                    {
                        showReviews.Begin();
                        reviewTips.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                        hideReviews.Begin();
                    image.IsHitTestVisible = !isShowInfo2;
                }
            }
        }

        bool isShowInfo = false;

        /// <summary>
        /// When info is already loaded, showInfo plays at once; otherwise RequestInfo is called and
        /// data_ComplateDetailEvent starts showInfo later. The panel is made visible now and
        /// collapsed by hideInfo_Completed.
        /// </summary>
        private bool ShowInfo
        {
            get
            {
                return isShowInfo;
            }
            set
            {
                if (isShowInfo != value)
                {
                    isShowInfo = value;
                    if (isShowInfo)
                    {
                        if (this.data.HasInfo)
                            showInfo.Begin();
                        else
                            this.data.RequestInfo();
                        infoPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                        hideInfo.Begin();

                    image.IsHitTestVisible = !isShowInfo;
                }
            }
        }

        public Details()
        {
            InitializeComponent();
            data = new data.DetailsData();
            data.ComplateDetailEvent += new data.DetailsData.ComplateDetailDelegate(data_ComplateDetailEvent);
            DataContext = this.data;
            // One-shot delay for single taps: GestureListener_Tap starts it, the tick toggles the
            // app bar, and a double tap stops it in time so it does not toggle.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(250);
            timer.Tick += new EventHandler(timer_Tick);
            DorreTor.module.Common.LoaclizedApplicationBar(this.ApplicationBar);

            // Stays collapsed until ShowInfo2 is first set to true.
            reviewTips.Visibility = Visibility.Collapsed;
            // Both buttons share this handler and the Tag picks the action. istabprompt is raised
            // so the same tap reaching the gesture listener does not start the app bar timer.
            // "review" turns off future tips and opens the store review; "none" only turns them
            // off; any other tag just hides the panel.
            reviewTips.Click += (ss, ee) =>
            {
                istabprompt = true;
                timer.Stop();
                ShowInfo2 = false;

                string tag = (string)((Button)ss).Tag;
                switch (tag)
                {
                    case "review":
                        module.Common.ReviewTips = false;
                        UmengSDK.UmengAnalytics.onEvent("110", "好评弹框");
                        Microsoft.Phone.Tasks.MarketplaceReviewTask mrt = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
                        mrt.Show();
                        break;
                    case "none":
                        module.Common.ReviewTips = false;
                        break;
                }
            };
        }

        /// <summary>
        /// One-shot flag set by taps on prompts; GestureListener_Tap consumes it and clears it.
        /// </summary>
        bool istabprompt = false;
        DispatcherTimer timer;

        private void timer_Tick(Object sender, EventArgs e)
        {
            // Stopped first so each started timer ticks only once.
            timer.Stop();
            if (this.ApplicationBar != null)
                this.ApplicationBar.IsVisible = !this.ApplicationBar.IsVisible;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on every navigation away, including to Search; because isfirst is already
            // false, nothing is read back from App.Current on return.
            App.Current.Clear();
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (isfirst)
            {
                isfirst = false;
                var list = App.Current.Get<IList<ApiItem>>("list");
                // With no list handed over, the page goes back before any initialisation.
                if (list == null || list.Count == 0)
                {
                    NavigationService.GoBack();
                    return;
                }
                var item = App.Current.Get<ApiItem>("item");
                this.data.InitList(list, item);
                this.data.NextUrl = App.Current.Get<string>("next");
                if (NavigationContext.QueryString.ContainsKey("clear") && NavigationContext.QueryString["clear"] == "true")
                    isClear = true;
            }
        }

        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // A running reset animation is stopped so it doesn't fight the pinch.
            rest_s.Stop();
            initialScale = transform.ScaleX;
        }

        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // Example: ScaleX 1.5 at start with ratio 2 gives 3; ratio 3 gives 4.5, capped at 4.
            // There is no lower cap here; reset raises anything below 1.
            double newScale = initialScale * e.DistanceRatio;
            if (newScale > 4) 
                newScale = 4;
            animx_s.To = newScale;
            animy_s.To = newScale;
            story_s.Begin();
        }

        private void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            // data.Source() is called only when the pinch ends zoomed in; reset then clamps scale
            // and position.
            if (transform.ScaleX > 1)
                this.data.Source();
            reset();
        }

        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            point = new Point(transform.TranslateX, transform.TranslateY);
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            point.X += e.HorizontalChange;
            // Vertical movement is applied only when zoomed in, so at scale 1 a drag is purely
            // horizontal, which is what move checks to switch images.
            if (transform.ScaleY > 1)
                point.Y += e.VerticalChange;
            animx.To = point.X;
            animy.To = point.Y;
            story.Begin();
        }

        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            // At scale 1 a successful swipe leaves positioning to the slide storyboard and skips
            // reset; otherwise reset pulls the translation back, to 0 at scale 1 since the bounds
            // are then zero.
            if (transform.ScaleX == 1)
                if (move(transform.TranslateX))
                    return;
            reset();
        }

        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            timer.Stop();
            // Toggles: below 2 it zooms to 2, at 2 or above it goes back to 1. The transform is
            // also assigned the target directly, as reset does.
            if (transform.ScaleX < doubleTapScale)
            {
                var s = doubleTapScale;
                rest_s_x.To = s;
                rest_s_y.To = s;
                rest_s.Begin();
                transform.ScaleY = s;
                transform.ScaleX = s;
            }
            else
            {
                var s = 1;
                rest_s_x.To = s;
                rest_s_y.To = s;
                rest_s.Begin();

                transform.ScaleY = s;
                transform.ScaleX = s;
            }

            if (transform.ScaleX > 1)
                this.data.Source();
            reset();
        }

        /// <summary>
        /// 滑动切换图片
        /// </summary>
        /// <returns>导致切换图片返回True</returns>
        private bool move(double org)
        {
            bool move = false;
            int off = 100;
            // Example: 150 with a previous item plays move_right_pre and returns true; -150 with a
            // next item plays move_left_pre; 150 with no previous item returns false and the
            // caller resets.
            if (org > off || org < -off)
            {
                if (org > off)
                {
                    if (this.data.HasPrev)
                    {
                        move_right_pre.Begin();
                        move = true;
                    }
                }
                else if (this.data.HasNext)
                {
                    move_left_pre.Begin();
                    move = true;
                }
            }
            return move;
        }

        /// <summary>
        /// Clamps scale to the range 1 to 3, then keeps the translation within ±(scale-1)·240
        /// horizontally and ±(scale-1)·400 vertically. Example: scale 2 gives bounds of 240 and
        /// 400; TranslateX 300 exceeds 240 and is pulled to 240, while -50 stays.
        /// </summary>
        private void reset()
        {
            if (transform.ScaleX < 1)
            {
                rest_s_x.To = 1;
                rest_s_y.To = 1;
                rest_s.Begin();
                transform.ScaleX = transform.ScaleY = 1;
            }
            else if (transform.ScaleX > 3)
            {
                rest_s_x.To = 3;
                rest_s_y.To = 3;
                rest_s.Begin();
                transform.ScaleX = transform.ScaleY = 3;
            }
            double px, py, lx, ly;
            px = (transform.ScaleX - 1) * 240;
            py = (transform.ScaleY - 1) * 400;

            // Each target starts at the current translation and is replaced only when that edge
            // overshoots.
            rest_x_t.To = transform.TranslateX;
            lx = transform.TranslateX - px;
            if (lx > 0)
                rest_x_t.To = px;
            lx = transform.TranslateX + px;
            if (lx < 0)
                rest_x_t.To = -px;
            rest_y_t.To = transform.TranslateY;
            ly = transform.TranslateY - py;
            if (ly > 0)
                rest_y_t.To = py;
            ly = transform.TranslateY + py;
            if (ly < 0)
                rest_y_t.To = -py;

            // The same edge tests are repeated to decide whether any axis needs the translation
            // animation at all.
            lx = transform.TranslateX - px;
            bool x = false;
            if (lx > 0)
                x = true;
            lx = transform.TranslateX + px;
            if (lx < 0)
                x = true;

            ly = transform.TranslateY - py;
            bool y = false;
            if (ly > 0)
                y = true;
            ly = transform.TranslateY + py;
            if (ly < 0)
                y = true;

            // Whenever either axis is out of range, both snap to the animation's targets, which
            // keep an in-range axis where it is.
            if (x || y)
            {
                rest_t.Begin();
                transform.TranslateX = rest_x_t.To.Value;
                transform.TranslateY = rest_y_t.To.Value;
            }
        }

        private void move_left_pre_Completed(object sender, EventArgs e)
        {
            // Runs after the slide-out storyboard: the data moves to the next item first, then
            // move_left plays the slide-in.
            this.data.Next();

            move_left.Begin();
        }

        private void move_right_pre_Completed(object sender, EventArgs e)
        {
            this.data.Prev();
            move_right.Begin();
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = sender as ListBox;
            // Resetting SelectedIndex below raises this event again with -1, which this guard
            // ignores; the reset lets the same tag be chosen again.
            if (list.SelectedIndex == -1)
                return;
            TagItem item = list.SelectedItem as TagItem;
            // Tag url and name are escaped into the query; clear is "two" when this page itself
            // was opened with clear=true.
            NavigationService.Navigate(new Uri("/Search.xaml?clear=" + (isClear ? "two" : "one") + "&url=" + Uri.EscapeDataString(item.url) + "&title=" + Uri.EscapeDataString(item.name), UriKind.Relative));
            list.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            // The action is chosen by comparing the button text with the localised resource
            // strings.
            if (button.Text == lang.AppResource.BarDownload)
            {
                if (saving)
                    return;
                ShowInfo = false;
                try
                {
                    MediaLibrary library = new MediaLibrary();
                    // The file name is the current key plus ".jpg", lower-cased; if a picture with
                    // that name exists, the user confirms before saving again.
                    var name = (this.data.Current.key + ".jpg").ToLower();
                    var cnt =
                        (from b in library.Pictures
                         where b.Name == name
                         select b).Count();
                    if (cnt == 0 || MessageBox.Show(lang.AppResource.DetailExists, lang.AppResource.DetailSave, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        // saving is raised before the handlers and Source(true), so taps during
                        // the load return early.
                        saving = true;
                        temp = this.data.Current;
                        // Handlers are attached before Source(true) is called; whichever fires
                        // first removes both.
                        this.data.SaveSource.ImageOpened += new EventHandler<RoutedEventArgs>(bitmap_ImageOpened);
                        this.data.SaveSource.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(bitmap_ImageFailed);
                        this.data.Source(true);
                        UmengSDK.UmengAnalytics.onEvent("107", "下载");
                    }
                }
                catch
                {
                    // Any exception above ends in the failure toast; the inner catch drops an
                    // exception from the toast itself.
                    try
                    {
                        this.ShowSaveMessage(false);
                    }
                    catch { }
                }
            }
            else if (button.Text == lang.AppResource.BarInfo)
                ShowInfo = !ShowInfo;
            else if (button.Text == lang.AppResource.BarHome)
                DorreTor.module.Common.GoHome(this.NavigationService);
        }

        private void bitmap_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            saving = false;
            // Removing a newly created delegate works because delegate equality is by target and
            // method. Both handlers go, so the next save does not add a second pair.
            this.data.SaveSource.ImageFailed -= new EventHandler<ExceptionRoutedEventArgs>(bitmap_ImageFailed);
            this.data.SaveSource.ImageOpened -= new EventHandler<RoutedEventArgs>(bitmap_ImageOpened);
            this.ShowSaveMessage(false);
        }

        private void reviewTips_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            istabprompt = true;
            timer.Stop();
        }

        void ShowReviewTips()
        {
            // Runs only while the ReviewTips setting is on; the panel is shown through
            // Dispatcher.BeginInvoke.
            if (module.Common.ReviewTips)
                this.Dispatcher.BeginInvoke(() =>
                    {
                        ShowInfo2 = true;
                    });
        }

        void ShowSaveMessage(bool succeeded)
        {
            // Success toasts are green and failure toasts red. Only a success toast marks its tap
            // with istabprompt and, once it completes, offers the review tips.
            Coding4Fun.Phone.Controls.ToastPrompt prompt = new Coding4Fun.Phone.Controls.ToastPrompt();
            prompt.Foreground = new SolidColorBrush(Colors.White);
            prompt.TextOrientation = System.Windows.Controls.Orientation.Vertical;
            if (succeeded)
            {
                prompt.Title = lang.AppResource.DetailSucceeded;
                prompt.Message = lang.AppResource.DetailSucceedText;
                prompt.Background = new SolidColorBrush(Color.FromArgb(255, 0, 100, 0));
                prompt.Tap += (ss, ee) =>
                    {
                        istabprompt = true;
                        timer.Stop();
                    };
                prompt.Completed += (ss, ee) =>
                    {
                        ShowReviewTips();
                    };
            }
            else
            {
                prompt.Title = lang.AppResource.DetailFailed;
                prompt.Message = lang.AppResource.DetailFailText;
                prompt.Background = new SolidColorBrush(Color.FromArgb(255, 100, 0, 0));
            }
            prompt.Show();
        }

        private void bitmap_ImageOpened(object sender, RoutedEventArgs e)
        {
            saving = false;
            BitmapImage bitmap = sender as BitmapImage;
            this.data.SaveSource.ImageOpened -= new EventHandler<RoutedEventArgs>(bitmap_ImageOpened);
            this.data.SaveSource.ImageFailed -= new EventHandler<ExceptionRoutedEventArgs>(bitmap_ImageFailed);

            MediaLibrary mediaLib = new MediaLibrary();
            var wbitmap = new WriteableBitmap(bitmap);

            using (MemoryStream ms = new MemoryStream())
            {
                // Re-encoded at full pixel size with quality 100; the stream is rewound because
                // SaveJpeg leaves it positioned at the end.
                wbitmap.SaveJpeg(ms, wbitmap.PixelWidth, wbitmap.PixelHeight, 0, 100);
                ms.Seek(0, SeekOrigin.Begin);
                mediaLib.SavePicture(temp.key, ms);
                this.ShowSaveMessage(true);
                // After saving, a request goes to the item's dlview with no callback.
                module.HttpHelper.Request(temp.dlview, null);
            }
        }

        private void bitmap_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
        }

        private void data_ComplateDetailEvent()
        {
            showInfo.Begin();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both panels are checked independently, so one press closes whichever are open, and
            // the page is left only when neither is open.
            if(ShowInfo)
            {
                e.Cancel = true;
                ShowInfo = false;
            }
            if (ShowInfo2)
            {
                e.Cancel = true;
                ShowInfo2 = false;
            }
        }

        private void hideInfo_Completed(object sender, EventArgs e)
        {
            // Collapsed only after the hide animation finishes, so the panel is visible while it
            // animates out.
            infoPanel.Visibility = Visibility.Collapsed;
        }

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Each tap restarts the 250 ms timer, so a second tap inside that window (the double
            // tap) can stop it. A tap flagged by a prompt is ignored here and the flag is cleared.
            if (!istabprompt)
            {
                timer.Stop();
                timer.Start();
            }
            istabprompt = false;
        }
    }
}
