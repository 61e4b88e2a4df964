/*
 * Each test starts the app with Phone.Start (a fresh install) or Phone.Launch (a relaunch), drives
 * it with a script of text commands (pivot, tap, item, submit, appbar, answer, back, wait,
 * choose), then checks the pages' visual tree, App.Current's sign-in state and the stub server's
 * store. The Account helpers give every job its own registered user, sign it in from the me tab,
 * read texts and list items, count logged server requests, and write a gradient test photo. Work
 * that reaches the server finishes on other threads, so tests wait with Phone.Until, and they take
 * the store's locks when they edit its lists. Seeded users such as alice and bob are shared, so
 * any change to their follows is undone within the test or in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using DorreTor.api;
using DorreTor.ctrls;
using DorreTor.lang;
using DorreTor.Stubs.Server;
using Microsoft.Phone.Controls;
using Xunit;

namespace DorreTor.Tests
{
    using User = DorreTor.Stubs.Server.User;

    /// <summary>What the account jobs share: a user of their own, signed in through the me tab.</summary>
    static class Account
    {
        /// <summary>
        /// The name is the prefix plus the first 8 hex digits of a new GUID, so repeated or
        /// parallel runs never register the same name twice. Every user gets pw123, which SignedIn
        /// assumes by default; Register's second tuple item is thrown away.
        /// </summary>
        public static User NewUser(string prefix = "u")
        {
            var (u, _) = Phone.Store.Register(prefix + Guid.NewGuid().ToString("N").Substring(0, 8), "pw123");
            return u;
        }

        /// <summary>A fresh install, signed in from the me tab's login control.</summary>
        public static Stubs.PhoneHost.Phone SignedIn(User u, string password = "pw123")
        {
            var phone = Phone.Start();
            // Pivot index 3 is the me tab; tapping loginGrid opens the web login page, and submit
            // fills in and posts its form.
            phone.Run("pivot pivot 3", "tap loginGrid", "submit webBrowser name=" + u.Name + " password=" + password);
            // The null-conditional makes a failed sign-in show up as an assertion failure instead
            // of a NullReferenceException.
            Assert.Equal(u.Id, App.Current.oAuth.oAuth?.user_id);
            return phone;
        }

        /// <summary>
        /// Descendant TextBlocks are joined with " | " in tree order, so callers can match
        /// neighbouring labels, e.g. "上传 | 5". The cast throws if the element is not a
        /// FrameworkElement.
        /// </summary>
        public static string Texts(object element) =>
            string.Join(" | ", ((FrameworkElement)element).Descendants().OfType<TextBlock>().Select(t => t.Text));

        /// <summary>
        /// Cast throws InvalidCastException if the list holds some other item type than T.
        /// </summary>
        public static T[] Items<T>(Stubs.PhoneHost.Phone phone, string list) => ((ItemsControl)phone.Find(list)).CurrentItems().Cast<T>().ToArray();

        /// <summary>
        /// Popup.Shown is locked because the app can add to it from another thread; Last throws if
        /// no popup has been shown yet.
        /// </summary>
        public static string LastPopup() { lock (Popup.Shown) return Texts(Popup.Shown.Last().Child); }

        /// <summary>
        /// Counts the logged request lines that contain the substring, anywhere in the line.
        /// </summary>
        public static int Requests(string what) { lock (StubServer.Requests) return StubServer.Requests.Count(r => r.Contains(what)); }

        /// <summary>A JPEG of w x h whose red grows to the right and green downwards.</summary>
        public static string Photo(int w, int h, int blue)
        {
            // Each pixel is ARGB: the alpha byte 0xFF needs unchecked to fit in an int, and the
            // shifts bind tighter than the ors. For w = 600 and x = 300, red is 300*255/600 = 127.
            // Blue above 255 would spill into the green byte. The file is saved at quality 95
            // under a unique temp name and is not deleted afterwards.
            var wb = new WriteableBitmap(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    wb.Pixels[y * w + x] = unchecked((int)0xFF000000) | (x * 255 / w) << 16 | (y * 255 / h) << 8 | blue;
            var path = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            using (var f = File.Create(path)) wb.SaveJpeg(f, w, h, 0, 95);
            return path;
        }
    }

    /// <summary>Sign in, avatar, my collections, community, authors and follows, messages.</summary>
    public class AccountTests
    {
        [Fact]
        public void Register_then_sign_in_a_wrong_password_stays_signed_out_and_sign_out_clears_the_session()
        {
            // A new name per run, so that Sign up never meets an account that already exists.
            string name = "reg" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var phone = Phone.Start();
            // Sign up both creates the account and signs it in; pivot 3 then shows the me tab,
            // whose neiGrid starts with the user's name.
            phone.Run("appbar Sign up", "submit webBrowser name=" + name + " password=pw1", "pivot pivot 3");
            Assert.IsType<MainPage>(phone.Page);
            Assert.StartsWith(name, Account.Texts(phone.Find("neiGrid")));

            // "answer ok" confirms the log-out dialog. Signing out has to clear both the OAuth
            // session and the cookie.
            phone.Run("appbar Log out", "answer ok");
            Assert.False(App.Current.oAuth.available());
            Assert.Null(App.Current.Cookie);
            // The result is unused; the call is there to check that the login control is back.
            phone.Find("loginGrid");

            phone.Run("tap loginGrid", "submit webBrowser name=" + name + " password=wrong");
            // A wrong password keeps the login page open with the server's error in its HTML, and
            // the same page then takes the right password.
            Assert.IsType<WebBrowserLogin>(phone.Page);
            Assert.False(App.Current.oAuth.available());
            Assert.Contains("用户名或密码错误", ((WebBrowser)phone.Find("webBrowser")).Html);

            phone.Run("submit webBrowser name=" + name + " password=pw1");
            Assert.IsType<MainPage>(phone.Page);
            Assert.StartsWith(name, Account.Texts(phone.Find("neiGrid")));
            phone.Quit();
        }

        [Fact]
        public void Choosing_a_photo_uploads_a_256_square_face_and_the_me_tab_shows_it()
        {
            var u = Account.NewUser();
            var phone = Account.SignedIn(u);
            // Entry 6 of the me tab's list is the avatar picker. The 600 x 900 photo is neither
            // square nor 256 wide, so the checks below prove the app crops and scales it.
            phone.Run("item browseList 6", "choose " + Account.Photo(600, 900, 10));
            // The upload finishes in the background, so the test waits until the server holds a
            // face.
            Phone.Until(() => u.Face != null);
            var face = Microsoft.Phone.PictureDecoder.DecodeJpeg(new MemoryStream(u.Face));
            Assert.Equal((256, 256), (face.PixelWidth, face.PixelHeight));
            var shown = ((FrameworkElement)phone.Find("neiGrid")).Descendants().OfType<Image>().First();
            // The me tab reloads its picture asynchronously, so the test waits for a
            // 256-pixel-wide bitmap.
            Phone.Until(() => (shown.Source as BitmapImage)?.PixelWidth == 256);
            phone.Quit();
        }

        [Fact]
        public void My_collections_list_the_servers_pictures_removing_downloads_and_sync_to_pictures()
        {
            var u = Account.NewUser();
            // The server reads these lists on its own threads, so they are edited under
            // Store.Sync.
            lock (Phone.Store.Sync)
            {
                u.Favorites.AddRange(new[] { 2, 3 }); u.Downloads.AddRange(new[] { 1, 2, 3 }); u.Shares.Add(5); u.Puzzles.Add(4);
                u.TagMarks.Add(new TagMark { Wallpaper = 6, Tag = 1 });
            }
            // Makes the user VIP before signing in, ahead of the collection sync used below.
            Phone.Store.SetVip(u.Id, true);
            var phone = Account.SignedIn(u);
            phone.Run("item browseList 0");
            // Each tuple pairs the pivot index i with its list and the group ids that list should
            // show, in server order.
            var lists = new[] { ("loveList", new[] { 2, 3 }), ("downList", new[] { 1, 2, 3 }), ("shareList", new[] { 5 }), ("puzzleList", new[] { 4 }), ("tagList", new[] { 6 }) };
            for (int i = 0; i < lists.Length; i++)
            {
                phone.Run("pivot pivot " + i);
                Assert.Equal(lists[i].Item2, Account.Items<ApiItem>(phone, lists[i].Item1).Select(x => x.group_id));
            }

            // In batch-delete mode, rows 0 and 2 of downList are ids 1 and 3, so only download 2
            // should be left on the server and in the list.
            phone.Run("pivot pivot 1", "appbar 批量删除", "item downList 0", "item downList 2", "appbar 删除");
            Phone.Until(() => u.Downloads.SequenceEqual(new[] { 2 }));
            Assert.Equal(new[] { 2 }, Account.Items<ApiItem>(phone, "downList").Select(x => x.group_id));

            var library = Microsoft.Xna.Framework.Media.MediaLibrary.Folder;
            Directory.CreateDirectory(library);
            // Removes the two favourites' files first, so that finding them afterwards proves the
            // sync wrote them.
            foreach (var n in new[] { "100002", "100003" }) File.Delete(Path.Combine(library, n));
            phone.Run("pivot pivot 0", "appbar 同步收藏", "answer ok");
            Phone.Until(() => new[] { "100002", "100003" }.All(n => File.Exists(Path.Combine(library, n))), 20);
            phone.Quit();
        }

        [Fact]
        public void The_community_tab_lists_shared_pictures_and_the_ranking_opens_an_authors_page()
        {
            var phone = Phone.Start();
            phone.Run("pivot pivot 2");
            // The community tab lists only wallpapers that have an author, newest first, and shows
            // one page of AppServer.PageSize items.
            Assert.Equal(Phone.Store.Newest.Where(w => w.Author > 0).Take(AppServer.PageSize).Select(w => w.Id), Account.Items<ApiItem>(phone, "lbShare").Select(i => i.group_id));

            phone.Run("tap gridOrder");
            // The ranking orders users by upload count, highest first, with ties broken by id. The
            // first entry then opens that author's AouthPage.
            var ranked = Phone.Store.Users.OrderByDescending(x => Phone.Store.UploadsOf(x.Id).Count()).ThenBy(x => x.Id).Take(AppServer.PageSize).Select(x => x.Name);
            Assert.Equal(ranked, Account.Items<OrderItem>(phone, "lbUsers").Select(x => x.name));

            phone.Run("item lbUsers 0");
            Assert.IsType<AouthPage>(phone.Page);
            Assert.Equal(ranked.First(), (phone.Find("followTile") as FrameworkElement).DataContext is AouthData d ? d.name : null);
            phone.Quit();
        }

        /// <summary>Opens an author's page from the upload ranking.</summary>
        static void OpenAuthor(Stubs.PhoneHost.Phone phone, string name)
        {
            phone.Run("pivot pivot 2", "tap gridOrder");
            // FindIndex gives -1 if the name is not in the ranking, and then the command asks for
            // row -1.
            phone.Run("item lbUsers " + Array.FindIndex(Account.Items<OrderItem>(phone, "lbUsers"), x => x.name == name));
            Assert.IsType<AouthPage>(phone.Page);
        }

        [Fact]
        public void An_authors_page_shows_counts_and_uploads_follows_change_the_server_and_FouceTagPage_lists_them()
        {
            var alice = Phone.Store.UserByName("alice");
            var carol = Phone.Store.UserByName("carol");
            var phone = Account.SignedIn(alice, "alice123");
            OpenAuthor(phone, "carol");
            // The count in the header counts all of carol's uploads, while uploadList shows only
            // the visible ones.
            Assert.Contains("上传 | " + Phone.Store.UploadsOf(carol.Id).Count(), Account.Texts(phone.Page));
            var visible = Phone.Store.UploadsOf(carol.Id).Where(w => w.Visible).Select(w => w.Id).ToArray();
            Assert.Equal(visible, Account.Items<ApiItem>(phone, "uploadList").Select(i => i.group_id));

            var tile = (Coding4Fun.Toolkit.Controls.Tile)phone.Find("followTile");
            Assert.Equal(AppResource.AddFocus, tile.Title);
            // Each tap is checked on both sides: alice's follow list on the server and the tile's
            // title. Two taps leave alice as she was.
            phone.Run("tap followTile");
            Assert.Contains(carol.Id, alice.FollowUsers);
            Assert.Equal(AppResource.HasFocus, tile.Title);
            phone.Run("tap followTile");
            Assert.DoesNotContain(carol.Id, alice.FollowUsers);
            Assert.Equal(AppResource.AddFocus, tile.Title);

            phone.Run("tap cellUpload");
            Assert.Equal(visible, Account.Items<ApiItem>(phone, "uploadList").Select(i => i.group_id));

            // Three backs return to MainPage, and entry 9 of the me tab opens the follow page. Its
            // pivot1 tabs 0, 1 and 2 are tags, users and fans, each expected in the server's
            // order.
            phone.Run("back", "back", "back", "pivot pivot 3", "item browseList 9");
            Assert.Equal(alice.FollowUsers.Select(id => Phone.Store.UserById(id).Name), Account.Items<OrderItem>(phone, "userList").Select(x => x.name));
            phone.Run("pivot pivot1 0");
            Assert.Equal(alice.FollowTags.Select(id => Phone.Store.TagById(id).Name), Account.Items<TagItem>(phone, "tagList").Select(x => x.name));
            phone.Run("pivot pivot1 2");
            Assert.Equal(Phone.Store.FansOf(alice.Id).Select(x => x.Name), Account.Items<OrderItem>(phone, "fansList").Select(x => x.name));
            phone.Quit();
        }

        [Fact]
        public void Following_each_other_shows_as_such_unfollow_goes_to_0_and_following_again_is_mutual()
        {
            var alice = Phone.Store.UserByName("alice");
            var bob = Phone.Store.UserByName("bob");
            try
            {
                var phone = Account.SignedIn(alice, "alice123");
                OpenAuthor(phone, "bob");
                var tile = (Coding4Fun.Toolkit.Controls.Tile)phone.Find("followTile");
                // alice and bob already follow each other in the seed data, so the tile starts as
                // EverFocus rather than HasFocus.
                Assert.Equal(AppResource.EverFocus, tile.Title);
                phone.Run("tap followTile");
                Assert.DoesNotContain(bob.Id, alice.FollowUsers);
                Assert.Equal(AppResource.AddFocus, tile.Title);
                phone.Run("tap followTile");
                Assert.Equal(AppResource.EverFocus, tile.Title);
                phone.Quit();
            }
            finally { Phone.Store.Follow(alice, bob, true); }
        }

        [Fact]
        public void MainPage_counts_unread_messages_MsgList_marks_them_read_and_a_new_one_counts_again()
        {
            // With Campaign off, ThirdParty answers the welcome-image request with no pages. The
            // finally block turns it back on.
            ThirdParty.Campaign = false;
            var added = new Message { Id = "99", Title = "新消息", Content = "测试", ShowTime = "2013-07-01" };
            try
            {
                var phone = Phone.Start();
                var tify = (ContentControl)phone.Find("tify");
                // The unread badge becomes visible once the messages have loaded; until then its
                // Content does not hold the count.
                Phone.Until(() => tify.Opacity == 1);
                Assert.Equal(Phone.Store.Messages.Count, tify.Content);
                phone.Run("pivot pivot 5", "tap msgTile");
                Assert.Equal(Phone.Store.Messages.Count, Account.Items<ApiMoreMsg>(phone, "radMsg").Length);
                phone.Run("item radMsg 0");
                Assert.Contains(Account.Items<ApiMoreMsg>(phone, "radMsg")[0].content, Account.Texts(phone.Find("window")));
                // Opening messages 0 and 1 marks them read, so the badge drops from N to N - 2.
                phone.Run("back", "item radMsg 1", "back", "back");
                Assert.Equal(Phone.Store.Messages.Count - 2, tify.Content);
                phone.Quit();

                lock (Phone.Store.Sync) Phone.Store.Messages.Add(added);
                // Launch keeps the install's stored read marks. With one message added, Count is N
                // + 1, so Count - 2 = N - 1: the N - 2 that are still unread plus the new one.
                phone = Phone.Launch();
                tify = (ContentControl)phone.Find("tify");
                Phone.Until(() => tify.Opacity == 1);
                Assert.Equal(Phone.Store.Messages.Count - 2, tify.Content);
                phone.Quit();
            }
            finally
            {
                ThirdParty.Campaign = true;
                lock (Phone.Store.Sync) Phone.Store.Messages.Remove(added);
            }
        }

        /// <summary>Raises ScriptNotify as a page's window.external.notify(JSON) does.</summary>
        static void Notify(WebBrowser web, string json) =>
            web.NavigateToString("<script>window.external.notify('" + json.Replace("\\", "\\\\").Replace("'", "\\'") + "');</script>");

        [Fact]
        public void The_page_bridge_dispatches_by_method_and_login_succeeded_needs_a_user_id()
        {
            var phone = Phone.Start();
            phone.Run("pivot pivot 3", "tap loginGrid");
            var web = (WebBrowser)phone.Find("webBrowser");
            // The last argument of each call is the callback that the app invokes with its answer;
            // web.Invoked records those scripts.
            Notify(web, "{\"method\":\"get_version\",\"args\":[\"cbv\"]}");
            Notify(web, "{\"method\":\"deviceReady\",\"args\":[\"cbd\"]}");
            Notify(web, "{\"method\":\"confirm\",\"args\":[\"继续?\",\"cbc\"]}");
            Notify(web, "{\"method\":\"toast\",\"args\":[\"你好\"]}");
            // An unknown method must not stop the calls after it from being served.
            Notify(web, "{\"method\":\"no_such_method\",\"args\":[]}");
            Notify(web, "{\"method\":\"http_get\",\"args\":[\"" + AppServer.U("version") + "\",\"cbh\"]}");
            // http_get answers only after a real request to the server, so the test waits for it
            // first; the calls before it have been answered by then.
            Phone.Until(() => web.Invoked.Any(s => s.StartsWith("cbh({") && s.Contains("version_code")));
            Assert.Contains("cbv(39)", web.Invoked);
            Assert.Contains(web.Invoked, s => s.StartsWith("cbd(") && s.Contains("\"client_id\":\"1003\""));
            Assert.Contains("cbc(1)", web.Invoked);
            Assert.Equal("你好", Account.LastPopup());

            // A user_id of 0 must be refused: after a short wait the session is still empty and
            // the login page stays open.
            Notify(web, "{\"method\":\"login_succeeded\",\"args\":[\"{\\\"user_id\\\":0,\\\"name\\\":\\\"nobody\\\"}\",\"false\"]}");
            phone.Run("wait 100");
            Assert.False(App.Current.oAuth.available());
            Assert.IsType<WebBrowserLogin>(phone.Page);

            string cookie = Phone.Store.Login("alice", "alice123");
            string user = "{\"user_id\":1,\"name\":\"alice\",\"cookie\":\"" + cookie + "\",\"oauth\":[],\"is_vip\":false}";
            // The user object goes in as a JSON string inside args (it is encoded twice), and it
            // carries a real cookie from Store.Login.
            Notify(web, "{\"method\":\"login_succeeded\",\"args\":[" + System.Text.Json.JsonSerializer.Serialize(user) + ",\"true\"]}");
            phone.Run("wait 100");
            Assert.Equal("alice", App.Current.oAuth.oAuth.name);
            Assert.IsType<MainPage>(phone.Page);
            phone.Quit();
        }
    }
}
