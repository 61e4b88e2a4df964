/*
 * Settings and about page. The constructor logs an analytics event and registers `title` as the
 * header element for the Telerik slide-continuum transition. A first forward navigation fills in
 * the memory figures and the version text. The buttons open the Marketplace review task after
 * logging which `Tag` was pressed, share a store link, or go home.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Telerik.Windows.Controls;
using lang = DorreTor.lang;

namespace DorreTor
{
    public partial class Etc : PhoneApplicationPage
    {
        public Etc()
        {
            InitializeComponent();
            UmengSDK.UmengAnalytics.onEvent("104","进入");
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.title);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only a New navigation refreshes the text, so coming back to the page keeps the
            // figures from first entry.
            if (e.NavigationMode==NavigationMode.New)
            {
                
                // These are long byte counts, and integer division truncates to whole megabytes,
                // e.g. 15,728,640 / 1024 / 1024 = 15, shown as "15MB/".
                var mem_current = (DeviceStatus.ApplicationCurrentMemoryUsage/1024/1024) + "MB/";
                var mem_top = (DeviceStatus.ApplicationPeakMemoryUsage/1024/1024) + "MB/";
                var mem_all = (DeviceStatus.ApplicationMemoryUsageLimit / 1024 / 1024) + "MB/";
                var mem_limit = (DeviceStatus.DeviceTotalMemory / 1024 / 1024) + "MB";
                // The result reads current/peak/app limit/device total, and only the last part
                // lacks a trailing slash.
                txtMem.Text = lang.AppResource.MemoryType + ": " + mem_current + mem_top + mem_all + mem_limit;

                version.Text = App.version;
            }
        }

        private void btnFeed_Click(object sender, RoutedEventArgs e)
        {
            var bdx = sender as Button;
            // A `Tag` other than "review" or "about" logs nothing, but the review task is still
            // shown below.
            switch (bdx.Tag as string)
            {
                case "review":
                    UmengSDK.UmengAnalytics.onEvent("110", "更多好评");
                    break;
                case "about":
                    UmengSDK.UmengAnalytics.onEvent("110", "更多关于");
                    break;
            }
            // The shared flag is cleared before the task opens, whichever button was used.
            module.Common.ReviewTips = false;
            var review = new MarketplaceReviewTask();
            review.Show();
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            var shareTask = new ShareLinkTask
                                {
                                    Title =lang.AppResource.EtcShare,
                                    Message = lang.AppResource.EtcShareText,
                                    LinkUri = new Uri("http://www.windowsphone.com/s?appid=YOUR_APP_ID")
                                };
            shareTask.Show();

        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            var btn = sender as ApplicationBarIconButton;
            // The button is found by its localized text, so the comparison works only while the
            // button text and `BarHome` come from the same resource string.
            if (btn.Text.Equals(DorreTor.lang.AppResource.BarHome))
            {
                module.Common.GoHome(NavigationService);
            }
        }
    }
}
