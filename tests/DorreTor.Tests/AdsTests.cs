/*
 * Covers the app's ads from the outside: ElviRix banners run in a separate process per run and are
 * checked by parsing the visual-tree dumps printed by `show`. House ads on a tag's list and on a
 * wallpaper report each tap and open the store or the ad's page. Recommended apps send click
 * reports to the collector, and a report made while offline is kept on disk until the next one
 * gets through. Traffic is measured as the difference between a count of logged requests or
 * ThirdParty.Counts taken before an action and one taken after it. ThirdParty's settings are put
 * back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.Stubs.Server;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>Banner ads (ElviRix), house ads (clickto), recommended apps and their click reports.</summary>
    public class AdsTests
    {
        static int Requests(string what)
        {
            lock (StubServer.Requests) return StubServer.Requests.Count(r => r.Contains(what));
        }

        /// <summary>
        /// Gives 0 for a key that was never counted, so a count taken before any traffic is a valid
        /// baseline.
        /// </summary>
        static int Counted(string what)
        {
            lock (ThirdParty.Counts) return ThirdParty.Counts.GetValueOrDefault(what);
        }

        /// <summary>
        /// The banner's ads in each `show` of a phone run in its own process (the ElviRix SDK keeps
        /// its caches in statics): per show, the ad pages of the browsers that are not hidden.
        /// </summary>
        static List<string[]> Shown(string output) => output.Split("\npage /pages/").Skip(1).Select(block =>
            Regex.Matches(block, @"^  browser(?:_second)? WebBrowser ElviRixAdsCache/\S+/(\d+)\.html$", RegexOptions.Multiline)
                 .Select(m => m.Groups[1].Value).ToArray()).ToList();

        /// <summary>
        /// A new unique temp path per call, so each process run starts with storage of its own.
        /// </summary>
        static string Storage() => Path.Combine(Path.GetTempPath(), "ads-" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void The_banner_shows_a_cached_ad_rotates_on_the_units_interval_and_a_tap_opens_its_target()
        {
            // Long enough that the phone's settling after a command never waits for the rotation.
            ThirdParty.ElviRixInterval = 5;
            try
            {
                // Counts taken before the run, compared after it.
                int images = Requests("ad.example /content/1001.jpg"), clicks = Counted("elvirix click 1002") + Counted("elvirix click 1001");
                var output = Phone.RunProcess(Storage(), "pivot pivot 1", "wait 500", "show", "wait 4000", "show", "tap browser",
                    "wait 4500", "show", "tap browser", "appbar Search", "show", "back", "item lbAdvText 0", "show");
                var shown = Shown(output);
                // MainPage: 1001, then 1002 after the interval, then 1001 again; each tap opens what is shown.
                Assert.Equal(new[] { "1001", "1002", "1001" }, shown.Take(3).Select(s => s.Single()));
                // The second show's ad, 1002, clicks through to a store page and the third show's,
                // 1001, to a web page. The store task must therefore come first in the output, and
                // both must be found.
                int store = output.IndexOf("task: marketplace detail 8f3b2a10-0000-4000-8000-000000000002"), web = output.IndexOf("task: web browser https://ad.example/landing/1001.html");
                Assert.True(store > 0 && web > store, output);
                // SearchTag and Special show one too, from the content fetched once.
                Assert.Single(shown[3]);
                Assert.Single(shown[4]);
                // Three pages show banner 1001, yet its image is requested only once.
                Assert.Equal(images + 1, Requests("ad.example /content/1001.jpg"));
                // The application id is the placeholder: no show or click report goes out.
                Assert.Equal(clicks, Counted("elvirix click 1002") + Counted("elvirix click 1001"));
            }
            finally { ThirdParty.ElviRixInterval = 60; }
        }

        [Fact]
        public void The_ad_list_shows_only_banners_and_a_reply_with_a_bad_ad_shows_nothing()
        {
            try
            {
                ThirdParty.ElviRixExtraAd = "<Ad AdId=\"1003\" AdType=\"Interstitial\" Width=\"480\" Height=\"800\"><Content ContentType=\"Html\">https://ad.example/content/1003.html</Content>" +
                                            "<Click Method=\"WebPage\">https://ad.example/landing/1003.html</Click><Tag>full</Tag></Ad>";
                // The extra interstitial ad must be left out of the list without its content ever
                // being fetched.
                var shown = Shown(Phone.RunProcess(Storage(), "appbar Search", "wait 1000", "show"));
                Assert.Equal(new[] { "1001" }, shown.Single());
                Assert.Equal(0, Requests("/content/1003.html"));

                // A banner whose content is a relative URL spoils the whole reply: nothing is
                // shown and the close button stays hidden.
                ThirdParty.ElviRixExtraAd = "<Ad AdId=\"1004\" AdType=\"Banner\" Width=\"480\" Height=\"80\"><Content ContentType=\"Html\">content-1004.html</Content>" +
                                            "<Click Method=\"WebPage\">https://ad.example/landing/1004.html</Click><Tag>bad</Tag></Ad>";
                var output = Phone.RunProcess(Storage(), "appbar Search", "wait 1000", "show");
                Assert.Empty(Shown(output).Single());
                Assert.Contains("  BtnClose Button (hidden)", output);
            }
            finally { ThirdParty.ElviRixExtraAd = ""; }
        }

        [Fact]
        public void A_VIP_gets_no_banner_on_MainPage_SearchTag_or_Special()
        {
            // VIP for dave, with an end date; the finally block takes it away again.
            Phone.Store.SetVip("dave", true, "2099-12-31");
            try
            {
                var phone = Phone.Start();
                phone.Run("appbar " + AppResource.MainEtcLogin, "submit webBrowser name=dave password=dave123");
                phone.Quit();
                // Relaunched after signing in, so the first pages come up with the stored VIP
                // session already in place.
                phone = Phone.Launch();
                Func<int> banners = () => phone.Page.Descendants().OfType<ElviRix.Advertising.AdControl>().Count();
                phone.Run("pivot pivot 1");
                Assert.Equal(0, banners());
                phone.Run("appbar Search");
                Assert.IsType<SearchTag>(phone.Page);
                Assert.Equal(0, banners());
                phone.Run("back", "item lbAdvText 0");
                Assert.IsType<Special>(phone.Page);
                Assert.Equal(0, banners());
                phone.Quit();
            }
            finally { Phone.Store.SetVip("dave", false); }
        }

        [Fact]
        public void House_ads_of_a_tags_list_and_of_a_wallpaper_report_the_tap_and_open_the_store_or_their_page()
        {
            var phone = Phone.Start();
            phone.Run("appbar Search");
            // The tag is located by name, since its row index depends on the server's tag order.
            int night = ((ItemsControl)phone.Find("tagList")).CurrentItems().Select(t => ((api.TagItem)t).name).ToList().IndexOf("夜景");
            phone.Run("item tagList " + night, "tap AdHandle");
            Func<string[]> ads = () => ((ItemsControl)phone.Find("lb")).CurrentItems().Cast<AdData>().Select(a => a.Name).ToArray();
            Assert.Equal(new[] { "天气通", "拼图大师 介绍" }, ads());
            // Each house ad's tap is reported with its id and link kind; the counts before the
            // taps are baselines.
            int store = Requests("a=stat&what=clickto&id=1 | key=wp7_store"), page = Requests("a=stat&what=clickto&id=2 | key=url");
            phone.Run("item lb 0");
            Assert.Contains("task: marketplace detail 8f3b2a10-0000-4000-8000-000000000001", Phone.Output.ToString());
            Assert.Equal(store + 1, Requests("a=stat&what=clickto&id=1 | key=wp7_store"));

            // A wallpaper of the tag, in DetailPage, has the same two.
            phone.Run("item listBox 0", "tap AdHandle");
            Assert.IsType<DetailPage>(phone.Page);
            Assert.Equal(new[] { "天气通", "拼图大师 介绍" }, ads());
            phone.Run("item lb 1");
            Assert.Equal(page + 1, Requests("a=stat&what=clickto&id=2 | key=url"));
            Assert.IsType<Helper>(phone.Page);
            // The page ad opens the Helper page with the app page's address, not the store.
            Assert.Equal("http://api.selrovio.example/wp7_v3.php?a=app&id=2", ((Microsoft.Phone.Controls.WebBrowser)phone.Find("web1")).Source.OriginalString);
            phone.Quit();
        }

        [Fact]
        public void An_apps_page_link_sends_a_click_report_and_one_that_fails_goes_with_the_next_report()
        {
            var phone = Phone.Start();
            phone.Run("pivot pivot 4");
            // The apps tab lists the store's apps in the same order.
            Assert.Equal(Phone.Store.Apps.Select(a => a.Title), ((ItemsControl)phone.Find("appList")).CurrentItems().Cast<api.AppRecommend>().Select(a => a.title));
            phone.Run("item appList 1");
            Assert.IsType<Helper>(phone.Page);
            int sent = Counted("collector");
            // Taps the store link by its text inside the app's page in web1; each tap sends one
            // report to the collector.
            phone.Run("tap web1 到应用商店下载");
            Phone.Until(() => Counted("collector") == sent + 1);
            Assert.Contains(Phone.Store.Apps[1].PhoneAppId, StubServer.Requests.Last(r => r.StartsWith("POST collector.example")));

            // The collector out of reach: the report is kept, and sent after the next one goes through.
            Phone.Online = false;
            phone.Run("tap web1 到应用商店下载");
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            // While offline, the failed report is kept as a single appunion file under AppUnion.
            Phone.Until(() => iso.DirectoryExists("AppUnion") && iso.GetFileNames("AppUnion/appunion*").Length == 1);
            Phone.Online = true;
            phone.Run("tap web1 到应用商店下载");
            // Back online, the next tap sends the kept report as well as its own: sent + 1 + 2 =
            // sent + 3, and the file is gone.
            Phone.Until(() => Counted("collector") == sent + 3);
            Assert.Empty(iso.GetFileNames("AppUnion/appunion*"));
            phone.Quit();
        }
    }
}
