/*
 * Signs in through the login page and opens FeedBack from the more tab. It then checks both what
 * the feedback and request-board pages list and what the stub store recorded. OpenFeedBack builds
 * the starting state for every test. Each test then drives a thread or the board with "text",
 * "appbar" and "item" commands. Store records changed only for a test are set back in finally. The
 * status values checked, 6 after closing and 8 after deleting, are those the pages write to the
 * records.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DorreTor.api;
using DorreTor.lang;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>Feedback (help, history, threads) and the request-a-picture board.</summary>
    public class FeedbackTests
    {
        /// <summary>A fresh start, signed in as the given user (through the login page), on FeedBack.</summary>
        static Stubs.PhoneHost.Phone OpenFeedBack(string user = null)
        {
            var phone = Phone.Start();
            // Passwords follow the seeded convention of name plus "123", as in alice/alice123.
            if (user != null) phone.Run("appbar " + AppResource.MainEtcLogin, "submit webBrowser name=" + user + " password=" + user + "123");
            // More tab (pivot 5), entry 5 opens FeedBack.
            phone.Run("pivot pivot 5", "item etcList 5");
            Assert.IsType<FeedBack>(phone.Page);
            return phone;
        }

        static T[] Items<T>(Stubs.PhoneHost.Phone phone, string list) => ((ItemsControl)phone.Find(list)).CurrentItems().Cast<T>().ToArray();

        /// <summary>
        /// Reads message-control popups from a ToArray snapshot; popups of other kinds, or without
        /// a txtMsg text block, give null and are dropped.
        /// </summary>
        static string[] Messages() => Popup.Shown.ToArray().Select(p => ((p.Child as ctrls.MsgControl)?.FindName("txtMsg") as TextBlock)?.Text).Where(t => t != null).ToArray();

        [Fact]
        public void Feedback_is_refused_empty_sent_shown_in_the_history_answered_in_its_thread_and_closed()
        {
            var phone = OpenFeedBack("alice");
            int count = Phone.Store.Feedback.Count;
            // Sending with no content shows the EtcFeedEmpty box, and nothing is added to the
            // store.
            phone.Run("appbar Feedback", "appbar " + AppResource.BarSend, "answer ok");
            Assert.Contains("messagebox: " + AppResource.EtcFeedEmpty, Phone.Output.ToString());
            Assert.Equal(count, Phone.Store.Feedback.Count);

            phone.Run("text txContent 壁纸加载太慢", "text txContact 13800000000", "appbar " + AppResource.BarSend);
            var sent = Phone.Store.Feedback.Last();
            // alice is user 1 in the seeded store, so the new record carries User 1.
            Assert.Equal(("壁纸加载太慢", "13800000000", 1), (sent.Content, sent.Contact, sent.User));
            Assert.IsType<FeedBack>(phone.Page);
            Assert.Equal("壁纸加载太慢", Items<ApiFeedback>(phone, "lbContents")[0].content);

            // The "tile" suffix taps the item's tile to open its thread. The reply is stored on
            // the feedback's Replies.
            phone.Run("item lbContents 0 tile", "text txtInput 还是很慢", "appbar " + AppResource.BarSend);
            Assert.IsType<FeedChat>(phone.Page);
            Assert.Equal("还是很慢", sent.Replies.Single().Content);
            // The thread shows the original message plus the one reply.
            Assert.Equal(2, Items<ApiChat.ChatData>(phone, "lbChat").Length);

            // Finishing and confirming sets Status 6 and returns to FeedBack, where the item's
            // Soure1 reads SchClosed.
            phone.Run("appbar " + AppResource.BarFinaish, "answer ok");
            Assert.Equal(6, sent.Status);
            Assert.IsType<FeedBack>(phone.Page);
            Assert.Equal(AppResource.SchClosed, Items<ApiFeedback>(phone, "lbContents")[0].Soure1);
            phone.Quit();
        }

        [Fact]
        public void FeedHelpers_links_open_help_update_request_and_login_as_the_user_may()
        {
            var phone = OpenFeedBack();
            phone.Run("tap linHelper");
            // The help link opens Helper with tag=more.
            Assert.Equal("/pages/Helper.xaml?tag=more", phone.Frame.CurrentSource.OriginalString);
            phone.Run("back", "tap linUpdate");
            Assert.Contains("task: marketplace detail", Phone.Output.ToString());
            // Signed out, the request link stays on FeedBack and only shows the sign-in message.
            phone.Run("tap linRequest");
            Assert.IsType<FeedBack>(phone.Page);
            Assert.Contains(string.Format(AppResource.LoginUser, AppResource.JutRequestChat), Messages());
            phone.Run("tap linLogin");
            Assert.Equal("/pages/WebBrowserLogin.xaml?tag=login", phone.Frame.CurrentSource.OriginalString);
            phone.Quit();

            // Signed in, the request link opens the board and the login link stays.
            phone = OpenFeedBack("alice");
            // Signed in, the login link does not leave FeedBack.
            phone.Run("tap linLogin");
            Assert.IsType<FeedBack>(phone.Page);
            phone.Run("tap linRequest");
            Assert.IsType<RequestImg>(phone.Page);
            phone.Quit();
        }

        [Fact]
        public void A_closed_thread_shows_closed_unless_answered_and_opens_only_to_be_deleted()
        {
            var alice = Phone.Store.UserByName("alice");
            // An alice thread with replies, plus a new unanswered one. Both are closed; only the
            // answered one is reset in finally, since the new one ends deleted.
            var answered = Phone.Store.Feedback.First(f => f.User == alice.Id && f.Replies.Count > 0);
            var closed = Phone.Store.AddFeedback(alice, 0, "已解决的问题", "");
            answered.Status = closed.Status = 6;
            try
            {
                var phone = OpenFeedBack("alice");
                var items = Items<ApiFeedback>(phone, "lbContents");
                // The newest item comes first. Closed without replies, it shows only SchClosed.
                Assert.Equal((null, AppResource.SchClosed), (items[0].Soure, items[0].Soure1));
                var reply = items.Single(i => i.content == answered.Content);
                // A closed thread with replies shows SchNewMsg instead of the closed mark.
                Assert.Equal((AppResource.SchNewMsg, null), (reply.Soure, reply.Soure1));

                phone.Run("item lbContents 0 tile");
                // A closed thread hides the input box, so it can only be deleted.
                Assert.Equal(Visibility.Collapsed, ((UIElement)phone.Find("txtInput")).Visibility);
                phone.Run("appbar 删除", "answer ok");
                Assert.Equal(8, closed.Status);
                Assert.IsType<FeedBack>(phone.Page);
                phone.Quit();
            }
            finally { answered.Status = 0; }
        }

        [Fact]
        public void The_board_lists_requests_takes_a_new_one_and_a_requests_thread_takes_a_reply()
        {
            var phone = OpenFeedBack("alice");
            phone.Run("tap linRequest");
            // The board lists one row per request in the store.
            Assert.Equal(Phone.Store.Imagehelp.Count, Items<ApiImageHelper.ImgData>(phone, "lbQiutu").Length);

            phone.Run("text txtInput 求一张雪山的壁纸", "appbar " + AppResource.BarSend);
            var request = Phone.Store.Imagehelp.Last();
            Assert.Equal(("求一张雪山的壁纸", 1), (request.Content, request.User));
            Assert.Equal("求一张雪山的壁纸", Items<ApiImageHelper.ImgData>(phone, "lbQiutu")[0].content);

            // The "open" suffix opens the request's thread.
            phone.Run("item lbQiutu 0 open", "text txtInput 编号100002", "appbar " + AppResource.BarSend);
            Assert.IsType<RequestImgChat>(phone.Page);
            Assert.Equal("编号100002", request.Replies.Single().Content);
            // The thread shows the request and its one reply.
            Assert.Equal(2, ((ItemsControl)phone.Find("lbContent")).CurrentItems().Count);
            phone.Quit();
        }

        [Fact]
        public void Pinning_a_request_raises_its_count_once_per_user()
        {
            // bob owns the request, so dave pins someone else's. Being newest, it is row 0.
            var request = Phone.Store.AddImageRequest(Phone.Store.UserByName("bob"), "求一张樱花壁纸");
            var phone = OpenFeedBack("dave");
            phone.Run("tap linRequest", "item lbQiutu 0 pin");
            var shown = Items<ApiImageHelper.ImgData>(phone, "lbQiutu")[0];
            Assert.Equal((1, 1), (request.Tops.Count, shown.top_hits));
            phone.Run("item lbQiutu 0 pin");
            // A second pin by the same user adds nothing to Tops, and the shown count stays 1.
            Assert.Equal((1, 1), (request.Tops.Count, shown.top_hits));

            // The thread's menu pins too, with the same rule.
            phone.Run("item lbQiutu 0 open", "appbar " + AppResource.BarTop);
            // Pinning from the thread's app bar also leaves a single entry.
            Assert.Single(request.Tops);
            phone.Quit();
        }
    }
}
