/*
 * Code-behind for a pivot page that lists the user's upload albums and starts image uploads.
 * AlbumData loads album pages through HttpHelper into an observable collection that is the page's
 * DataContext, and reports through its empty event when paging ends or the list is empty. The page
 * creates and deletes albums with HttpPost calls; after a successful create it reloads the list,
 * and after a successful delete it removes the album locally. Picking a photo copies it to
 * isolated storage, checks its format and size, stores the album in App state and navigates to
 * either an upload page or a crop page.
 */
using System;
using System.Data.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Coding4Fun.Toolkit.Controls;
using DorreTor.api;
using DorreTor.module;
using DorreTor.oauth;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace DorreTor
{
    public partial class UploadImg : PhoneApplicationPage
    {
        AlbumData Data;

        public UploadImg()
        {
            InitializeComponent();
            Data = new AlbumData();
            Data.empty += new AlbumData.Empty(Data_empty);
            DataContext = Data;
        }
        /// <summary>
        /// The flag is true when no next-page link remains, which changes the list's virtualization
        /// mode. It is false when the album collection is empty, which swaps in the "telDT"
        /// empty-content template. One reply can raise both, first true and then false.
        /// </summary>
        void Data_empty(bool b)
        {
            if (b)
            {
                radSpecial.DataVirtualizationMode = DataVirtualizationMode.OnDemandAutomatic;
            }
            else
            {
                this.radSpecial.EmptyContentTemplate = Resources["telDT"] as DataTemplate;
            }
        }

        /// <summary>
        /// Returning from another page reloads the first page with clearing, so albums changed
        /// there show up here.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == NavigationMode.Back)
            {
                Data.RequestAlbum(App.Current.ApiRoot.user.album.list, true);
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            CreateAlbum();
        }

        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            this.pivot.SelectedIndex = 1;
        }

        /// <summary>
        /// Only index 0 hides the application bar and only index 1 shows it. Any other index leaves
        /// its visibility as it was.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var it = pivot.SelectedIndex;
            if (it == -1)
            {
                return;
            }
            var applarbar = ApplicationBar;

            if (it == 0)
            {
                applarbar.IsVisible = false;

            }
            if (it == 1)
            {
                applarbar.IsVisible = true;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CreateAlbum();
        }

        /// <summary>
        /// Shows a prompt containing a text box. On OK with a non-empty name, the name is posted to
        /// the create URL. A state of 0 triggers a clearing reload of the first album page, and the
        /// server's info text is shown whether or not the create succeeded.
        /// </summary>
        void CreateAlbum()
        {
            var pt = new PhoneTextBox()
             {
                 Hint = "请输入专辑名称",
             };
            var messagePrompt = new MessagePrompt()
            {
                Title = "创建新专题",
                Body = pt,
                IsCancelVisible = true,
                VerticalAlignment = System.Windows.VerticalAlignment.Top
            };
            messagePrompt.Completed += (s1, e1) =>
            {
                if (e1.PopUpResult == PopUpResult.Ok)
                {
                    if (string.IsNullOrEmpty(pt.Text))
                    {
                        Common.ShowMsg("专辑名称不能为空");
                        return;
                    }
                    var dic = new Dictionary<string, string>() { { "name", pt.Text } };
                    HttpPost http = new HttpPost();
                    http.BackJson += (json =>
                        {
                            var apiResult = JsonTryParse.Parse<ApiResult>(json);
                            if (apiResult == null)
                            {
                                return;
                            }
                            if (apiResult.state == 0)
                            {
                                // The reply callback is not assumed to be on the UI thread, so the
                                // reload that touches the bound collection is dispatched.
                                this.Dispatcher.BeginInvoke(() => { Data.RequestAlbum(App.Current.ApiRoot.user.album.list, true); });
                            }
                            Common.ShowMsg(apiResult.info);
                        });
                    http.PostUrl(App.Current.ApiRoot.user.album.create, dic);
                }
            };
            messagePrompt.Show();
            // Focus is queued through the dispatcher so it runs after the prompt has been shown.
            this.Dispatcher.BeginInvoke(() => pt.Focus());
        }

        private void radSpecial_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            var it = radSpecial.SelectedItem as ApiUploadCate.Items;
            if (it == null) return;
            App.Current.Put("tagItem", it);
            Common.NaviToPage("/UploadList.xaml");
            // The selection is cleared so that tapping the same album again selects it anew and
            // opens it again.
            radSpecial.SelectedItem = null;
        }

        /// <summary>
        /// The chosen photo is copied to the isolated-storage file "crop_img", replacing any
        /// earlier copy. The file is then reopened, and ImageHelper.handle reads its format and
        /// size from it. Non-JPEG images are rejected with a message.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var pt = new PhotoChooserTask();

            pt.Completed += (s1, e1) =>
            {
                ImageInfo info;
                try
                {
                    using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (userStore.FileExists("crop_img"))
                        {
                            userStore.DeleteFile("crop_img");
                        }
                        using (IsolatedStorageFileStream st = new IsolatedStorageFileStream("crop_img", FileMode.Create, userStore))
                        {
                            e1.ChosenPhoto.CopyTo(st);
                        }
                        using (IsolatedStorageFileStream st = new IsolatedStorageFileStream("crop_img", FileMode.Open, userStore))
                        {
                            info = ImageHelper.handle(st);
                        }
                    }

                    if (info.format != ImageType.Jpeg)
                    {
                        Common.ShowMsg("您当前上传的图片不是JPG格式的");
                        return;
                    }

                    // Both bounds are minimums. An image of exactly 480 wide by 800 high goes
                    // straight to the detail upload page. A larger one, such as 720 by 1280, goes
                    // to the crop page with IdFrom set to false. Anything smaller, such as 480 by
                    // 640, is reported with its size.
                    if (info != null && info.height >= 800 && info.width >= 480)
                    {

                        if (info.height == 800 && info.width == 480)
                        {
                            this.Dispatcher.BeginInvoke(() =>
                            {
                                Common.NaviToPage("/DetialUpload.xaml");
                            });

                        }
                        else
                        {

                            this.Dispatcher.BeginInvoke(() =>
                            {
                                App.Current.Put("IdFrom", false);
                                Common.NaviToPage("/CropImage.xaml");
                            });
                        }
                        // The album bound to the button's Tag is stored under "cate" for the
                        // upload or crop page to read.
                        App.Current.Put("cate", (sender as Button).Tag as ApiUploadCate.Items);
                    }
                    else
                    {
                        MessageBox.Show("图片尺寸不符合:" + info.width + " : " + info.height);
                    }
                }
                catch
                {

                }

            };
            pt.ShowCamera = true;
            pt.Show();

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                var it = (sender as Button).Tag as ApiUploadCate.Items;
                // The album name is appended to the query string without encoding.
                Common.NaviToPage("/KeyImage.xaml?title=" + it.name);
            }
            catch { }
        }

        private void RadContextMenuItem_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var it = sender as RadContextMenuItem;
            var item = (it.Tag as ApiUploadCate.Items);
            // Deletion is allowed only when the album's count string is exactly "0". Any other
            // value, including a non-empty album, shows a message instead.
            if (item != null && item.count == "0")
            {
                if (MessageBox.Show("确定删除？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    HttpPost http = new HttpPost();
                    http.BackJson += new PostBackJson(
                        (backJson) =>
                        {
                            var apiResult = JsonTryParse.Parse<ApiResult>(backJson);
                            if (apiResult != null)
                            {
                                if (apiResult.state == 0)
                                {
                                    // On success the album is removed from the local collection
                                    // rather than reloaded, so the paging state stays as it was.
                                    this.Dispatcher.BeginInvoke(() => { Data.album.Remove(item); });
                                }
                                Common.ShowMsg(apiResult.info);
                            }
                        });
                    var dic = new Dictionary<string, string>();
                    dic.Add("album_id", item.album_id);
                    http.PostUrl(App.Current.ApiRoot.user.album.remove, dic);
                }
            }
            else
            {
                Common.ShowMsg("该专辑下有图片，不能删除！");
            }
        }

        private void radSpecial_DataRequested(object sender, EventArgs e)
        {
            // The list asks for more items, so the next page is appended without clearing.
            Data.RequestAlbum(Data.Next_Url, false);
        }
    }
    /// <summary>
    /// Holds the album collection and the next-page link for the upload page. The constructor
    /// starts loading the first page right away.
    /// </summary>
    public class AlbumData
    {
        public IList<ApiUploadCate.Items> album { get; set; }
        public string Next_Url { get; set; }
        public AlbumData()
        {
            album = new ObservableCollection<ApiUploadCate.Items>();
            RequestAlbum(App.Current.ApiRoot.user.album.list, false);
        }

        /// <summary>
        /// When b is true the collection is cleared before the new items are added, which is used
        /// for reloads. An empty reply is ignored entirely: nothing changes and no event is raised.
        /// Parsing happens on the callback, while collection changes and events run on the UI
        /// dispatcher.
        /// </summary>
        public void RequestAlbum(string url, bool b)
        {
            HttpHelper.Request(url, (request, json, obj) =>
            {
                if (!string.IsNullOrEmpty(json))
                {
                    var list = JsonTryParse.Parse<ApiUploadCate>(json);
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        if (list != null)
                        {
                            if (b)
                            {
                                this.album.Clear();
                            }
                            if (list.data != null)
                            foreach (var item in list.data)
                            {
                                this.album.Add(item);
                            }
                        }
                        // A reply without a link object keeps the previous Next_Url, so paging can
                        // continue from the earlier link.
                        if (list != null && list.link != null)
                        {
                            this.Next_Url = list.link.next;
                        }
                        if (string.IsNullOrEmpty(this.Next_Url) && this.empty != null)
                        {
                            this.empty(true);
                        }
                        // This is checked after the next-link test. An empty first page with no
                        // link therefore raises empty(true) and then empty(false).
                        if (this.album.Count == 0 && this.empty != null)
                        {
                            this.empty(false);
                        }
                    });
                }
            });
        }

        public delegate void Empty(bool b);

        public event Empty empty;
    }
}
