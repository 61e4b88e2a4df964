/*
 * Code-behind for the settings page, which binds a new SetData as its data context and localizes
 * the application bar. It also handles the refresh-interval picker, the log viewer and language
 * changes. Index and anPick_SelectionChanged_1 are inverse mappings between picker positions and
 * the hours stored under timeType. A language change sets the resource culture and navigates to
 * this same page with a unique guid query; OnNavigatedTo then empties the back stack, so the
 * rebuilt page replaces the old one. The popup field is shared by the log handlers, the home
 * button and the back key, which either close it or refuse to open a second one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Toolkit.Controls;
using System.Globalization;
using DorreTor.data;
using DorreTor.ctrls;
using Microsoft.Phone.Net.NetworkInformation;
using DorreTor.module;
using System.Windows.Threading;
using DorreTor.oauth;
using Telerik.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.IO.IsolatedStorage;
using System.IO;

namespace DorreTor
{
    public partial class Setting : PhoneApplicationPage
    {
        /// <summary>
        /// Created per page instance, so the page rebuilt after a language change rereads every
        /// setting.
        /// </summary>
        SetData Data;
        public Setting()
        {
            InitializeComponent();
            Data = new SetData();
            DataContext = Data;
            InitBar();
            // On low-memory devices the picker is never set from storage and its selection handler
            // is never attached, so changing it stores nothing.
            if (!App.Current.IsLowMemory)
            {
                anPick.Loaded += anPick_Loaded;
            }
        }

        private void InitBar()
        {
            // Assumes the bar has at least one button and two menu items; a missing or differently
            // typed entry throws and leaves the remaining labels unset.
            try
            {
                (ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = DorreTor.lang.AppResource.BarHome;
                (ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = DorreTor.lang.AppResource.LookLog; //查看日志
                (ApplicationBar.MenuItems[1] as ApplicationBarMenuItem).Text = DorreTor.lang.AppResource.DelLog; // 清除日志   
            }
            catch { }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only a fresh navigation runs the steps below; going back to this page, or any other
            // mode, returns at once.
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    break;
                case System.Windows.Navigation.NavigationMode.Back:
                    return;
                default:
                    return;
            }
            Common.CheckPeriodAndToast();
            // The guid query appears only after a language change. Removing every back entry makes
            // the reloaded page the root, so back cannot reach a page shown in the old language.
            if (NavigationContext.QueryString.ContainsKey("guid"))
            {
                while (NavigationService.CanGoBack)
                {
                    NavigationService.RemoveBackEntry();
                }
            }
        }

        protected override void OnRemovedFromJournal(System.Windows.Navigation.JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                if (!App.Current.IsLowMemory)
                {
                    // When the stored interval is 0 (updates off), the first live tile is reset to
                    // the plain background and app title on both faces. The default of 1 means a
                    // missing setting leaves the tile untouched.
                    if (SettingHelper.GetValueOrDefault<int>("timeType", 1) == 0)
                    {
                        var tile = ShellTile.ActiveTiles.FirstOrDefault();
                        if (tile != null)
                        {
                            StandardTileData standardTile = new StandardTileData
                            {
                                BackgroundImage = new Uri("Background.png", UriKind.Relative),
                                Title = DorreTor.lang.AppResource.AppTitle,
                                BackTitle = DorreTor.lang.AppResource.AppTitle,
                                BackBackgroundImage = new Uri("BackgroundMetro.png", UriKind.Relative),
                            };
                            tile.Update(standardTile);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Picker index to stored hours: 0→1, 1→2, 2→6, 3→12, 4→24, 5→0. Option 5 is the only one
        /// that sets Opti to 0 and removes the periodic task; every other choice sets it to 1 (the
        /// task is registered again when the page or the app next opens).
        /// </summary>
        private void anPick_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Any index outside 0 to 5, such as -1 when the selection is cleared, still sets
                // Opti to 1 but stores nothing.
                Data.Opti = 1;
                switch (anPick.SelectedIndex)
                {
                    case 0:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 1);
                        break;
                    case 1:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 2);
                        break;
                    case 2:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 6);
                        break;
                    case 3:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 12);
                        break;
                    case 4:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 24);
                        break;
                    case 5:
                        SettingHelper.AddOrUpdateValue<int>("timeType", 0);
                        Data.Opti = 0;
                        Common.RemoveTask();
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Inverse of the picker mapping: a stored 6 gives index 2, and 0 gives index 5. A value
        /// with no entry makes the lookup throw, which is caught and yields index 0, the one-hour
        /// option.
        /// </summary>
        private int Index(int nt)
        {
            try
            {
                Dictionary<int, int> dic = new Dictionary<int, int>();
                dic.Add(1, 0);
                dic.Add(2, 1);
                dic.Add(6, 2);
                dic.Add(12, 3);
                dic.Add(24, 4);
                dic.Add(0, 5);
                return dic[nt];
            }
            catch { }
            return 0;
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // An open log popup is closed first; the clear-log handler and the back key do the
            // same check.
            if (popup != null && popup.IsOpen)
            {
                popup.IsOpen = false;
                popup = null;
            }
            Common.GoHome(NavigationService);

        }
        RadListPicker picker;
        private void anPick_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The stored index is selected before subscribing, so this initial restore does
                // not call anPick_SelectionChanged_1. That handler would rewrite Opti and timeType
                // and, for index 5, remove the task.
                picker = sender as RadListPicker;
                picker.SelectedIndex = Index(SettingHelper.GetValueOrDefault<int>("timeType", 1));
                picker.SelectionChanged += anPick_SelectionChanged_1;
            }
            catch { }
        }
        Popup popup;
        private void ApplicationBarMenuItem_Click_1(object sender, EventArgs e)
        {
            // Only one log popup at a time: another tap while it is open does nothing.
            if (popup != null && popup.IsOpen)
            {
                return;
            }
            IsolatedStorageFile isFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (!isFile.FileExists("log.txt"))
            {
                Common.ShowMsg("没有日志信息");
                return;
            }

            using (IsolatedStorageFileStream isStream = new IsolatedStorageFileStream("log.txt", System.IO.FileMode.OpenOrCreate, isFile))
            {
                List<string> list = new List<string>();
                using (StreamReader sr = new StreamReader(isStream))
                {
                    string msg = string.Empty;
                    // Reading stops at the end of the file or at the first empty line, so lines
                    // after a blank one are never shown.
                    while (!string.IsNullOrEmpty(msg = sr.ReadLine()))
                    {
                        list.Add(msg);
                    }
                }
                // A file whose first line is empty produces neither a popup nor a message.
                if (list.Count > 0)
                {
                    popup = new Popup();
                    LogControl logControl = new LogControl();
                    logControl.DataContext = list;
                    popup.Child = logControl;
                    popup.IsOpen = true;
                }
            }

        }

        private void ApplicationBarMenuItem_Click_2(object sender, EventArgs e)
        {
            // The confirmation shows whether or not a log file existed, and an open log popup is
            // closed because its content is now gone.
            IsolatedStorageFile isFile = IsolatedStorageFile.GetUserStoreForApplication();
            if (isFile.FileExists("log.txt"))
            {
                isFile.DeleteFile("log.txt");
            }
            Common.ShowMsg("清除成功");
            if (popup != null && popup.IsOpen)
            {
                popup.IsOpen = false;
                popup = null;
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Checks run in order: an open popup is closed first, then an expanded interval picker
            // keeps the page open, and only then is the back stack considered.
            base.OnBackKeyPress(e);
            if (popup != null && popup.IsOpen)
            {
                popup.IsOpen = false;
                popup = null;
                e.Cancel = true;
                return;
            }
            if (anPick.IsExpanded)
            {
                e.Cancel = true;
                return;
            }
            // With no back entry, as after a language reload has cleared the stack, back goes to
            // the main page instead of leaving the app.
            if (!NavigationService.CanGoBack)
            {
                Common.NaviToPage("/MainPage.xaml");
                e.Cancel = true;
            }
        }

        private void LangPicker_ItemClick(object sender, Telerik.Windows.Controls.Primitives.SelectorItemClickEventArgs e)
        {
            try
            {
                int curIndex = LangPicker.SelectedIndex;
                // -1 means nothing is selected, and the index already in use needs no reload.
                if (curIndex == -1 || curIndex == Data.LangSwitch)
                {
                    return;
                }
                CultureInfo info = null;
                switch (curIndex)
                {
                    // Index 0 stores an empty Language and follows the device's current UI culture
                    // instead of a fixed one.
                    case 0:
                        SettingHelper.AddOrUpdateValue<string>("Language", "");
                        SettingHelper.AddOrUpdateValue<int>("LangSwitch", 0);
                        string lang = CultureInfo.CurrentUICulture.Name.ToLower();
                        info = new CultureInfo(lang);
                        break;
                    case 1:
                        SettingHelper.AddOrUpdateValue<string>("Language", "zh-cn");
                        SettingHelper.AddOrUpdateValue<int>("LangSwitch", 1);
                        info = new CultureInfo("zh-cn");
                        break;
                    case 2:
                        SettingHelper.AddOrUpdateValue<string>("Language", "zh-tw");
                        SettingHelper.AddOrUpdateValue<int>("LangSwitch", 2);
                        info = new CultureInfo("zh-tw");
                        break;
                    case 3:
                        SettingHelper.AddOrUpdateValue<string>("Language", "en-us");
                        SettingHelper.AddOrUpdateValue<int>("LangSwitch", 3);
                        info = new CultureInfo("en-us");
                        break;
                }
                // The busy indicator and the hidden bar cover the wait for the new page.
                // Data.LangSwitch is not updated here because the new page reads LangSwitch from
                // storage.
                busyIndicator.IsRunning = true; ;
                ApplicationBar.IsVisible = false;
                DorreTor.lang.AppResource.Culture = info;
                // The tick count makes each URI unique, so a new page instance is created and its
                // OnNavigatedTo sees guid and clears the back stack.
                Common.NaviToPage("/Setting.xaml?guid=" + DateTime.Now.Ticks);
            }
            catch { }
        }
    }
}
