/*
 * Shows the download queue by binding a Telerik list directly to App.Current.backs, so queue
 * changes appear live. Context-menu taps act on one entry through DownloadQueue, and
 * application-bar buttons act on all entries. On a fresh navigation the page warns when the user
 * is not signed in or not VIP.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DorreTor.module;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;

namespace DorreTor
{
    public partial class BackImgs:PhoneApplicationPage
    {
        public BackImgs()
        {
            InitializeComponent();
            InitBar();
            radBack.ItemsSource = App.Current.backs;
            SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, this.title);
        }

        private void InitBar()
        {
            // Buttons are addressed by position: 0 deletes all, 1 pauses all, 2 starts all. If the
            // bar has fewer buttons, the exception is swallowed, labels already set stay changed,
            // and the rest keep their XAML text.
            try
            {
                (this.ApplicationBar.Buttons[0] as Microsoft.Phone.Shell.ApplicationBarIconButton).Text = lang.AppResource.AllDel;
                (this.ApplicationBar.Buttons[1] as Microsoft.Phone.Shell.ApplicationBarIconButton).Text = lang.AppResource.AllPauss;
                (this.ApplicationBar.Buttons[2] as Microsoft.Phone.Shell.ApplicationBarIconButton).Text = lang.AppResource.AllDown;
            }
            catch { }
        }


        /// <summary>
        /// 不登录不能下载，显示登录按钮
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only New navigation shows the warning, so coming back to the page with Back does not
            // repeat it.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                // The || short-circuits, so is_vip is read only when oAuth reports it is
                // available.
                if (!App.Current.oAuth.available() || !App.Current.oAuth.oAuth.is_vip)
                {
                    string cnt = string.Format(lang.AppResource.LoginUser, lang.AppResource.VIP);
                    Common.ShowMsg(cnt);
                }
            }


        }
        private void RadContextMenuItem_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                // The menu item's Tag carries the entry to act on; if there is no entry, the
                // handler returns quietly.
                BackDowload bd = (sender as FrameworkElement).Tag as BackDowload;
                if (bd==null)
                {
                    return;
                }
                DownloadQueue.CancelRequest(bd);
            }
            catch { }

        }


        private void RadContextMenuItem_Tap_2(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var item=sender as RadContextMenuItem;
            var bd=item.Tag as BackDowload;
            // The menu item's displayed text is compared with the pause label; any other text, or
            // a missing entry, goes to the resume call.
            if (item.Content.Equals("暂停") && bd!=null)
            {
               DownloadQueue.PauseDowload(bd);
            }
            else
            {
               DownloadQueue.RegainDowload(bd);
            }

        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Exceptions from clearing the queue are swallowed, so the button has no visible
                // failure.
                DownloadQueue.ClearQuque();
            }
            catch { }

        }

        private void ApplicationBarIconButton_Click2(object sender, EventArgs e)
        {
            DownloadQueue.AllPause();
        }

        private void ApplicationBarIconButton_Click3(object sender, EventArgs e)
        {
            DownloadQueue.AllStart();
        }



       
    }

   

   
}
