/*
 * A start menu page that lists four entries and sends the user on from them. The list is built
 * once, on first arrival. Picking one of the first three entries opens the player page with that
 * entry's index. Picking the fourth opens a help popup. The image stored under "img" in the App
 * store is bound to the whole layout.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Phone.Controls;
using System.Windows.Media;
using DorreTor.api;
using System.Windows.Media.Imaging;

namespace DorreTor
{
    public partial class Puzzle : PhoneApplicationPage
    {
        /// <summary>
        /// Backing list for lbSeltion. It is filled only on New navigation and set to null once the
        /// page leaves the journal.
        /// </summary>
        List<Items> list = new List<Items>();
        public Puzzle()
        {
            InitializeComponent();
            InitAppbar();
            // Registers title as the header element for Telerik's slide continuum transition.
            this.SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
        }
        void InitAppbar()
        {
            // Any failure while relabeling, such as a missing menu item or a failed cast leaving
            // null, is swallowed and the default text stays.
            try
            {
                (ApplicationBar.MenuItems[0] as Microsoft.Phone.Shell.ApplicationBarMenuItem).Text = AppResource.BarHome;
            }
            catch { }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            LayoutRoot.DataContext = App.Current.Get<BitmapImage>("img");
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    // When the "clear" flag is set, the page before this one is dropped from the
                    // back stack, so Back skips it.
                    if (App.Current.Get<bool>("clear"))
                    {
                        NavigationService.RemoveBackEntry();
                    }
                    // The order here fixes the indexes used in lbSeltion_SelectionChanged: 0, 1
                    // and 2 open the player page, and 3 opens the help popup.
                    list.Add(new Items { Url = "/icon/puzzleImage/swap.png", Content=AppResource.Exchange,GridColor = new SolidColorBrush(Color.FromArgb(255, 0, 255, 126)) });
                    list.Add(new Items { Url = "/icon/puzzleImage/dice.png", Content=AppResource.Magic,GridColor = new SolidColorBrush(Color.FromArgb(255,0,132,255)) });
                    list.Add(new Items { Url = "/icon/puzzleImage/cub.png", Content = AppResource.Huarong,GridColor = new SolidColorBrush(Color.FromArgb(255,211,2,2)) });
                    list.Add(new Items { Url = "/icon/puzzleImage/helper.png", Content = AppResource.Help,GridColor = new SolidColorBrush(Color.FromArgb(255, 216, 0, 255)) });
                    lbSeltion.ItemsSource = list;
                    break;
                case System.Windows.Navigation.NavigationMode.Back:
                    // Clearing the selection on return lets the same entry be picked again.
                    // SelectionChanged fires only when the index changes, and its handler ignores
                    // -1.
                    lbSeltion.SelectedIndex = -1;
                    break;
            }
        }
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            // Releases the item list once this page can no longer be navigated back to.
            list = null;
        }
        private void lbSeltion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selectIndex = lbSeltion.SelectedIndex;
            if (selectIndex == -1) return;//如果选项改变不是由用户产生的，就直接返回
            switch (selectIndex)
            {
                case 0:
                case 1:
                case 2:
                    // For example, picking the third entry navigates to
                    // "/PlayerPage.xaml?index=2". The selection stays set until Back resets it in
                    // OnNavigatedTo.
                    Common.NaviToPage("/PlayerPage.xaml?index="+selectIndex);
                    break;
                case 3:
                    // Opens the help popup with no placement target. The selection is cleared at
                    // once so help can be reopened straight away.
                    window.PlacementTarget = null;
                    window.IsOpen = true;
                    lbSeltion.SelectedIndex = -1;
                    break;
            }
        }

        private void StackPanel_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping the popup's panel closes it.
            window.IsOpen = false;
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            Common.GoHome(NavigationService);
        }
    }
    /// <summary>
    /// Row model for lbSeltion, holding an icon path, a localized label and a background brush.
    /// </summary>
    public class Items
    {
        public string Url { get; set; }
        public string Content { get; set; }
        public SolidColorBrush GridColor { get; set; }
    }
}
