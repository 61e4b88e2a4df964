/*
 * Shows the images of the album that MyPrivacy stored under "CateItem", with paged loading, a
 * full-screen viewer, and multi-select delete. The first page is requested only on a new
 * navigation. More pages follow from NextUrl. The app bar swaps between a select button (bar1) and
 * a delete button (bar2) as the list enters and leaves check mode. Deleting posts the checked
 * image ids and removes those items from tList only after the server returns state 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls;
using DorreTor.module;
using DorreTor.api;
using System.Windows.Markup;
using DorreTor.oauth;
using System.ComponentModel;

namespace DorreTor
{
    public partial class PrivacyList : PhoneApplicationPage
    {
        PrivacyListData data;
        ApiUploadCate.Items cate;
        /// <summary>
        /// The two buttons are kept in fields so they can be swapped in and out of the app bar,
        /// which holds only one of them at a time.
        /// </summary>
        IApplicationBarIconButton bar1;
        IApplicationBarIconButton bar2;
        public PrivacyList()
        {
            InitializeComponent();
            // Read once in the constructor, so the album is fixed for the page's lifetime.
            cate = App.Current.Get<ApiUploadCate.Items>("CateItem");
            this.data = new PrivacyListData();
            this.data.empty += new PrivacyListData.Emuty(data_empty);
            this.DataContext = data;
            InitBar();
        }


        void InitBar()
        {
            // Both buttons are captured before the second is removed, so the page starts in normal
            // mode showing only bar1.
            bar1 = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            bar2 = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            this.ApplicationBar.Buttons.RemoveAt(1);
        }

        public DataTemplate GetTemplate(string msg)
        {
            // msg becomes the TextBlock's Text attribute in a XAML string that XamlReader turns
            // into a DataTemplate.
            string lString = @"<DataTemplate      
            xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""     
            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">  
               <TextBlock Text=""" + msg + @""" HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </DataTemplate>";
            return (DataTemplate)XamlReader.Load(lString);
        }
        void data_empty()
        {
            try
            {
                radList.EmptyContentTemplate = GetTemplate("没有照片");
                radList.DataVirtualizationMode = DataVirtualizationMode.OnDemandAutomatic;
            }
            catch { }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // Only a New navigation loads the album, so returning from the image viewer keeps
                // the loaded list and scroll position instead of loading it twice.
                if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New && cate != null)
                {
                    data.Title = cate.name;
                    data.RequestImgs(cate.detail);
                }
            }
            catch { }
        }
        private void radList_DataRequested(object sender, EventArgs e)
        {
            data.RequestImgs(data.NextUrl);
        }
        private void radList_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            try
            {
                ImgState.ISte cKitme = radList.SelectedItem as ImgState.ISte;
                if (cKitme == null) { return; }
                // The viewer receives the next-page URL, the shared list, the tapped item and its
                // index, so it can page through the same images.
                App.Current.Put("next", data.NextUrl);
                App.Current.Put("list", data.tList);
                App.Current.Put("item", cKitme);
                App.Current.Put("Index", data.tList.IndexOf(cKitme));
                Common.NaviToPage("/SilderImg.xaml?from=pl");
            }
            catch { }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Enters check mode and replaces the select button with the delete button.
            radList.IsCheckModeActive = true;
            this.ApplicationBar.Buttons.Clear();
            this.ApplicationBar.Buttons.Add(bar2);
        }

        private void ApplicationBarIconButton_Click1(object sender, EventArgs e)
        {
            try
            {
                int c = radList.CheckedItems.Count();
                if (c > 0)
                {
                    Common.ShowMsg("正在删除,请稍候...");
                    // c is reset and reused as the index for the form keys, so three checked
                    // images post image_ids[0], image_ids[1] and image_ids[2].
                    c = 0;
                    IDictionary<string, string> dic = new Dictionary<string, string>();
                    List<ImgState.ISte> removeItems = new List<ImgState.ISte>();
                    foreach (var item in radList.CheckedItems)
                    {
                        ImgState.ISte imgItem = item as ImgState.ISte;
                        if (imgItem != null)
                        {
                            removeItems.Add(imgItem);
                            dic.Add("image_ids[" + c + "]", imgItem.image_id);
                            c++;
                        }
                    }
                    HttpPost post = new HttpPost();
                    post.BackJson += (getBackJson) =>
                        {
                            // The reply is handled on the UI thread because it changes the bound
                            // tList and the app bar.
                            this.Dispatcher.BeginInvoke(() =>
                                {
                                    ApiResult result = JsonTryParse.Parse<ApiResult>(getBackJson);
                                    if (result != null && result.state == 0)
                                    {
                                        // Only the items sent in this request are removed, and
                                        // only on state 0; on failure the list is left unchanged.
                                        foreach (var item in removeItems)
                                        {
                                            this.data.tList.Remove(item);
                                        }
                                        removeItems.Clear();
                                        Common.ShowMsg("操作成功");
                                    }
                                    else if (result != null)
                                    {
                                        Common.ShowMsg(result.info);
                                    }
                                    // Check mode ends and bar1 returns whatever the result was.
                                    radList.IsCheckModeActive = false;
                                    this.ApplicationBar.Buttons.Clear();
                                    this.ApplicationBar.Buttons.Add(bar1);
                                });
                        };
                    post.PostUrl(App.Current.ApiRoot.user.cloud.album.upload.remove, dic);
                }
                else
                {
                    Common.ShowMsg("选择项不能为空");
                }
            }
            catch { }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // While in check mode, Back leaves check mode and cancels the navigation, so the page
            // stays open.
            if (radList.IsCheckModeActive)
            {
                radList.IsCheckModeActive = false;
                this.ApplicationBar.Buttons.Clear();
                this.ApplicationBar.Buttons.Add(bar1);
                e.Cancel = true;
            }
        }
    }
}
