// Store of the replacement server for DorreTor's own web server (api.selrovio.example): the data
// a real wallpaper service would keep, seeded from seed.json and changed by what the app posts.
// Not the original service: a small working stand-in. Tests can create it from the seed file and
// call it directly (SetVip is the only way anybody becomes VIP: the billing page never pays).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace DorreTor.Stubs.Server
{
    public class Named { public int Id; public string Name = ""; }
    public class Category : Named { }
    public class Color : Named { }
    public class Tag : Named { }

    public class Wallpaper
    {
        public int Id, Category, Color, Width = 480, Height = 800;
        public string Number = "", Name = "", Date = "";
        public List<int> Tags = new();
        public int Downloads, Loves, Shares, Puzzles;
        public int Author, Album, Status = 1;   // Status: 0 in review, 1 approved, 4 rejected
        public bool Cloud;                       // private ("cloud") picture of a VIP
        public string FileUid = "", Reject = "";
        [JsonIgnore] public byte[] Data;         // bytes of an uploaded picture
        public bool Visible => Status == 1 && !Cloud;
        public string Key => "w" + (Id * 7919 + 104729).ToString("x");
    }

    /// <summary>A topic; a banner (Slider) with a Url opens that web page instead.</summary>
    public class Special { public int Id; public string Name = "", Description = "", Url = ""; public List<int> Wallpapers = new(); public bool Slider; }
    public class Link { public string Name = "", Url = ""; }
    public class OAuthBinding { public string Source = "", AccessToken = "", Openid = ""; }
    public class TagMark { public int Wallpaper, Tag; }

    public class User
    {
        public int Id, Sex;
        public string Name = "", Password = "", VipDeadline = "";
        public bool Vip;
        public List<int> Favorites = new(), Downloads = new(), Shares = new(), Puzzles = new(), FollowUsers = new(), FollowTags = new();
        public List<TagMark> TagMarks = new();
        public List<OAuthBinding> Oauth = new();
        [JsonIgnore] public byte[] Face;
    }

    public class Album { public int Id, User; public string Name = ""; public bool Cloud; }
    public class App { public int Id; public string Title = "", Info = "", Type = "", PhoneAppId = ""; }
    /// <summary>A house ad ("clickto") shown with the wallpapers of its tags: an app of Apps, or a web page.</summary>
    public class Promo { public int Id, App; public List<int> Tags = new(); public string Name = "", Url = ""; }
    public class Goods { public int Id, Days; public string Title = "", Desc = "", Price = ""; }
    public class Message { public string Id = "", Title = "", Content = "", ShowTime = ""; }
    public class Post { public int User; public string Content = "", Created = ""; }   // User 0 = staff
    public class Feedback { public int Id, User, Device, Status; public string Content = "", Contact = "", Created = ""; public List<Post> Replies = new(); }
    public class ImageRequest { public int Id, User; public string Content = "", Created = ""; public List<int> Tops = new(); public List<Post> Replies = new(); }
    /// <summary>An image-text story; a Notice is also shown over the home feed.</summary>
    public class Article { public int Id, Wallpaper; public string Date = "", Text = ""; public List<Link> Links = new(); public bool Notice; }
    public class Score { public string Image = "", Player = ""; public int Type, Step, Time; }
    public class Settings
    {
        public bool Filter;
        public int VersionCode = 39, LoveLimit = 100, Expires = 86400;
        public string VersionName = "3.6.3", VersionDesc = "";
    }

    public class Store
    {
        public List<Category> Categories = new();
        public List<Color> Colors = new();
        public List<Tag> Tags = new();
        public List<Wallpaper> Wallpapers = new();
        public List<Special> Specials = new();
        public List<User> Users = new();
        public List<Album> Albums = new();
        public List<App> Apps = new();
        public List<Promo> Promos = new();
        public List<Goods> Goods = new();
        public List<Message> Messages = new();
        public List<Feedback> Feedback = new();
        public List<ImageRequest> Imagehelp = new();
        public List<Article> Articles = new();
        public Settings Settings = new();
        // Run-time state (not in the seed).
        [JsonIgnore] public Dictionary<string, int> Devices = new();
        [JsonIgnore] public Dictionary<string, int> Sessions = new();
        [JsonIgnore] public List<Score> Scores = new();
        [JsonIgnore] public List<Dictionary<string, string>> PushRegistrations = new();
        [JsonIgnore] public List<string> Purchases = new();
        [JsonIgnore] public List<byte[]> IrPictures = new();   // pictures sent to search by image
        [JsonIgnore] public readonly object Sync = new();

        static readonly JsonSerializerOptions SeedJson = new()
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver(),
        };

        public static Store Load(string seedPath) => JsonSerializer.Deserialize<Store>(File.ReadAllText(seedPath), SeedJson);

        /// <summary>seed.json beside the server's assembly.</summary>
        public static Store LoadDefault() => Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));

        public static string Today => DateTime.Now.ToString("yyyy-MM-dd");
        static string Now => DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        static int NextId<T>(IEnumerable<T> xs, Func<T, int> id) => xs.Select(id).DefaultIfEmpty(0).Max() + 1;

        // ---- look-ups ----
        public Wallpaper Pic(int id) => Wallpapers.FirstOrDefault(w => w.Id == id);
        public Wallpaper ByKey(string key) => Wallpapers.FirstOrDefault(w => w.Key == key);
        public User UserById(int id) => Users.FirstOrDefault(u => u.Id == id);
        public User UserByName(string name) => Users.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
        public Tag TagById(int id) => Tags.FirstOrDefault(t => t.Id == id);
        public IEnumerable<Wallpaper> Public => Wallpapers.Where(w => w.Visible);
        public IEnumerable<Wallpaper> Newest => Public.OrderByDescending(w => w.Date, StringComparer.Ordinal).ThenByDescending(w => w.Id);
        public IEnumerable<Wallpaper> UploadsOf(int user) => Wallpapers.Where(w => w.Author == user && !w.Cloud).OrderByDescending(w => w.Id);
        public IEnumerable<Wallpaper> InAlbum(int album) => Wallpapers.Where(w => w.Album == album).OrderByDescending(w => w.Id);
        public IEnumerable<User> FansOf(int user) => Users.Where(u => u.FollowUsers.Contains(user));

        /// <summary>Wallpapers whose name, number or one of whose tags contains the keyword.</summary>
        public IEnumerable<Wallpaper> Search(string kw)
        {
            kw = (kw ?? "").Trim();
            if (kw.Length == 0) return Enumerable.Empty<Wallpaper>();
            var tags = Tags.Where(t => t.Name.Contains(kw, StringComparison.OrdinalIgnoreCase)).Select(t => t.Id).ToHashSet();
            return Public.Where(w => w.Name.Contains(kw, StringComparison.OrdinalIgnoreCase) || w.Number == kw || w.Tags.Any(tags.Contains))
                         .OrderByDescending(w => w.Downloads).ThenBy(w => w.Id);
        }

        // ---- devices and sessions ----
        /// <summary>One device id per uuid.</summary>
        public int DeviceFor(string uuid)
        {
            lock (Sync)
            {
                uuid ??= "";
                if (!Devices.TryGetValue(uuid, out int id)) Devices[uuid] = id = Devices.Count + 1;
                return id;
            }
        }

        /// <summary>The session cookie for a good name/password, or null.</summary>
        public string Login(string name, string password)
        {
            lock (Sync)
            {
                var u = UserByName(name);
                return u == null || u.Password != password ? null : NewSession(u);
            }
        }

        string NewSession(User u)
        {
            string c = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            Sessions[c] = u.Id;
            return c;
        }

        public User UserByCookie(string cookie)
        {
            lock (Sync) return cookie != null && Sessions.TryGetValue(cookie, out int id) ? UserById(id) : null;
        }

        public string CookieOf(User u)
        {
            lock (Sync) return Sessions.FirstOrDefault(s => s.Value == u.Id).Key ?? NewSession(u);
        }

        /// <summary>A new user with its session cookie, or null when the name is taken or empty.</summary>
        public (User user, string cookie) Register(string name, string password)
        {
            lock (Sync)
            {
                name = (name ?? "").Trim();
                if (name.Length == 0 || string.IsNullOrEmpty(password) || UserByName(name) != null) return (null, null);
                var u = new User { Id = NextId(Users, x => x.Id), Name = name, Password = password };
                Users.Add(u);
                return (u, NewSession(u));
            }
        }

        /// <summary>The only way to VIP: billing never pays, so tests call this.</summary>
        public void SetVip(int userId, bool vip, string deadline = null)
        {
            lock (Sync)
            {
                var u = UserById(userId) ?? throw new ArgumentException("no user " + userId);
                u.Vip = vip;
                u.VipDeadline = vip ? deadline ?? DateTime.Now.AddDays(30).ToString("yyyy-MM-dd") : "";
            }
        }

        public void SetVip(string name, bool vip, string deadline = null) => SetVip(UserByName(name)?.Id ?? -1, vip, deadline);

        /// <summary>Binds a QQ ("tencent") or Weibo ("weibo") account, standing in for their OAuth.</summary>
        public void Bind(User u, string source)
        {
            lock (Sync)
            {
                if (source != "tencent" && source != "weibo") return;
                u.Oauth.RemoveAll(o => o.Source == source);
                u.Oauth.Add(new OAuthBinding
                {
                    Source = source,
                    AccessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant(),
                    Openid = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)),
                });
            }
        }

        // ---- pictures ----
        public int LoveLimit(User u) => u.Vip ? 0 : Settings.LoveLimit;

        /// <summary>Adds or removes a favourite; null on success, else the reason.</summary>
        public string Love(User u, Wallpaper w, bool on)
        {
            lock (Sync)
            {
                if (on)
                {
                    if (u.Favorites.Contains(w.Id)) return "已经收藏过了";
                    if (LoveLimit(u) > 0 && u.Favorites.Count >= LoveLimit(u)) return "收藏数已达上限";
                    u.Favorites.Insert(0, w.Id);
                    w.Loves++;
                }
                else
                {
                    if (!u.Favorites.Remove(w.Id)) return "没有收藏这张壁纸";
                    w.Loves = Math.Max(0, w.Loves - 1);
                }
                return null;
            }
        }

        public void Download(User u, Wallpaper w)
        {
            lock (Sync)
            {
                w.Downloads++;
                if (u != null && !u.Downloads.Contains(w.Id)) u.Downloads.Insert(0, w.Id);
            }
        }

        public void Share(User u, Wallpaper w)
        {
            lock (Sync)
            {
                w.Shares++;
                if (u != null && !u.Shares.Contains(w.Id)) u.Shares.Insert(0, w.Id);
            }
        }

        public void RemoveDownloads(User u, IEnumerable<int> ids)
        {
            lock (Sync) foreach (var id in ids) u.Downloads.Remove(id);
        }

        /// <summary>Adds the word as a tag of the picture (creating the tag), marked as the user's.</summary>
        public Tag AddTag(User u, Wallpaper w, string word)
        {
            lock (Sync)
            {
                var t = TagNamed(word);
                if (t == null) return null;
                if (!w.Tags.Contains(t.Id)) w.Tags.Add(t.Id);
                if (u != null && !u.TagMarks.Any(m => m.Wallpaper == w.Id && m.Tag == t.Id)) u.TagMarks.Add(new TagMark { Wallpaper = w.Id, Tag = t.Id });
                return t;
            }
        }

        Tag TagNamed(string word)
        {
            word = (word ?? "").Trim();
            if (word.Length == 0) return null;
            var t = Tags.FirstOrDefault(x => x.Name == word);
            if (t == null) Tags.Add(t = new Tag { Id = NextId(Tags, x => x.Id), Name = word });
            return t;
        }

        // ---- follows ----
        /// <summary>0 not following, 1 following, 2 following each other.</summary>
        public int Followed(User me, User other) =>
            me == null || other == null || !me.FollowUsers.Contains(other.Id) ? 0 : other.FollowUsers.Contains(me.Id) ? 2 : 1;

        public int Follow(User me, User other, bool on)
        {
            lock (Sync)
            {
                if (other.Id != me.Id)
                {
                    if (on && !me.FollowUsers.Contains(other.Id)) me.FollowUsers.Add(other.Id);
                    if (!on) me.FollowUsers.Remove(other.Id);
                }
                return Followed(me, other);
            }
        }

        public bool FollowTag(User me, Tag t, bool on)
        {
            lock (Sync)
            {
                if (on && !me.FollowTags.Contains(t.Id)) me.FollowTags.Add(t.Id);
                if (!on) me.FollowTags.Remove(t.Id);
                return me.FollowTags.Contains(t.Id);
            }
        }

        // ---- albums and uploads ----
        public Album CreateAlbum(User u, string name, bool cloud)
        {
            lock (Sync)
            {
                var a = new Album { Id = NextId(Albums, x => x.Id), User = u.Id, Name = string.IsNullOrWhiteSpace(name) ? "相册" : name.Trim(), Cloud = cloud };
                Albums.Add(a);
                return a;
            }
        }

        public bool RemoveAlbum(User u, int id)
        {
            lock (Sync)
            {
                var a = Albums.FirstOrDefault(x => x.Id == id && x.User == u.Id);
                if (a == null || InAlbum(a.Id).Any()) return false;
                return Albums.Remove(a);
            }
        }

        public Wallpaper Upload(User u, Album a, byte[] jpeg, IEnumerable<string> tags, string fileUid)
        {
            lock (Sync)
            {
                var (w, h) = Jpeg.Size(jpeg);
                var p = new Wallpaper
                {
                    Id = NextId(Wallpapers, x => x.Id), Author = u.Id, Album = a.Id, Cloud = a.Cloud,
                    Width = w > 0 ? w : 480, Height = h > 0 ? h : 800, Data = jpeg, FileUid = fileUid ?? "",
                    Date = Today, Name = a.Name, Status = 0,   // in review until approved
                    Number = (Wallpapers.Select(x => int.TryParse(x.Number, out int n) ? n : 0).DefaultIfEmpty(100000).Max() + 1).ToString(),
                };
                foreach (var t in tags ?? Enumerable.Empty<string>()) { var tag = TagNamed(t); if (tag != null && !p.Tags.Contains(tag.Id)) p.Tags.Add(tag.Id); }
                Wallpapers.Add(p);
                return p;
            }
        }

        public int RemoveUploads(User u, IEnumerable<int> ids)
        {
            lock (Sync) return Wallpapers.RemoveAll(w => w.Author == u.Id && ids.Contains(w.Id));
        }

        /// <summary>Moves a public upload into the user's first private album (VIP only).</summary>
        public bool MakePrivate(User u, int id)
        {
            lock (Sync)
            {
                var w = Wallpapers.FirstOrDefault(x => x.Id == id && x.Author == u.Id);
                if (w == null || !u.Vip) return false;
                var a = Albums.FirstOrDefault(x => x.User == u.Id && x.Cloud) ?? CreateAlbum(u, "私密相册", true);
                w.Album = a.Id;
                w.Cloud = true;
                return true;
            }
        }

        // ---- puzzle ----
        public Score SetScore(string image, int type, string player, int step, int time)
        {
            lock (Sync)
            {
                var s = new Score { Image = image, Type = type, Player = player, Step = step, Time = time };
                Scores.Add(s);
                var w = ByKey(image);
                if (w != null) w.Puzzles++;
                var u = player.StartsWith("u") && int.TryParse(player[1..], out int id) ? UserById(id) : null;
                if (u != null && w != null && !u.Puzzles.Contains(w.Id)) u.Puzzles.Insert(0, w.Id);
                return s;
            }
        }

        public List<Score> ScoresOf(string image, int type) { lock (Sync) return Scores.Where(s => s.Image == image && s.Type == type).ToList(); }

        // ---- feedback and picture requests ----
        public Feedback AddFeedback(User u, int device, string content, string contact)
        {
            lock (Sync)
            {
                var f = new Feedback { Id = NextId(Feedback, x => x.Id), User = u?.Id ?? 0, Device = device, Content = content ?? "", Contact = contact ?? "", Created = Now };
                Feedback.Add(f);
                return f;
            }
        }

        public void Reply(Feedback f, User u, string content)
        {
            lock (Sync) f.Replies.Add(new Post { User = u?.Id ?? f.User, Content = content ?? "", Created = Now });
        }

        public ImageRequest AddImageRequest(User u, string content)
        {
            lock (Sync)
            {
                var r = new ImageRequest { Id = NextId(Imagehelp, x => x.Id), User = u?.Id ?? 0, Content = content ?? "", Created = Now };
                Imagehelp.Add(r);
                return r;
            }
        }

        public void Reply(ImageRequest r, User u, string content)
        {
            lock (Sync) r.Replies.Add(new Post { User = u?.Id ?? 0, Content = content ?? "", Created = Now });
        }

        /// <summary>Votes for a request; false when this voter already did.</summary>
        public bool Top(ImageRequest r, int voter)
        {
            lock (Sync)
            {
                if (r.Tops.Contains(voter)) return false;
                r.Tops.Add(voter);
                return true;
            }
        }
    }
}
