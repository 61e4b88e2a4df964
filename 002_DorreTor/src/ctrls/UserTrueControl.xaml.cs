/*
 * On load, passes neiGrid to Common.RequestLove and shows the user's background image. If the hash
 * of the image URL matches the one stored in settings, the image comes from the local copy;
 * otherwise it is downloaded, re-encoded, shown and saved. The constructor raises the IsChange
 * flag and the Loaded handler clears it, so this work runs once per construction even if Loaded
 * fires again. Tapping neiGrid opens the login page with tag=bind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DorreTor.module;

namespace DorreTor.ctrls
{
    public partial class UserTrueControl : UserControl
    {
        public UserTrueControl()
        {
            InitializeComponent();
            // Raising the flag makes the next Loaded event do the loading work.
            SettingHelper.AddOrUpdateValue("IsChange", true);
            this.Loaded += new RoutedEventHandler(UserTrueControl_Loaded);
        }

        private void UserTrueControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Exceptions here and in the download callback are swallowed, leaving the image as it
            // was.
            try
            {
                if (SettingHelper.GetValueOrDefault<bool>("IsChange", true))
                {
                    // Cleared before loading, so a later Loaded event for the same control skips
                    // the work.
                    SettingHelper.AddOrUpdateValue("IsChange", false);
                    RequestLoveData();
                    if (App.Current.ApiRoot.user.bgimage != null)
                    {
                        //根据网址得到hashcode
                        var hashCode = prirelor.CacheEx.Hash(App.Current.ApiRoot.user.bgimage);
                        // The stored hash defaults to 0 when none has been saved, so a first run
                        // takes the download branch unless the URL hashes to 0.
                        if (SettingHelper.GetValueOrDefault<int>("bgimage", 0) == hashCode)
                        {
                            var bt = Common.HandleUserData(null, new string[] { "get" });
                            image.Source = bt;
                        }
                        else
                        {
                            WebClient sb = new WebClient();
                            sb.OpenReadAsync(new Uri(App.Current.ApiRoot.user.bgimage, UriKind.Absolute));
                            sb.OpenReadCompleted += new OpenReadCompletedEventHandler(delegate(object s1, OpenReadCompletedEventArgs e1)
                            {
                                try
                                {
                                    // An error or empty result leaves the image unchanged and
                                    // stores no hash, so the next load tries the download again.
                                    if (e1.Error == null && e1.Result != null)
                                    {
                                        WriteableBitmap be = new WriteableBitmap(260, 260);
                                        be.LoadJpeg(e1.Result);
                                        using (MemoryStream ms = new MemoryStream())
                                        {
                                            // Re-saves at quality 80 with the bitmap's pixel size,
                                            // so the saved bytes are the re-encoded image rather
                                            // than the raw download.
                                            be.SaveJpeg(ms, be.PixelWidth, be.PixelHeight, 0, 80);
                                            // Rewinds after SaveJpeg so Read copies the whole
                                            // stream; the second Seek rewinds again because Read
                                            // leaves the position at the end and SetSource needs
                                            // the start.
                                            ms.Seek(0, System.IO.SeekOrigin.Begin);
                                            byte[] sb1 = new byte[ms.Length];
                                            ms.Read(sb1, 0, sb1.Length);
                                            ms.Seek(0, System.IO.SeekOrigin.Begin);
                                            var bi = new BitmapImage();
                                            bi.SetSource(ms);
                                            image.Source = bi;
                                            Common.HandleUserData(sb1, new string[] { "save" });
                                            // The hash is stored only after the save call returns,
                                            // so the cache branch is taken only after the bytes
                                            // have been handed over for saving.
                                            SettingHelper.AddOrUpdateValue("bgimage", prirelor.CacheEx.Hash(App.Current.ApiRoot.user.bgimage));
                                        }
                                    }
                                }
                                catch { }
                            });
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        public void RequestLoveData()
        {
            Common.RequestLove(neiGrid);
        }

        private void neiGrid_Tap_1(object sender, GestureEventArgs e)
        {
            Common.NaviToPage("/WebBrowserLogin.xaml?tag=bind");
        }
    }
}
