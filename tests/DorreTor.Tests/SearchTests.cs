/*
 * Searches through the app's pages against the shared Store and compares what they show with the
 * Store's own answers. The tag test first adds its tag to another page's worth of wallpapers and
 * removes it again in finally. The follow test signs dave in through the web form. The keyword,
 * number and image tests check results against Store.Search, Store.Public and Store.IrPictures.
 * Items and Requests come from BrowseTests through the static using. Image search writes a photo
 * of one strong colour and checks that what the server received is grey.
 */
using System.IO;
using System.Linq;
using System.Windows.Controls;
using DorreTor.api;
using DorreTor.Stubs.Server;
using StbImageSharp;
using Xunit;
using static DorreTor.Tests.BrowseTests;

namespace DorreTor.Tests
{
    /// <summary>Search by tag, keyword, number and image.</summary>
    public class SearchTests
    {
        [Fact]
        public void The_tag_cloud_opens_a_tags_wallpapers_paging_on()
        {
            // One tag with more than a page of wallpapers.
            var tag = Phone.Store.Tags.First(t => t.Name == "唯美");
            // PageSize public wallpapers without the tag; tagging them pushes the tag past one
            // page.
            var added = Phone.Store.Public.Where(w => !w.Tags.Contains(tag.Id)).Take(AppServer.PageSize).ToList();
            // The server reads these tag lists while running, so they change under Store.Sync.
            lock (Phone.Store.Sync) added.ForEach(w => w.Tags.Add(tag.Id));
            try
            {
                var phone = Phone.Start();
                phone.Run("appbar " + lang.AppResource.BarSearch);
                var cloud = Items<TagItem>(phone, "tagList");
                // With the extra wallpapers this tag leads the cloud, which "item tagList 0"
                // relies on.
                Assert.Equal(tag.Name, cloud[0].name);
                phone.Run("item tagList 0");
                Assert.IsType<Search>(phone.Page);
                // The first page holds exactly PageSize wallpapers.
                Assert.Equal(AppServer.PageSize, Items<ApiItem>(phone, "listBox").Count);
                phone.Run("scroll listBox");
                // After one scroll the whole tagged list shows newest first, with no repeat or gap
                // at the page edge.
                Assert.Equal(Phone.Store.Newest.Where(w => w.Tags.Contains(tag.Id)).Select(w => w.Number), Items<ApiItem>(phone, "listBox").Select(i => i.number));
                phone.Quit();
            }
            finally { lock (Phone.Store.Sync) added.ForEach(w => w.Tags.Remove(tag.Id)); }
        }

        [Fact]
        public void Following_a_tag_asks_to_sign_in_and_signed_in_follow_and_unfollow_change_it_on_the_server()
        {
            var phone = Phone.Start();
            phone.Run("appbar " + lang.AppResource.BarSearch, "item tagList 0", "appbar 关注标签");
            // Signed out, the follow button only shows a message.
            Assert.Equal("请先登录", Phone.LastMessage());
            phone.Quit();
            // dave's server record, read again after following to see FollowTags change.
            var dave = Phone.Store.UserByName("dave");
            phone = Phone.Start();
            // Signs in by submitting the web form, then opens search again.
            phone.Run("appbar Log in", "submit webBrowser name=dave password=dave123", "appbar " + lang.AppResource.BarSearch);
            var tag = Items<TagItem>(phone, "tagList")[0];
            phone.Run("item tagList 0", "appbar 关注标签");
            Assert.Equal("操作成功", Phone.LastMessage());
            // Following adds the tag's id to dave's FollowTags on the server.
            Assert.Contains(tag.tid, dave.FollowTags);
            phone.Run("appbar 取消关注");
            Assert.DoesNotContain(tag.tid, dave.FollowTags);
            // After unfollowing, the follow button is back in the app bar, exactly once.
            Assert.NotNull(((Microsoft.Phone.Controls.PhoneApplicationPage)phone.Page).ApplicationBar.Buttons.Cast<Microsoft.Phone.Shell.ApplicationBarIconButton>().Single(b => b.Text == "关注标签"));
            phone.Quit();
        }

        [Fact]
        public void A_keyword_shows_its_first_pictures_and_tags_then_all_results_in_KeyImage()
        {
            var phone = Phone.Start();
            phone.Run("appbar " + lang.AppResource.BarSearch, "text txKey 猫", "action txKey");
            var found = Phone.Store.Search("猫").Select(w => w.Number).ToList();
            // The head strip shows the Store's first three results in its order.
            Assert.Equal(found.Take(3), Items<ApiItem>(phone, "lbHeadImg").Select(i => i.number));
            // The tag list holds exactly these two tags, in this order.
            Assert.Equal(new[] { "猫", "熊猫" }, Items<TagItem>(phone, "tagList").Select(t => t.name));
            phone.Run("tap gridKeyImage");
            Assert.IsType<KeyImage>(phone.Page);
            // KeyImage lists every result, in the Store's order.
            Assert.Equal(found, Items<ApiItem>(phone, "listBox").Select(i => i.number));
            phone.Quit();
        }

        [Fact]
        public void An_empty_keyword_is_refused_and_a_keyword_without_matches_finds_nothing()
        {
            var phone = Phone.Start();
            // Counts tag_search requests before, so a blank keyword can be shown to send none.
            int asked = Requests("a=tag_search2");
            // The keyword is only a space.
            phone.Run("appbar " + lang.AppResource.BarSearch, "text txKey  ", "key txKey Enter");
            Assert.Contains("messagebox: " + lang.AppResource.EtcKeyEmpty, Phone.Output.ToString());
            // No search request was sent for it.
            Assert.Equal(asked, Requests("a=tag_search2"));
            phone.Run("text txKey qqqq", "key txKey Enter");
            // A keyword with no matches gives empty pictures and tags, not an error.
            Assert.Empty(Items<ApiItem>(phone, "lbHeadImg"));
            Assert.Empty(Items<TagItem>(phone, "tagList"));
            phone.Run("tap gridKeyImage");
            var list = (Telerik.Windows.Controls.RadDataBoundListBox)phone.Find("listBox");
            Assert.Empty(list.CurrentItems());
            // The empty list's template shows KeyNoPic with the keyword filled in.
            Assert.Equal(string.Format(lang.AppResource.KeyNoPic, "qqqq"), ((TextBlock)list.EmptyContentTemplate.LoadContent()).Text);
            phone.Quit();
        }

        [Fact]
        public void A_number_opens_its_wallpaper_in_DetailPage_and_an_unknown_one_is_not_found()
        {
            var phone = Phone.Start();
            // The last public wallpaper's number is known to exist.
            var w = Phone.Store.Public.Last();
            // 999999 matches no wallpaper, so SchNotFind pops up and no page opens.
            phone.Run("appbar " + lang.AppResource.BarSearch, "appbar " + lang.AppResource.BarIdSearch, "text txtKey 999999", "action txtKey");
            Assert.Equal(lang.AppResource.SchNotFind, Phone.LastMessage());
            phone.Run("appbar " + lang.AppResource.BarIdSearch, "text txtKey " + w.Number, "action txtKey");
            Assert.IsType<DetailPage>(phone.Page);
            // DetailPage's slide view holds only that wallpaper.
            Assert.Equal(w.Number, Items<ApiItem>(phone, "slideView").Single().number);
            phone.Quit();
        }

        [Fact]
        public void Search_by_image_is_for_VIP_and_sends_the_picked_photo_grey()
        {
            // Signed in without VIP: the gate, and nothing is sent.
            var phone = Phone.Start();
            // Pictures the server has received so far.
            int sent = Phone.Store.IrPictures.Count;
            // Pivot 5, entry 7 opens image search; the gate message is cancelled.
            phone.Run("appbar Log in", "submit webBrowser name=dave password=dave123", "pivot pivot 5", "item etcList 7", "answer cancel");
            Assert.Contains("messagebox: 以图识图: 您还不是VIP会员", Phone.Output.ToString());
            // The photo chooser never opens.
            Assert.DoesNotContain("task: photo chooser", Phone.Output.ToString());
            Assert.Equal(sent, Phone.Store.IrPictures.Count);
            phone.Quit();
            var file = Path.Combine(Path.GetTempPath(), "pick-" + System.Guid.NewGuid().ToString("N") + ".jpg");
            // 600 x 1000 pixels, all (200, 40, 90), far from grey.
            var rgb = new byte[600 * 1000 * 3];
            for (int i = 0; i < rgb.Length; i += 3) { rgb[i] = 200; rgb[i + 1] = 40; rgb[i + 2] = 90; }
            using (var f = File.Create(file)) new StbImageWriteSharp.ImageWriter().WriteJpg(rgb, 600, 1000, StbImageWriteSharp.ColorComponents.RedGreenBlue, f, 90);
            // dave gets VIP only for this part; finally takes it back so other tests see him
            // without it.
            Phone.Store.SetVip("dave", true);
            try
            {
                phone = Phone.Start();
                phone.Run("appbar Log in", "submit webBrowser name=dave password=dave123", "pivot pivot 5", "item etcList 7", "choose " + file);
                Assert.IsType<SearchUserImg>(phone.Page);
                // The results page holds a full page of wallpapers.
                Assert.Equal(AppServer.PageSize, Items<ApiItem>(phone, "irList").Count);
                Assert.Equal(sent + 1, Phone.Store.IrPictures.Count);
                var got = ImageResult.FromMemory(Phone.Store.IrPictures.Last(), ColorComponents.RedGreenBlue);
                // Every 997th pixel is checked; channels within 2 of each other pass as grey,
                // leaving room for JPEG rounding.
                for (int i = 0; i < got.Data.Length; i += 3 * 997)
                    Assert.True(System.Math.Abs(got.Data[i] - got.Data[i + 1]) <= 2 && System.Math.Abs(got.Data[i + 1] - got.Data[i + 2]) <= 2, "not grey");
                phone.Quit();
            }
            finally { Phone.Store.SetVip("dave", false); File.Delete(file); }
        }
    }
}
