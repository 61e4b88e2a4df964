/*
 * Shows the user's page, bound to the shared Common.data, with a background picture the user can
 * change. A string-keyed dictionary keeps the chooser control and popup made by the latest picture
 * change, so the back-key and navigate-away handlers can find and close them later. A chosen
 * picture is shown and saved through Common.HandleUserData with "save", and the image's Loaded
 * handler reads it back with "get". App bar and tap handlers start logout, binding, or the move to
 * the loved list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using DorreTor.data;
using System.Linq;
using DorreTor.module;
using System.Windows.Media.Animation;
using DorreTor.lang;
using System.IO;
using DorreTor.ctrls;

namespace DorreTor
{
    public partial class User : PhoneApplicationPage
    {
        /// <summary>
        /// Per-page store that ChangeImgBack fills under the keys "cc" and "popup"; it stays empty
        /// until the first picture change.
        /// </summary>
        private Dictionary<string, object> dic;
        /// <summary>
        /// Adds the key or overwrites its value, so a second picture change replaces the earlier
        /// chooser and popup.
        /// </summary>
        public void Put(string key, object value)
        {
            if (dic.ContainsKey(key))
            {
                dic[key] = value;
            }
            else
            {
                dic.Add(key, value);
            }
        }
        /// <summary>
        /// Returns default(T), which is null for reference types, when the key is missing; a stored
        /// value of another type makes the cast throw InvalidCastException.
        /// </summary>
        public T Get<T>(string key)
        {
            if (dic.ContainsKey(key))
            {
                return (T)dic[key];
            }
            return default(T);
        }
        // 构造函数
        public User()
        {
            InitializeComponent();
            dic = new Dictionary<string, object>();
            module.Common.LoaclizedApplicationBar(this.ApplicationBar);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            
            base.OnNavigatedTo(e);
            // Only New and Back do any work; every other navigation mode returns right after the
            // base call.
            switch (e.NavigationMode)
            {
                default:
                    return;
                case NavigationMode.New:
                    // On a fresh visit the storyboard sb starts and neiGrid is bound to the shared
                    // Common.data.
                    sb.Begin();
                    this.neiGrid.DataContext = Common.data;
                    break;
                case NavigationMode.Back:
                     // On coming back, the loved data is requested again only when RequestRefrash
                     // is set, and Choose is then set to UserPageChange.
                     if (App.Current.oAuth.RequestRefrash)
                     {
                         module.Common.RequestLove(neiGrid);
                         App.Current.oAuth.Choose = oauth.ChooseType.UserPageChange;
                     }
                    break;
            }
           
        }

        private void LoveClick(object sender, RoutedEventArgs e)
        {
            // The null checks and the empty-list check guard the [0] index below. The query value
            // is the Count of the first loved entry, so a Count of 12 gives Love.xaml?lumit=12.
            if (module.Common.data != null && module.Common.data.lovedList != null && module.Common.data.lovedList.Count > 0)
            {
                NavigationService.Navigate(new Uri("/oauth/oauthXaml/Love.xaml?lumit=" + module.Common.data.lovedList[0].Count, UriKind.Relative));
            }
        }

        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            // Cancel changes nothing; on OK, Choose is set to UserPageExit before GoBack, so it
            // already holds that value when the page is left.
            MessageBoxResult result = MessageBox.Show("确定要退出登录吗？", AppResource.AppTitle, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                App.Current.oAuth.Choose = oauth.ChooseType.UserPageExit;
                NavigationService.GoBack();
            }
        }

        private void ChangeBack(object sender, RoutedEventArgs e)
        {
            ChangeImgBack();
        }

        private void ChangeImgBack()
        {

            // Each call makes a new chooser and popup and opens the popup at once; the handlers
            // below are wired after IsOpen is set.
            ChooseControl cc = new ChooseControl();
            Popup popup = new Popup();
            popup.Child = cc;
            popup.IsOpen = true;
            // s is the picked picture's stream and a chooses how it is read. The work is posted
            // through Dispatcher.BeginInvoke because image.Source must be set on the UI thread,
            // and Refl(false) runs at the end even when s is null.
            cc._GetBack += (s, a) =>
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (s != null)
                    {
                        if (a)
                        {
                            // When a is true, the stream's bytes go unchanged into an array sized
                            // by s.Length; they are shown, and that same array is saved.
                            byte[] data = new byte[s.Length];

                            s.Read(data, 0, data.Length);
                            using (MemoryStream ms = new MemoryStream(data))
                            {
                                BitmapImage bitmap = new BitmapImage();
                                bitmap.SetSource(ms);
                                image.Source = bitmap;
                                module.Common.HandleUserData(data, "save");
                            }
                        }
                        else
                        {

                            // Otherwise the stream is decoded as JPEG into a WriteableBitmap
                            // created at 410x440 and re-encoded at quality 100, so the re-encoded
                            // JPEG is what gets shown and saved.
                            WriteableBitmap wb = new WriteableBitmap(410, 440);
                            wb.LoadJpeg(s);
                            using (MemoryStream ms = new MemoryStream())
                            {
                                wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 100);
                                // SaveJpeg leaves the position at the end, so rewinding lets
                                // SetSource read the picture from its start; ToArray below returns
                                // all the bytes whatever the position.
                                ms.Seek(0, SeekOrigin.Begin);
                                BitmapImage bitmap = new BitmapImage();
                                bitmap.SetSource(ms);
                                image.Source = bitmap;
                                module.Common.HandleUserData(ms.ToArray(), "save");

                            }
                        }
                    }
                    App.Current.oAuth.Refl(false);

                }
                                                     );
            };
            // Handles a close request from the chooser. It acts only while the popup is open: it
            // hides the popup through Hiddle with the chooser's grid and flips the app bar's
            // visibility.
            cc._GetBack2 += new GetBack2(() =>
            {
                if (popup.IsOpen)
                {
                    module.Common.Hiddle(popup, cc.grid);
                    if (ApplicationBar != null)
                    {
                        this.ApplicationBar.IsVisible = !this.ApplicationBar.IsVisible;
                    }
                }
            });
            // Stored so that OnNavigatingFrom and OnBackKeyPress can reach this chooser and popup.
            Put("cc", cc);
            Put("popup", popup);
        }


        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Get returns null before any picture change, so nothing happens then. Leaving the
            // page shuts an open popup directly, without Hiddle, and flips the app bar.
            if (Get<Popup>("popup") != null)
            {
                if (Get<Popup>("popup").IsOpen)
                {
                    Get<Popup>("popup").IsOpen = false;
                    this.ApplicationBar.IsVisible = !this.ApplicationBar.IsVisible;
                }
            }
        }
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            if (Get<Popup>("popup") != null)
            {
                if (Get<Popup>("popup").IsOpen)
                {
                    // With the popup open, Back closes it through Hiddle and e.Cancel keeps the
                    // user on this page; otherwise Back navigates as usual.
                    module.Common.Hiddle(Get<Popup>("popup"), Get<ChooseControl>("cc").grid);
                    e.Cancel = true;
                    if (ApplicationBar != null)
                    {
                        this.ApplicationBar.IsVisible = !this.ApplicationBar.IsVisible;
                    }
                }
            }
        }

        private void image_Loaded_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the saved picture from HandleUserData "get" when there is one; a null
                // result or any exception falls back to the bundled userBack.jpg.
                BitmapImage bitmap = module.Common.HandleUserData(null, "get");
                if (bitmap == null)
                {
                    bitmap = new BitmapImage(); bitmap.UriSource = new System.Uri("/icon/oauth/userBack.jpg", System.UriKind.Relative);
                }
                (sender as Image).Source = bitmap;
            }
            catch
            {
                (sender as Image).Source = new BitmapImage(new System.Uri("/icon/oauth/userBack.jpg", System.UriKind.Relative));
            }

        }

        /// <summary>
        /// Tapping this control opens the same picture chooser as ChangeBack.
        /// </summary>
        private void c4fTap(object sender, RoutedEventArgs e)
        {
            ChangeImgBack();
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // This button and sp1_Tap both open WebBroseLogin with tag=bind.
            NavigationService.Navigate(new Uri("/oauth/oauthXaml/WebBroseLogin.xaml?tag=bind", UriKind.Relative));
        }

        private void GestureListener_DragDelta_1(object sender, DragDeltaGestureEventArgs e)
        {
       
        }

        private void sp1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/oauth/oauthXaml/WebBroseLogin.xaml?tag=bind", UriKind.Relative));
        }

    }

}
