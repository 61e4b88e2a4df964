/*
 * Plain data types, all derived from Api, that describe a signed-in user: profile, session cookie
 * and expiry, VIP status, and the linked logins, each with its token and the share targets it
 * offers.
 */
using System.Collections.Generic;
using DorreTor.api;

namespace DorreTor.oauth
{
    public class UserData : Api
    {
        public int user_id { get; set; }
        public string name { get; set; }
        public string face { get; set; }
        public string source { get; set; }
        public string cookie { get; set; }
        public int expires { get; set; }
        /// <summary>
        /// One UserOAuth entry per linked login, each with its own share list.
        /// </summary>
        public List<UserOAuth> oauth { get; set; }
        public bool is_vip { get; set; }
        public VipInfo vip_info { get; set; }
        /// <summary>
        /// deadline is kept as a string and is not parsed here.
        /// </summary>
        public class VipInfo
        {
            public string deadline { get; set; }
        }
    }

    /// <summary>
    /// Pairs a method name with its string arguments.
    /// </summary>
    public class UserItem:Api
    {
        public string method { get; set; }
        public string [] args { get; set; }
    }
    
    /// <summary>
    /// A login linked to the account (e.g. qq or weibo) with its token and the share targets it
    /// offers.
    /// </summary>
    public class UserOAuth : Api
    {
        public string source { get; set; }
        public string access_token { get; set; }
        public string openid { get; set; }
        public string oauth_url { get; set; }
        public List<UserShare> share { get; set; }
    }

    /// <summary>
    /// A single share target of a linked login.
    /// </summary>
    public class UserShare : Api
    {
        public int id { get; set; }
        public string name { get; set; }
        public string call { get; set; }
    }
}
