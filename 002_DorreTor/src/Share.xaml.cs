/*
 * Lets the user write a message and post the current wallpaper item to a linked social account.
 * The constructor reads the item stored in the app under "item". On a fresh navigation, the page
 * fills in the title from the selected send method, a default message and the item's small image.
 * It also caps the text length using the sender registered for that method's source. Sending calls
 * App.Current.oAuth.Share and subscribes to _ShareSuccess; on success the handler unsubscribes,
 * sets Choose to SharePageBack and goes back.
 */
using System.Windows.Input;
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using DorreTor.oauth;
using DorreTor.module;
using DorreTor.api;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class Share : PhoneApplicationPage
    {
        /// <summary>
        /// Read once in the constructor and used for the preview image and the share url that sizes
        /// the length limit.
        /// </summary>
        ApiItem item;
        public Share()
        {
            InitializeComponent();
            item = App.Current.Get<ApiItem>("item");
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, txtTitle);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var type = e.NavigationMode;
            if (type == NavigationMode.New)
            {
                // With the "clear" flag set, the previous page is dropped from the back stack, so
                // going back skips it.
                if (App.Current.Get<bool>("clear"))
                {
                    NavigationService.RemoveBackEntry();
                }
                txtTitle.Text = App.Current.oAuth.SMthod.name;
                txtShare.Text = "我在『爱壁纸』这个应用里发现一张超好看的手机壁纸，分享给你！如果喜欢，你也可以来这里看看。：）#我爱壁纸#";
                img.Source = new BitmapImage(new Uri(item.image.small, UriKind.Absolute));
                var source = App.Current.oAuth.SMthod.source.mAuth.source;
                var url = item.share.url;
                // The limit depends on the sender for the method's source and may depend on the
                // url; for "tencent" (QQ) it is always 140, whatever the url.
                int maxWord = App.Current.oAuth.Reflection[source].sumMaxWordWithUrl(url);
                this.txtShare.MaxLength = maxWord;

            }
            // Deferred through the dispatcher so focus is set after the page is shown; unlike the
            // setup above, this also runs when navigating back.
            Dispatcher.BeginInvoke(delegate()
            {
                this.txtShare.SelectionStart = 0;
                this.txtShare.Focus();
            });
            Common.LoaclizedApplicationBar(ApplicationBar);
        }
        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            ShareImg();
        }
        void oAuth__ShareSuccess(bool b)
        {
            App.Current.oAuth._ShareSuccess -= new oauth.ShareSuccess(oAuth__ShareSuccess);
            if (NavigationService.CanGoBack)
            {
                App.Current.oAuth.Choose = ChooseType.SharePageBack;
                NavigationService.GoBack();
            }
        }
        private void ShareImg()
        {
            if (string.IsNullOrEmpty(txtShare.Text))
            {
                Common.ShowMsg(lang.AppResource.ShareContent);
                return;
            }
            ShowWait();
            // Reading "id" throws KeyNotFoundException if the page was opened without that query
            // key.
            string id = NavigationContext.QueryString["id"];
            App.Current.oAuth.Share(App.Current.Get<ApiItem>("item"), txtShare.Text.Trim(), id);
            // The handler removes itself when it runs, so each successful send triggers one
            // navigation back.
            App.Current.oAuth._ShareSuccess += new oauth.ShareSuccess(oAuth__ShareSuccess);
            Focus();
        }
        void ShowWait()
        {
            this.busyIndicator.IsRunning = true;
            if (base.ApplicationBar != null)
            {
                // This flips the bar's current visibility: a visible bar is hidden, and a hidden
                // one is shown.
                base.ApplicationBar.IsVisible = !base.ApplicationBar.IsVisible;
            }
        }
        private void txtShare_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the text box sends, just like the app bar button.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                ShareImg();
            }
        }
        private void img_Unloaded_1(object sender, RoutedEventArgs e)
        {
            Common.UnLoadImg(sender);
        }
    }
}
