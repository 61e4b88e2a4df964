/*
 * Holds the data behind the main screens and fills it from the web API. Most loaders send a
 * request through HttpHelper, parse the JSON reply with JsonTryParse, and post the collection
 * changes to the dispatcher. Results are reported through the urlEmpty event with an integer tag
 * and, for recommend pages, through the comput event. The Busy flag stops the share, app,
 * recommend and category loaders from overlapping. The url and Share_Url properties keep the
 * next-page links for the paged lists. LoadGen and LoadEtcsMore fill their lists from fixed
 * entries without sending any request.
 */
namespace DorreTor.data
{
    using DorreTor;
    using DorreTor.api;
    using DorreTor.lang;
    using DorreTor.module;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Windows;

    /// <summary>
    /// A single Busy flag is checked by LoadUserShare, LoadAppData, RequestCate and
    /// RequestRecommond. It is set before a request and cleared on the dispatcher once the reply is
    /// handled. A call made while it is set returns without doing anything; it is not queued.
    /// request() sets it only for its category fetch.
    /// </summary>
    public class MainData : NotifyBaseClass
    {
        /// <summary>
        /// Holds the api last passed to request().
        /// </summary>
        private ApiRoot mApi;

        /// <summary>
        /// Raised by RequestRecommond on the dispatcher after a page of recommendations has been
        /// added to Recommend1 and Header.
        /// </summary>
        public delegate void Comput();

        /// <summary>
        /// The tag shows which loader raised it. 0: the recommend list has no next link. 1: the
        /// user shares have no next link. 4: AppData is still empty after a reply. 10: RequestCate
        /// has filled Categories. -1: a new image notice was stored under "item".
        /// </summary>
        public delegate void UrlEmpty(int tag);

        public event UrlEmpty urlEmpty;

        public event Comput comput;

        /// <summary>
        /// The collections are created before RequestInit runs. RequestInit sends its request only
        /// if App.Current.ApiRoot and its user.init address already exist when this object is
        /// constructed; otherwise nothing is sent and no error is raised.
        /// </summary>
        public MainData()
        {
            this.AppData = new ObservableCollection<AppRecommend>();
            this.Recommend1 = new ObservableCollection<ApiItem>();
            this.Categories = new ObservableCollection<ApiHomeCate>();
            this.Etcs = new ObservableCollection<EtcItem>();
            this.genList = new ObservableCollection<GenData>();
            this.UserShare = new ObservableCollection<ApiItem>();
            this.Header = new RecoamdHeader();
            this.Browses = new Browses();
            this.RequestInit();
        }

        /// <summary>
        /// Appends one page of user shares from url to UserShare. A null or empty url, or Busy
        /// being set, makes the call return silently. After a page with items, Share_Url holds that
        /// page's next link. An empty page, a null response or a failed parse leaves Share_Url as
        /// it was. Exceptions while sending are swallowed.
        /// </summary>
        public void LoadUserShare(string url)
        {
            HttpHelper.ComplateDelegate complate = null;
            try
            {
                if (this.Busy || string.IsNullOrEmpty(url))
                {
                }
                else
                {
                    this.Busy = true;
                    string url2 = url;
                    if (complate == null)
                    {
                        // The callback posts all of its work to the dispatcher, so UserShare,
                        // Share_Url and Busy change only on the UI thread.
                        complate = delegate (HttpWebRequest request, string response, object[] args)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                if (response != null)
                                {
                                    ApiList list = JsonTryParse.Parse<ApiList>(response);
                                    // Busy is cleared after any reply: a page, an empty page, a null
                                    // response or a failed parse.
                                    if (((list != null) && (list.data != null)) && (list.data.Count > 0))
                                    {
                                        foreach (ApiItem item in list.data)
                                        {
                                            this.UserShare.Add(item);
                                        }
                                        this.Share_Url = list.link.next;
                                        // urlEmpty(1) marks the end of the shares. For example, a
                                        // last page that has items and an empty next link raises
                                        // it once, after those items have been added.
                                        if (string.IsNullOrEmpty(this.Share_Url) && (this.urlEmpty != null))
                                        {
                                            this.urlEmpty(1);
                                        }
                                        this.Busy = false;
                                    }
                                    else
                                    {
                                        this.Busy = false;
                                    }
                                }
                                else
                                {
                                    this.Busy = false;
                                }
                            });
                        };
                    }
                    HttpHelper.Request(url2, complate, new object[0]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fetches the address in ApiRoot.more.weifengke and appends every item of the reply to
        /// AppData. There is no paging, so each call asks for the same address and appends whatever
        /// it returns.
        /// </summary>
        public void LoadAppData()
        {
            HttpHelper.ComplateDelegate complate = null;
            try
            {
                if (!this.Busy)
                {
                    // The address is read before Busy is set, so a missing "more" section
                    // does not leave Busy set.
                    string url = App.Current.ApiRoot.more.weifengke;
                    this.Busy = true;
                    if (complate == null)
                    {
                        complate = delegate (HttpWebRequest request, string response, object[] args) {
                            Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                if (response != null)
                                {
                                    ApiRecommend recommend = JsonTryParse.Parse<ApiRecommend>(response);
                                    if (((recommend != null) && (recommend.data != null)) && (recommend.data.Count != 0))
                                    {
                                        foreach (AppRecommend recommend2 in recommend.data)
                                        {
                                            this.AppData.Add(recommend2);
                                        }
                                    }
                                }
                                // Runs after every reply, successful or not. Whichever item is
                                // last in AppData gets st set to 0: with six items, AppData[5].st
                                // becomes 0. An item that was last after an earlier call keeps its
                                // zero when more items are appended.
                                if (this.AppData.Count > 0)
                                {
                                    this.AppData[this.AppData.Count - 1].st = 0.0;
                                }
                                else if (this.urlEmpty != null)
                                {
                                    // Raised only while AppData is still empty, so a failed reply
                                    // after an earlier successful one raises nothing.
                                    this.urlEmpty(4);
                                }
                                this.Busy = false;
                            });
                        };
                    }
                    HttpHelper.Request(url, complate, new object[0]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds ten fixed tiles to genList on each call. Each tile has an icon path, a localized
        /// name, a tag string and a colour. There is no check for tiles already present.
        /// </summary>
        public void LoadGen()
        {
            // Spacing used for btk_bomm and btk_right on most tiles; a few tiles take 0 instead.
            double num = 0.2;
            this.genList.Add(new GenData { 
                icon = "/icon/users/wodeshoucang.png",
                name = AppResource.MLove,
                tag = "love",
                ell_colors = "#FB6767",
                btk_bomm = num,
                btk_right = num
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/xiazailishi.png",
                name = AppResource.MDown,
                tag = "down",
                ell_colors = "#67B6F9",
                btk_bomm = num,
                btk_right = num
            });
            // The third, sixth and ninth tiles (share, tag, privacy) get btk_right 0, so every
            // third tile has no right spacing.
            this.genList.Add(new GenData { 
                icon = "/icon/users/wodefenxiang.png",
                name = AppResource.MShare,
                tag = "share",
                ell_colors = "#4FD4D9",
                btk_bomm = num,
                btk_right = 0.0
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/wodepintu.png",
                name = AppResource.MPuzzle,
                tag = "puzzle",
                ell_colors = "#F698F8",
                btk_bomm = num,
                btk_right = num
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/vip.png",
                name = AppResource.MVip,
                tag = "vip",
                ell_colors = "#CF4B50",
                btk_bomm = num,
                btk_right = num
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/wodebiaoqian.png",
                name = AppResource.MyTag,
                tag = "tag",
                ell_colors = "#66E0A3",
                btk_bomm = num,
                btk_right = 0.0
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/gerenzhongxin.png",
                name = AppResource.UpdifyFace,
                tag = "face",
                ell_colors = "#FD7859",
                btk_bomm = num,
                btk_right = num
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/shangchuan.png",
                name = AppResource.UpImage,
                tag = "upload",
                ell_colors = "#F26664",
                btk_bomm = num,
                btk_right = num
            });
            this.genList.Add(new GenData { 
                icon = "/icon/users/siyouku.png",
                name = AppResource.MyPrivacy,
                tag = "privacy",
                ell_colors = "#78CB6D",
                btk_bomm = num,
                btk_right = 0.0
            });
            // The last tile, focus, is the only one with btk_bomm 0.
            this.genList.Add(new GenData { 
                icon = "/icon/users/guanzhu.png",
                name = AppResource.MyFocus,
                tag = "focus",
                ell_colors = "#F8BC3D",
                btk_bomm = 0.0,
                btk_right = num
            });
        }

        /// <summary>
        /// Adds eight fixed entries to Etcs. Their keys are literals equal to EtcItem.EtcSetup,
        /// EtcBackDowload, EtcClearCache, EtcAbout, EtcHelper, EtcFeedback, EtcRequestImg and
        /// EtcSImg.
        /// </summary>
        public void LoadEtcsMore()
        {
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/setup_big.png",
                Title = AppResource.MainEtcSettings,
                key = "setup"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/wait.png",
                Title = AppResource.BackDown,
                key = "backdown"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/clear_cache.png",
                Title = AppResource.ClearCache,
                key = "clearCache"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/about_big.png",
                Title = AppResource.MainEtcAbout,
                key = "about"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/helper_big.png",
                Title = AppResource.MainEtcHelper,
                key = "helper"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/chat_big.png",
                Title = AppResource.SchFeed,
                key = "feed"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/request.png",
                Title = AppResource.MainEtcRequestImg,
                key = "requestImg"
            });
            this.Etcs.Add(new EtcItem { 
                Image = "/icon/more/ir_search.png",
                Title = "以图搜图",
                key = "SImg"
            });
        }

        /// <summary>
        /// Loads the category list into Categories once. Nothing is sent if api is null, Categories
        /// already has entries, Busy is set, or the category address is null or empty. The merged
        /// list puts the saved order first, and urlEmpty(10) is raised when it is done.
        /// </summary>
        public void RequestCate(ApiRoot api)
        {
            HttpHelper.ComplateDelegate complate = null;
            if (api != null)
            {
                if ((this.Categories.Count == 0) && !this.Busy)
                {
                    DorreTor.api.ApiRoot.ApiBrowse[] browse = api.browse;
                    // The address comes from the first browse entry whose id is "category".
                    string url = browse.FirstOrDefault<DorreTor.api.ApiRoot.ApiBrowse>(a => a.id == "category").api;
                    if (!string.IsNullOrEmpty(url))
                    {
                        this.Busy = true;
                        string url2 = url;
                        if (complate == null)
                        {
                            complate = delegate (HttpWebRequest request, string response, object[] args) {
                                Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                    if (response != null)
                                    {
                                        ApiHomeCate[] cateArray = JsonTryParse.Parse<ApiHomeCate[]>(response);
                                        // Checked again inside the callback because request() may
                                        // have filled Categories in the meantime. A failed parse
                                        // adds nothing.
                                        if (cateArray != null && this.Categories.Count == 0)
                                        {
                                            // cate_order holds a saved list of categories. If the
                                            // setting is absent, the list is empty and the reply's
                                            // own order is kept.
                                            List<ApiHomeCate> valueOrDefault = SettingHelper.GetValueOrDefault<List<ApiHomeCate>>("cate_order", new List<ApiHomeCate>());
                                            List<ApiHomeCate> list2 = new List<ApiHomeCate>();
                                            // Only the first 36 categories of the reply can become
                                            // new entries. Any whose tid is already in the saved
                                            // list are skipped here and added from the saved list
                                            // below.
                                            foreach (ApiHomeCate item in cateArray.Take<ApiHomeCate>(0x24))
                                            {
                                                ApiHomeCate current = item;
                                                if (valueOrDefault.FirstOrDefault<ApiHomeCate>(a => a.tid == current.tid) == null)
                                                {
                                                    list2.Add(current);
                                                }
                                            }
                                            // Saved entries go first, in saved order, but only if
                                            // their tid still appears somewhere in the reply,
                                            // including past the first 36. The saved instance is
                                            // added, not the one from the reply. Example: reply
                                            // tids A, B, C and saved C, X give list2 = A, B; C is
                                            // kept, X is dropped, and Categories becomes C, A, B.
                                            foreach (ApiHomeCate item in valueOrDefault)
                                            {
                                                ApiHomeCate saved = item;
                                                if (cateArray.FirstOrDefault<ApiHomeCate>(a => a.tid == saved.tid) != null)
                                                {
                                                    this.Categories.Add(saved);
                                                }
                                            }
                                            foreach (ApiHomeCate cate in list2)
                                            {
                                                this.Categories.Add(cate);
                                            }
                                            if (this.urlEmpty != null)
                                            {
                                                // Tag 10 tells listeners that the categories are in
                                                // place.
                                                this.urlEmpty(10);
                                            }
                                        }
                                    }
                                    // Busy is reset even when the response was null or failed to
                                    // parse.
                                    this.Busy = false;
                                });
                            };
                        }
                        HttpHelper.Request(url2, complate, new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Sends the user.init request when that address exists and passes any non-null reply to
        /// App.Current.oAuth.update. The callback is not posted to the dispatcher, so update runs
        /// on whatever thread HttpHelper calls back on. Exceptions while sending are swallowed and
        /// the call just returns.
        /// </summary>
        public void RequestInit()
        {
            try
            {
                if (((App.Current.ApiRoot != null) && (App.Current.ApiRoot.user != null)) && (App.Current.ApiRoot.user.init != null))
                {
                    HttpHelper.Request(App.Current.ApiRoot.user.init, delegate (HttpWebRequest request, string response, object[] args) {
                        if (response != null)
                        {
                            App.Current.oAuth.update(response);
                        }
                    }, new object[0]);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads one page of recommendations from url_load into Header and Recommend1, but only
        /// when url_load is non-empty and Busy is clear. The JSON is parsed in the HttpHelper
        /// callback; only the collection changes are posted to the dispatcher. A null response, a
        /// failed parse or a reply with no data list changes nothing except clearing Busy.
        /// </summary>
        public void RequestRecommond(string url_load)
        {
            if (!this.Busy && !string.IsNullOrEmpty(url_load))
            {
                this.Busy = true;
                HttpHelper.Request(url_load, delegate (HttpWebRequest request1, string response1, object[] args1) {
                    if (response1 != null)
                    {
                        ApiList list = JsonTryParse.Parse<ApiList>(response1);
                        if ((list != null) && (list.data != null))
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                // Slides are appended to any already held in Header.Slide.list.
                                if (list.slider != null)
                                {
                                    foreach (ApiSilder silder in list.slider)
                                    {
                                        this.Header.Slide.list.Add(silder);
                                    }
                                    // The width is 16 per slide, counted over every slide held,
                                    // not just this page. For example, 5 slides give 80, and 3
                                    // more on the next page give 128.
                                    this.Header.Slide.width = this.Header.Slide.list.Count * 0x10;
                                }
                                if ((list.adv_text != null) && (list.adv_text.Count > 0))
                                {
                                    foreach (ApiAdvText iter in list.adv_text)
                                    {
                                        this.Header.adv_text.Add(iter);
                                    }
                                    // If this reply has an odd number of entries, e.g. 3, the last
                                    // one added gets adv_wid 465. An even count leaves every width
                                    // as it came.
                                    if ((list.adv_text.Count % 2) != 0)
                                    {
                                        this.Header.adv_text[this.Header.adv_text.Count - 1].adv_wid = 0x1d1;
                                    }
                                }
                                foreach (ApiItem item in list.data)
                                {
                                    this.Recommend1.Add(item);
                                }
                                // url takes the next-page link. When it is null or empty,
                                // urlEmpty(0) tells listeners there are no more pages.
                                this.url = list.link.next;
                                if (string.IsNullOrEmpty(this.url) && (this.urlEmpty != null))
                                {
                                    this.urlEmpty(0);
                                }
                                if ((list.echo_message != null) && (list.echo_message.data != null))
                                {
                                    // Any server message in echo_message.data is passed to
                                    // Common.ShowMsg.
                                    Common.ShowMsg(list.echo_message.data, new double[0]);
                                }
                                // A notice is stored and announced only when its image hash
                                // differs from the last stored one, so each notice is shown once.
                                if ((list.image_text != null) && (SettingHelper.GetValueOrDefault<int>("NoTips_ImgMain", 0) != prirelor.CacheEx.Hash(list.image_text.image_text.image)))
                                {
                                    SettingHelper.AddOrUpdateValue<int>("NoTips_ImgMain", prirelor.CacheEx.Hash(list.image_text.image_text.image));
                                    // The notice is put into App.Current under "item" before
                                    // urlEmpty(-1) is raised, so a listener can read it from
                                    // there.
                                    App.Current.Put("item", list.image_text);
                                    if (this.urlEmpty != null)
                                    {
                                        this.urlEmpty(-1);
                                    }
                                }
                                // comput is raised last, after every change for this page has been
                                // made.
                                if (this.comput != null)
                                {
                                    this.comput();
                                }
                            });
                        }
                    }
                    // This post is queued after the one that applies the page, so Busy clears only
                    // once the page is in place. It also runs when the reply was null, failed to
                    // parse or had no data.
                    Deployment.Current.Dispatcher.BeginInvoke(delegate {
                        this.Busy = false;
                    });
                }, new object[0]);
                // Runs as soon as the request is sent, before any reply arrives.
                Common.RequestClick();
            }
        }

        /// <summary>
        /// Loads the first home page and, if Categories is empty, the category list. The home
        /// address is read from App.Current.ApiRoot.home, not from api; api supplies only the
        /// category address and is kept in mApi. Exceptions while sending are swallowed.
        /// </summary>
        public void request(ApiRoot api)
        {
            HttpHelper.ComplateDelegate complate = null;
            HttpHelper.ComplateDelegate delegate3 = null;
            try
            {
                if (api == null)
                {
                    return;
                }
                this.mApi = api;
                if (complate == null)
                {
                    // Handles the home page much like RequestRecommond, with some differences. It
                    // neither sets nor clears Busy and does not update the slide width. It also
                    // has no echo message, no image notice and no comput event.
                    complate = delegate (HttpWebRequest request1, string response1, object[] args1) {
                        if (response1 != null)
                        {
                            ApiList list = JsonTryParse.Parse<ApiList>(response1);
                            if (list != null)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                    if (list.slider != null)
                                    {
                                        foreach (ApiSilder silder in list.slider)
                                        {
                                            this.Header.Slide.list.Add(silder);
                                        }
                                    }
                                    if ((list.adv_text != null) && (list.adv_text.Count > 0))
                                    {
                                        foreach (ApiAdvText iter in list.adv_text)
                                        {
                                            this.Header.adv_text.Add(iter);
                                        }
                                        if ((list.adv_text.Count % 2) != 0)
                                        {
                                            this.Header.adv_text[this.Header.adv_text.Count - 1].adv_wid = 0x1d1;
                                        }
                                    }
                                    foreach (ApiItem item in list.data)
                                    {
                                        this.Recommend1.Add(item);
                                    }
                                    this.url = list.link.next;
                                    if (string.IsNullOrEmpty(this.url) && (this.urlEmpty != null))
                                    {
                                        this.urlEmpty(0);
                                    }
                                });
                            }
                        }
                    };
                }
                // The home request is sent without checking Busy, so it can be in flight at the
                // same time as a load started by another method.
                HttpHelper.Request(App.Current.ApiRoot.home, complate, new object[0]);
                // Categories are fetched only while the list is empty.
                if (this.Categories.Count == 0)
                {
                    DorreTor.api.ApiRoot.ApiBrowse[] browse = api.browse;
                    string str2 = browse.FirstOrDefault<DorreTor.api.ApiRoot.ApiBrowse>(a => a.id == "category").api;
                    if (!string.IsNullOrEmpty(str2))
                    {
                        // Busy covers only the category fetch. While it is set, RequestCate,
                        // RequestRecommond and the other guarded loaders return without sending.
                        this.Busy = true;
                        string url = str2;
                        if (delegate3 == null)
                        {
                            // The category lists are changed on the dispatcher, as bound
                            // collections must be. No urlEmpty(10) is raised on this path.
                            delegate3 = delegate (HttpWebRequest request, string response, object[] args) {
                                Deployment.Current.Dispatcher.BeginInvoke(delegate {
                                    if (response != null)
                                    {
                                        ApiHomeCate[] cateArray = JsonTryParse.Parse<ApiHomeCate[]>(response);
                                        // A failed parse adds nothing.
                                        if (cateArray != null && this.Categories.Count == 0)
                                        {
                                            // Same merge as in RequestCate: saved cate_order
                                            // entries still present in the reply come first, then
                                            // the new ones from the first 36.
                                            List<ApiHomeCate> valueOrDefault = SettingHelper.GetValueOrDefault<List<ApiHomeCate>>("cate_order", new List<ApiHomeCate>());
                                            List<ApiHomeCate> list2 = new List<ApiHomeCate>();
                                            foreach (ApiHomeCate item in cateArray.Take<ApiHomeCate>(0x24))
                                            {
                                                ApiHomeCate current = item;
                                                if (valueOrDefault.FirstOrDefault<ApiHomeCate>(a => a.tid == current.tid) == null)
                                                {
                                                    list2.Add(current);
                                                }
                                            }
                                            foreach (ApiHomeCate item in valueOrDefault)
                                            {
                                                ApiHomeCate saved = item;
                                                if (cateArray.FirstOrDefault<ApiHomeCate>(a => a.tid == saved.tid) != null)
                                                {
                                                    this.Categories.Add(saved);
                                                }
                                            }
                                            foreach (ApiHomeCate cate in list2)
                                            {
                                                this.Categories.Add(cate);
                                            }
                                        }
                                    }
                                    // Busy is cleared whether or not the reply produced any
                                    // categories.
                                    this.Busy = false;
                                });
                            };
                        }
                        HttpHelper.Request(url, delegate3, new object[0]);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each list is an ObservableCollection created in the constructor; the methods here only
        /// append to them.
        /// </summary>
        public IList<AppRecommend> AppData { get; set; }

        public IList<ApiItem> Recommend1 { get; set; }

        public IList<ApiHomeCate> Categories { get; set; }

        public IList<EtcItem> Etcs { get; set; }

        public Browses Browses { get; set; }

        /// <summary>
        /// Receives the slides and text ads from home and recommend pages.
        /// </summary>
        public RecoamdHeader Header { get; set; }

        public IList<GenData> genList { get; set; }

        public IList<ApiItem> UserShare { get; set; }

        /// <summary>
        /// Next-page link of the recommend list, set from each home or recommend page that is
        /// applied.
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// Next-page link of the user-share list, set only after a page that has items.
        /// </summary>
        public string Share_Url { get; set; }
    }
}
