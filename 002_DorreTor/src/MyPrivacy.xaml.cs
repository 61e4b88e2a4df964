/*
 * Lists the user's albums page by page, and lets the user create an album, delete an empty one,
 * open one, or pick a photo for upload. AlbumPrivacyData fetches the list as soon as it is
 * constructed, adds each page to an ObservableCollection on the UI thread, and raises its empty
 * event when there are no more pages or when the list is empty. The photo button copies the chosen
 * picture into the isolated-storage file "crop_img" and checks its format and size. It then stores
 * the album under "cate" and goes to UploadPrivacy.xaml or CropImage.xaml. Creating or deleting an
 * album posts to the server and then reloads the list or removes the album from it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using DorreTor.api;
using DorreTor.oauth;
using DorreTor.module;
using Telerik.Windows.Controls;
using System.IO.IsolatedStorage;
using System.IO;
using Coding4Fun.Toolkit.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace DorreTor
{
    public partial class MyPrivacy : PhoneApplicationPage
    {
        /// <summary>
        /// Created with the page; its constructor sends the first album request right away.
        /// </summary>
        AlbumPrivacyData Data;
        public MyPrivacy()
        {
            InitializeComponent();
            Data = new AlbumPrivacyData();
            Data.empty += new AlbumPrivacyData.Empty(Data_empty);
            this.DataContext = Data;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Reloads the first page only when returning with Back, so albums changed on other
            // pages show up; a new navigation relies on the constructor's request.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                Data.RequestAlbum(App.Current.ApiRoot.user.cloud.album.list, true);
            }
        }

        /// <summary>
        /// Receives true when no next-page URL is left, and false when the album list is empty,
        /// which shows the telDT template from the page resources.
        /// </summary>
        void Data_empty(bool b)
        {
            if (b)
            {
                radSpecial.DataVirtualizationMode = DataVirtualizationMode.OnDemandAutomatic;
            }
            else
            {
                radSpecial.EmptyContentTemplate = this.Resources["telDT"] as DataTemplate;
            }
        }
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            this.CreateAlbum();
        }

        private void radSpecial_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            ApiUploadCate.Items item = radSpecial.SelectedItem as ApiUploadCate.Items;
            if (item == null) { return; }
            // The tapped album is passed to PrivacyList.xaml through the app store under
            // "CateItem".
            App.Current.Put("CateItem", item);
            Common.NaviToPage("/PrivacyList.xaml");
            // Clearing the selection lets the same album be tapped again after returning.
            radSpecial.SelectedItem = null;
        }

        private void radSpecial_RefreshRequested(object sender, EventArgs e)
        {
            // Appends the page at Next_Url without clearing the current albums.
            Data.RequestAlbum(Data.Next_Url, false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CreateAlbum();
        }
        private void CreateAlbum()
        {
            PhoneTextBox pt = new PhoneTextBox();
            pt.Hint = "请输入专辑名称";
            MessagePrompt mp = new MessagePrompt
            {
                VerticalAlignment = VerticalAlignment.Top,
                IsCancelVisible = true,
                Title = "创建新专辑",
                Body = pt,
            };
            // Only the Ok result posts a request; an empty name shows a message and sends nothing.
            mp.Completed += (s1, e1) =>
                {
                    if (e1.PopUpResult == PopUpResult.Ok)
                    {
                        if (string.IsNullOrEmpty(pt.Text))
                        {
                            Common.ShowMsg("专辑名称不能为空"); return;
                        }
                        IDictionary<string, string> dic = new Dictionary<string, string>();
                        dic.Add("name", pt.Text);
                        HttpPost post = new HttpPost();
                        post.BackJson += (json) =>
                            {
                                ApiResult result = JsonTryParse.Parse<ApiResult>(json);
                                if (result == null) { return; }
                                if (result.state == 0)
                                {
                                    // On success the list is reloaded from the first page with
                                    // clearing, so the new album appears.
                                    Data.RequestAlbum(App.Current.ApiRoot.user.cloud.album.list, true);
                                }
                                // The server's info message is shown for any parsed reply,
                                // successful or not.
                                Common.ShowMsg(result.info);
                            };
                        post.PostUrl(App.Current.ApiRoot.user.cloud.album.create, dic);
                    }
                };
            mp.Show();
            // 使控件获得焦点
            this.Dispatcher.BeginInvoke(() => { pt.Focus(); });
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            PhotoChooserTask photo = new PhotoChooserTask();
            photo.Completed += (s1, e1) =>
                {
                    try
                    {
                        ImageInfo info;
                        using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // The old file is deleted first because OpenOrCreate does not
                            // truncate, so a smaller new photo would otherwise keep the old file's
                            // trailing bytes.
                            if (isf.FileExists("crop_img"))
                            {
                                isf.DeleteFile("crop_img");
                            }
                            using (IsolatedStorageFileStream fStream = new IsolatedStorageFileStream("crop_img", FileMode.OpenOrCreate, isf))
                            {
                                // If the chooser is cancelled, ChosenPhoto is null, CopyTo throws,
                                // and the empty catch below ends the handler.
                                e1.ChosenPhoto.CopyTo(fStream);
                            }

                            // The file is reopened so that ImageHelper.handle reads from the start
                            // of the bytes just written.
                            using (IsolatedStorageFileStream ftStream = new IsolatedStorageFileStream("crop_img", FileMode.Open, isf))
                            {
                                info = ImageHelper.handle(ftStream);
                            }
                        }

                        if (info.format != ImageType.Jpeg)
                        {
                            Common.ShowMsg("您当前上传的图片不是JPG格式的");
                            return;
                        }
                        // The photo must be at least 480 wide and 800 high; exactly 480 by 800
                        // goes straight to UploadPrivacy.xaml, and a larger one such as 960 by
                        // 1600 goes to CropImage.xaml with "IdFrom" set.
                        if (info != null && info.height >= 800 && info.width >= 480)
                        {
                            if (info.height == 800 && info.width == 480)
                            {
                                this.Dispatcher.BeginInvoke(() =>
                                    {
                                        Common.NaviToPage("/UploadPrivacy.xaml");
                                    });
                            }
                            else
                            {
                                this.Dispatcher.BeginInvoke(() =>
                                    {
                                        App.Current.Put("IdFrom", true);
                                        Common.NaviToPage("/CropImage.xaml");
                                    });
                            }
                            // sender here is the Button that opened the chooser, captured by the
                            // lambda; its Tag album becomes the "cate" that the upload pages read.
                            App.Current.Put("cate", (sender as Button).Tag as ApiUploadCate.Items);
                        }
                        else
                        {
                            // The size message shows width before height, for example "720 : 720"
                            // for a 720 by 720 photo.
                            string msgInfo = string.Format("图片尺寸不符合:{0} : {1}", info.width, info.height) ;
                            MessageBox.Show(msgInfo);
                        }
                    }
                    catch { }
                };
            photo.ShowCamera = true;
            photo.Show();         
        }

        private void RadContextMenuItem_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {

            var t = sender as RadContextMenuItem;
            ApiUploadCate.Items item = t.Tag as ApiUploadCate.Items;
            // Only an album whose count string is exactly "0" may be deleted; any other value, or
            // a missing album, shows the not-empty message.
            if (item != null && item.count=="0")
            {
                IDictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("album_id", item.album_id);
                HttpPost removePost = new HttpPost();
                removePost.BackJson += (backJson) =>
                    {
                        var r = JsonTryParse.Parse<ApiResult>(backJson);
                        if (r != null)
                        {
                            // The album is removed on the UI thread because the bound collection
                            // must change there, and only after the server returns state 0.
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (r.state == 0)
                                {
                                    this.Data.album.Remove(item);
                                }
                            });
                            Common.ShowMsg(r.info);
                        }
                    };
                removePost.PostUrl(App.Current.ApiRoot.user.cloud.album.remove, dic);
            }
            else
            {
                Common.ShowMsg("该专辑下有图片，不能删除！");
            }
        }
    }
    /// <summary>
    /// Loads album pages into a bound collection and tracks the URL of the next page.
    /// </summary>
    public class AlbumPrivacyData
    {
        /// <summary>
        /// Handlers receive true for no further pages and false for an empty list; both can fire
        /// for the same reply.
        /// </summary>
        public delegate void Empty(bool b);
        public event Empty empty;
        public IList<ApiUploadCate.Items> album { get; set; }
        public string ratio { get; set; }
        public string Next_Url { get; set; }
        public AlbumPrivacyData()
        {
            album = new ObservableCollection<ApiUploadCate.Items>();
            RequestAlbum(App.Current.ApiRoot.user.cloud.album.list, false);
        }
        /// <summary>
        /// url is the page to fetch; b set to true replaces the current list, while false appends
        /// to it.
        /// </summary>
        public void RequestAlbum(string url, bool b)
        {
            try
            {
                string tUrl = url;
                HttpHelper.Request(tUrl, (request, json, obj) =>
                    {
                        // The HTTP callback is moved to the UI thread because album is a bound
                        // ObservableCollection.
                        Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ApiUploadCate search = JsonTryParse.Parse<ApiUploadCate>(json);
                                if (search != null)
                                {
                                    if (b)
                                    {
                                        // Clearing happens only when a reply arrives, so the old
                                        // albums stay visible until then, and a reply that fails
                                        // to parse clears nothing.
                                        this.album.Clear();
                                    }
                                    if (search.data != null)
                                    foreach (var item in search.data)
                                    {
                                        this.album.Add(item);
                                    }
                                    // Next_Url changes only when the reply has a link object, so a
                                    // reply without one keeps the previous URL.
                                    if (search.link != null)
                                        Next_Url = search.link.next;
                                }
                                // An empty Next_Url means no more pages, and the list switches to
                                // automatic on-demand loading.
                                if (string.IsNullOrEmpty(Next_Url) && empty != null)
                                {
                                    empty(true);
                                }
                                if(this.album.Count==0 && empty != null)
                                {
                                    empty(false);
                                }

                            }));
                    });
            }
            catch { }
        }
    }
}
