// Replacement for DorreTor's own web server, api.selrovio.example/wp7_v3.php (also reached as the
// retry host api.wallpaper.example): a small working stand-in written from the app's callers, not
// the original service. Every answer is built from the Store; JSON keys are exactly the member
// names of the app's response classes (api/*.cs), with 0/false/""/[] instead of null.
// URL scheme: http://api.selrovio.example/wp7_v3.php?a=ACTION&... (every URL has a "?", since the
// app appends "&device_id=N"); lists page with &p=N and end with link.next = "".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace DorreTor.Stubs.Server
{
    public class AppServer
    {
        public const string Base = "http://" + StubServer.AppHost + "/wp7_v3.php";
        public const int PageSize = 12;
        public readonly Store Store;
        /// <summary>file_uid of each user's last accepted upload.verify, kept with the upload that follows.</summary>
        internal readonly Dictionary<int, string> Verified = new();

        public AppServer(Store store) { Store = store; }

        /// <summary>An absolute URL of this server: U("cate", "tid", 3) = ...wp7_v3.php?a=cate&amp;tid=3.</summary>
        public static string U(string a, params object[] kv)
        {
            var url = Base + "?a=" + a;
            for (int i = 0; i + 1 < kv.Length; i += 2) url += "&" + kv[i] + "=" + Uri.EscapeDataString(kv[i + 1]?.ToString() ?? "");
            return url;
        }

        public Reply Handle(Req r)
        {
            lock (Store.Sync) return new Call(this, r).Run();
        }
    }

    /// <summary>One request to the app server.</summary>
    class Call
    {
        readonly AppServer srv;
        readonly Store s;
        readonly Req r;
        readonly User me;
        readonly int device;
        static readonly object[] None = Array.Empty<object>();
        static string U(string a, params object[] kv) => AppServer.U(a, kv);
        const int PageSize = AppServer.PageSize;
        const string Base = AppServer.Base;

        public Call(AppServer srv, Req r)
        {
            this.srv = srv; s = srv.Store; this.r = r;
            me = new[] { r.Cookies.GetValueOrDefault("lwc"), r.Q("lwc"), r.F("lwc") }
                .Where(c => c != null).Select(c => s.UserByCookie(Uri.UnescapeDataString(c))).FirstOrDefault(u => u != null);
            int.TryParse(r.Q("device_id"), out device);
        }

        int Id(string k) => int.TryParse(r.Q(k) ?? r.F(k), out int v) ? v : 0;
        int FormInt(string k) => int.TryParse(r.F(k), out int v) ? v : 0;

        public Reply Run()
        {
            string a = r.Q("a");
            if (a == null) return Reply.Json(new { state = 0, info = "ok", echo_message = Echo("") });   // the retry host
            switch (a)
            {
                // ---- start-up ----
                case "initparam":
                    return Reply.Json(new
                    {
                        device_id = s.DeviceFor(r.Q("uuid") ?? ""), expires = s.Settings.Expires, rotate = 0, model_id = 1,
                        bizhi_width = Num(r.Q("bizhi_width"), 480), bizhi_height = Num(r.Q("bizhi_height"), 800),
                    });
                case "index": return Reply.Json(Root());

                // ---- browsing ----
                case "home":
                    {
                        var d = ListOf(Pager(s.Newest), "", "", false);
                        if (Page == 1)
                        {
                            d["slider"] = s.Specials.Where(x => x.Slider).Select(x => new
                            {
                                type = x.Url == "" ? "special" : "url", name = x.Name, detail = U("special", "id", x.Id),
                                analyze = U("stat", "what", "slider", "id", x.Id), image = Cover(x, 480, 240), url = x.Url,
                            }).ToList();
                            var notice = s.Articles.LastOrDefault(x => x.Notice && s.Pic(x.Wallpaper) != null);
                            if (notice != null) d["image_text"] = Story(notice);
                            d["adv_text"] = s.Specials.Where(x => !x.Slider).Select(x => new { name = x.Name, detail = U("special", "id", x.Id), image = Cover(x, 120, 120) }).ToList();
                        }
                        return Reply.Json(d);
                    }
                case "category":
                    return Reply.Json(s.Categories.Select(c => new { tid = c.Id, name = c.Name, icon = Cover(s.Public.Where(w => w.Category == c.Id), 160, 160), url = U("cate", "tid", c.Id) }).ToList());
                case "cate": return Reply.Json(CateItem());
                case "user_share": return Reply.Json(ListOf(Pager(s.Newest.Where(w => w.Author > 0)), "用户分享", "", false));
                case "everyday":
                    return Reply.Json(s.Public.GroupBy(w => w.Date).OrderByDescending(g => g.Key, StringComparer.Ordinal).Take(14).Select(g => new
                    {
                        tid = int.TryParse(g.Key.Replace("-", ""), out int t) ? t : 0, name = g.Key, url = U("day", "date", g.Key),
                        total = g.Count().ToString(), image = Small(g.First()),
                    }).ToList());
                case "day": return Reply.Json(ListOf(Pager(s.Newest.Where(w => w.Date == r.Q("date"))), r.Q("date") ?? "", "", false));
                case "rank":
                    {
                        bool love = r.Q("by") == "love";
                        var all = s.Public.OrderByDescending(w => love ? w.Loves : w.Downloads).ThenBy(w => w.Id);
                        return Reply.Json(ListOf(Pager(all), love ? "收藏排行" : "下载排行", "", false));
                    }
                case "specials":
                    {
                        var (items, link) = Pager(s.Specials.Where(x => x.Url == "").Reverse());
                        return Reply.Json(new { link, data = items.Select(x => new { name = x.Name, image = Cover(x, 480, 240), detail = U("special", "id", x.Id), description = x.Description }).ToList() });
                    }
                case "special":
                    {
                        var sp = s.Specials.FirstOrDefault(x => x.Id == Id("id"));
                        if (sp == null) return Reply.Json(new { name = "", description = "", image = "", link = NoLink, data = None, clickto = None, echo_message = Echo("专题不存在", 2) });
                        var (items, link) = Pager(sp.Wallpapers.Select(s.Pic).Where(w => w != null && w.Visible));
                        return Reply.Json(new { name = sp.Name, description = sp.Description, image = Cover(sp, 480, 240), link, data = items.Select(Item).ToList(), clickto = None });
                    }
                case "user_rank":
                    {
                        var (items, link) = Pager(s.Users.OrderByDescending(u => s.UploadsOf(u.Id).Count()).ThenBy(u => u.Id));
                        return Reply.Json(new { link, data = items.Select(Person).ToList() });
                    }
                case "tryluck":
                    return Reply.Json(ListOf((s.Public.OrderBy(_ => Random.Shared.Next()).Take(PageSize), NoLink), "手气不错", "", false));
                case "smart": return Reply.Json(Guess());
                case "apps":
                    return Reply.Json(new
                    {
                        data = s.Apps.Select(x => new
                        {
                            id = x.Id, title = x.Title, detail_url = U("app", "id", x.Id), stat_url = U("stat", "what", "app", "id", x.Id),
                            info = x.Info, type = x.Type, image = Blank(120, 120, 40 + x.Id * 20), analyse = U("stat", "what", "app_click", "id", x.Id),
                        }).ToList(),
                    });
                case "app":
                    {
                        var x = s.Apps.FirstOrDefault(p => p.Id == Id("id"));
                        return x == null ? Reply.NotFound("app")
                            : Reply.Html(Html.Page(x.Title, $"<p>{H(x.Info)}</p><p><a href=\"zune://navigate/?phoneappid={H(x.PhoneAppId)}\">到应用商店下载</a></p>"));
                    }
                case "image_text":
                    {
                        var (items, link) = Pager(s.Articles.OrderByDescending(x => x.Date, StringComparer.Ordinal));
                        var data = items.Where(x => s.Pic(x.Wallpaper) != null).Select(Story).ToList();
                        return Reply.Json(new { name = "每日一帖", tid = "", followed = false, data, link });
                    }
                case "number":
                    {
                        string n = (r.Q("num") ?? "").Trim();
                        return Reply.Json(ListOf(Pager(s.Public.Where(w => w.Number == n || w.Id.ToString() == n)), n, "", false));
                    }
                case "tag":
                    {
                        var t = s.TagById(Id("tid"));
                        if (t == null) return Reply.Json(ListOf((new List<Wallpaper>(), NoLink), "", "", false));
                        return Reply.Json(ListOf(Pager(s.Newest.Where(w => w.Tags.Contains(t.Id))), t.Name, t.Id.ToString(), me != null && me.FollowTags.Contains(t.Id)));
                    }

                // ---- tags and search ----
                case "tag_cloud": return Reply.Json(s.Tags.OrderByDescending(t => s.Public.Count(w => w.Tags.Contains(t.Id))).ThenBy(t => t.Id).Take(40).Select(TagItem).ToList());
                case "tag_search2":
                    {
                        string kw = r.Q("kw") ?? "";
                        return Reply.Json(new
                        {
                            word = kw, data = s.Search(kw).Take(PageSize).Select(Item).ToList(),
                            tags = kw.Trim().Length == 0 ? new List<object>() : s.Tags.Where(t => t.Name.Contains(kw.Trim(), StringComparison.OrdinalIgnoreCase)).Select(TagItem).ToList(),
                        });
                    }
                case "tag_search":
                    {
                        string kw = r.Q("kw") ?? "";
                        var exact = s.Tags.FirstOrDefault(t => t.Name == kw.Trim());
                        return Reply.Json(ListOf(Pager(s.Search(kw)), kw, exact?.Id.ToString() ?? "", exact != null && me != null && me.FollowTags.Contains(exact.Id)));
                    }
                case "ir_search":
                    {
                        if (!r.Files.ContainsKey("image")) return Reply.Json(new { state = 1, info = "没有收到图片", count = "", error = "没有收到图片" });
                        s.IrPictures.Add(r.Files["image"]);
                        var (iw, ih) = Jpeg.Size(r.Files["image"]);
                        var like = s.Public.OrderBy(w => Math.Abs((double)w.Width / Math.Max(1, w.Height) - (double)Math.Max(1, iw) / Math.Max(1, ih))).ThenByDescending(w => w.Downloads);
                        return Reply.Json(ListOf((like.Take(PageSize), NoLink), "相似壁纸", "", false));
                    }
                case "follow_tag":
                    {
                        if (me == null) return Reply.Json(Res(false, "请先登录", 0));
                        var t = s.TagById(FormInt("tag_id"));
                        if (t == null) return Reply.Json(Res(false, "标签不存在", 0));
                        return Reply.Json(Res(true, "", s.FollowTag(me, t, r.Q("op") != "remove") ? 1 : 0));
                    }

                // ---- one picture ----
                case "detail":
                    {
                        var w = s.Pic(Id("id"));
                        if (w == null) return Reply.Json(new { echo_message = Echo("壁纸不存在", 2), data = None, tags = None, clickto = None });
                        var cat = s.Categories.FirstOrDefault(c => c.Id == w.Category);
                        return Reply.Json(new
                        {
                            name = w.Name, key = w.Key, image = Images(w), number = w.Number, dlview = U("dlview", "id", w.Id), clickto = None,
                            data = new[] { KV("尺寸", $"{w.Width}x{w.Height}"), KV("分类", cat?.Name ?? ""), KV("颜色", s.Colors.FirstOrDefault(c => c.Id == w.Color)?.Name ?? ""), KV("日期", w.Date) },
                            tags = w.Tags.Select(s.TagById).Where(t => t != null).Select(TagItem).ToList(),
                            counts = Counts(w),
                        });
                    }
                case "dlview":
                    {
                        var w = s.Pic(Id("id"));
                        if (w == null) return Reply.Json(Result(1, "壁纸不存在"));
                        s.Download(me, w);
                        return Reply.Json(Result(0, "", w.Downloads.ToString()));
                    }
                case "addtag":
                    {
                        var w = s.Pic(Id("id"));
                        if (w == null) return Reply.Json(new { image = None, user = None });
                        if (r.IsPost && r.F("word") != null)
                        {
                            if (me == null) return Reply.Json(new { image = None, user = None, echo_message = Echo("请先登录", 2) });
                            s.AddTag(me, w, r.F("word"));
                        }
                        object T(Tag t) => new { id = t.Id, name = t.Name, display = t.Name };
                        return Reply.Json(new
                        {
                            image = w.Tags.Select(s.TagById).Where(t => t != null).Select(T).ToList(),
                            user = (me?.TagMarks ?? new List<TagMark>()).Where(m => m.Wallpaper == w.Id).Select(m => s.TagById(m.Tag)).Where(t => t != null).Select(T).ToList(),
                        });
                    }
                case "love":
                    {
                        var w = s.Pic(Id("id"));
                        if (me == null) return Reply.Json(Result(0, "请先登录"));
                        if (w == null) return Reply.Json(Result(0, "壁纸不存在"));
                        string why = s.Love(me, w, r.Q("op") != "remove");
                        return Reply.Json(why == null ? Result(1, r.Q("op") == "remove" ? "已取消收藏" : "收藏成功", w.Loves.ToString()) : Result(0, why, w.Loves.ToString()));
                    }
                case "share":
                    {
                        var w = s.Pic(Id("id"));
                        if (w == null) return Reply.Json(Result(1, "壁纸不存在"));
                        s.Share(me, w);
                        return Reply.Json(new { state = 0, info = "分享成功", count = w.Shares.ToString(), error = "", echo_message = Echo("分享成功", 2) });
                    }
                case "stat": return Reply.Json(new { state = 0 });

                // ---- people ----
                case "profile":
                    {
                        var u = s.UserById(Id("uid"));
                        if (u == null) return Reply.Json(new { user_id = "0", name = "", face = "", echo_message = Echo("用户不存在", 2) });
                        var d = Person(u);
                        d["follow"] = new
                        {
                            fans = new { link = NoLink, api = U("fans", "uid", u.Id), data = s.FansOf(u.Id).Take(4).Select(Person).ToList() },
                            user = new { link = NoLink, api = U("follow_users", "uid", u.Id), data = u.FollowUsers.Select(s.UserById).Where(x => x != null).Take(4).Select(Person).ToList() },
                            tag = new { api = U("follow_tags", "uid", u.Id), data = u.FollowTags.Select(s.TagById).Where(t => t != null).Select(t => new { tid = t.Id.ToString(), name = t.Name, url = U("tag", "tid", t.Id) }).ToList() },
                        };
                        d["upload"] = new { api = U("user_uploads", "uid", u.Id), data = s.UploadsOf(u.Id).Where(w => w.Visible).Take(4).Select(Item).ToList() };
                        return Reply.Json(d);
                    }
                case "user_uploads":
                    {
                        var u = Who();
                        return Reply.Json(ListOf(Pager(u == null ? Enumerable.Empty<Wallpaper>() : s.UploadsOf(u.Id).Where(w => w.Visible)), u?.Name ?? "", "", false));
                    }
                case "follow_tags":
                    {
                        var u = Who();
                        var (items, link) = Pager((u?.FollowTags ?? new List<int>()).Select(s.TagById).Where(t => t != null));
                        return Reply.Json(new { link, data = items.Select(TagItem).ToList() });
                    }
                case "follow_users":
                case "fans":
                    {
                        var u = Who();
                        var all = u == null ? Enumerable.Empty<User>() : a == "fans" ? s.FansOf(u.Id) : u.FollowUsers.Select(s.UserById).Where(x => x != null);
                        var (items, link) = Pager(all);
                        return Reply.Json(new { link, data = items.Select(Person).ToList() });
                    }
                case "follow_user":
                    {
                        if (me == null) return Reply.Json(Res(false, "请先登录", 0));
                        var u = s.UserById(FormInt("user_id"));
                        if (u == null) return Reply.Json(Res(false, "用户不存在", 0));
                        return Reply.Json(Res(true, "", s.Follow(me, u, r.Q("op") != "remove")));
                    }

                // ---- puzzle ----
                case "puzzle_set":
                    {
                        string img = r.F("image_id") ?? "";
                        int type = FormInt("play_type");
                        var sc = s.SetScore(img, type, me != null ? "u" + me.Id : "a" + s.Scores.Count, FormInt("step_score"), FormInt("time_score"));
                        var all = s.ScoresOf(img, type);
                        return Reply.Json(new
                        {
                            headcount = all.Select(x => x.Player).Distinct().Count().ToString(),
                            step_ranking = (1 + all.Count(x => x.Step < sc.Step)).ToString(),
                            time_ranking = (1 + all.Count(x => x.Time < sc.Time)).ToString(),
                            echo_message = Echo(""),
                        });
                    }
                case "puzzle_get":
                    {
                        var all = s.ScoresOf(r.F("image_id") ?? "", FormInt("play_type"));
                        return Reply.Json(new
                        {
                            headcount = all.Select(x => x.Player).Distinct().Count().ToString(),
                            best_time = all.Count == 0 ? "0" : all.Min(x => x.Time).ToString(),
                            best_step = all.Count == 0 ? "0" : all.Min(x => x.Step).ToString(),
                        });
                    }

                // ---- account pages (HTML, shown in the app's WebBrowser) ----
                case "login": return Html.Login(s, r);
                case "register": return Html.Register(s, r);
                case "account": return Html.Account(s, r, me);
                case "buy": return Html.Buy(s, r, me);

                // ---- the signed-in user ----
                case "init":
                    return me == null ? Reply.Json(null) : Reply.Json(UserJson(me, s.CookieOf(me)));   // null clears the app's cookie
                case "counter": return Reply.Json(Counter(me ?? new User(), null, NoLink));
                case "bgimage": return Reply.Jpeg(Jpeg.Grey(480, 320, 70));
                case "favorites":
                case "downloads":
                case "shares":
                case "puzzles":
                case "tag_images":
                    {
                        var u = Who() ?? new User();
                        var ids = a switch
                        {
                            "favorites" => u.Favorites, "downloads" => u.Downloads, "shares" => u.Shares, "puzzles" => u.Puzzles,
                            _ => u.TagMarks.Select(m => m.Wallpaper).Distinct().ToList(),
                        };
                        var (items, link) = Pager(ids.Select(s.Pic).Where(w => w != null));
                        return Reply.Json(Counter(u, items, link));
                    }
                case "remove_download":
                    if (me == null) return Reply.Json(Result(1, "请先登录"));
                    s.RemoveDownloads(me, r.FormArray("group_ids").Select(x => int.TryParse(x, out int i) ? i : 0));
                    return Reply.Json(Result(0, "已删除"));
                case "sync_state":
                case "sync":
                    {
                        bool ok = me != null && me.Vip;
                        string info = me == null ? "请先登录" : ok ? "" : "同步收藏是VIP功能";
                        var data = ok && a == "sync" ? me.Favorites.Select(s.Pic).Where(w => w != null).Select(w => new { key = w.Key, url = Images(w).original }).ToList() : null;
                        return Reply.Json(new { sync = ok, info, data = (object)data ?? None });
                    }
                case "goods":
                    if (r.Q("lwc") != null) return Html.GoodsList(s, me);
                    return Reply.Json(s.Goods.Select(g => new { link = U("buy", "gid", g.Id), title = g.Title, desc = g.Desc, price = g.Price }).ToList());
                case "face_upload":
                    if (me == null) return Reply.Json(Result(1, "请先登录"));
                    if (!r.Files.TryGetValue("face", out var face) || Jpeg.Size(face).w == 0) return Reply.Json(Result(1, "头像不是JPEG图片"));
                    me.Face = face;
                    return Reply.Json(Result(0, "头像上传成功"));
                case "face":
                    {
                        var u = s.UserById(Id("uid"));
                        return Reply.Jpeg(u?.Face ?? Jpeg.Grey(100, 100, 100 + (u?.Id ?? 0) * 23 % 100));
                    }

                // ---- albums and uploads ----
                case "album_list":
                    {
                        bool cloud = r.Q("cloud") == "1";
                        var (items, link) = Pager(me == null ? Enumerable.Empty<Album>() : s.Albums.Where(x => x.User == me.Id && x.Cloud == cloud));
                        return Reply.Json(new
                        {
                            link,
                            data = items.Select(x => new
                            {
                                tid = x.Id.ToString(), album_id = x.Id.ToString(), name = x.Name, count = s.InAlbum(x.Id).Count().ToString(),
                                cover = s.InAlbum(x.Id).Select(Small).FirstOrDefault() ?? Blank(160, 160, 200), detail = U("album", "id", x.Id),
                            }).ToList(),
                        });
                    }
                case "album_create":
                    {
                        bool cloud = r.Q("cloud") == "1";
                        if (me == null) return Reply.Json(Result(1, "请先登录"));
                        if (cloud && !me.Vip) return Reply.Json(Result(1, "私密相册是VIP功能"));
                        s.CreateAlbum(me, r.F("name"), cloud);
                        return Reply.Json(Result(0, "相册已创建"));
                    }
                case "album_remove":
                    if (me == null) return Reply.Json(Result(1, "请先登录"));
                    return Reply.Json(s.RemoveAlbum(me, FormInt("album_id")) ? Result(0, "相册已删除") : Result(1, "相册不存在或不是空的"));
                case "album":
                    {
                        var al = s.Albums.FirstOrDefault(x => x.Id == Id("id") && (!x.Cloud || x.User == me?.Id));
                        var (items, link) = Pager(al == null ? Enumerable.Empty<Wallpaper>() : s.InAlbum(al.Id));
                        return Reply.Json(new { link, data = items.Select(Ste).ToList() });
                    }
                case "upload_verify":
                    {
                        bool cloud = r.Q("cloud") == "1";
                        if (me == null) return Reply.Json(Result(1, "请先登录"));
                        if (cloud && !me.Vip) return Reply.Json(Result(1, "私密相册是VIP功能"));
                        string uid = r.F("file_uid") ?? "";
                        if (uid.Length > 0 && s.Wallpapers.Any(w => w.Author == me.Id && w.FileUid == uid)) return Reply.Json(Result(1, "这张图片已经上传过了"));
                        srv.Verified[me.Id] = uid;
                        return Reply.Json(Result(0, "可以上传"));
                    }
                case "upload_image":
                    {
                        if (me == null) return Reply.Json(Result(1, "请先登录"));
                        int aid = int.TryParse(r.F("album_id") ?? r.F("album_tag_id"), out int x) ? x : 0;
                        var al = s.Albums.FirstOrDefault(p => p.Id == aid && p.User == me.Id);
                        if (al == null) return Reply.Json(Result(1, "请选择相册"));
                        if (al.Cloud && !me.Vip) return Reply.Json(Result(1, "私密相册是VIP功能"));
                        if (!r.Files.TryGetValue("image", out var jpeg) || Jpeg.Size(jpeg).w == 0) return Reply.Json(Result(1, "图片不是JPEG"));
                        var w = s.Upload(me, al, jpeg, r.FormArray("tags"), srv.Verified.GetValueOrDefault(me.Id));
                        srv.Verified.Remove(me.Id);
                        return Reply.Json(Result(0, "上传成功", w.Id.ToString()));
                    }
                case "upload_remove":
                    {
                        if (me == null) return Reply.Json(Result(1, "请先登录"));
                        var ids = r.FormArray("share_ids").Concat(r.FormArray("image_ids")).Concat(r.FormAll("share_id")).Concat(r.FormAll("image_id"))
                                   .Select(v => int.TryParse(v, out int i) ? i : 0).ToList();
                        int n = s.RemoveUploads(me, ids);
                        return Reply.Json(n > 0 ? Result(0, $"已删除{n}张") : Result(1, "没有可删除的图片"));
                    }
                case "vip_cloud":
                    if (me == null) return Reply.Json(Result(1, "请先登录"));
                    return Reply.Json(s.MakePrivate(me, FormInt("share_id")) ? Result(0, "已移入私密相册") : Result(1, "私密相册是VIP功能"));

                // ---- feedback and "request a picture" ----
                case "feedback_list":
                    return Reply.Json(s.Feedback.Where(f => me != null ? f.User == me.Id : device > 0 && f.Device == device).OrderByDescending(f => f.Id).Select(f => new
                    {
                        posts = U("feedback_posts", "id", f.Id), new_reply = f.Replies.Count > 0 && f.Replies[^1].User == 0,
                        content = f.Content, created = f.Created, status = f.Status,
                    }).ToList());
                case "feedback_posts":
                    {
                        var f = s.Feedback.FirstOrDefault(x => x.Id == Id("id"));
                        if (f == null) return Reply.Json(new { api = "", feedback = 0, data = None });
                        var posts = new[] { new Post { User = f.User, Content = f.Content, Created = f.Created } }.Concat(f.Replies);
                        return Reply.Json(new { api = U("feedback_reply", "id", f.Id), feedback = f.Id, data = posts.Select(p => new { user_id = p.User, content = p.Content, created = p.Created }).ToList() });
                    }
                case "feedback_reply":
                    {
                        var f = s.Feedback.FirstOrDefault(x => x.Id == Id("id"));
                        if (f == null || string.IsNullOrWhiteSpace(r.F("content"))) return Reply.Json(Result(1, "内容为空"));
                        s.Reply(f, me, r.F("content"));
                        return Reply.Json(Result(0, "已发送"));
                    }
                case "feedback_add":
                    if (string.IsNullOrWhiteSpace(r.F("content"))) return Reply.Json(Result(1, "内容为空"));
                    s.AddFeedback(me, r.F("uuid") != null ? s.DeviceFor(r.F("uuid")) : device, r.F("content"), r.F("contact"));
                    return Reply.Json(Result(0, "感谢您的反馈"));
                case "feedback_close":
                    {
                        var f = s.Feedback.FirstOrDefault(x => x.Id == FormInt("feedback"));
                        if (f == null) return Reply.Json(Result(1, "反馈不存在"));
                        f.Status = FormInt("status");
                        return Reply.Json(Result(0, "已更新"));
                    }
                case "imagehelp_list":
                    {
                        var (items, link) = Pager(s.Imagehelp.OrderByDescending(x => x.Id));
                        return Reply.Json(new
                        {
                            link,
                            data = items.Select(x => new
                            {
                                user_id = x.User, content = x.Content, top_hits = x.Tops.Count, created = x.Created,
                                posts = U("imagehelp_posts", "id", x.Id), top = U("imagehelp_top", "id", x.Id),
                                nick_name = Nick(x.User), face = FaceUrl(x.User),
                            }).ToList(),
                        });
                    }
                case "imagehelp_add":
                    if (string.IsNullOrWhiteSpace(r.F("content"))) return Reply.Json(Result(1, "内容为空"));
                    s.AddImageRequest(me, r.F("content"));
                    return Reply.Json(Result(0, "求图已发布"));
                case "imagehelp_top":
                    {
                        var x = s.Imagehelp.FirstOrDefault(p => p.Id == Id("id"));
                        if (x == null) return Reply.Json(new { state = 1, count = 0 });
                        bool ok = s.Top(x, me?.Id ?? -Math.Max(1, device));
                        return Reply.Json(new { state = ok ? 0 : 1, count = x.Tops.Count, echo_message = Echo(ok ? "" : "已经顶过了", ok ? 0 : 2) });
                    }
                case "imagehelp_posts":
                    {
                        var x = s.Imagehelp.FirstOrDefault(p => p.Id == Id("id"));
                        if (x == null) return Reply.Json(new { api = "", tops = None, link = NoLink, data = None });
                        var posts = new[] { new Post { User = x.User, Content = x.Content, Created = x.Created } }.Concat(x.Replies);
                        return Reply.Json(new
                        {
                            api = U("imagehelp_reply", "id", x.Id),
                            tops = x.Tops.Select(t => new { face = FaceUrl(t), nick_name = Nick(t) }).ToList(),
                            link = NoLink,
                            data = posts.Select(p => new { content = p.Content, created = p.Created, nick_name = Nick(p.User), face = FaceUrl(p.User) }).ToList(),
                        });
                    }
                case "imagehelp_reply":
                    {
                        var x = s.Imagehelp.FirstOrDefault(p => p.Id == Id("id"));
                        if (x == null || string.IsNullOrWhiteSpace(r.F("content"))) return Reply.Json(Result(1, "内容为空"));
                        s.Reply(x, me, r.F("content"));
                        return Reply.Json(Result(0, "已回复"));
                    }

                // ---- misc ----
                case "messages":
                    return Reply.Json(s.Messages.Select(m => new { id = m.Id, title = m.Title, content = m.Content, show_time = m.ShowTime }).ToList());
                case "version":
                    return Reply.Json(new
                    {
                        version_code = s.Settings.VersionCode, version_name = s.Settings.VersionName, client_id = 1003,
                        descripation = s.Settings.VersionDesc, download = "http://www.wallpaper.example/wp.html?v=" + s.Settings.VersionName,
                    });
                case "mpns":
                    s.PushRegistrations.Add(r.Form.GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.First().Value));
                    return Reply.Json(Result(0, ""));
                case "tile": return Tile();
                case "loadimage":
                    {
                        long day0 = (long)(DateTime.Today - new DateTime(1970, 1, 1)).TotalSeconds;
                        return Reply.Json(s.Newest.Take(3).Select((w, i) => new
                        {
                            stime = day0 + i * 86400L, etime = day0 + (i + 1) * 86400L, number = w.Number,
                            heng = new { url = U("img", "w", 800, "h", 480, "g", Grey(w)), size = Jpeg.Grey(800, 480, Grey(w)).Length },
                            shu = new { url = U("img", "w", 480, "h", 800, "g", Grey(w)), size = Jpeg.Grey(480, 800, Grey(w)).Length },
                        }).ToList());
                    }
                case "img": return Image();
            }
            return Reply.Json(new { state = 1, info = "unknown action " + a, echo_message = Echo("") });
        }

        // ---- pieces shared by the answers ----
        static object Echo(string text, int type = 0) => new { data = text, type };
        static object NoLink => new { prev = "", self = "", next = "" };
        static object KV(string k, string v) => new { key = k, value = v };
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        static int Num(string s, int d) => int.TryParse(s, out int v) && v > 0 ? v : d;
        /// <summary>ApiResult: state 0 = OK (love: state &gt; 0 = OK), count as text.</summary>
        static object Result(int state, string info, string count = "") => new { state, info, count, error = "" };
        /// <summary>ApiRes: state "0" = OK, data an int.</summary>
        static object Res(bool ok, string error, int data) => new { state = ok ? "0" : "1", error, data };
        User Who() => r.Q("uid") != null ? s.UserById(Id("uid")) : me;

        int Page => Math.Max(1, Id("p"));

        /// <summary>One page of a list, and its link (next = "" on the last page; POST all=1 gives all).</summary>
        (IEnumerable<T>, object) Pager<T>(IEnumerable<T> all)
        {
            var list = all.ToList();
            if (r.IsPost && r.F("all") == "1") return (list, NoLink);
            string self = Base + "?" + string.Join("&", r.Query.Where(q => q.Key != "device_id" && q.Key != "p").Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value)));
            int p = Page;
            return (list.Skip((p - 1) * PageSize).Take(PageSize), new
            {
                prev = p > 1 ? self + "&p=" + (p - 1) : "",
                self = self + "&p=" + p,
                next = list.Count > p * PageSize ? self + "&p=" + (p + 1) : "",
            });
        }

        /// <summary>ApiList.</summary>
        Dictionary<string, object> ListOf((IEnumerable<Wallpaper> items, object link) page, string name, string tid, bool followed) => new()
        {
            ["name"] = name, ["tid"] = tid, ["followed"] = followed, ["data"] = page.items.Select(Item).ToList(),
            ["link"] = page.link, ["clickto"] = Clickto(int.TryParse(tid, out int t) ? new[] { t } : new int[0]),
        };

        /// <summary>ApiClickto[]: the house ads of these tags.</summary>
        List<object> Clickto(IEnumerable<int> tags) => s.Promos.Where(p => p.Tags.Intersect(tags).Any()).Select(p =>
        {
            var app = s.Apps.FirstOrDefault(a => a.Id == p.App);
            return (object)new
            {
                analyze = U("stat", "what", "clickto", "id", p.Id),
                apps = app == null ? null : new { name = app.Title, title = app.Title, wp7_store = app.PhoneAppId, wp7_app = "" },
                urls = p.Url == "" ? None : new object[] { new { name = p.Name, link = p.Url, key = "url", from = "" } },
            };
        }).ToList();

        static int Grey(Wallpaper w) => 64 + w.Id * 37 % 128;
        static string Blank(int w, int h, int g) => U("img", "w", w, "h", h, "g", g % 256);
        record Img(string small, string big, string original, string vip_original);
        static Img Images(Wallpaper w) => new(U("img", "id", w.Id, "s", "small"), U("img", "id", w.Id, "s", "big"), U("img", "id", w.Id, "s", "original"), U("img", "id", w.Id, "s", "original"));
        string Small(Wallpaper w) => U("img", "id", w.Id, "s", "small");
        string Cover(IEnumerable<Wallpaper> ws, int w, int h) => ws.Select(Small).FirstOrDefault() ?? Blank(w, h, 128);
        string Cover(Special x, int w, int h) => x.Wallpapers.Select(s.Pic).Where(p => p != null).Select(p => U("img", "id", p.Id, "s", "big")).FirstOrDefault() ?? Blank(w, h, 128);
        string FaceUrl(User u) => U("face", "uid", u.Id);
        string FaceUrl(int uid) => U("face", "uid", uid);
        string Nick(int uid) => uid > 0 ? s.UserById(uid)?.Name ?? "用户" + uid : uid == 0 ? "游客" : "游客" + (-uid);

        object Counts(Wallpaper w) => new { loved = w.Loves.ToString(), share = w.Shares.ToString(), down = w.Downloads.ToString(), puzzle = w.Puzzles.ToString() };

        /// <summary>ApiItem.</summary>
        Dictionary<string, object> Item(Wallpaper w)
        {
            var img = Images(w);
            var d = new Dictionary<string, object>
            {
                ["enterable"] = true, ["key"] = w.Key, ["group_id"] = w.Id, ["number"] = w.Number, ["image"] = img,
                ["dlview"] = U("dlview", "id", w.Id), ["detail"] = U("detail", "id", w.Id), ["clickto"] = Clickto(w.Tags),
                ["user"] = new
                {
                    addtag = U("addtag", "id", w.Id),
                    love = new { status = me != null && me.Favorites.Contains(w.Id), create = U("love", "op", "create", "id", w.Id), remove = U("love", "op", "remove", "id", w.Id) },
                },
                ["share"] = new { api = U("share", "id", w.Id), url = img.original, pic = img.big },
                ["counts"] = Counts(w),
            };
            var au = s.UserById(w.Author);
            if (au != null) d["author"] = new { name = au.Name, face = FaceUrl(au), is_vip = au.Vip, info = U("profile", "uid", au.Id) };
            return d;
        }

        /// <summary>An image-text story: the ApiItem of its wallpaper with its image_text.</summary>
        Dictionary<string, object> Story(Article x)
        {
            var w = s.Pic(x.Wallpaper);
            var d = Item(w);
            d["image_text"] = new { start_date = x.Date, group_id = w.Id.ToString(), image = Images(w).big, info_text = x.Text, urls = x.Links.Select(l => new { name = l.Name, link = l.Url }).ToList() };
            return d;
        }

        /// <summary>ImgState.ISte: an ApiItem with its upload state.</summary>
        Dictionary<string, object> Ste(Wallpaper w)
        {
            var d = Item(w);
            d["status"] = w.Cloud ? -1 : w.Status;
            d["status_text"] = w.Cloud ? "私密" : "";
            d["image_id"] = d["share_id"] = w.Id.ToString();
            d["reject"] = w.Reject;
            d["vip_cloud"] = U("vip_cloud");
            d["remove"] = U("upload_remove");
            d["cloud"] = w.Cloud ? "1" : "0";
            return d;
        }

        object TagItem(Tag t)
        {
            var ws = s.Newest.Where(w => w.Tags.Contains(t.Id)).ToList();
            return new { tid = t.Id, name = t.Name, url = U("tag", "tid", t.Id), total = ws.Count.ToString(), image = ws.Select(Small).FirstOrDefault() ?? Blank(160, 160, 128) };
        }

        /// <summary>ApiLove: the user's counters, and a page of pictures.</summary>
        object Counter(User u, IEnumerable<Wallpaper> items, object link)
        {
            object O(int n, string api) => new { count = n.ToString(), api };
            return new
            {
                loved = new { count = u.Favorites.Count, limit = s.LoveLimit(u) },
                download = O(u.Downloads.Count, U("downloads", "uid", u.Id)),
                share = O(u.Shares.Count, U("shares", "uid", u.Id)),
                puzzle = O(u.Puzzles.Count, U("puzzles", "uid", u.Id)),
                upload = O(s.UploadsOf(u.Id).Count(), U("user_uploads", "uid", u.Id)),
                link, data = (items ?? Enumerable.Empty<Wallpaper>()).Select(Item).ToList(),
            };
        }

        /// <summary>AouthUser / OrderItem (with its counter).</summary>
        Dictionary<string, object> Person(User u) => new()
        {
            ["user_id"] = u.Id.ToString(), ["name"] = u.Name, ["face"] = FaceUrl(u), ["sex"] = u.Sex, ["loved_limit"] = s.LoveLimit(u),
            ["info_url"] = U("profile", "uid", u.Id), ["is_vip"] = u.Vip, ["followed"] = s.Followed(me, u), ["counter"] = Counter(u, null, NoLink),
        };

        /// <summary>UserData, as init answers it and login_succeeded hands it to the app.</summary>
        internal static object UserJson(Store s, User u, string cookie) => new
        {
            user_id = u.Id, name = u.Name, face = U("face", "uid", u.Id), source = "selrovio", cookie, expires = 30 * 86400,
            is_vip = u.Vip, vip_info = new { deadline = u.VipDeadline ?? "" },
            oauth = u.Oauth.Select(o => new
            {
                source = o.Source, access_token = o.AccessToken, openid = o.Openid, oauth_url = U("account"),
                share = new[] { new { id = o.Source == "tencent" ? 1 : 2, name = o.Source == "tencent" ? "QQ空间" : "新浪微博", call = o.Source } },
            }).ToList(),
        };
        object UserJson(User u, string cookie) => UserJson(s, u, cookie);

        /// <summary>ApiGuess: pictures sharing tags with the user's favourites.</summary>
        object Guess()
        {
            if (me == null) return new { data = None, echo_message = Echo("登录后才能猜你喜欢", 2) };
            var liked = me.Favorites.Concat(me.Downloads).Select(s.Pic).Where(w => w != null).SelectMany(w => w.Tags).ToHashSet();
            var data = s.Public.Where(w => !me.Favorites.Contains(w.Id) && w.Tags.Any(liked.Contains))
                        .OrderByDescending(w => w.Tags.Count(liked.Contains)).ThenByDescending(w => w.Downloads).Take(PageSize).Select(Item).ToList();
            return new { data, echo_message = Echo(data.Count == 0 ? "多收藏几张壁纸，就能猜到你喜欢什么了" : "", data.Count == 0 ? 2 : 0) };
        }

        /// <summary>ApiCateItem: a category, optionally by colour and tag, hot or newest first.</summary>
        object CateItem()
        {
            var c = s.Categories.FirstOrDefault(x => x.Id == Id("tid"));
            int color = Id("color"), tag = Id("tag");
            var inCat = s.Public.Where(w => c != null && w.Category == c.Id).ToList();
            var all = inCat.Where(w => (color == 0 || w.Color == color) && (tag == 0 || w.Tags.Contains(tag)));
            // The category's own URL (and its tags' and colours') fills the hot list; url.newest the newest.
            all = r.Q("order") != "newest" ? all.OrderByDescending(w => w.Downloads).ThenBy(w => w.Id) : all.OrderByDescending(w => w.Date, StringComparer.Ordinal).ThenByDescending(w => w.Id);
            var (items, link) = Pager(all);
            int tid = c?.Id ?? 0;
            object[] Filter() => new object[] { "tid", tid }.Concat(color > 0 ? new object[] { "color", color } : None).Concat(tag > 0 ? new object[] { "tag", tag } : None).ToArray();
            return new
            {
                tid = tid.ToString(), name = c?.Name ?? "", type = "category", color_id = color > 0 ? color.ToString() : "",
                url = new { hot = U("cate", Filter().Append("order").Append("hot").ToArray()), newest = U("cate", Filter().Append("order").Append("newest").ToArray()) },
                link, data = items.Select(Item).ToList(),
                tags = inCat.SelectMany(w => w.Tags).GroupBy(t => t).OrderByDescending(g => g.Count()).Take(10).Select(g => s.TagById(g.Key)).Where(t => t != null)
                            .Select(t => new { tid = t.Id, name = t.Name, url = U("cate", "tid", tid, "tag", t.Id), total = inCat.Count(w => w.Tags.Contains(t.Id)).ToString(), image = Cover(inCat.Where(w => w.Tags.Contains(t.Id)), 160, 160) }).ToList(),
                // The first entry is "all colours" (List puts its tabs back for it).
                colorlist = new[] { new { id = 0, name = "全部", url = U("cate", "tid", tid) } }
                            .Concat(s.Colors.Select(x => new { id = x.Id, name = x.Name, url = U("cate", "tid", tid, "color", x.Id) })).ToList(),
                color = s.Colors.FirstOrDefault(x => x.Id == color)?.Name ?? "",
            };
        }

        /// <summary>ApiRoot: every URL points at this server.</summary>
        object Root()
        {
            object B(string id, string name, string api, string desc) => new { id, name, image = Blank(160, 160, 90 + name.Length * 10), api, description = desc };
            object Album(bool cloud)
            {
                object[] c = cloud ? new object[] { "cloud", 1 } : Array.Empty<object>();
                string A(string act) => U(act, c);
                return new { list = A("album_list"), create = A("album_create"), remove = A("album_remove"), upload = new { image = A("upload_image"), verify = A("upload_verify"), remove = A("upload_remove") } };
            }
            return new
            {
                browse = new[]
                {
                    B("category", "分类", U("category"), "按分类浏览"), B("special", "专题", U("specials"), "精选专题"),
                    B("everyday", "每日更新", U("everyday"), "每天的新壁纸"), B("download_ranking", "下载排行", U("rank", "by", "down"), "下载最多"),
                    B("love_ranking", "收藏排行", U("rank", "by", "love"), "收藏最多"), B("user_share", "用户分享", U("user_share"), "用户上传的壁纸"),
                    B("user_upload_ranking", "达人榜", U("user_rank"), "上传最多的用户"),
                },
                home = U("home"), tryluck = U("tryluck"),
                tag = new { image = U("tag_search") + "&kw={kw}", image2 = U("tag_search2") + "&kw={kw}", cloud = U("tag_cloud"), search = U("tag_search2"), ir_search = U("ir_search") },
                more = new
                {
                    feedback = U("feedback_add"), feedback_close = U("feedback_close"), imagehelp = U("imagehelp_add"), version = U("version"),
                    weifengke = U("apps"), image_text = U("image_text"), loadimage = U("loadimage"), number_download = U("number") + "&num={id}", message = U("messages"),
                },
                user = new
                {
                    bgimage = U("bgimage"), login = U("login"), register = U("register"), favorites = U("favorites"), download = U("downloads"),
                    share = U("shares"), puzzle = U("puzzles"), tag_image = U("tag_images"), remove_download = U("remove_download"), counter = U("counter"),
                    init = U("init"), account = U("account"), sync = U("sync"), sync_state = U("sync_state"), goods = U("goods"), smart = U("smart"),
                    follow = new
                    {
                        fans = U("fans"),
                        user = new { list = U("follow_users"), create = U("follow_user", "op", "create"), remove = U("follow_user", "op", "remove") },
                        tag = new { list = U("follow_tags"), create = U("follow_tag", "op", "create"), remove = U("follow_tag", "op", "remove") },
                    },
                    cloud = new { album = Album(true) }, album = Album(false), face = new { upload = U("face_upload") },
                },
                filter = s.Settings.Filter,
                feedback = new { new_reply = me != null && s.Feedback.Any(f => f.User == me.Id && f.Replies.Count > 0 && f.Replies[^1].User == 0), api = U("feedback_list") },
                imagehelp = new { api = U("imagehelp_list") },
                mpns = new { name = "www.selrovio.com", api = new { mpns = U("mpns"), tile = U("tile") + "&flip={0}" }, tile = new[] { "http://" + StubServer.AppHost } },
                game = new { puzzle = new { get_score = U("puzzle_get"), set_score = U("puzzle_set") } },
            };
        }

        /// <summary>Live tiles: GET flip=1 FlipTileData, flip=0 StandardTileData; POST ctid=[tids] the categories' tiles.</summary>
        Reply Tile()
        {
            var newest = s.Newest.Take(3).ToList();
            string Pic(int i, string size) => newest.Count > i ? U("img", "id", newest[i].Id, "s", size) : Blank(336, 336, 128);
            object Standard(string title, IEnumerable<Wallpaper> ws)
            {
                var l = ws.ToList();
                string first = l.Count > 0 ? l[0].Date : "";
                return new
                {
                    Title = title, Count = l.Count(w => w.Date == first), BackTitle = title, BackContent = l.Count > 0 ? l[0].Name : "",
                    BackgroundImage = l.Count > 0 ? U("img", "id", l[0].Id, "s", "small") : Blank(173, 173, 128),
                    BackBackgroundImage = l.Count > 1 ? U("img", "id", l[1].Id, "s", "small") : Blank(173, 173, 100),
                };
            }
            if (r.IsPost && r.F("ctid") != null)
            {
                var tids = (r.F("ctid") ?? "").Trim('[', ']').Split(',').Select(x => int.TryParse(x.Trim().Trim('"'), out int i) ? i : 0);   // [1] from the app, ["1"] from the agent
                return Reply.Json(tids.Select(t => s.Categories.FirstOrDefault(c => c.Id == t)).Where(c => c != null)
                    .Select(c => new { ctid = c.Id.ToString(), data = Standard(c.Name, s.Newest.Where(w => w.Category == c.Id)) }).ToList());
            }
            if (r.IsPost)
            {
                s.PushRegistrations.Add(r.Form.GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.First().Value));
                return Reply.Json(Result(0, ""));
            }
            if (r.Q("flip") == "1")
                return Reply.Json(new
                {
                    SmallBackgroundImage = Pic(0, "small"), BackgroundImage = Pic(0, "small"), BackBackgroundImage = Pic(1, "small"),
                    WideBackgroundImage = Pic(0, "big"), WideBackBackgroundImage = Pic(2, "big"),
                });
            return Reply.Json(Standard("DorreTor", s.Newest));
        }

        /// <summary>Pictures: a wallpaper at small/big/original size (uploads as sent), or a blank w x h.</summary>
        Reply Image()
        {
            var w = r.Q("id") != null ? s.Pic(Id("id")) : null;
            if (r.Q("id") != null && w == null) return Reply.NotFound("picture " + r.Q("id"));
            if (w?.Data != null) return Reply.Jpeg(w.Data);
            if (w != null)
            {
                int div = r.Q("s") switch { "small" => 4, "big" => 2, _ => 1 };
                return Reply.Jpeg(Jpeg.Grey(Math.Max(1, w.Width / div), Math.Max(1, w.Height / div), Grey(w)));
            }
            return Reply.Jpeg(Jpeg.Grey(Num(r.Q("w"), 100), Num(r.Q("h"), 100), int.TryParse(r.Q("g"), out int g) ? g : 128));
        }
    }
}
