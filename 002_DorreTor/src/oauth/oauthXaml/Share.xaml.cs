/*
 * Page where the user edits and sends a share message for the ApiItem stored under the key item.
 * On first arrival it fills in the chosen send method's name, a default text and the item's small
 * image. It also limits the text length to what that method's provider allows once the share URL
 * is included. Sending passes the trimmed text and the id query value to oAuth.Share, then waits
 * for ShareSuccess to go back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;

namespace DorreTor.oauth.oauthXaml
{
    public partial class Share : PhoneApplicationPage
    {

        #region 变量
        private ApiItem item;
        #endregion
        #region 构造函数
        public Share()
        {
            InitializeComponent();
            item = App.Current.Get<ApiItem>("item");
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            switch (e.NavigationMode)
            {
                case NavigationMode.New:
                    txtTitle.Text = App.Current.oAuth.SMthod.name;
                    txtShare.Text = "我在『爱壁纸HD』这个应用里发现一张超好看的手机壁纸，分享给你！如果喜欢，你也可以来这里看看。：）#我爱壁纸#";
                    img.Source = new BitmapImage(new Uri(item.image.small));
                    string model = App.Current.oAuth.SMthod.source.mAuth.source;
                    string url = item.share.url;
                    // The provider is looked up by the source name of the selected send method,
                    // and the limit it returns already accounts for the share URL.
                    int maxword = App.Current.oAuth.Reflection[model].sumMaxWordWithUrl(url);
                    txtShare.MaxLength = maxword;
                    break;
                default:
                    break;
            }
            // Deferred through the dispatcher so focus lands on the text box after the page is
            // shown, with the caret at the start.
            base.Dispatcher.BeginInvoke(() =>
            {
                txtShare.SelectionStart = 0;
                txtShare.Focus();
            });
            DorreTor.module.Common.LoaclizedApplicationBar(this.ApplicationBar);
        }

        #endregion
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtShare.Text))
            {
                Common.ShowMsg(AppResource.ShareContent);
                return;
            }
            ShowWait();
            App.Current.oAuth.Share(item, new string[] { txtShare.Text.Trim(), base.NavigationContext.QueryString["id"] });
            App.Current.oAuth._ShareSuccess += new ShareSuccess(oAuth__ShareSuccess);
        }

        void oAuth__ShareSuccess(bool b)
        {
            App.Current.oAuth._ShareSuccess -= oAuth__ShareSuccess;
            if (NavigationService.CanGoBack)
            {
                App.Current.oAuth.Choose = ChooseType.SharePageBack;
                NavigationService.GoBack();
            }
        }
        private void ShowWait()
        {
            // Moves focus off the text box before the wait grid appears; the bar's visibility is
            // toggled, which hides it when it was visible.
            lb.Focus();
            visGrid.Visibility = Visibility.Visible;
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = !ApplicationBar.IsVisible;
            }
        }
    }
}
