/*
 * Drives a splash image shown from server-chosen pages. initialized stores the device parameters
 * and starts fetching the page list, following server redirects and caching both the list and each
 * image in isolated storage. Handle binds an Image control and a listener and calls HandleImage.
 * HandleImage picks the first page whose time window contains now, shows its cached image, posts a
 * view stat, counts the showing and wires a tap handler, or else falls back to the listener's
 * default image. All state lives in static fields, so only one view is handled at a time.
 * initialized must run before Handle, because arg is read for stats and cache paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Resources;
using System.Windows.Threading;
using System.IO;
using System.Text;
namespace prirelor
{
    public class PrireLor
    {
        private const string Base_Url = "http://api.adserver.example/wp_v1.php";
        /// <summary>
        /// Set by initialized; read when building URLs, looking up cached images and posting stats.
        /// </summary>
        private static Params arg;
        /// <summary>
        /// Page list in memory, filled either from the network in RequestPages or from the settings
        /// cache in HandleImage.
        /// </summary>
        private static JPage[] _Pages;
        private static JPage _Current;
        /// <summary>
        /// Limits the click stat to one post per Handle call; Handle resets it.
        /// </summary>
        private static bool _IsClicked = false;
        /// <summary>
        /// Counts page responses for the whole process and is never reset. Starting at 1, the first
        /// two responses are parsed; from the third on, the callback uses the cached list instead.
        /// </summary>
        private static int request_count = 1;
        private static ImageHandler _ImageView;
        private static long _Timer = 0;
        private static OnPrirelorEventListener _Listener;
        /// <summary>
        /// A null argu does nothing. Otherwise the parameters are kept and the page request starts.
        /// </summary>
        public static void initialized(Params argu)
        {
            /**
             * 首先初始化请求页面
             */
            if (argu != null)
            {
                arg = argu;
                Init();
            }
        }



        /// <summary>
        /// Appends the device fields from arg as query parameters to init_url. The result also
        /// serves as a key: Init compares it to the stored gen_url to decide whether a stored
        /// redirect url still applies.
        /// </summary>
        public static String InitUrl(String init_url)
        {
            /**
             * 初始化第一次请求的Url地址
             */
            StringBuilder builder = new StringBuilder(init_url);
            builder.Append("?app_key=").Append(arg._appkey);
            builder.Append("&version=").Append(arg.version);
            builder.Append("&channel=").Append(arg.channel);
            builder.Append("&version_code=").Append(arg.versionCode);
            builder.Append("&uuid=").Append(arg.uuid);
            builder.Append("&screen_width=").Append(arg.screen_width);
            builder.Append("&screen_height=").Append(arg.screen_height);
            builder.Append("&os_version=").Append(arg.os_version);
            builder.Append("&brand=").Append(arg.brand);
            builder.Append("&model=").Append(arg.model);
            builder.Append("&is_vip=").Append(arg.is_vip);
            return builder.ToString();
        }

        /// <summary>
        /// Resets per-display state and shows a page. A positive waiting lets HandleImage skip
        /// stale cached data, and its value is also the delay, in milliseconds, before onFinish
        /// after a page is shown.
        /// </summary>
        public static void Handle(Image view, int waiting,OnPrirelorEventListener listener)
        {
            if (view == null){
                // A null view is rejected up front because every display path writes to it.
                throw new ArgumentException();
            }
            _ImageView = new ImageHandler(view);
            _Listener = listener;
            _Pages = null;
            _Current = null;
            _IsClicked = false;
            _Timer = DateTime.Now.Ticks + waiting;
            HandleImage((waiting > 0),waiting);
        }

        /**
         * 显示展示
         **/
        public static void HandleImage(bool waiting,int wati_time)
        {
            // Until Handle has run there is nothing to draw into.
            if (_ImageView == null) { return; } //无需处理
            if (_Pages == null)
            {
                // Data is fresh when the seconds since the last successful page fetch are under
                // getDataCacheTime. With a cache time of 3600 and a fetch 1200 seconds ago it is
                // fresh. With no stored last, the age counts from 0, which is stale.
                bool waiting_time = (WelCommon.getLocalTime() - Settings.GetValueOrDefault<long>("last", 0)) < _Listener.getDataCacheTime();
                // Cached pages load when the caller does not wait or when they are fresh. With
                // stale data and a waiting caller nothing loads here, and the default image
                // follows.
                if (!waiting || waiting_time)
                {
                    //先加载数据
                    _Pages = JsonEx.Parse<JPage[]>(Settings.GetValueOrDefault<string>("pages", ""));
                }
            }
            if (_Pages != null)
            {
                if(_Current == null)
                {
                    _Current = getImage(_Pages);
                }
                if (_Current != null)
                {
                    // show_mode above zero caps showings per page id, counted under the key "id_"
                    // plus the id. With show_mode 3 and a stored count of 3, the default image is
                    // used.
                    if(_Current.show_mode >0 && _Current.show_mode <= Settings.GetValueOrDefault<int>("id_"+_Current.id, 0)){
                        defaultImage();
                        return;
                    }
                    // setImage fails when the image has not been downloaded yet or cannot be
                    // decoded; control then falls through to the default image.
                    if (setImage(_Current))
                    {
                        // Pages with stat URLs get a view POST carrying the uuid, and the reply is
                        // ignored.
                        if (_Current.stat != null)
                        {
                            string statUrl = String.Format("uuid={0}", arg.uuid);
                            HttpEx.PostUrl(_Current.stat.view, statUrl); 
                        }
                        // The show count is incremented only after the image has actually been
                        // set.
                        Settings.AddOrUpdateValue<int>("id_" + _Current.id, Settings.GetValueOrDefault<int>("id_" + _Current.id, 0) + 1);
                        setClick();
                        if (_Listener != null )
                        {
                            _Listener.onShown(true, _Current.view_info, _Current.type);                           
                        }
                        int wait_timer = _Current.delay_time;
                        if (wait_timer == 0) { wait_timer = 5; }
                        // onFinish is called once, from this timer on the UI thread, after the
                        // delay given to Handle.
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = TimeSpan.FromMilliseconds(wati_time);
                        timer.Tick += (object s1, EventArgs e1) =>
                        {
                            timer.Stop();
                            _Listener.onFinish();
                        };
                        timer.Start();
                        return;
                       
                    }
                }
            }
            defaultImage();
        }

        /// <summary>
        /// Attaches a tap handler only when the current page has click data. The handler reads
        /// _Current and _Listener when tapped, not when it is added.
        /// </summary>
        private static void setClick()
        {
            if (_Current == null || _ImageView==null) { return; }
            if(_Current.click_data == null){
                return;
            }
            _ImageView._View.Tap += (object s1, GestureEventArgs e1) =>
                {
                    // Only the first tap after Handle posts the click stat; every tap still
                    // reaches the listener.
                    if (_Current.stat != null && !_IsClicked)
                    {
                        _IsClicked = true;
                        string statUrl = String.Format("uuid={0}", arg.uuid);
                        HttpEx.PostUrl(_Current.stat.click, statUrl);
                    }
                    if (_Listener != null)
                    {
                        JClick click = _Current.click_data;
                        // The link fields are passed as null when the page has no link. The
                        // listener's return value is not used.
                        _Listener.onClick(click.type, click.link != null ? click.link.url : null, click.link != null ? click.link.type : null, click.custom);
                    }
                };
        }
    
        /// <summary>
        /// Looks up the page's image in arg.folder under the same hash name that HttpEx.dowload
        /// writes. getFile returns null when the image is not cached.
        /// </summary>
        private static bool setImage(JPage current)
        {
            String local_file = CacheEx.getFile(arg.folder, CacheEx.Hash(current.show_image).ToString());
            return setImage(local_file);
        }

        /// <summary>
        /// Sets the bitmap and starts the animation matching _Current.load_type. Returns false for
        /// a null or empty path, or for a bitmap that fails to load.
        /// </summary>
        private static bool setImage(String file)
        {
            if (!String.IsNullOrEmpty(file))
            {
                BitmapImage cimage = CacheEx.getBitmapImage(file);
                if (cimage != null)
                {
                    _ImageView.setImageBitmap(cimage);
                    switch (_Current.load_type)
                    {
                        case 1:
                            _ImageView.anim(AnimType.Zoom, arg);
                            break;
                        case 2:
                            _ImageView.anim(AnimType.Pinterest, arg);
                            break;
                        default: //简单的
                            _ImageView.anim(AnimType.Default, arg);
                            break;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the listener's fallback image if it gives one, then reports not shown and calls
        /// onFinish at once, passing 3 as the type when no page was chosen. Without a listener
        /// nothing happens, not even onFinish.
        /// </summary>
        private static void defaultImage()
        {
            if (_Listener != null)
            {
                BitmapImage bimage = _Listener.getDefaultImage();
                if (bimage != null)
                {
                    _ImageView.setDefaultImageBitmap(bimage);
                }
                _Listener.onShown(false, null, (_Current!=null)?_Current.type : 3);
                _Listener.onFinish();
            }
        }

        /// <summary>
        /// Returns the first page, in server order, whose window strictly contains the current time
        /// in seconds. With start 100 and end 200, times 101 to 199 match, but 100 and 200 do not.
        /// </summary>
        private static JPage getImage(JPage[] pages)
        {
            if (pages != null)
            {

                long timer = WelCommon.getLocalTime();
                foreach (JPage jpage in pages)
                {
                    // 比较时间
                    if (timer > jpage.start_time && timer < jpage.end_time)
                    {
                        return jpage;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the request URL from the current parameters. When it matches the stored gen_url
        /// and a redirect url was stored from an earlier response, that redirect is requested
        /// instead. When the parameters change, the new URL is stored as gen_url and requested
        /// directly.
        /// </summary>
        public static void Init()
        {
            String url = InitUrl(PrireLor.Base_Url);
            String gen_url = Settings.GetValueOrDefault<String>("gen_url", "");
            if (url.Equals(gen_url))
            {
                String cache_url = Settings.GetValueOrDefault<String>("url", "");
                if (!String.IsNullOrEmpty(cache_url))
                {
                    RequestPages(cache_url);
                    return;
                }
            }
            else
            {
                Settings.AddOrUpdateValue<String>("gen_url", url);
            }
            RequestPages(url);
        }

        /// <summary>
        /// Fetches a JPages response and acts on it in the HTTP callback. A non-empty url is saved
        /// and followed; a page list is saved with its fetch time and its images are synced; an
        /// unparsable response restarts from the base URL. request_count caps this chain.
        /// </summary>
        public static void RequestPages(String url)
        {
            JPages pages = null;
            HttpEx.Request(url, (HttpWebRequest request, String response, object[] obj1) =>
            {
                if (request_count >= 3)
                {
                    // Past the cap, the stored page list replaces this response, and its images
                    // are still synced.
                    _Pages = JsonEx.Parse<JPage[]>(Settings.GetValueOrDefault<string>("pages", ""));
                    HandlePages(_Pages);
                    return;
                }
                request_count++;
                pages = JsonEx.Parse<JPages>(response);
                
                if (pages != null)
                {
                    if (!String.IsNullOrEmpty(pages.url))
                    {
                        // Stored so that Init can request the redirect directly next time, as long
                        // as the parameters are unchanged.
                        Settings.AddOrUpdateValue<String>("url", pages.url);
                        RequestPages(pages.url);
                        return;
                    }
                    // The list is stored as JSON together with the fetch time in seconds, which
                    // HandleImage compares with getDataCacheTime.
                    Settings.AddOrUpdateValue<String>("pages", JsonEx.Encode<JPage[]>(pages.pages));
                    Settings.AddOrUpdateValue<long>("last", WelCommon.getLocalTime());
                    _Pages = pages.pages;
                    HandlePages(_Pages);
                }
                else
                {
                    RequestPages(InitUrl(PrireLor.Base_Url));
                }
            });
        }

        /// <summary>
        /// Syncs the image folder with the page list. Files named by the hash of a page's
        /// show_image are kept, any other file is deleted, and each page with a non-empty
        /// show_image but no file is downloaded. The method reads _Pages, not Jpages. With pages A
        /// and B and files for B and an old C, C is deleted and A is downloaded.
        /// </summary>
        public static void HandlePages(JPage[] Jpages)
        {

            String[] folders = CacheEx.getFolder(arg.folder);
            List<JPage> deal_pages = new List<JPage>();
            deal_pages.AddRange(_Pages);
            if (folders != null)
            {
                foreach (string folder in folders)
                {
                    JPage jpage = null;
                    foreach (JPage pag in _Pages)
                    {
                        string ff = CacheEx.Hash(pag.show_image).ToString();
                        if (ff.Equals(folder))
                        {
                            jpage = pag;
                        }
                    }
                    if (jpage != null)
                    {
                        deal_pages.Remove(jpage);
                    }
                    else
                    {
                        //不存在，干掉
                        CacheEx.file.DeleteFile(System.IO.Path.Combine(arg.folder, folder));
                    }
                }
            }
            if (deal_pages.Count > 0)
            {
                JNetwork net = WelCommon.InitNetName();
                foreach (JPage page in deal_pages)
                {
                    if (!String.IsNullOrEmpty(page.show_image))
                    {
                        HttpEx.dowload(page.show_image, arg.folder);
                    }
                }
            }
        }
    }
}
