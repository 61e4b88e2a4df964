/*
 * String constants naming user-related tags, each a distinct value such as love, down or fans, so
 * code elsewhere compares these shared names by value instead of repeating literals.
 */
namespace DorreTor.data
{
    public class UserTag
    {
        public const string UserLove = "love";
        public const string UserDown = "down";
        public const string UserPuzzle = "puzzle";
        public const string UserShare = "share";
        public const string UserVip = "vip";
        public const string UserSet = "set";
        public const string UserUpload = "upload";
        public const string UserPrivacy = "privacy";
        public const string UserTags = "tag";
        public const string UserFace = "face";
        public const string UserFocus = "focus";
        public const string UserFocusTag = "focusTag";
        public const string UserFans = "fans";

    }
}
