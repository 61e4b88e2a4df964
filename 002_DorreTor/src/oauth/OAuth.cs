/*
 * Holds the signed-in user's data and the platform senders keyed by source ("tencent" → QQ,
 * "weibo" → Sina). The constructor loads saved JSON from isolated storage through update, which
 * stores the user, refreshes the cookie and rebuilds methods with one SendMethod per share entry
 * of each linked account. Share posts through the sender for SMthod's source.
 * sendMethod__ResultBack then raises _ShareSuccess on the UI thread and reports the share to the
 * item's share api. Fav toggles an item's love state. requestRefrash is a one-shot flag that
 * RequestRefrash reads and clears.
 */
using DorreTor.api;
using DorreTor.lang;
using DorreTor.module;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
namespace DorreTor.oauth
{
    public class OAuth
    {
        /// <summary>
        /// Keys must match both UserOAuth.source and mAuth.source, because updateMethod and Share
        /// look senders up by those values.
        /// </summary>
        public Dictionary<string, ISend> Reflection = new Dictionary<string, ISend>();
        /// <summary>
        /// Cleared and refilled by updateMethod whenever a valid user is loaded.
        /// </summary>
        public List<SendMethod> methods = new List<SendMethod>();
        private ShareSuccess shareSuccessHandler;
        private ISend sendMethod;
        /// <summary>
        /// Replaced on every Fav or Share call.
        /// </summary>
        private HttpPost post;
        /// <summary>
        /// Set after login, a successful share or a love toggle.
        /// </summary>
        private bool requestRefrash;
        public SendMethod SMthod { get; set; }
        public UserData oAuth { get; set; }
        public ChooseType Choose { get; set; }
        /// <summary>
        /// Uses the same lock-free combine-and-swap loop as ShareWay's _select.
        /// </summary>
        public event ShareSuccess _ShareSuccess
        {
            add
            {
                ShareSuccess shareSuccess = this.shareSuccessHandler;
                ShareSuccess shareSuccess2;
                do
                {
                    shareSuccess2 = shareSuccess;
                    ShareSuccess value2 = (ShareSuccess)Delegate.Combine(shareSuccess2, value);
                    shareSuccess = System.Threading.Interlocked.CompareExchange<ShareSuccess>(ref this.shareSuccessHandler, value2, shareSuccess2);
                }
                while (shareSuccess != shareSuccess2);
            }
            remove
            {
                ShareSuccess shareSuccess = this.shareSuccessHandler;
                ShareSuccess shareSuccess2;
                do
                {
                    shareSuccess2 = shareSuccess;
                    ShareSuccess value2 = (ShareSuccess)Delegate.Remove(shareSuccess2, value);
                    shareSuccess = System.Threading.Interlocked.CompareExchange<ShareSuccess>(ref this.shareSuccessHandler, value2, shareSuccess2);
                }
                while (shareSuccess != shareSuccess2);
            }
        }
        /// <summary>
        /// Fav and Share do nothing unless a user is loaded.
        /// </summary>
        public bool available()
        {
            return this.oAuth != null;
        }
        public OAuth()
        {
            // The senders must be registered before LoadFromIso, because update → updateMethod
            // looks accounts up in this map.
            this.Reflection.Add("tencent", new QQ());
            this.Reflection.Add("weibo", new Sina());
            this.LoadFromIso();
        }
        public void update(string json)
        {

            // Unparseable JSON clears the cookie. Parsed data with user_id 0 or below changes
            // nothing at all.
            UserData userData = JsonTryParse.Parse<UserData>(json);
            if (userData != null)
            {
                if (userData.user_id > 0)
                {
                    this.oAuth = userData;
                    JsonTryParse.UpdateCookie(userData.cookie);
                    foreach (KeyValuePair<string, ISend> current in this.Reflection)
                    {
                        // Every sender is reset first, so a source no longer linked keeps no old
                        // account; updateMethod then reattaches the current ones.
                        current.Value.setOAuth(null);
                    }
                    this.updateMethod();
                    // VIP state is stored as 1 or 0.
                    SettingHelper.AddOrUpdateValue<int>("Is_Vip", userData.is_vip ? 1 : 0);
                    Common.HandleUserData(json);
                    this.requestRefrash = true;
                }
            }
            else
            {
                JsonTryParse.UpdateCookie(null);
            }
        }
        public void Fav(ApiItem item, IApplicationBar bar = null)
        {
            if (!this.available())
            {
                return;
            }
            // The love urls live under item.user, so items without it are skipped.
            if (item.user == null)
            {
                return;
            }
            this.post = new HttpPost();

            // Side effect only: if the method with id "3" has an access token, it becomes SMthod.
            // The return value is ignored.
            this.ExitLogin("3");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("user_id", this.oAuth.user_id.ToString());
            dictionary.Add("group_id", item.group_id.ToString());
            string postUrl = item.user.love.create;
            // An item already marked fav is sent to the remove url; otherwise the create url is
            // used.
            if (item.fav)
            {
                postUrl = item.user.love.remove;
            }
            this.post.PostUrl(postUrl, dictionary);
            post.BackJson += new PostBackJson(delegate(string json)
            {
                byte[] bytes = UTF8Encoding.UTF8.GetBytes(json);
                MemoryStream s = new MemoryStream(bytes);
                try
                {
                    ApiResult result = JsonTryParse.Parse<ApiResult>(s);
                    if (result != null)
                    {
                        // A positive state means the toggle worked. The local status is flipped
                        // and the loved count is taken from the server's result.
                        if (result.state > 0)
                        {
                            item.user.love.status = !item.user.love.status;
                            if (item.counts == null)
                            {
                                item.counts = new ApiItem.Counts();
                            }
                            item.counts.loved = result.count;
                            // Checked after the flip, so true means the item was just loved.
                            if (item.user.love.status)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                                {
                                    try
                                    {
                                        requestRefrash = true;
                                        Common.ShowMsg(AppResource.LoveSuccess, new double[0]);
                                        item.Colors = "#b60404";
                                    }
                                    catch
                                    {
                                    }
                                });
                            }
                            else
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                                {
                                    requestRefrash = true;
                                    Common.ShowMsg(AppResource.LoveCancel, new double[0]);
                                    item.Colors = "#FFFFFF";
                                });
                            }
                            if(bar!=null)
                            Common.ChangeBarImg(bar, item);
                        }
                        else if (result.info != null)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(delegate()
                            {
                                Common.ShowMsg(result.info, new double[0]);
                            });
                        }
                        else
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(delegate()
                            {
                                Common.ShowMsg("操作失败", new double[0]);
                            });
                        }
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            Common.ShowMsg("操作失败", new double[0]);
                        });
                    }
                }
                finally
                {
                    // The stream is disposed whether or not parsing or the updates above throw.
                    if (s != null)
                    {
                        s.Dispose();
                    }
                }
            });
        }
        public bool ExitLogin(string id)
        {
            // Returns true, and sets SMthod, only when the first method with this id has a
            // non-empty access token.
            SendMethod sendMethod = this.methods.FirstOrDefault((SendMethod s) => s.id == id);
            if (sendMethod != null && !string.IsNullOrEmpty(sendMethod.source.mAuth.access_token))
            {
                this.SMthod = sendMethod;
                return true;
            }
            return false;
        }
        public void Share(ApiItem item, params string[] msg)
        {
            if (!this.available())
            {
                return;
            }
            this.post = new HttpPost();
            // SMthod must already be set, or this throws. Only msg[0] is passed to the sender as
            // the content.
            this.sendMethod = this.Reflection[this.SMthod.source.mAuth.source];
            this.sendMethod.Share(this.post, item.share.pic, item.share.url, msg[0]);
            this.sendMethod._ResultBack += new ResultBack(this.sendMethod__ResultBack);
        }

        private void sendMethod__ResultBack(IResult result, ApiItem item)
        {
            // One-shot: the handler unsubscribes on the first result.
            this.sendMethod._ResultBack -= new ResultBack(this.sendMethod__ResultBack);
            if (result != null)
            {
                if (result.isSucceeded())
                {
                    this.requestRefrash = true;
                    Deployment.Current.Dispatcher.BeginInvoke(delegate()
                    {
                        // Raised through the dispatcher because subscribers such as Share navigate
                        // the page.
                        this.shareSuccessHandler(true);
                    });
                    // A successful share is also reported to the item's share api with the chosen
                    // method's id. The reply is parsed and echoed on the UI thread.
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("source_id", this.SMthod.id);
                    HttpPost httpPost = new HttpPost();
                    httpPost.PostUrl(item.share.api, dictionary);
                    httpPost.BackJson += new PostBackJson((string json) =>
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            ApiResult echoResult = JsonTryParse.Parse<ApiResult>(json);
                            JsonTryParse.Echo(echoResult);
                        });
                    });
                    return;
                }
                else
                {
                    // Token-expiry results return silently with no message.
                    if (result.isTokenExpire())
                    {
                        return;
                    }
                    else
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {
                            Common.ShowMsg(result.message(), new double[0]);
                        });
                        return;
                    }

                }
            }
            // Reached only when result is null; shows a fixed failure message.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                Common.ShowMsg("分享失败", new double[0]);
            });
        }
        /// <summary>
        /// Read-and-clear: after the flag is set, the first read returns true and later reads
        /// return false until it is set again.
        /// </summary>
        public bool RequestRefrash
        {
            get
            {
                if (this.requestRefrash)
                {
                    this.requestRefrash = false;
                    return true;
                }
                return false;
            }
        }
        public void LoadFromIso()
        {
            IsolatedStorageFile userStoreForApplication = IsolatedStorageFile.GetUserStoreForApplication();
            // The saved user JSON lives in the "jsondata" file; if the file is absent, the cookie
            // is cleared instead.
            if (userStoreForApplication.FileExists("jsondata"))
            {
                using (IsolatedStorageFileStream isolatedStorageFileStream = new IsolatedStorageFileStream("jsondata", System.IO.FileMode.Open, userStoreForApplication))
                {
                    this.update(JsonTryParse.GetString(isolatedStorageFileStream));
                }
                return;
            }
            JsonTryParse.UpdateCookie(null);
        }

        private void updateMethod()
        {
            this.methods.Clear();
            using (List<UserOAuth>.Enumerator enumerator = this.oAuth.oauth.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    UserOAuth oauth = enumerator.Current;
                    // Sources without a registered sender are skipped. If an exception occurs
                    // partway through an account, the methods added before it stay in the list.
                    if (this.Reflection.ContainsKey(oauth.source))
                    {
                        try
                        {
                            ISend iSend = this.Reflection[oauth.source];
                            iSend.setOAuth(oauth);
                            foreach (UserShare userShare in oauth.share)
                            {
                                // Every share entry of an account shares that account's sender,
                                // and the account's oauth_url becomes the token.
                                SendMethod item = new SendMethod
                                {
                                    source = iSend,
                                    id = userShare.id.ToString(),
                                    name = userShare.name,
                                    token = oauth.oauth_url
                                };
                                this.methods.Add(item);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        public void logout()
        {
            this.oAuth = null;
            SettingHelper.AddOrUpdateValue<int>("Is_Vip", 0);
            JsonTryParse.UpdateCookie(null);
            foreach (KeyValuePair<string, ISend> current in this.Reflection)
            {
                current.Value.setOAuth(null);
            }
            Common.HandleUserData("del");
        }
        /// <summary>
        /// Sets the refresh flag directly, including to false.
        /// </summary>
        public void Refl(bool b)
        {
            this.requestRefrash = b;
        }
    }
}
