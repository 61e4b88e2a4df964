/*
 * Shows a user's page. On first arrival it adds an AouthUserTrueControl to the grid. When that
 * control raises over with a result, the page makes the AouthData its DataContext and trims list
 * footers to suit the counts. The loaded data field then backs the tap handlers, which pass it, or
 * a tapped item, on to other pages through App.Current.Put and Common navigation. Loading happens
 * only for NavigationMode.New, so coming back to the page does not reload it.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DorreTor.ctrls;
using DorreTor.module;
using DorreTor.data;
using Telerik.Windows.Controls;
using DorreTor.api;
using DorreTor.lang;
using System.Windows.Markup;

namespace DorreTor
{
    public partial class AouthPage : PhoneApplicationPage
    {
        /// <summary>
        /// Null until over reports success; the tap handlers read it, so they rely on loading
        /// having finished.
        /// </summary>
        AouthData data;

        public AouthPage() {
            InitializeComponent();
            Loaded += AouthPage_Loaded;
            // The page starts hidden; the Loaded handler makes it visible once, then unsubscribes
            // so later Loaded events leave the opacity alone.
            this.Opacity = 0;
        }

        void AouthPage_Loaded(object sender, RoutedEventArgs e) {
            this.Opacity = 1;
            Loaded -= AouthPage_Loaded;
        }

        /// <summary>
        /// Builds a DataTemplate holding one centred TextBlock that shows msg, by parsing XAML text
        /// with XamlReader.Load. msg goes straight into the Text attribute, so it must not contain
        /// a double quote, &lt; or a bare &amp;, or parsing fails.
        /// </summary>
        public DataTemplate GetTemplate(String msg) {
            string xamlCode = "<DataTemplate      \r\n" +
                                            "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"     \r\n" +
                                            "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">  \r\n" +
                                               "<TextBlock Text=\"" + msg + "\" Padding=\"0,10,0,0\" TextAlignment=\"Center\" Width = \"456\" VerticalAlignment=\"Center\"/>\r\n" +
                                            "</DataTemplate>";
            return (System.Windows.DataTemplate)XamlReader.Load(xamlCode);

        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            // Only a fresh navigation builds the control and starts loading; returning with Back
            // keeps the page's existing data.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New) {

                AouthUserTrueControl ctrl = new AouthUserTrueControl();
                ctrl.over += (bool b, AouthData aData) => {
                    // Moves the result handling onto the page's dispatcher so the lists and busy
                    // indicator can be touched whatever thread raised over.
                    Dispatcher.BeginInvoke(() => {
                        if (b) {

                            busyIndicator.IsRunning = false;
                            this.data = aData;
                            DataContext = this.data;

                            // Upload list: fewer than 3 entries drop the footer content, while 3
                            // or more keep it; a null upload skips this step.
                            if (this.data.upload != null && this.data.upload.data.Count < 3) {
                                uploadList.ListFooterContent = null;
                            }

                            if (this.data.follow != null) {

                                if (this.data.follow.user != null && this.data.follow.user.data != null) {
                                    // User list: 0 entries swap the footer for the NoUserFocus
                                    // text, 1 to 4 drop the footer, and 5 or more keep it; for
                                    // example, 4 users give no footer.
                                    if (this.data.follow.user.data.Count == 0) {
                                        userList.ListFooterContent = null;
                                        userList.ListFooterTemplate = GetTemplate(AppResource.NoUserFocus);
                                    } else if (this.data.follow.user.data.Count > 0 && this.data.follow.user.data.Count < 5) {
                                        userList.ListFooterContent = null;
                                    }
                                }

                                if (this.data.follow.tag != null && this.data.follow.tag.data != null) {
                                    // Tag list, same pattern with a threshold of 3: 0 shows
                                    // NoTagFocus, 1 or 2 drop the footer, and 3 or more keep it.
                                    if (this.data.follow.tag.data.Count == 0) {
                                        tagList.ListFooterContent = null;
                                        tagList.ListFooterTemplate = GetTemplate(AppResource.NoTagFocus);
                                    } else if (this.data.follow.tag.data.Count > 0 && this.data.follow.tag.data.Count < 3) {
                                        tagList.ListFooterContent = null;
                                    }
                                }
                            }
                        } else {
                            // On failure the busy indicator is left running and only a message is
                            // shown.
                            Common.ShowMsg("加载失败");
                        }

                    });

                    
                };
                // The control goes in row 0 of grid and reports its result through over.
                grid.Children.Add(ctrl);
                Grid.SetRow(ctrl, 0);
                LoadGen();
            }
        }

        public void LoadGen() {
            double a = 0.2;
            IList<GenData> dlist = new ObservableCollection<GenData>();
            dlist.Add(new GenData { icon = "/icon/users/wodeshoucang.png", name = AppResource.MLove, tag = "love", ell_colors = "#FB6767", btk_bomm = a, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/xiazailishi.png", name = AppResource.MDown, tag = "down", ell_colors = "#67B6F9", btk_bomm = a, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/wodefenxiang.png", name = AppResource.MShare, tag = "share", ell_colors = "#4FD4D9", btk_bomm = a, btk_right = 0.0 });
            dlist.Add(new GenData { icon = "/icon/users/wodepintu.png", name = AppResource.MPuzzle, tag = "puzzle", ell_colors = "#F698F8", btk_bomm = a, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/vip.png", name = AppResource.MVip, tag = "vip", ell_colors = "#CF4B50", btk_bomm = a, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/wodebiaoqian.png", name = AppResource.MyTag, tag = "tag", ell_colors = "#66E0A3", btk_bomm = a, btk_right = 0.0 });
            dlist.Add(new GenData { icon = "/icon/users/gerenzhongxin.png", name = AppResource.UpdifyFace, tag = "face", ell_colors = "#FD7859", btk_bomm = 0.0, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/shangchuan.png", name = AppResource.UpImage, tag = "upload", ell_colors = "#F26664", btk_bomm = 0.0, btk_right = a });
            dlist.Add(new GenData { icon = "/icon/users/siyouku.png", name = AppResource.MyPrivacy, tag = "privacy", ell_colors = "#78CB6D", btk_bomm = 0.0, btk_right = 0.0 });
          
        }

        private void Border_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            // Shares the loaded data with the next page under the key "aouth", then passes the
            // sender Grid's Tag as the tag query value. The sender must be a Grid with a Tag, or
            // the cast or ToString throws.
            App.Current.Put("aouth", this.data);
            Common.NaviToPage("/FouceTagPage.xaml?tag=" + (sender as Grid).Tag.ToString());
        }

        private void uploadList_ItemTap(object sender, ListBoxItemTapEventArgs e) {

            // Fetches the upload list again from data.upload.api and opens the slider at the entry
            // whose index matches the tapped item's index in the loaded data; for example, the
            // third item shown opens list.data[2]. Any failure in that step, such as an item not
            // found (index -1), is caught and nothing opens.
            HttpHelper.Request(data.upload.api, (request, response, args) => {

                Dispatcher.BeginInvoke(() => {
                    ApiList list = JsonTryParse.Parse<ApiList>(response);
                    ApiItem item = ((RadVirtualizingDataControlItem)e.Item).AssociatedDataItem.Value as ApiItem;
                    try {
                        Common.NaviSilderViewPage(list.data, list.data[this.data.upload.data.IndexOf(item)], list.link.next);
                    } catch { }
                  
                });
            });
        }

        private void userList_ItemTap(object sender, ListBoxItemTapEventArgs e) {
            if (userList.SelectedItem == null) return;
            OrderItem item = userList.SelectedItem as OrderItem;

            // Stores the tapped user's info_url under "aoutu_url" for the page that opens next.
            App.Current.Put("aoutu_url", item.info_url);
          
            // The tick count makes every URI distinct, so a new AouthPage instance opens even
            // though this page is already in the back stack.
            Common.NaviToPage("/AouthPage.xaml?time="+DateTime.Now.Ticks);

        }

        private void tagList_ItemTap(object sender, ListBoxItemTapEventArgs e) {
            if (tagList.SelectedItem == null) return;
            ApiItemTags item = tagList.SelectedItem as ApiItemTags;
            // Both values are escaped so characters such as & or ? inside them cannot break the
            // query string.
            Common.NaviToPage(string.Format("/Search.xaml?url={0}&title={1}", Uri.EscapeDataString(item.url), Uri.EscapeDataString(item.name)));
        }
    }
}
