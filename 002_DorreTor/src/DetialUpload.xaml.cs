/*
 * Shows a cropped image that an earlier page saved under the isolated-storage name "crop_img", and
 * lets the user type up to five tags before uploading it. OnNavigatedTo loads that file into the
 * Image control, records its pixel size in DuData.recal, then deletes the file. The upload button
 * defers its work by one timer tick, then checks the server with a combined hash of the JPEG and
 * its size, and posts the image with its tags only if that check returns state 0. DuData holds six
 * TagText rows bound to the page, and each text box writes back into the row whose index is in its
 * Tag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using DorreTor.data;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using DorreTor.module;
using System.IO;
using DorreTor.api;
using DorreTor.oauth;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using System.Security.Cryptography;

namespace DorreTor
{
    public partial class DetialUpload : PhoneApplicationPage
    {
        /// <summary>
        /// Bound as the DataContext; holds the tag rows and the size text shown on the page.
        /// </summary>
        DuData data;
        public DetialUpload()
        {
            InitializeComponent();
            data = new DuData();
            this.DataContext = data;
            // Registers the title element as the header for the Telerik slide-continuum page
            // transition.
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // When arriving with a "crop" query key, the previous page is dropped from the
                // back stack, so Back skips it and returns to the page before it.
                if (this.NavigationContext.QueryString.ContainsKey("crop"))
                {
                    this.NavigationService.RemoveBackEntry();
                }
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Open throws if no cropped file exists; the empty catch then leaves
                    // img without a source, and the upload handler later sees a null bitmap and
                    // restores the UI.
                    using (IsolatedStorageFileStream fStream = new IsolatedStorageFileStream("crop_img", FileMode.Open, isf))
                    {
                        BitmapImage bImage = new BitmapImage();
                        bImage.SetSource(fStream);
                        WriteableBitmap wb = new WriteableBitmap(bImage);
                        // The size is shown as width*height, for example "480*800" for a 480 by
                        // 800 pixel image.
                        data.recal = wb.PixelWidth + "*" + wb.PixelHeight;
                        img.Source = wb;
                    }
                    // The file is deleted after it is read, so revisiting the page does not show
                    // the same image again.
                    isf.DeleteFile("crop_img");
                }
            }
            catch { }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            try
            {
                // The app bar is hidden and the busy indicator started before any work begins, and
                // every failure path below reverses both.
                this.ApplicationBar.IsVisible = false;
                busyIndicator.IsRunning = true;
                // Moving focus to the page makes any focused tag box raise LostFocus, and the 100
                // ms timer lets that handler copy its text into data.tags before the tags are
                // read.
                this.Focus();
                DispatcherTimer dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromMilliseconds(100);
                dt.Tick += (s1, e1) =>
                    {
                        // Stopping on the first tick makes the timer a one-shot delay.
                        dt.Stop();
                        // Rows with empty text are dropped, so only filled tags are sent; row 0,
                        // the category name, is kept when that name is non-empty.
                        List<TagText> newList = data.tags.Where(a => a.text != "").ToList();
                        WriteableBitmap wb = img.Source as WriteableBitmap;
                        if (wb == null)
                        {
                            busyIndicator.IsRunning = false;
                            this.ApplicationBar.IsVisible = true;
                            return;
                        }
                        MemoryStream ms = new MemoryStream();                        
                        // Re-encodes the shown bitmap as a quality-100 JPEG at its own pixel size;
                        // the hashes and the upload both use these bytes.
                        wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 100);
                        // ComputeHash reads the stream to its end, so the position is reset to 0
                        // before each hash.
                        ms.Seek(0, SeekOrigin.Begin);
                        string checkStr = string.Empty;
                        DorreTor.module.MD5 m5 = DorreTor.module.MD5.Create();
                        // BitConverter.ToString writes bytes as dash-separated hex pairs, for
                        // example 0x1A,0x2B as "1A-2B".
                        checkStr += BitConverter.ToString(m5.ComputeHash(ms));
                        ms.Seek(0, SeekOrigin.Begin);
                        SHA1 sha1 = new SHA1Managed();
                        checkStr += BitConverter.ToString(sha1.ComputeHash(ms));
                        // Removing the dashes turns "1A-2B" into "1A2B", so file_uid is the
                        // DorreTor.module.MD5 hex followed by the 40 hex digits of the SHA-1 hash.
                        checkStr = checkStr.Replace("-", "");
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("file_uid", checkStr);
                        dic.Add("width", wb.PixelWidth.ToString());
                        dic.Add("height", wb.PixelHeight.ToString());
                        HttpPost post = new HttpPost();
                        post.BackJson += (json) =>
                            {
                                ApiResult result = JsonTryParse.Parse<ApiResult>(json);
                                // A state of 0 from the verify call is the only case that goes on
                                // to the real upload; any other state, or unparsable JSON,
                                // restores the UI.
                                if (result != null && result.state == 0)
                                {
                                    // Puts this DuData into the app-wide store under "Process"
                                    // before the upload starts.
                                    App.Current.Put("Process", data);
                                    UploadFaceImg imgUpload = new UploadFaceImg();
                                    imgUpload.BackJson += (backJson) =>
                                        {
                                            ApiResult result1 = JsonTryParse.Parse<ApiResult>(backJson);
                                            // The upload callback can arrive off the UI thread, so
                                            // navigation and control changes are marshalled
                                            // through the page Dispatcher.
                                            this.Dispatcher.BeginInvoke(() =>
                                                {
                                                    if (result1 != null && result1.state == 0)
                                                    {
                                                        if (this.NavigationService.CanGoBack)
                                                        {
                                                            // The "New" flag is set only just before going back,
                                                            // and only when the upload succeeded and a back
                                                            // entry exists.
                                                            App.Current.Put("New", true);
                                                            this.NavigationService.GoBack();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        this.ApplicationBar.IsVisible = true;
                                                        busyIndicator.IsRunning = false;
                                                    }
                                                });
                                            if (result1 != null)
                                                Common.ShowMsg(result1.info);
                                        };
                                    // The tag list is passed as a one-element array holding the
                                    // filtered tag rows.
                                    imgUpload.PostUrl(UploadImgType.image, App.Current.ApiRoot.user.album.upload.image, ms, new List<TagText>[] { newList });
                                }
                                else
                                {
                                    if (result != null)
                                        Common.ShowMsg(result.info);
                                    this.Dispatcher.BeginInvoke(() =>
                                        {
                                            this.ApplicationBar.IsVisible = true;
                                            busyIndicator.IsRunning = false;
                                        });
                                }
                            };
                        // Sends the verify request with file_uid, width and height; everything
                        // after it happens in the BackJson callback.
                        post.PostUrl(App.Current.ApiRoot.user.album.upload.verify, dic);
                    };
                dt.Start();
            }
            catch
            {
                // Only covers exceptions thrown while setting up the timer; errors inside the tick
                // handler are not caught here.
                busyIndicator.IsRunning = false;
                this.ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Copies a tag box's text into the row whose index is in the box's Tag, for example Tag
        /// "3" writes data.tags[3].text.
        /// </summary>
        private void PhoneTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                PhoneTextBox ptb = sender as PhoneTextBox;
                // Empty text is skipped, so a row keeps its last non-empty value when its box is
                // cleared.
                if (!string.IsNullOrEmpty(ptb.Text))
                {
                    // A Tag that is not a number or is outside 0 to 5 throws, and the empty catch
                    // ignores it.
                    int tag = int.Parse(ptb.Tag.ToString());
                    data.tags[tag].text = ptb.Text;
                }
            }
            catch { }
        }
    }
    /// <summary>
    /// View model for the upload page: six tag rows plus progress and size values, each raising
    /// change notifications for binding.
    /// </summary>
    public class DuData : NotifyBaseClass
    {
        public IList<TagText> tags { get; set; }
        double process;
        public double Process
        {
            get { return process; }
            // Process notifies on every set, even when the value is unchanged.
            set { process = value; NotifyPropertyChanged("Process"); }
        }
        string _recal;
        public string recal
        {
            get { return _recal; }
            set
            {
                // recal notifies only when the value actually changes.
                if (_recal != value)
                {
                    _recal = value; NotifyPropertyChanged("recal");
                }
            }
        }
        public DuData()
        {
            tags = new ObservableCollection<TagText>();
            InitItems();
        }
        public void InitItems()
        {
            // Builds exactly six rows whose tag equals their list index, which the text boxes' Tag
            // values rely on.
            for (int i = 0; i < 6; i++)
            {
                if (i == 0)
                {
                    // Row 0 is fixed to the name of the category stored under "cate" and cannot be
                    // edited; Get returning null would throw here inside the constructor.
                    tags.Add(new TagText { text = App.Current.Get<ApiUploadCate.Items>("cate").name, enable = false, tag = i });
                }
                else
                {
                    tags.Add(new TagText { text = "", enable = true, tag = i });
                }

            }
        }
    }
    /// <summary>
    /// One tag row: its text, whether its box is editable, and its position in the list.
    /// </summary>
    public class TagText : NotifyBaseClass
    {
        /// <summary>
        /// Writing this public field directly bypasses the text setter and raises no change
        /// notification.
        /// </summary>
        public string _text;
        public string text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("text");
                }
            }
        }
        public bool enable { get; set; }
        public int tag { get; set; }
    }
}
