/*
 * Runs a download queue over App.Current.backs, with one transfer at a time. Each item's
 * `original` URL is written to a file named after the item in the "BackDowload" folder of isolated
 * storage, and a partial file is resumed with an HTTP Range header. The static isIdle flag records
 * whether a transfer is running: every start path sets it false before calling DownImgFile, and
 * completion or failure sets it true and starts the first unpaused item. Myrq, fs and current hold
 * the active request, file stream and item, so cancel and pause calls can reach them. A finished
 * file goes into the phone's picture library and is then deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using DorreTor.ctrls;
using Microsoft.Xna.Framework.Media;
using DorreTor.data;

namespace DorreTor.module
{
    public class DownloadQueue
    {
        /// <summary>
        /// True when no transfer is running. The start paths test it so that only one DownImgFile
        /// chain runs at a time.
        /// </summary>
        public static bool isIdle = true;
        /// <summary>
        /// DownImgFile opens and creates files through `file`, but checks folders and deletes
        /// through `iso`. Both come from the same GetUserStoreForApplication call.
        /// </summary>
        public static IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();
        /// <summary>
        /// fs, Myrq and current belong to the single active transfer, and each DownImgFile call
        /// overwrites them.
        /// </summary>
        public static IsolatedStorageFileStream fs;
        public static HttpWebRequest Myrq;
        private static BackDowload current;
        public static IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
        public static void AddItems(BackDowload item)
        {
           
            // A name already in the queue is refused with a message. The name also serves as the
            // storage file name and the picture name.
            if (App.Current.backs.Where(a => a.name == item.name).Count() != 0)
            {
                Common.ShowMsg(lang.AppResource.HasDownload);
                return;
            }
            App.Current.backs.Add(item);
            // When nothing is running, this starts the first unpaused item, which need not be the
            // one just added.
            if (isIdle && App.Current.backs.Count > 0)
            {
                var t = App.Current.backs.FirstOrDefault(a => a.isPause == false);
                if (t != null)
                {
                    isIdle = false;
                    DownImgFile(t);
                }
            }

        }

        /// <summary>
        /// Starts the first unpaused item without checking isIdle.
        /// </summary>
        public static void BeginDownload()
        {
            var t= App.Current.backs.FirstOrDefault(a => a.isPause == false);
            if (t != null)
            {
                isIdle = false;
                DownImgFile(t);
            }
        }

        public static void CancelRequest(BackDowload item)
        {
            try
            {
                // Nothing happens until some request has been created. The partial file is
                // deleted, so adding the same name again downloads from zero.
                if (App.Current.backs.Count > 0 && Myrq != null)
                {
                    App.Current.backs.Remove(item);
                    // Only the active item has its request aborted and its stream closed. A
                    // waiting item just leaves the list.
                    if (item == current)
                    {
                        Myrq.Abort();
                        fs.Close();
                    }

                    string fileName2 = System.IO.Path.Combine("BackDowload", item.name);
                    if (iso.FileExists(fileName2))
                    {
                        iso.DeleteFile(fileName2);
                    }

                }
            }
            catch {  }
        }

        public static void PauseDowload(BackDowload item)
        {
            try {
                if (App.Current.backs.Count > 0 && Myrq != null)
                {
                    // Pausing only sets the flag: if this item is the one running, its read loop
                    // does not check the flag and continues to the end. The flag keeps the item
                    // from being picked next.
                    item.isPause = true;
                }

            }catch{}
        }

        public static void RegainDowload(BackDowload item)
        {

            try {
                // When idle, the resumed item itself is started, not the first unpaused one. Its
                // partial file makes DownImgFile continue with a Range request.
                if (item.isPause)
                {
                    item.isPause = false;
                    var t = App.Current.backs.FirstOrDefault(a => a.isPause == false);
                    if (t != null && isIdle)
                    {
                        isIdle = false;
                        DownImgFile(item);
                    }
                }
               
            }catch{}

           
        }
        public static void ClearQuque()
        {
            try
            {
                if (App.Current.backs.Count == 0)
                {
                    Common.ShowMsg(lang.AppResource.HasNoDownload);
                    return;
                }
                // Asks "Cancel all?" under the title "Notice". Only on OK is the active request
                // aborted and the list emptied. Partial files stay in storage.
                if (MessageBox.Show("确定全部取消？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    Myrq.Abort();
                    App.Current.backs.Clear();
                }
            }catch{}
        }

        public static void AllPause()
        {
            try {
                // Aborting makes the running transfer fail, and its catch handler pauses that item
                // and resets isIdle.
                Myrq.Abort();
                foreach (var item in App.Current.backs)
                {
                    if (item.isPause == false) item.isPause = true;
                }
            }
            catch { }
            
        }

        public static void AllStart()
        {
            try
            {
                // The abort reaches the transfer's failure handler on the response thread. That
                // handler pauses the aborted item and starts the first unpaused one, and it may
                // run before or after this loop.
                Myrq.Abort();
                foreach (var item in App.Current.backs)
                {
                    if (item.isPause == true) item.isPause = false;
                }

                var t = App.Current.backs.FirstOrDefault(a => a.isPause == false);
                // Starts only if isIdle already shows the queue idle.
                if (t != null && isIdle)
                {
                    isIdle = false;
                    DownImgFile(t);
                }

            }
            catch { }
        }

        /// <summary>
        /// The setup runs on the UI dispatcher. An existing file's length becomes the resume
        /// offset, so a 40000-byte partial file gives startLength 40000 and the header
        /// "bytes=40000-".
        /// </summary>
        public static void DownImgFile(BackDowload item)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate
            {
                try
                {
                        long startLength = 0;
                        if (!iso.DirectoryExists("BackDowload"))
                        {
                            iso.CreateDirectory("BackDowload");
                        }
                        string fileName = System.IO.Path.Combine("BackDowload", item.name);
                        if (file.FileExists(fileName))
                        {
                            fs = null;
                            fs = file.OpenFile(fileName, System.IO.FileMode.Open);
                            startLength = fs.Length;
                            // The stream opens at position 0, so seeking startLength from Current
                            // moves to the end and later writes append.
                            fs.Seek(startLength, System.IO.SeekOrigin.Current);
                        }
                        else
                        {
                            fs = null;
                            fs = file.CreateFile(fileName);
                            startLength = 0;
                        }

                        try
                        {
                            Myrq = (HttpWebRequest)HttpWebRequest.Create(item.original);
                            current = item;
                            if (startLength > 0)
                            {
                                // A server that ignores the range answers with the whole body; the
                                // partial file is then emptied before writing.
                                Myrq.Headers["Range"] = "bytes=" + startLength + "-";
                            }
                            // The response callback reads the body in 8192-byte chunks and appends
                            // each one to fs until Read returns 0.
                            Myrq.BeginGetResponse(a =>
                            {
                                try
                                {
                                    var response = (HttpWebResponse)Myrq.EndGetResponse(a);
                                    // Any status other than 206 Partial Content means the body
                                    // starts at byte 0, so the kept bytes would otherwise be
                                    // duplicated.
                                    if (startLength > 0 && response.StatusCode != HttpStatusCode.PartialContent)
                                    {
                                        fs.SetLength(0);
                                        fs.Seek(0, System.IO.SeekOrigin.Begin);
                                    }
                                    long totalLength = response.ContentLength;
                                    long downloadLength = fs.Length;

                                    Stream ns = response.GetResponseStream();
                                    long LengthDownloaded = (long)fs.Length;
                                    byte[] bytes = new byte[8192];
                                    int receiveSize = ns.Read(bytes, 0, bytes.Length);

                                    while (receiveSize > 0)
                                    {
                                        // Keeps a running byte total, starting from the file's
                                        // length after any truncation.
                                        LengthDownloaded = receiveSize + LengthDownloaded;
                                        fs.Write(bytes, 0, receiveSize);
                                        receiveSize = ns.Read(bytes, 0, bytes.Length);
                                    }

                                    fs.Close();
                                    ns.Close();
                                    // The queue list is changed on the UI thread, not on the
                                    // response thread.
                                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        App.Current.backs.Remove(item);
                                    });

                                    // Saving the picture and starting the next item happen on a
                                    // BackgroundWorker.
                                    BackgroundWorker bg = new BackgroundWorker();
                                    bg.DoWork += (s1, e1) =>
                                    {


                                        //开始保存图片至相册
                                        var lib = new MediaLibrary();
                                        // Counts library pictures that already have this name. The
                                        // file is saved only when the count is 0.
                                        int r = lib.Pictures.Count(h => h.Name == item.name);
                                        // Also sends a request to the item's dlview URL, with no
                                        // callback.
                                        HttpHelper.Request(item.dlview, null);
                                        if (r == 0)
                                        {
                                            using (IsolatedStorageFileStream ns2 = new IsolatedStorageFileStream(fileName, FileMode.Open, iso))
                                            {

                                                // An empty file is not saved to the library.
                                                if (ns2.Length > 0)
                                                    lib.SavePicture(item.name, ns2);
                                            }
                                        }
                                        // The storage file is deleted whether or not it was saved.
                                        iso.DeleteFile(fileName);
                                        isIdle = true; 
                                        if (App.Current.backs.Count > 0)
                                        {
                                            var t2 = App.Current.backs.FirstOrDefault(c => c.isPause == false);
                                            if (t2 != null)
                                            {
                                                isIdle = false;
                                                DownImgFile(t2);
                                            }
                                        }

                                    };
                                    bg.RunWorkerAsync();
                                }
                                catch
                                {
                                    // A failed or aborted transfer closes the stream and marks its
                                    // item paused, so the next pick skips it. The partial file
                                    // stays for a later resume.
                                    isIdle = true;
                                    Myrq.Abort();
                                    fs.Close();
                                    item.isPause = true;
                                    var t = App.Current.backs.FirstOrDefault(c => c.isPause == false);
                                    if (t != null && isIdle)
                                    {
                                        isIdle = false;
                                        DownImgFile(t);
                                    }
                                }




                            }, null);
                        }
                        catch
                        {
                            // A failure while creating the request is handled like a transfer
                            // failure, but the next item starts without an isIdle check.
                            isIdle = true;
                            Myrq.Abort();
                            fs.Close();
                            item.isPause = true;
                            var t = App.Current.backs.FirstOrDefault(a => a.isPause == false);
                            if (t != null)
                            {
                                isIdle = false;
                                DownImgFile(t);
                            }
                        }
                }
                catch{}

            });
        }
    }
}
