/*
 * Drives the app's wallpaper detail page end to end through a scripted phone host against the
 * in-process stub server, then checks both the screen and the server's records. The helpers create
 * a user on the server store, sign in through the app's own login page, and read the shown item,
 * its server-side wallpaper and the text of named controls. Each test starts its own phone, but
 * the server store is shared and keeps users, counts and favourites across tests, so counts are
 * read before acting and compared as deltas. Server effects of a tap arrive asynchronously and are
 * awaited with Phone.Until.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DorreTor.api;
using DorreTor.Stubs.Server;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>The wallpaper view: swipe, preview, slideshow, download, favourite, info and tags, share.</summary>
    public class DetailTests
    {
        /// <summary>A new user of the server (a VIP only through the store, as a test may make one).</summary>
        internal static Stubs.Server.User NewUser(bool vip = false)
        {
            // A random ten-character hex suffix gives each call a distinct name on the shared
            // store; the password is always "pw", which SignedIn relies on.
            var u = Phone.Store.Register("t" + Guid.NewGuid().ToString("N").Substring(0, 10), "pw").user;
            if (vip) Phone.Store.SetVip(u.Id, true, "2030-01-31");
            return u;
        }

        /// <summary>A fresh start, signed in through the app's login page.</summary>
        internal static Stubs.PhoneHost.Phone SignedIn(Stubs.Server.User u)
        {
            var phone = Phone.Start();
            // The login form is submitted with this user's name and the fixed password, and the
            // assertion below confirms the app's stored token belongs to this user.
            phone.Run("appbar Log in", "submit webBrowser name=" + u.Name + " password=pw");
            Assert.Equal(u.Id, App.Current.oAuth.oAuth.user_id);
            return phone;
        }

        /// <summary>
        /// Reads the app-wide "item" slot, so it reflects whichever page last set it.
        /// </summary>
        internal static ApiItem Item() { return App.Current.Get<ApiItem>("item"); }
        /// <summary>
        /// Maps the shown item back to the server's wallpaper through group_id, so tests can check
        /// counts the server keeps.
        /// </summary>
        internal static Wallpaper Pic() { return Phone.Store.Pic(Item().group_id); }
        internal static string Text(Stubs.PhoneHost.Phone phone, string name) { return ((TextBlock)phone.Find(name)).Text; }
        internal static string[] Texts(Stubs.PhoneHost.Phone phone, string list)
        {
            // Each container becomes one string of all its TextBlock texts joined by spaces, e.g.
            // a row holding "a" and "b" yields "a b".
            return ((ItemsControl)phone.Find(list)).ItemContainers.Select(c => string.Join(" ", c.Descendants().OfType<TextBlock>().Select(t => t.Text))).ToArray();
        }

        [Fact]
        public void Swiping_to_the_end_loads_the_next_page_the_preview_shows_the_clock_and_the_slideshow_advances()
        {
            var phone = Phone.Start();
            phone.Run("item lbRecommend 10");
            var slide = (RadSlideView)phone.Find("slideView");
            Assert.Equal(10, slide.SelectedIndex);
            Assert.Equal(AppServer.PageSize, slide.CurrentItems().Count);
            // The flick must move the selection and make the slide view fetch another page,
            // doubling its item count.
            phone.Run("flick slideView -500 0");
            // Item() must follow the slide view's selection, not stay on the item first opened.
            Assert.Same(slide.SelectedItem, Item());
            Assert.Equal(2 * AppServer.PageSize, slide.CurrentItems().Count);

            phone.Run("appbar View");
            Assert.Equal(Visibility.Visible, ((Canvas)phone.Find("canvasE")).Visibility);
            // The preview's clock shows the weekday as DayOfWeek prints it.
            Assert.Equal(DateTime.Now.DayOfWeek.ToString(), Text(phone, "txtWeekE"));
            Assert.False(phone.Page.ApplicationBar.IsVisible);

            phone.Run("back", "appbar Slideshow");
            ((Slider)phone.Find("slid")).Value = 1;
            phone.Run("tap btnStart");
            // The items are captured after the start so their indices match what the slideshow
            // shows.
            var list = slide.CurrentItems().Cast<ApiItem>().ToList();
            // img1 showed item 11 and img2 item 12; the first tick loads item 13 into img1.
            Assert.Equal(list[13].image.big, ((BitmapImage)((Image)phone.Find("img1")).Source).UriSource.ToString());
            phone.Run("back");
            // Leaving the slideshow selects the picture last shown, item 12, not item 13, which
            // was only loaded into img1.
            Assert.Equal(list[12], slide.SelectedItem);
        }

        [Fact]
        public void A_slideshow_started_on_the_last_picture_and_stopped_at_once_returns_to_it()
        {
            var phone = Phone.Start();
            // Opens the item at index PageSize - 1, the last of the loaded page, so the
            // slideshow's first step would run past the end.
            phone.Run("pivot pivot 1", "item lbBrowsers 0", "pivot pivot1 5", "item luckList " + (AppServer.PageSize - 1));
            var slide = (RadSlideView)phone.Find("slideView");
            var last = slide.SelectedItem;
            phone.Run("appbar Slideshow");
            ((Slider)phone.Find("slid")).Value = 10;
            // Going back straight after starting must stop the slideshow without any "error:" line
            // in the app's output.
            phone.Run("tap btnStart", "back");
            Assert.DoesNotContain("error:", Phone.Output.ToString());
            Assert.Same(last, slide.SelectedItem);
        }

        [Fact]
        public void Downloading_without_VIP_saves_the_original_counts_it_and_asks_before_saving_it_again()
        {
            var phone = Phone.Start();
            phone.Run("item lbRecommend 1");
            var pic = Pic();
            int downloads = pic.Downloads;
            // The file is deleted first so a copy left by an earlier run cannot satisfy the check.
            var file = Path.Combine(Microsoft.Xna.Framework.Media.MediaLibrary.Folder, Item().number + ".jpg");
            if (File.Exists(file)) File.Delete(file);
            phone.Run("appbar Download");
            var saved = new BitmapImage();
            using (var f = File.OpenRead(file)) saved.SetSource(f);
            // The saved pixel size must equal the server's width and height, so a scaled-down copy
            // fails.
            Assert.Equal((pic.Width, pic.Height), (saved.PixelWidth, saved.PixelHeight));
            // The server's download count updates asynchronously, so it is awaited.
            Phone.Until(() => pic.Downloads == downloads + 1);

            phone.Run("appbar Download");
            Assert.IsType<ctrls.ShowHasImg>(Assert.Single(CustomMessageBox.Open).Content);
            // The wait gives a late download report time to land before the count is checked
            // again.
            phone.Run("answer cancel", "wait 300");
            Assert.Equal(downloads + 1, pic.Downloads);
        }

        [Fact]
        public void Favouring_signed_out_asks_to_sign_in_and_signed_in_changes_the_count_both_ways()
        {
            var u = NewUser();
            var phone = Phone.Start();
            // Signed out, Favorite shows a login button instead of favouring.
            phone.Run("item lbRecommend 2", "appbar Favorite");
            Assert.Equal("Log in", ((Button)phone.Find("btnLogin")).Content);
            phone.Run("tap btnLogin", "submit webBrowser name=" + u.Name + " password=pw");
            // After signing in, the app must return to the detail page.
            Assert.IsType<DetailPage>(phone.Page);
            var pic = Pic();
            int loves = pic.Loves;
            phone.Run("appbar Favorite");
            // Both the love count and the user's favourites must change before the test goes on.
            Phone.Until(() => pic.Loves == loves + 1 && u.Favorites.Contains(pic.Id));
            phone.Run("appbar Cancel");
            Phone.Until(() => pic.Loves == loves && !u.Favorites.Contains(pic.Id));
            // Cancelling also clears the item's local love status.
            Assert.False(Item().user.love.status);
        }

        [Fact]
        public void The_home_notice_bars_favourite_button_also_works_once_it_reads_Cancel()
        {
            var u = NewUser();
            // Quitting leaves the sign-in in storage, which Launch below reuses since it skips
            // Reset.
            SignedIn(u).Quit();
            var notice = Phone.Store.Articles[0];
            // Changes the shared store; the finally below clears the notice flag so later tests
            // see the first article as before.
            u.Favorites.Add(notice.Wallpaper);
            notice.Notice = true;
            try
            {
                var phone = Phone.Launch();
                // Waits until the notice image is topmost in the layout root and the app bar has
                // four buttons.
                Phone.Until(() => ((Grid)phone.Find("LayoutRoot")).Children.Last() is ctrls.ImageMain && phone.Page.ApplicationBar.Buttons.Count == 4);
                phone.Run("appbar Favorite");
                // The first tap removes the existing favourite; the second, under the changed
                // label, must add it back.
                Phone.Until(() => !u.Favorites.Contains(notice.Wallpaper));
                phone.Run("appbar Cancel");
                Phone.Until(() => u.Favorites.Contains(notice.Wallpaper));
                phone.Quit();
            }
            finally { notice.Notice = false; }
        }

        [Fact]
        public void A_favourite_the_server_refuses_with_state_0_shows_its_reason_and_changes_nothing()
        {
            var u = NewUser();
            var phone = SignedIn(u);
            phone.Run("item lbRecommend 3");
            u.Favorites.Add(Pic().Id);   // favoured meanwhile on another phone
            phone.Run("appbar Favorite");
            // The app shows the server's reason text exactly as sent.
            Assert.Equal("已经收藏过了", Phone.LastMessage());
            Assert.False(Item().user.love.status);
            // The button keeps reading Favorite, as nothing changed.
            Assert.Contains(phone.Page.ApplicationBar.Buttons.Cast<Microsoft.Phone.Shell.ApplicationBarIconButton>(), b => b.Text == "Favorite");
        }

        [Fact]
        public void Info_lists_number_counts_and_tags_a_tag_opens_Search_and_a_new_tag_is_added_but_not_an_empty_one()
        {
            var phone = SignedIn(NewUser());
            phone.Run("item lbRecommend 4", "appbar More");
            var item = Item();
            var pic = Pic();
            Assert.Equal("No. " + item.number, Text(phone, "txtNumber"));
            Assert.Contains("Favorite:" + item.counts.loved, Texts(phone, "loves"));
            // The detail tags are the wallpaper's tag names in the server's order.
            Assert.Equal(pic.Tags.Select(t => Phone.Store.TagById(t).Name), Texts(phone, "lbTagsDetial"));
            phone.Run("pivot pivot 1", "pivot pivot 0", "pivot pivot 1");
            // Switching pivot away and back must not list any tag twice.
            Assert.Equal(Texts(phone, "lbTags").Distinct(), Texts(phone, "lbTags"));
            phone.Run("pivot pivot 0");

            // Text of only spaces counts as empty and is refused with a message.
            phone.Run("appbar Add tag", "text txtTag   ", "appbar Add tag");
                        Assert.Equal("标签不能为空", Phone.LastMessage());
            // TickCount modulo 100000 gives a tag name that is likely new, since the store
            // persists across tests.
            string word = "标签" + Environment.TickCount % 100000;
            phone.Run("text txtTag " + word, "appbar Add tag");
            Phone.Until(() => pic.Tags.Any(t => Phone.Store.TagById(t).Name == word));
            Assert.Contains(word, Texts(phone, "myTags"));

            // Reopening the info page reloads the tags, so the new one must appear in both lists.
            phone.Run("back", "back", "appbar More", "pivot pivot 1");
            Assert.Contains(word, Texts(phone, "lbTags"));
            Assert.Contains(word, Texts(phone, "myTags"));
            phone.Run("pivot pivot 0", "item lbTagsDetial 0");
            Assert.IsType<Search>(phone.Page);
        }

        static int Counted(string what)
        {
            // Counts is shared with whatever records third-party calls, so it is read under its
            // lock; a name never counted reads as 0.
            lock (ThirdParty.Counts) return ThirdParty.Counts.GetValueOrDefault(what);
        }

        [Fact]
        public void Sharing_lists_the_bound_accounts_posts_to_QQ_reports_the_share_and_SkyDrive_keeps_the_upload()
        {
            var u = NewUser();
            Phone.Store.Bind(u, "tencent");
            var phone = SignedIn(u);
            phone.Run("item lbRecommend 5", "appbar Share...");
            // Only the bound account is offered.
            Assert.Equal(new[] { "QQ空间" }, Texts(phone, "listBox"));
            var pic = Pic();
            int shares = pic.Shares, qq = Counted("qq share");
            phone.Run("item listBox 0");
            Assert.Equal("QQ空间", Text(phone, "txtTitle"));
            phone.Run("appbar Send");
            // Sending returns to the detail page; the server's share count is awaited.
            Phone.Until(() => phone.Page is DetailPage && pic.Shares == shares + 1);
            Assert.Equal(qq + 1, Counted("qq share"));

            phone.Run("appbar Upload to SkyDrive");
            var drive = Microsoft.Live.LiveConnectClient.Drive;
            // Drive is locked like Counts while the upload may still write it; both the folder and
            // the numbered file must exist.
            Phone.Until(() => { lock (drive) return drive.ContainsKey("DorreTor HD") && drive["DorreTor HD"].ContainsKey(Item().number + ".jpg"); });
        }

        [Fact]
        public void The_share_goes_to_the_service_of_the_chosen_accounts_source()
        {
            var u = NewUser();
            Phone.Store.Bind(u, "tencent");
            Phone.Store.Bind(u, "weibo");
            var phone = SignedIn(u);
            phone.Run("item lbRecommend 6", "appbar Share...");
            int qq = Counted("qq share"), weibo = Counted("weibo share");
            // Picks the second bound account; only the weibo count may rise.
            phone.Run("item listBox 1", "appbar Send");
            Phone.Until(() => phone.Page is DetailPage);
            Assert.Equal((qq, weibo + 1), (Counted("qq share"), Counted("weibo share")));
        }
    }
}
