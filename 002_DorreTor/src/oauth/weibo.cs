/*
 * Shares text and an image link to Weibo. Share posts mAuth's token, the text and the image URL
 * through HttpPost. post_BackJson then takes the JSON reply once, parses it into SinaResult and
 * passes it to GetBack.
 */
using System;
using System.Collections.Generic;
using DorreTor.module;
namespace DorreTor.oauth
{
    public class Sina :ISend
    {
        private const String postUrl = "https://api.weibo.com/2/statuses/upload_url_text.json";
        public const String key = "weibo";
        public override void Share(HttpPost p, string image ,string url, string content)
        {
            this.post = p;
            IDictionary<string, string> data = new Dictionary<string, string>();
            data.Add("access_token", this.mAuth.access_token);
            //微博图文接口 http://open.weibo.com/wiki/2/statuses/upload_url_text
            data.Add("status", content + "\n" + url);
            data.Add("url", image);

            this.post.PostUrl(Sina.postUrl, data);
            this.post.BackJson += this.post_BackJson;
        }
        private void post_BackJson(String json)
        {
            // The handler detaches itself, so repeated Share calls on the same HttpPost do not
            // stack handlers.
            this.post.BackJson -= this.post_BackJson;
            SinaResult r = JsonTryParse.Parse<SinaResult>(json);
            this.GetBack(r);
        }

        public override int sumMaxWordWithUrl(String url)
        {
            // Room left for the content once the link is counted, e.g. a 20-character url leaves
            // 140 - 20 = 120.
            return 140 - url.Length;
        }

        /// <summary>
        /// Returns a different icon name depending on whether available() reports the login as
        /// usable.
        /// </summary>
        public override string getIcon()
        {
            if (this.available())
            {
                return "oauth_weibo";
            }
            else
            {
                return "oauth_weibo_off";
            }
        }

        public override String getKey()
        {
            return Sina.key;
        }
    } 
    public class SinaResult : IResult
    {
        public String error_code;
        public String error;

        public bool isSucceeded()
        {
            // Success means the reply carried no error_code.
            return this.error_code == null;
        }

        public string message()
        {
            return this.error;
        }
        /// <summary>
        /// Reads error_code, so it only applies once isSucceeded has returned false; three specific
        /// codes are treated as an expired token.
        /// </summary>
        public bool isTokenExpire()
        {
            return  this.error_code.Equals("21315") || this.error_code.Equals("21327") || this.error_code.Equals("21332");
        }
    }  
}
