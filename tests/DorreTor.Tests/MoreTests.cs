/*
 * Covers the VIP shop, the background download queue, settings, the About page, live tiles with
 * the background agent, and the update check. Users, sign-in and item helpers come from
 * DetailTests through using static. Tests touch isolated storage, the media folder, app settings,
 * network type and store values. Shared values are put back in finally. Phone.Until polls a
 * condition for work that finishes in the background, such as downloads, cache clearing and agent
 * runs.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.Stubs.Server;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Xunit;
using static DorreTor.Tests.DetailTests;

namespace DorreTor.Tests
{
    /// <summary>VIP page, download queue, settings, about, live tiles and the agent, version check.</summary>
    public class MoreTests
    {
        /// <summary>
        /// Fetches the application's isolated store on each access.
        /// </summary>
        static IsolatedStorageFile Iso { get { return IsolatedStorageFile.GetUserStoreForApplication(); } }

        [Fact]
        public void Buying_VIP_lists_the_goods_opens_the_shop_with_the_session_and_pays_nothing()
        {
            var u = NewUser();
            var phone = SignedIn(u);
            phone.Run("pivot pivot 3", "item browseList 4");
            // Each goods row reads title, description and price separated by spaces.
            Assert.Equal(Phone.Store.Goods.Select(g => g.Title + " " + g.Desc + " " + g.Price), Texts(phone, "radGoods"));
            Assert.Equal(AppResource.NoVip, Text(phone, "txtVipTips"));
            phone.Run("item radGoods 0");
            var shop = ((Microsoft.Phone.Controls.WebBrowser)phone.Find("webBrowser")).Source.ToString();
            // The shop URL is the buy URL for the good's id followed by &lwc= and the session
            // cookie.
            Assert.StartsWith(AppServer.U("buy", "gid", Phone.Store.Goods[0].Id) + "&lwc=", shop);
            // The cookie after "&lwc=" (5 characters) must resolve to the same store user.
            Assert.Same(u, Phone.Store.UserByCookie(shop.Substring(shop.IndexOf("&lwc=") + 5)));
            phone.Run("submit webBrowser");

            // The VIP-only features keep their gates.
            phone.Run("back", "back", "item browseList 8", "answer cancel");
            Assert.Contains("此功能为付费会员功能", Phone.Output.ToString());
            phone.Run("pivot pivot 5", "item etcList 1");
            // The download queue entry (more tab, entry 1) answers with the LoginUser message
            // naming VIP.
            Assert.Equal(string.Format(AppResource.LoginUser, AppResource.VIP), Phone.LastMessage());
        }

        [Fact]
        public void A_VIP_sees_the_expiry_date_and_the_download_goes_through_the_queue_into_pictures()
        {
            var u = NewUser(vip: true);
            var phone = SignedIn(u);
            phone.Run("pivot pivot 3", "item browseList 4");
            Assert.Contains("2030-01-31", Text(phone, "txtVipTips"));
            phone.Run("back", "pivot pivot 0", "item lbRecommend 6");
            var pic = Pic();
            int downloads = pic.Downloads;
            // The saved picture is named after the item number. Deleting any earlier copy keeps
            // the wait below from passing on an old file.
            var file = Path.Combine(Microsoft.Xna.Framework.Media.MediaLibrary.Folder, Item().number + ".jpg");
            if (File.Exists(file)) File.Delete(file);
            phone.Run("appbar Download");
            // Waits until the file exists, the queue is empty and the store has counted exactly
            // one more download.
            Phone.Until(() => File.Exists(file) && App.Current.backs.Count == 0 && pic.Downloads == downloads + 1);
            // The saved bytes must equal the original image served by the stub.
            Assert.Equal(new System.Net.Http.HttpClient().GetByteArrayAsync(Item().image.original).Result, File.ReadAllBytes(file));
        }

        [Fact]
        public void A_stalled_queue_pauses_resumes_from_where_it_stopped_and_a_queued_item_can_be_deleted()
        {
            var phone = SignedIn(NewUser(vip: true));
            phone.Run("item lbRecommend 7");
            var item = Item();
            var full = new System.Net.Http.HttpClient().GetByteArrayAsync(item.image.original).Result;
            var file = Path.Combine(Microsoft.Xna.Framework.Media.MediaLibrary.Folder, item.number + ".jpg");
            if (File.Exists(file)) File.Delete(file);
            // What an earlier, interrupted transfer of this picture left behind.
            Iso.CreateDirectory("BackDowload");
            // A half-length copy in the queue's folder stands for an interrupted transfer of this
            // picture.
            using (var f = Iso.CreateFile("BackDowload/" + item.number + ".jpg")) f.Write(full, 0, full.Length / 2);
            // Whatever happens, finally sets Phone.Online back to true.
            Phone.Stall();
            try
            {
                // Queues the current picture, flicks to the next and queues it, then opens the
                // queue: two entries.
                phone.Run("appbar Download", "flick slideView -500 0", "appbar Download", "back", "pivot pivot 5", "item etcList 1");
                Assert.Equal(2, Texts(phone, "radBack").Length);
                // Taps the first entry and deletes the second through its menu; only the first
                // stays.
                phone.Run("item radBack 0", "item radBack 1 删除");
                Assert.Equal(new[] { item.number + ".jpg" }, Texts(phone, "radBack"));
                phone.Run("appbar Pause all");
                Phone.Until(() => App.Current.backs[0].isPause);
            }
            finally { Phone.Online = true; }
            // Continuing must produce the full bytes, so the transfer resumes from the half
            // already on disk.
            phone.Run("item radBack 0 继续");
            Phone.Until(() => File.Exists(file) && App.Current.backs.Count == 0);
            Assert.Equal(full, File.ReadAllBytes(file));
        }

        [Fact]
        public void Settings_switch_the_language_and_reload_set_the_tile_period_and_show_the_agents_log()
        {
            var phone = Phone.Start();
            // Picking language 1 reloads the app with a guid in the URL and an empty back stack.
            phone.Run("appbar Settings", "item LangPicker 1");
            Assert.Contains("guid=", phone.Frame.CurrentSource.ToString());
            Assert.False(phone.Frame.CanGoBack);
            Assert.Equal("zh-CN", AppResource.Culture.Name);
            // The app bar still reads "Home", since one resource file serves both languages.
            Assert.Equal("Home", ((ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).Text);   // the one resource file

            // Period 5 registers no agent task; period 2 registers it and the picker keeps that
            // index.
            phone.Run("item anPick 5", "agent");
            Assert.Null(ScheduledActionService.Find("WP7AutoWallpaper"));
            Assert.Contains("agent: no scheduled task registered", Phone.Output.ToString());
            phone.Run("item anPick 2", "back", "appbar Settings");
            Assert.NotNull(ScheduledActionService.Find("WP7AutoWallpaper"));
            Assert.Equal(2, ((Telerik.Windows.Controls.RadListPicker)phone.Find("anPick")).SelectedIndex);

            phone.Run("agent", "appbar View log");
            // Running the agent writes a start line to the log the settings page shows.
            Assert.Contains(Texts(phone, "lbLog"), l => l.EndsWith("> 开始后台任务。"));

            // Never: leaving Settings puts the primary tile back to its packaged image.
            ShellTile.ActiveTiles.First().Update(new StandardTileData { BackgroundImage = new Uri("isostore:/Shared/ShellContent/tile.jpg") });
            phone.Run("back", "item anPick 5", "back");
            Assert.Equal("Background.png", ((StandardTileData)ShellTile.ActiveTiles.First().Data).BackgroundImage.ToString());
        }

        [Fact]
        public void The_more_tab_clears_the_image_cache_and_About_shows_the_version_and_memory()
        {
            var phone = Phone.Start();
            Iso.CreateDirectory("ImageCache");
            Iso.CreateFile("ImageCache/a").Dispose();
            Iso.CreateFile("ImageCache/b").Dispose();
            // More tab entry 2, confirmed, empties ImageCache in the background.
            phone.Run("pivot pivot 5", "item etcList 2", "answer ok");
            Phone.Until(() => Iso.GetFileNames("ImageCache/*").Length == 0);
            phone.Run("item etcList 3");
            Assert.Equal("3.6.3", Text(phone, "version"));
            // Four memory figures in MB, separated by slashes.
            Assert.Matches(@"^Memory: \d+MB/\d+MB/\d+MB/\d+MB$", Text(phone, "txtMem"));
        }

        /// <summary>
        /// Reads the whole agent log; the file must already exist.
        /// </summary>
        static string Log() { using (var r = new StreamReader(Iso.OpenFile("log.txt", FileMode.Open))) return r.ReadToEnd(); }

        [Fact]
        public void The_agent_refreshes_the_primary_and_pinned_tiles_from_the_server_with_a_signed_POST_and_saves_the_welcome_images()
        {
            // Removes pinned tiles first so the Single lookup below finds just the new one.
            foreach (var t in ShellTile.ActiveTiles.Skip(1)) t.Delete();
            var phone = Phone.Start();
            phone.Run("pivot pivot 1", "item categoryList 0", "appbar Subscribe");
            var tile = ShellTile.ActiveTiles.Single(t => t.NavigationUri.ToString() == "/pages/List.xaml?ctid=1");
            // A wallpaper dated today in category 1, added under the store's lock and removed in
            // finally.
            var w = new Wallpaper { Id = 9001, Category = 1, Name = "新壁纸", Date = Store.Today };
            lock (Phone.Store.Sync) Phone.Store.Wallpapers.Add(w);
            try
            {
                SettingHelper.AddOrUpdateValue("LevelTime", DateTime.MinValue);   // the pinned tiles' 45 minutes have passed
                phone.Run("agent");
                // The pinned tile's back shows the new wallpaper's name, and three welcome images
                // are saved.
                Phone.Until(() => ((StandardTileData)tile.Data).BackContent == "新壁纸" && Iso.GetFileNames("welcome/*").Length == 3);
                Phone.Until(() => Phone.Output.ToString().Contains("agent: complete"));
                // The agent must report completion exactly once.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(Phone.Output.ToString(), "agent: complete"));
                Assert.Equal("新壁纸", ((StandardTileData)ShellTile.ActiveTiles.First().Data).BackContent);
                Assert.Contains("二级磁贴更新成功", Log());
            }
            finally { lock (Phone.Store.Sync) Phone.Store.Wallpapers.Remove(w); }

            string post;
            // Logged POSTs list form fields as "| name=value" segments. The last is sig:
            // lower-case hex MD5 of the UTF-8 body followed by a salt string.
            lock (StubServer.Requests) post = StubServer.Requests.Last(r => r.Contains("| ctid=[\"1\"]"));
            var sig = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes("ctid=[\"1\"]YOUR_SIGNATURE_SALT"))).ToLowerInvariant();
            Assert.EndsWith("| sig=" + sig, post);
        }

        [Fact]
        public void Over_2G_the_agent_refreshes_the_tile_only_once_the_2G_switch_allows_it()
        {
            var phone = Phone.Start();
            // Reports a cellular EDGE connection until finally restores Wi-Fi.
            NetworkInterfaceInfo.Type = NetworkInterfaceType.MobileBroadbandGsm;
            NetworkInterfaceInfo.SubType = NetworkInterfaceSubType.Cellular_EDGE;
            try
            {
                phone.Run("agent");
                Assert.Contains("网络环境不允许磁贴更新", Log());
                // Refused over 2G, the agent leaves LastTime at MinValue.
                Assert.Equal(DateTime.MinValue, SettingHelper.GetValueOrDefault("LastTime", DateTime.MinValue));
                // Turning on the 2G switch lets the next agent run update the tile and set
                // LastTime.
                phone.Run("appbar Settings", "tap g2Switch", "agent");
                Phone.Until(() => SettingHelper.GetValueOrDefault("LastTime", DateTime.MinValue) > DateTime.MinValue);
            }
            finally
            {
                NetworkInterfaceInfo.Type = NetworkInterfaceType.Wireless80211;
                NetworkInterfaceInfo.SubType = NetworkInterfaceSubType.WiFi;
            }
        }

        [Fact]
        public void MainPage_offers_the_update_only_when_the_servers_version_code_is_above_39()
        {
            Phone.Start();
            // At the seeded version code 39 there is no prompt. Raising it to 40 opens the browser
            // task and the NewVesion box, and finally puts it back to 39.
            Assert.DoesNotContain(AppResource.NewVesion, Phone.Output.ToString());
            Phone.Store.Settings.VersionCode = 40;
            try
            {
                Phone.Start();
                Phone.Until(() => Phone.Output.ToString().Contains("task: web browser http://www.wallpaper.example/wp.html"));
                Assert.Contains("messagebox: " + AppResource.NewVesion + ": ", Phone.Output.ToString());
            }
            finally { Phone.Store.Settings.VersionCode = 39; }
        }
    }
}
