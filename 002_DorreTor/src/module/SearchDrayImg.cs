/*
 * Runs the search-by-image flow. The user picks or shoots a photo, a popup holding Ir_Search
 * covers the page and the application bar hides. The photo is then cached in isolated storage,
 * shrunk so a non-square photo's shorter side becomes 400 pixels, turned gray and uploaded as
 * JPEG. On the UI thread a reply with results is saved to the ircache_list file and the result
 * page opens; otherwise a message is shown. The static isHandle flag and popup are shared with
 * HideDray, which ends the flow and mutes navigation and server messages for later replies.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using DorreTor.ctrls;
using DorreTor.oauth;
using Microsoft.Phone;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using DorreTor.api;
using System.Windows.Threading;
using System.Collections.Generic;

namespace DorreTor.module
{
    /// <summary>
    /// 用户以图搜索
    /// </summary>
    public class SearchDrayImg
    {
        /// <summary>
        /// Set true when a photo is accepted and cleared by HideDray. Reply handling checks it, so
        /// a reply arriving after the overlay closed neither writes the cache nor navigates nor
        /// shows the server's message.
        /// </summary>
        public static bool isHandle = false;
        /// <summary>
        /// The single overlay for a search; HideDray closes it and nulls it, and each new accepted
        /// photo creates a fresh one.
        /// </summary>
        public static Popup popup;

        public static void ChooseImg(IApplicationBar bar)
        {
            PhotoChooserTask task = new PhotoChooserTask();
            task.Completed += new EventHandler<PhotoResult>((s1, e1) =>
                {
                    // Only a successful pick starts a search; a cancel or error goes to the else
                    // branch.
                    if (e1.Error == null && e1.TaskResult == TaskResult.OK)
                    {
                        Ir_Search ctrl = new Ir_Search();
                        popup = new Popup();
                        popup.Child = ctrl;
                        popup.IsOpen = true;
                        bar.IsVisible = false;
                        isHandle = true;

                        // The processing runs once, on the UI thread, 100 ms after the popup
                        // opens; the tick stops the timer first so it cannot fire again.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = TimeSpan.FromMilliseconds(100);
                        timer.Tick += new EventHandler((s2, e2) =>
                            {
                                timer.Stop();
                                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                                {
                                    
                                    // FileMode.Create overwrites any earlier cached image, and the
                                    // file is then reopened so the decoder reads a fresh stream
                                    // from its start.
                                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("ircache_img", FileMode.Create, file))
                                    {
                                        e1.ChosenPhoto.CopyTo(fileStream);
                                    }
                                    
                                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("ircache_img", FileMode.Open, file))
                                    {
                                        WriteableBitmap bitmap = null;
                                        ImageInfo info = ImageHelper.handle(fileStream);
                                        // A portrait photo wider than 400 pixels gets width 400
                                        // and proportional height: 800x1200 gives 1200*400/800 =
                                        // 600, so 400x600. A landscape photo taller than 400 gets
                                        // height 400: 1200x800 becomes 600x400. Integer division
                                        // drops fractions.
                                        if (info.width < info.height && info.width > 400)
                                        {
                                            int tmpHeight = info.height * 400 / info.width;
                                            bitmap = PictureDecoder.DecodeJpeg(fileStream, 400, tmpHeight);
                                        }
                                        else if (info.height < info.width && info.height > 400)
                                        {
                                            int tmpWidth = info.width * 400 / info.height;
                                            bitmap = PictureDecoder.DecodeJpeg(fileStream, tmpWidth, 400);
                                        }
                                        else
                                        {
                                            // Square photos and photos whose shorter side is 400
                                            // or less keep their original size.
                                            bitmap = new WriteableBitmap(info.width, info.height);
                                            bitmap.SetSource(fileStream);
                                        }
                                        if (bitmap != null)
                                        {
                                            // Pixels are grayed in place, then encoded as JPEG at
                                            // quality 100 into memory for the upload.
                                            PumpARGBFrames(bitmap);
                                            MemoryStream ms = new MemoryStream();
                                            bitmap.SaveJpeg(ms, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                                            UploadFaceImg upface = new UploadFaceImg();
                                            upface.BackJson += new PostBackJson((json) =>
                                                {
                                                    // The reply is handled on the UI thread because it
                                                    // shows messages, writes storage and navigates.
                                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                        {
                                                            ApiList jsonList = JsonTryParse.Parse<ApiList>(json);
                                                            if (jsonList == null)
                                                            {
                                                                // An unparseable reply shows a request-failed
                                                                // message even when isHandle is false.
                                                                Common.ShowMsg("请求数据失败！");
                                                            }
                                                            else if (jsonList.data != null)
                                                            {
                                                                // A reply with data is saved to ircache_list, which
                                                                // SearchUserImgData loads and then deletes, and the
                                                                // result page opens.
                                                                if (isHandle)
                                                                {

                                                                    JsonTryParse.Write("", "ircache_list", jsonList);
                                                                    Common.NaviToPage("/SearchUserImg.xaml");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (isHandle)
                                                                {
                                                                    // A reply without data is reparsed as an error
                                                                    // object whose error text is shown; if that parse
                                                                    // also fails, a fixed no-similar-image message
                                                                    // appears.
                                                                    ApiResult iResult = JsonTryParse.Parse<ApiResult>(json);
                                                                    if (iResult != null)
                                                                    {
                                                                        Common.ShowMsg(iResult.error);
                                                                    }
                                                                    else
                                                                    {
                                                                        Common.ShowMsg("没有找到相似图");
                                                                    }
                                                                }
                                                            }
                                                            // Every reply path ends here: the overlay closes,
                                                            // isHandle clears and the application bar returns.
                                                            HideDray();
                                                            bar.IsVisible = true;
                                                        });
                                                });

                                            // Sends an empty tag array to the ir_search entry of
                                            // the app's API root.
                                            upface.PostUrl(UploadImgType.ir_image, App.Current.ApiRoot.tag.ir_search, ms, new List<TagText>[0]);
                                        }
                                    }
                                    // Once the upload call returns, the cached photo file is
                                    // removed, whichever scaling branch ran.
                                    if (file.FileExists("ircache_img"))
                                    {
                                        file.DeleteFile("ircache_img");
                                    }
                                }
                            });
                        timer.Start();
                    }
                    else
                    {
                        // Cancel or error restores the UI without starting a search.
                        HideDray();
                        bar.IsVisible = true;
                    }
                });
            // Lets the user take a new photo with the camera as well as pick an existing one.
            task.ShowCamera = true;
            task.Show();
        }

        /// <summary>
        /// Clears isHandle so later replies are muted, then closes and forgets the popup if one is
        /// open; with no popup it only resets the flag.
        /// </summary>
        public static void HideDray()
        {
            isHandle = false;
            if (popup != null)
            {
                popup.IsOpen = false;
                popup = null;
            }
        }

        #region 图片变灰

        /// <summary>
        /// 滤镜黑白色
        /// </summary>
        private static WriteableBitmap PumpARGBFrames(WriteableBitmap bitmap)
        {
            try
            {
                // Each pixel is replaced by its gray value; on any exception the method returns
                // null instead of the bitmap.
                int[] pixels = bitmap.Pixels;
                for (int i = 0; i < pixels.Length; i++)
                {
                    pixels[i] = ColorToGray(pixels[i]);
                }
                pixels.CopyTo(bitmap.Pixels, 0);
                // Invalidate asks the bitmap to redraw with the new pixels.
                bitmap.Invalidate();
                return bitmap;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// 针对每个像素变为灰度值。
        /// </summary>
        private static int ColorToGray(int color)
        {
            int c = 0;
            // Pixels are packed ARGB ints: alpha in the top byte, then red, green and blue. The
            // arithmetic shift sign-extends alpha, which the later & 0xff masks off.
            int A = color >> 24;
            int R = (color & 0x00FF0000) >> 16;
            int G = (color & 0x0000FF00) >> 8;
            int B = (color & 0x000000FF);
            // Already-gray pixels, where R, G and B are equal, are returned unchanged, alpha
            // included.
            if (R == G && G == B)
                c = color;
            else
            {
                // The weights 7, 38 and 19 total 64; adding 32 rounds and >> 6 divides by 64,
                // keeping the result in 0..255. Pure red 255,0,0 gives (1785+32)>>6 = 28, and
                // 255,255,0 gives (1785+9690+32)>>6 = 179.
                int iTmp = (7 * R + 38 * G + 19 * B + 32) >> 6;
                c = ((A & 0xff) << 24) | ((iTmp & 0xff) << 16) | ((iTmp & 0xff) << 8) | (iTmp & 0xff);
            }
            return c;
        }
        #endregion
    }
}
