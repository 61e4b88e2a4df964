/*
 * Sends shares for the "tencent" source. It posts the account's token, openid, title, url and
 * image to QQ's add_share endpoint, then parses the JSON reply into QQResult and passes it to
 * GetBack. QQResult reads ret 0 as success and a fixed set of ret codes as token expiry.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using DorreTor.module;
using System.Runtime.Serialization.Json;
using System.Windows.Controls.Primitives;
namespace DorreTor.oauth
{
    public class QQ : ISend
    {
        const string postUrl = "https://graph.qq.com/share/add_share";
        public const string key = "tencent";
       

        public override void  Share(HttpPost p, string image, string url, string content)
		{
            // Kept in a field so the reply handler can detach from the same HttpPost.
            post = p;
            IDictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("access_token", this.mAuth.access_token);
            dictionary.Add("oauth_consumer_key", "YOUR_QQ_APP_ID");
            dictionary.Add("openid", this.mAuth.openid);
            dictionary.Add("title", content);
            dictionary.Add("url", url);
            dictionary.Add("images", image);
            post.PostUrl(postUrl, dictionary);
            post.BackJson += new PostBackJson(post_BackJson);
           
		}

		private void post_BackJson(string json)
		{
            // Detached first so a reused HttpPost doesn't deliver later replies here.
            post.BackJson -= new PostBackJson(post_BackJson);
            QQResult qQResult = JsonTryParse.Parse<QQResult>(json);
            GetBack(qQResult);
		}
        public override int sumMaxWordWithUrl(string url)
        {
            // QQ's limit is 140 characters whatever the url.
            return 140;
        }
        public override string getIcon()
        {
            // The icon name switches with the sender's available() state.
            if (available())
                return "oauth_tencent";
            return "oauth_tencent_off";
        }
        public override string getKey() {
            return key;
        }
    }
    public class QQResult : IResult
    {
        public int ret;
        public string msg;
        public bool isSucceeded()
        {
            return this.ret == 0;
        }
        public string message()
        {
            return msg;
        }
        public bool isTokenExpire()
        {
            // For these codes, OAuth's result handler returns without showing a message.
            return this.ret == 100014 || this.ret == 100015 || this.ret==100007;
        }
    }
}
