/*
 * Runs as a periodic background agent that refreshes the primary tile, the secondary tiles and a
 * folder of welcome images from web addresses kept in app settings. OnInvoke calls the three
 * update methods in turn. Each method checks its own timestamp setting, and the tile methods also
 * check the network type from GetNetName against the 3G and 2G switches, before starting an
 * asynchronous WebClient request. Each request raises the shared pendingWork counter, and its
 * completion lowers it through CompleteWork, so NotifyComplete fires after the last callback ends.
 * CheckOSVersion applies flip tile images through reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using WP7_ChangeTileSchedule.model;
using DorreTor.api;
using DorreTor.module;
using System.IO.IsolatedStorage;

namespace WP7_ChangeTileSchedule
{
    /// <summary>
    /// The fields of one instance track the outstanding asynchronous work of a single run.
    /// </summary>
    public class ScheduledAgent : ScheduledTaskAgent
    {
        /// <summary>
        /// Static so the handler is added once per process even if the agent is constructed again;
        /// volatile so a read sees the latest write from another thread.
        /// </summary>
        private static volatile bool _classInitialized;
        /// <summary>
        /// Store shared by every log call of this instance; Parse and startGetLoadImages open their
        /// own.
        /// </summary>
        private IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication();

        /// <remarks>
        /// ScheduledAgent 构造函数，初始化 UnhandledException 处理程序
        /// </remarks>
        public ScheduledAgent()
        {
            // A second construction sees the flag already set and skips subscribing, which keeps
            // the handler from being attached twice.
            if (!_classInitialized)
            {
                _classInitialized = true;
                // Subscribe to the managed exception handler
                Deployment.Current.Dispatcher.BeginInvoke(delegate
                    {
                        // The subscription runs later on the dispatcher thread, not inside the
                        // constructor.
                        Application.Current.UnhandledException += ScheduledAgent_UnhandledException;
                    });
            }
        }
        /// 代码执行时未处理的异常的示例代码
        /// <remarks>
        /// 未处理的异常将导致代理出错，之后会被禁用
        /// 这不会导致终止前台应用程序
        /// </remarks>
        private void ScheduledAgent_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps it from propagating; without a debugger attached
            // nothing is logged.
            e.Handled = true;
            if (Debugger.IsAttached)
            {
                Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 由于后台任务出错 导致本次任务异常退出：" + e.ExceptionObject.Message);
                Debugger.Break();
            }

        }
        /// <summary>
        /// Serializes any data-contract value to a JSON string, or returns null if serialization
        /// throws. Example: string[] {"3","5"} becomes ["3","5"].
        /// </summary>
        public static string Encode<T>(T obj)
        {
            try
            {
                var js = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream stream = new MemoryStream())
                {
                    js.WriteObject(stream, obj);
                    // Rewinds so the Read below starts at the first written byte; otherwise it
                    // would read nothing from the end of the stream.
                    stream.Seek(0, SeekOrigin.Begin);

                    byte[] bt = new byte[stream.Length];
                    stream.Read(bt, 0, bt.Length);
                    return Encoding.UTF8.GetString(bt, 0, bt.Length);
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Resolves a fixed host name and classifies the interface the lookup used. GPRS, 1xRTT and
        /// EDGE map to g2, and EVDO, 3G, HSPA and EVDV map to g3. Every other mobile subtype and
        /// every other interface type, including Wi-Fi, is reported as wifi, while a null interface
        /// leaves none. The caller blocks until the callback signals or the wait runs out.
        /// </summary>
        public static NetName GetNetName()
        {
            NetName netName = NetName.none;
            // Cleared only by the resolve callback after it classifies the interface; an exception
            // inside the callback leaves it true, so the caller waits out the full wait.
            bool isexec = true;
            // Lets the wait loop below stop as soon as the callback finishes rather than sleeping
            // out a full round.
            var resolved = new System.Threading.ManualResetEvent(false);
            // The callback may run on another thread; it writes netName and isexec, which the loop
            // below reads.
            DeviceNetworkInformation.ResolveHostNameAsync(new DnsEndPoint("www.baidu.com", 80), (handle) =>
            {
                try
                {
                    var ni = handle.NetworkInterface;
                    if (ni != null)
                        switch (ni.InterfaceType)
                        {
                            case NetworkInterfaceType.MobileBroadbandGsm:
                            case NetworkInterfaceType.MobileBroadbandCdma:
                                switch (ni.InterfaceSubtype)
                                {
                                    case NetworkInterfaceSubType.Cellular_GPRS:
                                    case NetworkInterfaceSubType.Cellular_1XRTT:
                                    case NetworkInterfaceSubType.Cellular_EDGE:
                                        netName = NetName.g2;
                                        break;
                                    case NetworkInterfaceSubType.Cellular_EVDO:
                                    case NetworkInterfaceSubType.Cellular_3G:
                                    case NetworkInterfaceSubType.Cellular_HSPA:
                                    case NetworkInterfaceSubType.Cellular_EVDV:
                                        netName = NetName.g3;
                                        break;
                                    default:
                                        netName = NetName.wifi;
                                        break;
                                }
                                break;
                            case NetworkInterfaceType.Wireless80211:
                                netName = NetName.wifi;
                                break;
                            default:
                                netName = NetName.wifi;
                                break;
                        }
                    isexec = false;
                    resolved.Set();
                }
                catch { }
            }, null);
            int i = 100;
            // Waits at most 100 rounds of WaitOne(100) milliseconds; if the DNS
            // callback has not run by then, the method returns NetName.none and a late callback
            // only writes a local that is no longer read.
            while (isexec && (i--) > 0)
            {
                resolved.WaitOne(100);
            }
            return netName;
        }
        /// <remarks>
        /// 调度周期任务
        /// </remarks>
        protected override void OnInvoke(ScheduledTask task)
        {
            Logging.WriteLog(iso, "--------------------------------------");
         	Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 开始后台任务。");
            try
            {
                // Set before the count is raised so CompleteWork may notify; without it, a count
                // reaching zero never ends the agent.
                invokedAsTask = true;
                // This extra count keeps the total above zero while the three update methods start
                // their requests, so a callback that finishes early cannot trigger NotifyComplete.
                // Example: one tile download started gives 2, the CompleteWork below gives 1, and
                // its callback gives 0 and NotifyComplete runs.
                System.Threading.Interlocked.Increment(ref pendingWork);
                var networkType = NetworkInterface.NetworkInterfaceType;
                UpdateLiveTile();
                UpdateSecondTile();
                UpdateLoadingImg();
            }
            catch (Exception e)
            {
                Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 磁贴更新失败，错误信息：" + e.Message);
            }
            // Runs even after an exception, because the catch does not return, so the guard count
            // is always released.
            CompleteWork();
        }

        /// <summary>
        /// Number of outstanding units of work, changed only through Interlocked.
        /// </summary>
        private int pendingWork;
        /// <summary>
        /// Stays false when the public update methods are called outside OnInvoke, so their
        /// completions never call NotifyComplete.
        /// </summary>
        private bool invokedAsTask;

        private void CompleteWork()
        {
            // Only the call that brings the count to exactly zero notifies.
            if (System.Threading.Interlocked.Decrement(ref pendingWork) == 0 && invokedAsTask)
                NotifyComplete();
        }

        /// <summary>
        /// 更新主磁贴
        /// </summary>
        public void UpdateLiveTile()
        {
            // A missing LastTime defaults to MinValue, so the first run always passes the interval
            // check.
            DateTime lastTime = SettingHelper.GetValueOrDefault<DateTime>("LastTime", DateTime.MinValue);
            // The interval is timeType times 60 minutes, less 15. Example: timeType 1 gives 45
            // minutes and timeType 2 gives 105.
            int refreshInterval = SettingHelper.GetValueOrDefault<int>("timeType", 1) * 60 - 15;
            // A timeType of 0 turns the main tile update off; Math.Abs also lets a LastTime set in
            // the future pass once it is far enough away.
            if (SettingHelper.GetValueOrDefault<int>("timeType", 1) != 0 && Math.Abs((DateTime.Now - lastTime).TotalMinutes) >= refreshInterval)
            {
                Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 开始执行更换主磁贴。");
                bool switch3G = SettingHelper.GetValueOrDefault<bool>("GSwitch", true);
                bool switch2G = SettingHelper.GetValueOrDefault<bool>("G2Switch", false);

                // May block for about ten seconds while the host name resolves.
                var netName = GetNetName();
                if (netName == NetName.wifi)
                {
                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 当前网络状态：Wi-Fi");

                }
                else if (switch3G && netName == NetName.g3)
                {
                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 当前网络状态：3G");

                }
                else if (switch2G && netName == NetName.g2)
                {
                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 当前网络状态：2G网络");
                }
                else
                {
                    // Reached for none, and also for g3 or g2 when that switch is off.
                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 当前网络状态：无网络");
                }


                // The first active tile is treated as the primary tile; with no tiles nothing else
                // happens and no work is counted.
                var tile = ShellTile.ActiveTiles.FirstOrDefault();
                if (tile != null)
                {
                    var tileUrl = SettingHelper.GetValueOrDefault<string>("tileUrl", "");

                    // The setting is a format string whose {0} becomes 1 on newer builds and 0
                    // otherwise, matching the response shape the callback expects: flip data JSON
                    // for 1 and StandardTileData for 0.
                    if (CheckOSVersion.IsTargetedVersion)
                        tileUrl = string.Format(tileUrl, 1);
                    else
                        tileUrl = string.Format(tileUrl, 0);

                    if (!string.IsNullOrEmpty(tileUrl))
                    {
                        // Same rule as the logging above: Wi-Fi always, 3G or 2G only with their
                        // switch on.
                        if ((switch3G == true && netName == NetName.g3) || (switch2G == true && netName == NetName.g2) || netName == NetName.wifi)
                        {
                            WebClient wc = new WebClient();
                            var tileUri = new Uri(tileUrl, UriKind.Absolute);
                            // Raised before the request starts; the CompleteWork at the end of the
                            // handler balances it.
                            System.Threading.Interlocked.Increment(ref pendingWork);
                            wc.OpenReadAsync(tileUri);
                            // Every path through the handler, whether success, error or exception,
                            // ends in CompleteWork.
                            wc.OpenReadCompleted += (s1, e1) =>
                            {
                                try
                                {
                                    if (e1.Error == null && e1.Result != null)
                                    {
                                        if (CheckOSVersion.IsTargetedVersion)
                                        {
                                            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(FlipTileData));
                                            // This local FlipTileData carries only five image URI
                                            // strings. CheckOSVersion builds the platform flip
                                            // tile from them through reflection and updates only
                                            // the tile whose NavigationUri is "/".
                                            var x = jsonSerializer.ReadObject(e1.Result) as FlipTileData;
                                            CheckOSVersion.UpdateFlipTile(
                                                                 new Uri("/", UriKind.Relative),
                                                                 new Uri(x.SmallBackgroundImage, UriKind.RelativeOrAbsolute),
                                                                 new Uri(x.BackgroundImage, UriKind.RelativeOrAbsolute),
                                                                 new Uri(x.BackBackgroundImage, UriKind.RelativeOrAbsolute),
                                                                 new Uri(x.WideBackgroundImage, UriKind.RelativeOrAbsolute),
                                                                 new Uri(x.WideBackBackgroundImage, UriKind.RelativeOrAbsolute));
                                            Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 磁贴更新成功[1]。");
                                        }
                                        else
                                        {
                                            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(StandardTileData));
                                            var x = jsonSerializer.ReadObject(e1.Result) as StandardTileData;
                                            // On older builds the JSON maps straight onto
                                            // StandardTileData and updates the tile found earlier.
                                            tile.Update(x);
                                            Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 磁贴更新成功[2]。");
                                        }

                                        // LastTime is stored only after a successful update, so a
                                        // failure is retried on the next run.
                                        SettingHelper.AddOrUpdateValue<DateTime>("LastTime", DateTime.Now);
                                    }
                                    else
                                    {
                                        Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 网络异常导致磁贴更新失败。");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 请求完网络处理磁贴数据时出错 错误信息：" + ex.Message);
                                }
                                CompleteWork();
                            };
                        }
                        else
                        {
                            Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 网络环境不允许磁贴更新。");
                        }
                    }
                    else
                    {
                        Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 用于请求的自动更新磁贴的网址为空。");
                    }
                }
            }
        }

        /// <summary>
        /// 更新二级磁贴
        /// </summary>
        public void UpdateSecondTile(params bool[] b)
        {
            int j = 0;
            // Sized as the active tiles less the primary one, so with only the primary tile the
            // method does nothing.
            string[] levelId = new string[ShellTile.ActiveTiles.Count() - 1];
            DateTime lastTime1 = SettingHelper.GetValueOrDefault<DateTime>("LevelTime", DateTime.MinValue);
            if (levelId.Length != 0)
            {
                // Fixed 45-minute interval, independent of timeType.
                if (Math.Abs((DateTime.Now - lastTime1).TotalMinutes) >= 45)
                {
                    // b acts as a quiet flag: called with no arguments the method logs, and called
                    // with any bool argument or a null array it logs nothing.
                    if (b != null && b.Length == 0)
                        Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 开始执行更换二级磁贴。");
                    var netName = GetNetName();
                    bool switch3G = SettingHelper.GetValueOrDefault<bool>("GSwitch", true);
                    bool switch2G = SettingHelper.GetValueOrDefault<bool>("G2Switch", false);
                    if ((switch3G == true && netName == NetName.g3) || (switch2G == true && netName == NetName.g2) || netName == NetName.wifi)
                    {

                        List<ShellTile> shellList = ShellTile.ActiveTiles.ToList();
                        // Drops the first, primary tile, keeping the rest in the same order as
                        // levelId.
                        shellList.RemoveAt(0);
                        foreach (var item in shellList)
                        {
                            string itemStr = item.NavigationUri.ToString();
                            // Each id is the last character of the tile's navigation URI; example:
                            // "/Detail.xaml?ctid=7" gives "7".
                            levelId[j] = itemStr.Substring(itemStr.Length - 1);
                            j++;
                        }
                        // The ids go out as a JSON array under the form field ctid, e.g.
                        // ["7","9"].
                        var str = Encode(levelId);
                        var dic = new Dictionary<string, string>();
                        dic.Add("ctid", str);

                        WebClient wc3 = new WebClient();
                        wc3.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        wc3.UploadStringCompleted += (s1, e1) =>
                        {
                            try
                            {
                                // Reading Result throws if the upload failed; the catch below then
                                // logs the failure and LevelTime stays unchanged.
                                var list = Parse<List<ApiTileData>>(e1.Result);

                                foreach (var item in shellList)
                                {
                                    string naviStr = item.NavigationUri.ToString();
                                    // Tiles are matched to response items by ctid. If a tile has
                                    // no matching item, FirstOrDefault returns null and the .data
                                    // access throws, so the remaining tiles stay unchanged and the
                                    // failure is logged.
                                    var tile2 = list.FirstOrDefault(a => a.ctid == naviStr.Substring(naviStr.Length - 1)).data;
                                    item.Update(tile2);
                                }
                                if (b != null && b.Length == 0)
                                {
                                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 二级磁贴更新成功。");
                                }
                                // Saved only when every tile updated, so after any failure the
                                // next run tries again.
                                SettingHelper.AddOrUpdateValue<DateTime>("LevelTime", DateTime.Now);

                            }
                            catch
                            {
                                if (b != null && b.Length == 0)
                                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 二级磁贴更新失败。");
                            }
                            CompleteWork();
                        };
                        var uploadUri = new Uri(SettingHelper.GetValueOrDefault<string>("tileUrl", ""), UriKind.Absolute);
                        // sigParams adds a sig entry to dic and returns the form-encoded body.
                        var uploadBody = sigParams(dic);
                        // Counted only once the handler and body are ready, just before the
                        // request starts.
                        System.Threading.Interlocked.Increment(ref pendingWork);
                        wc3.UploadStringAsync(uploadUri, uploadBody);

                    }
                    else
                    {
                        if (b != null && b.Length == 0)
                            Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 网络环境不允许二级磁贴更新。");
                    }
                }
            }
        }
        public void UpdateLoadingImg()
        {
            try
            {
                DateTime lastReqLoadingTime = SettingHelper.GetValueOrDefault<DateTime>("LastReqLoading", DateTime.MinValue);
                // Runs at most once every 12 hours.
                if (Math.Abs((DateTime.Now - lastReqLoadingTime).TotalHours) >= 12)
                {
                    Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 发送欢迎页壁纸更新数据。");
                    // Stored before the request, so a failed download still waits the full 12
                    // hours before the next attempt.
                    SettingHelper.AddOrUpdateValue<DateTime>("LastReqLoading", DateTime.Now);
                    var loadUrl = SettingHelper.GetValueOrDefault<string>("loadimage", "");
                    WebClient wc = new WebClient();
                    wc.DownloadStringCompleted += (s1, e1) =>
                    {
                        // Reading Result would throw when the download failed, so a failed or
                        // cancelled download ends the work here instead.
                        if (e1.Error != null || e1.Cancelled) { CompleteWork(); return; }
                        var re = e1.Result;
                        if (re != null)
                        {
                            var list = Parse<List<ApiLoadImage>>(re);
                            // The welcome folder caches images named "stime,etime,number,size";
                            // existing files are reconciled against the fresh list below.
                            if (!iso.DirectoryExists("welcome"))
                            {
                                iso.CreateDirectory("welcome");
                            }
                            var files = iso.GetFileNames(Path.Combine("welcome", "*"));
                            foreach (var item in files)
                            {
                                var fullDir = Path.Combine("welcome", item);
                                try
                                {
                                    // A name that does not split into exactly four comma-separated
                                    // parts is deleted.
                                    if (item != null && item.Split(',').Length != 4)
                                    {
                                        iso.DeleteFile(fullDir); continue;
                                    }
                                    var itStr = item.Split(',');
                                    // A file is kept only when an item has the same stime, etime,
                                    // number and size; that item is removed from the list so it is
                                    // not downloaded again. Example: file "1,2,a,300" stays if an
                                    // item has stime 1, etime 2, number "a" and shu.size 300.
                                    var ad = list.FirstOrDefault(o => o.stime.ToString() == itStr[0] && o.etime.ToString() == itStr[1]);
                                    if (ad != null && ad.number == itStr[2] && ad.shu.size.ToString() == itStr[3])
                                    {
                                        list.Remove(ad);
                                    }
                                    else
                                    {
                                        iso.DeleteFile(fullDir);
                                    }
                                }
                                catch
                                {
                                    // Any error while matching deletes the file, including the
                                    // error a null list causes.
                                    iso.DeleteFile(fullDir);
                                }

                            }
                            // Parse returns null on bad JSON; ending here balances the count taken
                            // before the download.
                            if (list == null) { CompleteWork(); return; }
                            foreach (var item in list)
                            {
                                try
                                {
                                    // The name holds the four match fields, so a later run can
                                    // recognize the file without reading it.
                                    var fileName = string.Format("{0},{1},{2},{3}", item.stime, item.etime, item.number, item.shu.size);
                                    var fullFile = Path.Combine("welcome", fileName);
                                    // Each queued entry pairs the image URL with its storage path;
                                    // an item whose fields throw is skipped.
                                    loadImages.Add(new[] { item.shu.url, fullFile });
                                }
                                catch { }
                            }
                            // Starts the download chain; from here the CompleteWork for this
                            // request comes from startGetLoadImages when the queue empties.
                            startGetLoadImages();

                        }
                        else
                        {
                            CompleteWork();
                        }
                    };
                    var loadUri = new Uri(loadUrl, UriKind.Absolute);
                    // One count covers the list download and the whole image chain that follows.
                    System.Threading.Interlocked.Increment(ref pendingWork);
                    wc.DownloadStringAsync(loadUri);
                }
            }
            catch { }
        }
        /// <summary>
        /// Queue of [url, path] pairs, consumed from the end by startGetLoadImages.
        /// </summary>
        IList<string[]> loadImages = new List<string[]>();
        private void startGetLoadImages()
        {
            // Downloads one image at a time. It takes the last entry, and the completion handler
            // calls this method again, so the chain walks the whole queue before releasing the
            // single work count. Example: three queued images give three downloads in reverse
            // order, then CompleteWork.
            if (loadImages.Count > 0)
            {
                // If starting a request throws, the chain stops here and releases its count,
                // leaving later entries queued.
                try
                {
                    var loadImage = loadImages[loadImages.Count - 1];
                    loadImages.RemoveAt(loadImages.Count - 1);

                    WebClient wc = new WebClient();
                    wc.OpenReadAsync(new Uri(loadImage[0], UriKind.Absolute));
                    wc.OpenReadCompleted += (s1, e1) =>
                    {
                        try
                        {
                            // A failed download or write is skipped, and the chain still moves on
                            // to the next entry.
                            if (e1.Error == null && e1.Result != null)
                            {
                                using (Stream stream = e1.Result)
                                {
                                    var isolatedFile = IsolatedStorageFile.GetUserStoreForApplication();
                                    if (!isolatedFile.DirectoryExists("welcome"))
                                    {
                                        isolatedFile.CreateDirectory("welcome");
                                    }
                                    var file_name = loadImage[1];
                                    // FileMode.Create overwrites a file of the same name.
                                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(file_name, FileMode.Create, isolatedFile))
                                    {
                                        stream.CopyTo(fileStream);
                                    }
                                }
                            }
                        }
                        catch
                        { }
                        startGetLoadImages();
                    };
                }
                catch { CompleteWork(); }
            }
            else
            {
                CompleteWork();
            }
        }

        /// <summary>
        /// Builds the signed form body. Pairs are sorted by key and concatenated as key=value with
        /// no separators, then a fixed suffix is appended. The lowercased MD5.GetMd5String result
        /// is added to Params as sig, which changes the caller's dictionary. Example: {ctid: ["7"]}
        /// hashes the text ctid=["7"] followed by the suffix.
        /// </summary>
        public string sigParams(IDictionary<string, string> Params)
        {
            var sig = Params.OrderBy(o => o.Key);

            StringBuilder sb = new StringBuilder();
            foreach (var item in sig)
            {
                sb.Append(item.Key);
                sb.Append("=");
                sb.Append(item.Value);
            }
            sb.Append("YOUR_SIGNATURE_SALT");
            Params["sig"] = MD5.GetMd5String(sb.ToString()).ToLower(); ;

            // Values are URL-escaped but keys are not; all pairs, sig included, are joined with &.
            return string.Join("&", Params.Select(o => string.Format("{0}={1}", o.Key, Uri.EscapeDataString(o.Value))).ToArray());
        }

        /// <summary>
        /// Deserializes JSON into T. Null or empty input and any failure give default(T), which is
        /// null for reference types, and a failure also logs the raw text.
        /// </summary>
        public static T Parse<T>(string json)
        {
            try
            {

                if (!string.IsNullOrEmpty(json))
                {
                    using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                    {
                        var seria = new DataContractJsonSerializer(typeof(T));
                        return (T)seria.ReadObject(stream);
                    }
                }
            }
            catch
            {
                // The method is static, so it opens its own store and disposes it after logging.
                var iso = IsolatedStorageFile.GetUserStoreForApplication();
                Logging.WriteLog(iso, DateTime.Now.ToString("MM-dd HH:mm:ss") + "> 反序列化 JSON 数据失败[3]。" + json);
                iso.Dispose();
            }
            return default(T);
        }
    }

    /// <summary>
    /// Decides at run time whether the OS build is at least 7.10.8858 and, on such builds, updates
    /// a tile with platform flip tile data through reflection.
    /// </summary>
    public class CheckOSVersion
    {
        private static Version TargetedVersion;

        public static bool IsTargetedVersion
        {
            get { return System.Environment.OSVersion.Version >= TargetedVersion; }
        }

        static CheckOSVersion()
        {
            TargetedVersion = new Version(7, 10, 8858);

        }

        private static void SetProperty(object instance, string name, object value)
        {
            // Throws if the type has no public property of that name, because GetProperty then
            // returns null.
            instance.GetType().GetProperty(name).GetSetMethod().Invoke(instance, new object[] { value });
        }

        public static void UpdateFlipTile(Uri tileId, Uri smallBackgroundImage, Uri backgroundImage,
                                         Uri backBackgroundImage, Uri wideBackgroundImage, Uri wideBackBackgroundImage)
        {
            if (IsTargetedVersion)
            {
                // Both types are resolved by assembly-qualified name at run time, and only when
                // IsTargetedVersion is true.
                var flipType = Type.GetType("Microsoft.Phone.Shell.FlipTileData, Microsoft.Phone");
                var shellType = Type.GetType("Microsoft.Phone.Shell.ShellTile, Microsoft.Phone");

                foreach (var tile in ShellTile.ActiveTiles)
                {
                    // tileId is compared as a string with each tile's NavigationUri; only the
                    // first match is updated.
                    if (tile.NavigationUri.ToString() == tileId.ToString())
                    {
                        var flipTile = flipType.GetConstructor(new Type[0]).Invoke(null);

                        // Front and back titles are fixed text, the count is cleared, and back
                        // content is empty on both sizes.
                        SetProperty(flipTile, "Title", "爱壁纸");
                        SetProperty(flipTile, "Count", 0);
                        SetProperty(flipTile, "BackTitle", "爱壁纸");
                        SetProperty(flipTile, "BackContent", string.Empty);
                        SetProperty(flipTile, "SmallBackgroundImage", smallBackgroundImage);
                        SetProperty(flipTile, "BackgroundImage", backgroundImage);
                        SetProperty(flipTile, "BackBackgroundImage", backBackgroundImage);
                        SetProperty(flipTile, "WideBackgroundImage", wideBackgroundImage);
                        SetProperty(flipTile, "WideBackBackgroundImage", wideBackBackgroundImage);
                        SetProperty(flipTile, "WideBackContent", string.Empty);

                        // Calls ShellTile.Update with the flip tile object by reflection.
                        shellType.GetMethod("Update").Invoke(tile, new[] { flipTile });

                        break;
                    }
                }
            }
        }

    }
    /// <summary>
    /// JSON shape the main tile endpoint returns on newer builds. Each string becomes a Uri before
    /// use, so a missing field makes the Uri constructor throw.
    /// </summary>
    public class FlipTileData
    {
        public string SmallBackgroundImage { get; set; }

        public string BackgroundImage { get; set; }

        public string BackBackgroundImage { get; set; }

        public string WideBackgroundImage { get; set; }

        public string WideBackBackgroundImage { get; set; }


    }

    /// <summary>
    /// One secondary tile entry: ctid is compared with the last character of a tile's navigation
    /// URI, and data is applied to that tile.
    /// </summary>
    public class ApiTileData
    {
        public string ctid { get; set; }
        public StandardTileData data { get; set; }
    }

    /// <summary>
    /// none is returned when the lookup yields no interface or the wait ends before the callback
    /// runs.
    /// </summary>
    public enum NetName
    {
        g2,
        g3,
        wifi,
        none
    }
}
