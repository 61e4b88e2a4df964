/*
 * Drives the stub phone host through scripted commands ("pivot", "item", "scroll", "appbar",
 * "tile", "back") and checks what the browse pages show against the stub store's data and the stub
 * server's request log. Each test starts a phone, runs commands, reads controls by their XAML
 * names through Find, and quits. Expected lists are rebuilt from Phone.Store with the same
 * ordering the pages are meant to use, then compared item by item. Tests that change shared state,
 * such as pinned tiles or an article's Notice flag, undo it in a finally block so later tests see
 * the seeded store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DorreTor.api;
using DorreTor.ctrls;
using DorreTor.module;
using DorreTor.Stubs.Server;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;
using Host = DorreTor.Stubs.PhoneHost.Phone;

namespace DorreTor.Tests
{
    /// <summary>Home, categories, discovery, topics and image-text stories.</summary>
    public class BrowseTests
    {
        /// <summary>
        /// Casts the named control to ItemsControl and its current items to T, so a wrong control
        /// name or item type fails the test with a cast error rather than a silent mismatch.
        /// </summary>
        internal static List<T> Items<T>(Host phone, string list) => ((ItemsControl)phone.Find(list)).CurrentItems().Cast<T>().ToList();
        internal static string Text(Host phone, string name) => ((TextBlock)phone.Find(name)).Text;
        /// <summary>
        /// Counts logged server requests whose text contains the fragment; "a=home" counts every
        /// page of the home feed fetched so far.
        /// </summary>
        internal static int Requests(string what)
        {
            // Locks the same list object the stub server records into, so the count never reads it
            // while it is being changed.
            lock (StubServer.Requests) return StubServer.Requests.Count(r => r.Contains(what));
        }

        static List<string> Numbers(IEnumerable<Wallpaper> ws) => ws.Select(w => w.Number).ToList();
        internal static List<string> Shown(Host phone, string list) => Items<ApiItem>(phone, list).Select(i => i.number).ToList();
        /// <summary>
        /// Public wallpapers of one category, most downloaded first and ties broken by ascending
        /// id. This is the order expected on List's hot tab.
        /// </summary>
        static IEnumerable<Wallpaper> Hot(int category) => Phone.Store.Public.Where(w => w.Category == category).OrderByDescending(w => w.Downloads).ThenBy(w => w.Id);

        [Fact]
        public void The_home_feed_pages_on_until_link_next_is_empty_and_a_tap_opens_DetailPage_with_that_list()
        {
            var phone = Phone.Start();
            int all = Phone.Store.Public.Count();
            // The first load holds exactly one page.
            Assert.Equal(AppServer.PageSize, Items<ApiItem>(phone, "lbRecommend").Count);
            while (Items<ApiItem>(phone, "lbRecommend").Count < all) phone.Run("scroll lbRecommend");
            // Every item is loaded now, so a further scroll must not fetch: the feed stops once
            // the server's next link comes back empty.
            int asked = Requests("a=home");
            phone.Run("scroll lbRecommend");
            Assert.Equal(asked, Requests("a=home"));
            // Paging keeps the server's order, so the full list equals the store's newest-first
            // order.
            Assert.Equal(Numbers(Phone.Store.Newest), Shown(phone, "lbRecommend"));
            // Tapping entry 13 hands the whole feed to DetailPage and selects that same index
            // there.
            phone.Run("item lbRecommend 13");
            Assert.IsType<DetailPage>(phone.Page);
            Assert.Equal(all, Items<ApiItem>(phone, "slideView").Count);
            Assert.Equal(13, ((System.Windows.Controls.Primitives.Selector)phone.Find("slideView")).SelectedIndex);
            phone.Quit();
        }

        [Fact]
        public void A_banner_opens_its_topic_or_its_web_page_and_is_counted()
        {
            var phone = Phone.Start();
            var banners = Items<ApiSilder>(phone, "slideView");
            // FindIndex returns -1 when nothing matches, so the seeded store must hold at least
            // one "special" banner and one of another type.
            int topic = banners.FindIndex(b => b.type == "special"), web = banners.FindIndex(b => b.type != "special");
            int counted = Requests("a=stat&what=slider");
            phone.Run("item slideView " + topic);
            Assert.IsType<Special>(phone.Page);
            Assert.Equal(banners[topic].name, Text(phone, "title"));
            // Goes back to the home page before tapping the web banner.
            phone.Run("back", "item slideView " + web);
            Assert.IsType<Helper>(phone.Page);
            Assert.Equal(banners[web].url, ((WebBrowser)phone.Find("web1")).Source.ToString());
            // Each banner tap is counted with one stat request, whether it opens a topic or a web
            // page, so two taps add 2.
            Assert.Equal(counted + 2, Requests("a=stat&what=slider"));
            phone.Quit();
        }

        [Fact]
        public void A_category_opens_List_and_a_colour_or_a_sub_category_reloads_it_from_its_URL()
        {
            var phone = Phone.Start();
            // Pivot index 1 is the categories tab.
            phone.Run("pivot pivot 1");
            Assert.Equal(Phone.Store.Categories.Select(c => c.Name), Items<ApiHomeCate>(phone, "categoryList").Select(c => c.name));
            phone.Run("item categoryList 0");
            Assert.IsType<List>(phone.Page);
            // Category entry 0 maps to category id 1, so Hot(1) is what its List shows.
            var inCat = Hot(1);
            Assert.Equal(Numbers(inCat), Shown(phone, "lbHost"));
            // A colour (entry 0 is "all colours") filters the hot list and hides the newest tab.
            phone.Run("appbar Colors", "item colorList 1");
            Assert.Equal(Numbers(inCat.Where(w => w.Color == 1)), Shown(phone, "lbHost"));
            // With a colour chosen, List drops a tab (2 left). Choosing "all colours" restores 3.
            Assert.Equal(2, ((Pivot)phone.Find("panorama1")).Items.Count);
            phone.Run("appbar Colors", "item colorList 0");
            Assert.Equal(Numbers(inCat), Shown(phone, "lbHost"));
            Assert.Equal(3, ((Pivot)phone.Find("panorama1")).Items.Count);
            // Tab 2 holds the sub-categories. Tapping one reloads the hot list filtered to
            // wallpapers carrying its tid.
            phone.Run("pivot panorama1 2");
            var tag = Items<TagItem>(phone, "tagList")[0];
            phone.Run("item tagList 0");
            Assert.Equal(Numbers(inCat.Where(w => w.Tags.Contains(tag.tid))), Shown(phone, "lbHost"));
            phone.Quit();
        }

        [Fact]
        public void Subscribe_pins_the_category_and_starting_from_its_tile_opens_that_List()
        {
            var phone = Phone.Start();
            try
            {
                // Category entry 1 maps to ctid=2; its tile is added last to
                // ShellTile.ActiveTiles.
                phone.Run("pivot pivot 1", "item categoryList 1", "appbar Subscribe");
                var tiles = ShellTile.ActiveTiles.ToList();
                Assert.Equal("/pages/List.xaml?ctid=2", tiles.Last().NavigationUri.ToString());
                Assert.Equal("动漫", tiles.Last().Data.Title);
                // Pinned already: the phone says so.
                phone.Run("appbar Subscribe");
                // A second Subscribe only shows the TileExists message box; the tile count stays
                // the same.
                Assert.Contains("messagebox: " + lang.AppResource.TileExists, Phone.Output.ToString());
                Assert.Equal(tiles.Count, ShellTile.ActiveTiles.Count());
                // The tile id is the URL's tid; a URL without one pins nothing.
                Common.CreateTile(App.Current.ApiRoot.home, "home");
                Assert.Equal(tiles.Count, ShellTile.ActiveTiles.Count());
                // Index Count-1 is the tile pinned above; starting from it opens List for category
                // 2.
                phone.Run("tile " + (tiles.Count - 1));
                Assert.IsType<List>(phone.Page);
                Assert.Equal(Numbers(Hot(2)), Shown(phone, "lbHost"));
            }
            finally
            {
                // Skip(1) keeps the primary tile and removes every pinned one, even when an
                // assertion failed.
                foreach (var t in ShellTile.ActiveTiles.Skip(1)) t.Delete();
                phone.Quit();
            }
        }

        [Fact]
        public void Browsers_shows_every_discovery_module_from_the_store()
        {
            var phone = Phone.Start();
            // Discovery entry 0 opens the page whose first tab lists days.
            phone.Run("pivot pivot 1", "item lbBrowsers 0");
            var days = Items<TagItem>(phone, "everyList");
            phone.Run("item everyList 0");
            Assert.IsType<Search>(phone.Page);
            // A day opens Search with the newest wallpapers dated that day.
            Assert.Equal(Numbers(Phone.Store.Newest.Where(w => w.Date == days[0].name)), Shown(phone, "listBox"));
            phone.Run("back", "pivot pivot1 1");
            // Top list: most downloads first, ties by id, first page only.
            Assert.Equal(Numbers(Phone.Store.Public.OrderByDescending(w => w.Downloads).ThenBy(w => w.Id).Take(AppServer.PageSize)), Shown(phone, "topList"));
            phone.Run("pivot pivot1 2");
            // Topics are the specials with an empty Url, shown in reverse store order.
            var topics = Phone.Store.Specials.Where(x => x.Url == "").Select(x => x.Name).Reverse();
            Assert.Equal(topics, Items<SpecialApi.SpecialQ>(phone, "specialList").Select(q => q.name));
            phone.Run("item specialList 0");
            Assert.IsType<Special>(phone.Page);
            phone.Run("back", "pivot pivot1 3");
            Assert.Equal(Numbers(Phone.Store.Public.OrderByDescending(w => w.Loves).ThenBy(w => w.Id).Take(AppServer.PageSize)), Shown(phone, "loveList"));
            phone.Run("pivot pivot1 5");
            // The luck tab is random, so only membership is checked. Intersect removes duplicates,
            // so the count reaches PageSize only with PageSize distinct public numbers.
            Assert.Equal(AppServer.PageSize, Shown(phone, "luckList").Intersect(Numbers(Phone.Store.Public)).Count());
            phone.Quit();
        }

        [Fact]
        public void Guess_you_like_follows_the_tags_of_the_users_favourites_or_says_why_there_is_nothing()
        {
            // Signed out: the app asks to sign in; a user without favourites: the server's message.
            var newcomer = Phone.Store.Register("guess" + System.Guid.NewGuid().ToString("N").Substring(0, 8), "pw").user.Name;
            // Two cases: signed out, the app's own LoginUser text naming Guess; signed in without
            // favourites, the server's message.
            foreach (var (user, message) in new[] { ("", string.Format(lang.AppResource.LoginUser, lang.AppResource.Guess)), (newcomer, "多收藏几张壁纸，就能猜到你喜欢什么了") })
            {
                var phone = Phone.Start();
                if (user != "") phone.Run("appbar Log in", "submit webBrowser name=" + user + " password=pw");
                phone.Run("pivot pivot 1", "item lbBrowsers 4");
                var list = (Telerik.Windows.Controls.RadDataBoundListBox)phone.Find("lbGuess");
                Assert.Empty(list.CurrentItems());
                // An empty list shows its EmptyContentTemplate; LoadContent builds a new TextBlock
                // from it, whose Text holds the reason.
                Assert.Equal(message, ((TextBlock)list.EmptyContentTemplate.LoadContent()).Text);
                phone.Quit();
            }
            var p = Phone.Start();
            // alice has favourites in the seeded store, so her guesses are not empty.
            p.Run("appbar Log in", "submit webBrowser name=alice password=alice123", "pivot pivot 1", "item lbBrowsers 4");
            Assert.NotEmpty(Items<ApiItem>(p, "lbGuess"));
            p.Quit();
        }

        [Fact]
        public void Special_shows_the_topics_name_description_and_wallpapers()
        {
            var phone = Phone.Start();
            phone.Run("item lbAdvText 0");
            // The first non-slider special is the first entry of the image-text list on the home
            // page.
            var topic = Phone.Store.Specials.First(x => !x.Slider);
            Assert.IsType<Special>(phone.Page);
            Assert.Equal(topic.Name, Text(phone, "title"));
            Assert.Equal(topic.Description, Text(phone, "description"));
            // The shown items' group_id values must equal the topic's wallpaper ids in the same
            // order.
            Assert.Equal(topic.Wallpapers, Items<ApiItem>(phone, "lbSplaite").Select(i => i.group_id));
            phone.Quit();
        }

        [Fact]
        public void The_image_text_tile_opens_the_stories_in_the_slide_view()
        {
            var phone = Phone.Start();
            phone.Run("pivot pivot 1", "item lbBrowsers 6");
            Assert.IsType<DetailPage>(phone.Page);
            // Ordinal string comparison on Date picks the newest articles for the first page.
            var newest = Phone.Store.Articles.OrderByDescending(a => a.Date, System.StringComparer.Ordinal).Take(AppServer.PageSize);
            Assert.Equal(newest.Select(a => a.Text), Items<ApiItem>(phone, "slideView").Select(i => i.image_text.info_text));
            Assert.Equal(0, ((System.Windows.Controls.Primitives.Selector)phone.Find("slideView")).SelectedIndex);
            phone.Quit();
        }

        [Fact]
        public void A_notice_on_the_home_feed_is_shown_over_it_once()
        {
            // The first article is flagged as a notice for this test only; finally clears the
            // flag.
            var notice = Phone.Store.Articles[0];
            notice.Notice = true;
            try
            {
                var phone = Phone.Start();
                // The overlay is added as the last child of LayoutRoot, and while it is up the app
                // bar offers the Puzzle button.
                var overlay = Assert.IsType<ImageMain>(((Grid)phone.Find("LayoutRoot")).Children.Last());
                Assert.Equal(notice.Text, ((ImageMainData)overlay.DataContext).text);
                Assert.Contains(lang.AppResource.Puzzle, phone.Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(b => b.Text));
                // Back closes the overlay and restores the main menu with the login item.
                phone.Run("back");
                Assert.IsNotType<ImageMain>(((Grid)phone.Find("LayoutRoot")).Children.Last());
                Assert.Contains(lang.AppResource.MainEtcLogin, phone.Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text));
                phone.Quit();
                // A fresh launch after quitting does not show the same notice again.
                phone = Phone.Launch();
                Assert.IsNotType<ImageMain>(((Grid)phone.Find("LayoutRoot")).Children.Last());
                phone.Quit();
            }
            finally { notice.Notice = false; }
        }
    }
}
