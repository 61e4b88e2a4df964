using DorreTor.api;

namespace DorreTor.oauth
{
    /// <summary>
    /// Account data for the signed-in user, including the logins linked in oauth.
    /// </summary>
    public class UserData : Api
    {
        public int user_id { get; set; }
        public string name { get; set; }
        public string face { get; set; }
        public string source { get; set; }
        public string cookie { get; set; }
        public int expires { get; set; }
        public UserOAuth[] oauth { get; set; }
        public bool is_vip { get; set; }
        public VipInfo vip_info { get; set; }
        public class VipInfo
        {
            /// <summary>
            /// The deadline is kept as the raw string from the reply.
            /// </summary>
            public string deadline { get; set; }
        }
    }

    public class UserItem:Api
    {
        /// <summary>
        /// Menu action given as a method name with string arguments.
        /// </summary>
        public string method { get; set; }
        public string [] args { get; set; }
    }
    
    public class UserShare : Api
    {
        public int id { get; set; }
        public string name { get; set; }
        public string call { get; set; }
    }
}
