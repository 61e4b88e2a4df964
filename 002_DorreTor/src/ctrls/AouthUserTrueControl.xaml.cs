/*
 * Shows a signed-in user's profile: loading it binds the profile data and shows a cached or
 * freshly downloaded background image. The constructor sets the "IsChange" setting to true and the
 * Loaded handler clears it, so only the first Loaded after that does the work. RequestLoveData
 * fetches the profile from "aoutu_url", appends five counter tiles, trims the nested lists, sets
 * the result as DataContext and raises over. Tile_Click reads the stored follow state to post
 * either a remove or a create request. The reply's value becomes the new follow state for the next
 * click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Net;
using System.IO;
using System.Collections.ObjectModel;
using DorreTor.lang;
using DorreTor.api;
using DorreTor.module;
using DorreTor.data;
using DorreTor.oauth;

namespace DorreTor.ctrls
{
    public partial class AouthUserTrueControl : UserControl
    {
        /// <summary>
        /// Raised on the UI thread with true and the parsed AouthData once the profile has been
        /// bound.
        /// </summary>
        public event Over over;

        public AouthUserTrueControl()
        {
            this.InitializeComponent();
            SettingHelper.AddOrUpdateValue<Boolean>("IsChange", true);
            this.Loaded += new RoutedEventHandler(this.UserTrueControl_Loaded);
        }

        private AouthData aouth;

        /// <summary>
        /// Any exception in this handler is swallowed, so a failure leaves the control with
        /// whatever it already showed.
        /// </summary>
        private void UserTrueControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SettingHelper.GetValueOrDefault<Boolean>("IsChange", true))
                {
                    SettingHelper.AddOrUpdateValue<Boolean>("IsChange", false);

                    // Begins sb only when it is stopped, so a running animation is not restarted.
                    if (this.sb.GetCurrentState() == ClockState.Stopped)
                    {
                        this.sb.Begin();
                    }
                    
                    // The profile request is sent before the background check, so it still runs
                    // when the user has no background image.
                    RequestLoveData();

                    if (App.Current.ApiRoot.user.bgimage == null)
                    {
                        return;
                    }

                    // The hash of the background URL is the cache key: a match with the stored
                    // "bgimage" value means the saved local copy is for this same URL.
                    Int64 code = prirelor.CacheEx.Hash(App.Current.ApiRoot.user.bgimage);
                    if (SettingHelper.GetValueOrDefault<Int32>("bgimage", 0) == code)
                    {
                        //加载本地数据;
                        BitmapImage bmp = Common.HandleUserData(null, "get");
                        this.image.Source = bmp;
                    }
                    else
                    {
                        // A cache miss downloads the image, shows it, saves its bytes and then
                        // records the URL hash, so the next load takes the local branch.
                        WebClient wc = new WebClient();
                        wc.OpenReadAsync(new Uri(App.Current.ApiRoot.user.bgimage, UriKind.Absolute));
                        wc.OpenReadCompleted +=delegate(object s1, OpenReadCompletedEventArgs e1)
                        {
                            try
                            {
                                if (e1.Error == null && e1.Result != null)
                                {
                                    // The download is decoded as JPEG into a writeable bitmap and
                                    // re-encoded at quality 80 with the bitmap's own pixel size.
                                    // The same bytes are used for display and for the saved copy.
                                    WriteableBitmap wb = new WriteableBitmap(260, 260);
                                    wb.LoadJpeg(e1.Result);
                                    using (MemoryStream ms = new MemoryStream())
                                    {
                                        wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 80);
                                        ms.Seek(0, SeekOrigin.Begin);
                                        Byte[] data = new Byte[ms.Length];
                                        ms.Read(data, 0, data.Length);

                                        BitmapImage bmp = new BitmapImage();
                                        // The stream was read to its end to fill data, so it is
                                        // rewound again; otherwise SetSource would start at the
                                        // end and get no image.
                                        ms.Seek(0, SeekOrigin.Begin);
                                        bmp.SetSource(ms);
                                        this.image.Source = bmp;

                                        Common.HandleUserData(data, "save");
                                        // The hash is stored only after the save step, so a
                                        // failure earlier in this block leaves the old key and the
                                        // next load downloads again.
                                        SettingHelper.AddOrUpdateValue<Int32>("bgimage", prirelor.CacheEx.Hash(App.Current.ApiRoot.user.bgimage));
                                    }
                                }
                            }
                            catch { }
                        };
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// The HttpHelper callback is marshalled to the Dispatcher because it sets DataContext and
        /// fills a bound collection. If parsing returns null, nothing is bound and over is not
        /// raised.
        /// </summary>
        public void RequestLoveData()
        {
            HttpHelper.Request(App.Current.Get<String>("aoutu_url"), 
            delegate(HttpWebRequest request, String backJson, object[] obj)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.aouth = backJson.Parse<AouthData>();

                    if (this.aouth != null)
                    {
                        // A followed value of 2 is kept in huxiang; Tile_Click treats both 1 and 2
                        // as already following.
                        this.huxiang = this.aouth.followed == 2;
                        // Five tiles are appended in a fixed order. The index writes below assume
                        // they sit at positions 0 to 4, which holds when lovedList was empty
                        // before this.
                        this.aouth.lovedList.Add(new Loved { Count = "0/0", Title = AppResource.BarLove });
                        this.aouth.lovedList.Add(new Loved { Count = "0", Title = AppResource.BarDownload });
                        this.aouth.lovedList.Add(new Loved { Count = "0", Title = AppResource.EtcShare });
                        this.aouth.lovedList.Add(new Loved { Count = "0", Title = AppResource.Puzzle });
                        this.aouth.lovedList.Add(new Loved { Count = "0", Title = "上传" });
                        

                           if (this.aouth.counter != null)
                           {
                               // The first tile shows count over top limit; for example, a loved
                               // count of 12 and a toplimit of 50 give "12/50".
                               this.aouth.lovedList[0].Count = String.Format("{0}/{1}", this.aouth.counter.loved.count, this.aouth.counter.loved.toplimit);
                               this.aouth.lovedList[1].Count = this.aouth.counter.download.count.ToString();
                               this.aouth.lovedList[2].Count = this.aouth.counter.share.count.ToString();
                               this.aouth.lovedList[3].Count = this.aouth.counter.puzzle.count.ToString();
                               this.aouth.lovedList[4].Count = this.aouth.counter.upload.count.ToString();

                               this.aouth.Count = this.aouth.counter.loved.count;
                               // Lumit comes from loved.limit, a different field from the toplimit
                               // shown in the first tile.
                               this.aouth.Lumit = this.aouth.counter.loved.limit.ToString();
                           }

                           if (this.aouth.upload != null)
                           {
                               if (this.aouth.upload.data != null)
                               {
                                   // Only the first three uploads, five followed users and three
                                   // tags are kept for the bound summary.
                                   this.aouth.upload.data = this.aouth.upload.data.Take<ApiItem>(3).ToList();
                               }
                           }

                           if (this.aouth.follow != null)
                           {
                               if (this.aouth.follow.user != null && this.aouth.follow.user.data != null)
                               {
                                   // Like tag.data, this list is checked for null.
                                   this.aouth.follow.user.data = this.aouth.follow.user.data.Take<AouthUser>(5).ToList();
                               }

                               if (this.aouth.follow.tag != null && this.aouth.follow.tag.data != null)
                               {
                                   this.aouth.follow.tag.data = this.aouth.follow.tag.data.Take<ApiItemTags>(3).ToList();
                               }
                           }
                           // DataContext is set after all edits, so bindings see the final counts
                           // and trimmed lists.
                           this.DataContext = this.aouth;

                        if (this.over != null)
                        {
                            this.over.Invoke(true, this.aouth);
                        }
                    }
                }));
            });
        }

        /// <summary>
        /// This requires aouth to be set, because the posted user_id comes from it. On success the
        /// reply's data replaces followed, which decides whether the next Tile_Click removes or
        /// creates. On failure the server's error text is shown.
        /// </summary>
        private void HandCreateAndRemove(String url)
        {
            IDictionary<String, String> dic = new Dictionary<string, string>();
            dic.Add("user_id", this.aouth.user_id.ToString());
            HttpPost post = new HttpPost();
            post.BackJson += delegate(String backJson)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ApiRes res = backJson.Parse<ApiRes>();
                    if (res != null)
                    {
                        if (res.issuccess)
                        {
                            Common.ShowMsg("成功");
                            this.aouth.followed = res.data;
                        }
                        else
                        {
                            Common.ShowMsg(res.error);
                        }
                    }
                }));
            };
            post.PostUrl(url, dic);
        }

        private bool huxiang;

        /// <summary>
        /// Does nothing until the profile has loaded. When already following, it removes. Otherwise
        /// it creates only when oAuth reports a login, and if not it shows a message that login is
        /// required.
        /// </summary>
        private void Tile_Click(object sender, RoutedEventArgs e)
        {
            if (this.aouth != null)
            {
                if (this.aouth.followed == 1 || this.aouth.followed == 2)
                {
                    this.HandCreateAndRemove(App.Current.ApiRoot.user.follow.user.remove);
                    return;
                }
                if (App.Current.oAuth.available())
                {
                    this.HandCreateAndRemove(App.Current.ApiRoot.user.follow.user.create);
                    return;
                }
                Common.ShowMsg("登录后才能添加关注");
            }
        }
    }

    /// <summary>
    /// Profile payload plus view state: lovedList is an ObservableCollection, so the five tiles
    /// added after parsing update any bound list.
    /// </summary>
    public class AouthData : AouthUser
    {
        public IList<Loved> lovedList { get; set; }

        public AouthData()
        {
            this.lovedList = new ObservableCollection<Loved>();
        }

        public Int32 Count { get; set; }
        public String Lumit { get; set; }

        /// <summary>
        /// Builds an icon path from is_vip; for example, is_vip 1 gives "/icon/vip_1.png".
        /// </summary>
        public String vip_img
        {
            get
            {
                return String.Format("/icon/vip_{0}.png", this.is_vip);
            }
        }

        public ApiLove counter { get; set; }
        public AFollow follow { get; set; }
        public AouthUpload upload { get; set; }
    }

    /// <summary>
    /// Nested parts of the profile reply; each holds a data list that RequestLoveData trims, and
    /// some also hold an api string and a link.
    /// </summary>
    public class AFollow
    {
        public AFans fans { get; set; }
        public ATag tag { get; set; }
        public AUser user { get; set; }
    }

    public class AFans
    {
        public ApiLink link { get; set; }
        public String api { get; set; }
        public IList<AouthUser> data { get; set; }
    }

    public class AUser
    {
        public ApiLink link { get; set; }
        public String api { get; set; }
        public IList<AouthUser> data { get; set; }
    }

    public class ATag
    {
        public String api { get; set; }
        public IList<ApiItemTags> data { get; set; }
    }

    public class AouthUpload
    {
        public String api { get; set; }

        public IList<ApiItem> data { get; set; }
    }
}
