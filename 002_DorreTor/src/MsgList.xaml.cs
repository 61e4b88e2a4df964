/*
 * Lists the messages stored as one JSON file each in the "message" folder of isolated storage.
 * Every file is loaded into an observable collection bound to radMsg on fresh navigation. Tapping
 * an unread message marks it read, rewrites its file and lowers the stored unread count shown on a
 * tile notification. Any tapped message then opens in a popup window whose DataContext is that
 * message. Tapping inside the popup closes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using DorreTor.api;
using System.Collections.ObjectModel;
using DorreTor.module;
using System.IO.IsolatedStorage;
using System.IO;

namespace DorreTor
{
    public partial class MsgList : PhoneApplicationPage
    {
        /// <summary>
        /// An observable collection, so messages added after it is bound as ItemsSource still show
        /// up in the list.
        /// </summary>
        private IList<ApiMoreMsg> msgList;
        public MsgList()
        {
            InitializeComponent();
            msgList = new ObservableCollection<ApiMoreMsg>();
            SetValue(Telerik.Windows.Controls.RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Loading only on fresh navigation keeps a returning page from adding every file a
            // second time.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                radMsg.ItemsSource = msgList;
                using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!isf.DirectoryExists("message"))
                    {
                        isf.CreateDirectory("message");
                    }
                    // GetFileNames returns bare file names, which is why each one is combined with
                    // the folder again before opening.
                    string[] files = isf.GetFileNames(System.IO.Path.Combine("message", "*"));
                    string _path;
                    foreach (string f in files)
                    {
                        _path = System.IO.Path.Combine("message", f);
                        try
                        {
                            using (IsolatedStorageFileStream isfs = new IsolatedStorageFileStream(_path, FileMode.OpenOrCreate, isf))
                            {
                                ApiMoreMsg n = JsonTryParse.Parse<ApiMoreMsg>(isfs);
                                msgList.Add(n);
                            }
                        }
                        catch
                        {
                            // A file that cannot be opened or parsed is skipped, and the rest
                            // still load.
                            continue;
                        }
                    }
                    msgList.OrderBy(a => a.IsNoReader);
                }
            }
        }

        private void radMsg_ItemTap(object sender, Telerik.Windows.Controls.ListBoxItemTapEventArgs e)
        {
            try
            {
                var arg = radMsg.SelectedItem as ApiMoreMsg;
                if (arg != null)
                {
                    // Only unread messages touch storage and the counter, so reopening a read
                    // message changes neither.
                    if (arg.IsNoReader)
                    {
                        arg.IsNoReader = false;
                        using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (!isf.DirectoryExists("message"))
                            {
                                isf.CreateDirectory("message");
                            }
                            string _path = System.IO.Path.Combine("message", arg.id);
                            // The message is rewritten under its id in the same folder the list
                            // loads from, so the read state persists on the next visit.
                            JsonTryParse.Write<ApiMoreMsg>("message", arg.id, arg);
                            var tifyTile = App.Current.Get<Coding4Fun.Toolkit.Controls.TileNotification>("tify");
                            int count = App.Current.Get<int>("MsgCount");
                            // The new count is stored back under "MsgCount", so the next
                            // unread message counts down from it.
                            --count;
                            App.Current.Put("MsgCount", count);
                            // At zero the tile is made fully transparent but keeps its content.
                            // For example, a count of 1 becomes 0 after one read, and the tile is
                            // hidden.
                            if (count == 0)
                            {
                                tifyTile.Opacity = 0d;
                            }
                            tifyTile.Content = count;
                        }
                    }
                    window.DataContext = arg;
                    window.IsOpen = true;
                }
                // Clearing the selection lets the same message be tapped again.
                radMsg.SelectedItem = null;
            }
            catch
            {
            }
        }

        private void StackPanel_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            window.IsOpen = false;
        }
    }
}
