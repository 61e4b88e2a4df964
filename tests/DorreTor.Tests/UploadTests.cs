/*
 * Uploads photos through the signed-in app and checks what the shared Store received. Account
 * supplies new users, sign-in, generated photos of a given size and the last popup, and Only waits
 * until an album holds a picture and returns its only one. It checks crop-frame geometry in the
 * 480-wide view, tags taken from the album name and typed text, and the MD5-plus-SHA1 file uid
 * with a repeat refused. It also checks review states, and private albums gated by VIP.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DorreTor.Stubs.Server;
using Xunit;

namespace DorreTor.Tests
{
    using User = DorreTor.Stubs.Server.User;

    /// <summary>Uploads into albums, and the VIP's private albums.</summary>
    public class UploadTests
    {
        static Wallpaper Only(Album a)
        {
            // Waits because the upload finishes after the command returns; Single fails if two
            // arrived.
            Phone.Until(() => Phone.Store.InAlbum(a.Id).Any());
            return Phone.Store.InAlbum(a.Id).Single();
        }

        [Fact]
        public void An_upload_is_cropped_tagged_listed_with_its_status_shown_and_deleted()
        {
            var u = Account.NewUser();
            var phone = Account.SignedIn(u);
            // Entry 7 opens uploads; pivot 1 holds the albums, and a new one is named.
            phone.Run("item browseList 7", "pivot pivot 1", "appbar 新建专辑", "text PhoneTextBox 风景", "answer ok");
            var album = Phone.Store.Albums.Single(a => a.User == u.Id);
            // 600 x 900 is not 480:800, so the crop page opens.
            phone.Run("pivot pivot 0", "item cateList 0 上传", "choose " + Account.Photo(600, 900, 1));
            Assert.IsType<CropImage>(phone.Page);
            phone.Run("appbar 裁剪", "text PhoneTextBox 山水", "appbar 上传");
            var pic = Only(album);
            // The album name comes first, then the typed tag.
            Assert.Equal(new[] { "风景", "山水" }, pic.Tags.Select(t => Phone.Store.TagById(t).Name));
            // Stored at 480 x 800 with status 0, listed below as in review.
            Assert.Equal((480, 800, 0), (pic.Width, pic.Height, pic.Status));

            phone.Run("pivot pivot 1", "item radSpecial 0");
            Assert.Equal(new[] { "审核中" }, Account.Items<ImgState.ISte>(phone, "radList").Select(s => s.state));
            phone.Run("appbar 删除专辑");
            // An album that still holds pictures cannot be deleted.
            Assert.Equal("该专辑下有图片，不能删除！", Account.LastPopup());
            phone.Run("item radList 0");
            Assert.Equal(pic.Id, Account.Items<ImgState.ISte>(phone, "sliderView").Single().group_id);
            Phone.Online = false;
            // Downloading offline must not print an error; finally restores the server.
            try { phone.Run("appbar 下载", "wait 500"); }
            finally { Phone.Online = true; }
            Assert.DoesNotContain("error:", Phone.Output.ToString());
            phone.Run("back", "appbar 选择", "item radList 0", "appbar 删除");
            // Waits until the Store no longer has the picture.
            Phone.Until(() => Phone.Store.Pic(pic.Id) == null);
            Assert.Empty(Account.Items<ImgState.ISte>(phone, "radList"));
            // Deleting its last picture leaves the album itself in place.
            Assert.Contains(album, Phone.Store.Albums);
            // An empty album's first button is the add-picture one.
            Assert.Equal("添加图片", ((Microsoft.Phone.Shell.ApplicationBarIconButton)phone.Page.ApplicationBar.Buttons[0]).Text);
            phone.Run("appbar 选择", "back", "back");
            Assert.IsType<UploadImg>(phone.Page);
            phone.Quit();
        }

        [Fact]
        public void The_crop_frame_moves_within_the_picture_and_crops_its_real_pixels()
        {
            var u = Account.NewUser();
            var album = Phone.Store.CreateAlbum(u, "裁剪", false);
            var phone = Account.SignedIn(u);
            phone.Run("item browseList 7", "item cateList 0 上传", "choose " + Account.Photo(600, 900, 2));
            var left = (Rectangle)phone.Find("LeftBack");
            var right = (Rectangle)phone.Find("RightBack");
            // 600x900 shows as 480x720; the 480:800 frame is 432x720 at the left.
            Assert.Equal((0.0, 48.0), (left.Width, right.Width));
            phone.Run("drag CroppedImage 100 100 100 0");
            // A 100 px drag stops after 48, at the right edge.
            Assert.Equal((48.0, 0.0), (left.Width, right.Width));
            phone.Run("appbar 裁剪", "text PhoneTextBox 山水", "appbar 上传");
            var sent = new WriteableBitmap(1, 1);
            sent.SetSource(new MemoryStream(Only(album).Data));
            Assert.Equal((480, 800), (sent.PixelWidth, sent.PixelHeight));
            // The 540x900 crop stretched: its first column is the photo's column 60, whose red is
            // 60 * 255 / 600, and its last the photo's last.
            Assert.InRange(sent.Pixels[400 * 480] >> 16 & 0xFF, 25 - 6, 25 + 6);
            // The last column matches the photo's last, red near 255.
            Assert.InRange(sent.Pixels[400 * 480 + 479] >> 16 & 0xFF, 254 - 6, 255);
            phone.Quit();
        }

        [Fact]
        public void A_corner_handle_resizes_the_frame_and_a_square_photo_gets_a_frame_inside_it()
        {
            var u = Account.NewUser();
            Phone.Store.CreateAlbum(u, "方图", false);
            var phone = Account.SignedIn(u);
            phone.Run("item browseList 7", "item cateList 0 上传", "choose " + Account.Photo(600, 900, 4));
            var right = (Rectangle)phone.Find("RightBack");
            // The bottom-right handle of the 432x720 frame sits at 408,696.
            phone.Run("drag CroppedImage 415 700 48 0");
            // Dragging the handle 48 right widens the frame to the right edge, closing the right
            // gap.
            Assert.Equal(0.0, right.Width);
            phone.Run("back", "item cateList 0 上传", "choose " + Account.Photo(900, 900, 5));
            // 900x900 shows as 480x480; the 480:800 frame is 288x480 at the left.
            Assert.Equal((0.0, 192.0), (((Rectangle)phone.Find("LeftBack")).Width, ((Rectangle)phone.Find("RightBack")).Width));
            phone.Quit();
        }

        [Fact]
        public void The_file_uid_is_MD5_and_SHA1_of_the_JPEG_sent_and_the_same_picture_again_is_refused()
        {
            var u = Account.NewUser();
            var album = Phone.Store.CreateAlbum(u, "相册", false);
            var photo = Account.Photo(480, 800, 3);
            var phone = Account.SignedIn(u);
            phone.Run("item browseList 7", "item cateList 0 上传", "choose " + photo);
            // 480 x 800 already has the frame's shape, so no crop page opens.
            Assert.IsType<DetialUpload>(phone.Page);
            phone.Run("appbar 上传");
            var pic = Only(album);
            // Upper-case hex of MD5 followed by SHA1, both of the stored bytes.
            Assert.Equal(Convert.ToHexString(MD5.HashData(pic.Data)) + Convert.ToHexString(SHA1.HashData(pic.Data)), pic.FileUid);

            phone.Run("item cateList 0 上传", "choose " + photo, "appbar 上传");
            // The same photo again is refused and the album keeps one picture.
            Assert.Equal("这张图片已经上传过了", Account.LastPopup());
            Assert.IsType<DetialUpload>(phone.Page);
            Assert.Single(Phone.Store.InAlbum(album.Id));
            phone.Quit();
        }

        [Fact]
        public void An_albums_uploads_show_their_review_status()
        {
            var phone = Account.SignedIn(Phone.Store.UserByName("carol"), "carol123");
            phone.Run("item browseList 7", "pivot pivot 1");
            // Finds the album by name in radSpecial.
            phone.Run("item radSpecial " + Array.FindIndex(Account.Items<api.ApiUploadCate.Items>(phone, "radSpecial"), a => a.name == "旅行"));
            // Newest first: 30 rejected, 29 in review, 28 approved.
            Assert.Equal(new[] { "未通过", "审核中", "已通过" }, Account.Items<ImgState.ISte>(phone, "radList").Select(s => s.state));
            phone.Quit();
        }

        [Fact]
        public void Private_albums_are_gated_without_VIP_and_with_VIP_take_uploads_list_and_delete_them()
        {
            var u = Account.NewUser();
            var album = Phone.Store.CreateAlbum(u, "公开", false);
            var pic = Phone.Store.Upload(u, album, File.ReadAllBytes(Account.Photo(480, 800, 4)), new string[0], "");
            // The baseline of private-album requests, which the gated taps must not raise.
            int cloud = Account.Requests("cloud=1") + Account.Requests("a=vip_cloud");
            // finally turns the campaign back on for other tests.
            ThirdParty.Campaign = false;
            try
            {
                var phone = Account.SignedIn(u);
                // Without VIP, entry 8 gates; cancelling stays on MainPage.
                phone.Run("item browseList 8", "answer cancel");
                Assert.IsType<MainPage>(phone.Page);
                // Making a picture private is gated as well, leaving the page open.
                phone.Run("item browseList 7", "pivot pivot 1", "item radSpecial 0", "item radList 0", "appbar 设为私密", "answer cancel");
                Assert.IsType<SilderImg>(phone.Page);
                Assert.Equal(cloud, Account.Requests("cloud=1") + Account.Requests("a=vip_cloud"));
                Assert.False(pic.Cloud);
                phone.Quit();

                Phone.Store.SetVip(u.Id, true);
                // Launch keeps storage, so the user is still signed in, now with VIP.
                phone = Phone.Launch();
                phone.Run("pivot pivot 3", "item browseList 8");
                Assert.IsType<MyPrivacy>(phone.Page);
                phone.Run("appbar 新建专辑", "text PhoneTextBox 秘密", "answer ok");
                // An album made in MyPrivacy is stored as a Cloud album.
                var secret = Phone.Store.Albums.Single(a => a.User == u.Id && a.Cloud);
                phone.Run("item radSpecial 0 上传", "choose " + Account.Photo(480, 800, 5), "appbar 上传");
                var hidden = Only(secret);
                Assert.True(hidden.Cloud);
                phone.Run("back", "item radSpecial 0");
                // The private album lists exactly the picture just uploaded.
                Assert.Equal(new[] { hidden.Id }, Account.Items<ImgState.ISte>(phone, "radList").Select(s => s.group_id));
                phone.Run("appbar 选择", "item radList 0", "appbar 删除");
                Phone.Until(() => Phone.Store.Pic(hidden.Id) == null);
                phone.Quit();
            }
            finally { ThirdParty.Campaign = true; }
        }
    }
}
