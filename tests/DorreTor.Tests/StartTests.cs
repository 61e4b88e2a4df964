/*
 * Starts and restarts the app against the shared server and judges the start by what the server
 * saw. Requests counts logged requests containing a text, and Counted reads ThirdParty's hit
 * counters. The tests cover the home feed on MainPage, reuse of the cached init on a second start,
 * and Welcome's retry with the server down. They also cover the campaign over two separate
 * processes on one storage folder, and state kept across tombstoning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DorreTor.api;
using DorreTor.module;
using DorreTor.Stubs.Server;
using Microsoft.Phone.Controls;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>The start: Welcome to MainPage against the server, the campaign, tombstoning.</summary>
    public class StartTests
    {
        static int Requests(string what)
        {
            // Locked because requests are logged while the server runs.
            lock (StubServer.Requests) return StubServer.Requests.Count(r => r.Contains(what));
        }

        static int Counted(string what)
        {
            lock (ThirdParty.Counts) return ThirdParty.Counts.GetValueOrDefault(what);
        }

        [Fact]
        public void Start_opens_MainPage_with_the_servers_home_feed_and_banners()
        {
            var phone = Phone.Start();
            Assert.IsType<MainPage>(phone.Page);
            // Fetches the home feed itself through the proxy Phone set, and compares numbers in
            // order.
            var home = JsonTryParse.Parse<ApiList>(new System.Net.Http.HttpClient().GetStringAsync(App.Current.ApiRoot.home).Result);
            var shown = ((ItemsControl)phone.Find("lbRecommend")).CurrentItems().Cast<ApiItem>().Select(i => i.number);
            Assert.Equal(home.data.Select(i => i.number), shown);
            Assert.Equal(home.slider.Count, ((ItemsControl)phone.Find("slideView")).CurrentItems().Count);
            phone.Quit();
        }

        [Fact]
        public void A_second_start_within_expires_reuses_the_cached_init()
        {
            Phone.Start().Quit();
            // Counted after the first start, so only the second start's requests show.
            int init = Requests("a=initparam"), index = Requests("a=index");
            Phone.Launch().Quit();
            Assert.Equal(init, Requests("a=initparam"));
            // The second start sends no initparam but still fetches the index.
            Assert.Equal(index + 1, Requests("a=index"));
        }

        [Fact]
        public void With_the_server_down_Welcome_offers_retry_and_retry_works_once_it_is_back()
        {
            Phone.Reset();
            Phone.Online = false;
            // Launch, not Start: Start calls Reset, which sets Online back to true.
            var phone = Phone.Launch();
            Assert.IsType<Welcome>(phone.Page);
            // Exactly one message box is open, offering retry.
            Assert.Single(CustomMessageBox.Open);
            Phone.Online = true;
            // Ok retries now that the proxy points at the server again.
            phone.Run("answer ok");
            Assert.IsType<MainPage>(phone.Page);
            phone.Quit();
        }

        [Fact]
        public void The_campaign_is_shown_and_counted_and_a_tap_opens_its_link()
        {
            // The first start fetches the campaign and its image; the next one shows it.
            var storage = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "campaign-" + System.Guid.NewGuid().ToString("N"));
            // Each RunProcess is a new process; the wait gives the first start time to store the
            // campaign.
            Phone.RunProcess(storage, "wait 1000");
            int views = Counted("adserver view 1"), clicks = Counted("adserver click 1");
            // The second run on the same storage shows the campaign; tapping it counts a view and
            // a click.
            var output = Phone.RunProcess(storage, "tap image");
            Assert.Equal(views + 1, Counted("adserver view 1"));
            Assert.Equal(clicks + 1, Counted("adserver click 1"));
            Assert.Contains("page: /pages/Helper.xaml", output);
        }

        [Fact]
        public void After_tombstoning_activate_restores_the_apps_state_and_back_goes_down_the_pages_it_had()
        {
            var phone = Phone.Start();
            var home = App.Current.ApiRoot.home;
            var device = App.Current.ApiInit.device_id;
            // Main, then List, then Detail, then deactivate and activate.
            phone.Run("pivot pivot 1", "item categoryList 0", "item lbHost 0", "deactivate", "activate");
            Assert.Equal(home, App.Current.ApiRoot.home);
            Assert.Equal(device, App.Current.ApiInit.device_id);
            Assert.NotNull(App.Current.ApiStart);
            Assert.NotNull(App.Current.SourceIds);
            Assert.IsType<DetailPage>(phone.Page);
            phone.Run("back");
            // Back walks down the same pages after activation.
            Assert.IsType<List>(phone.Page);
            phone.Run("back");
            Assert.IsType<MainPage>(phone.Page);
            phone.Quit();
        }
    }
}
