/*
 * Describes one entry of the "more" menu: an icon path, a localized title and a key naming the
 * entry, plus width and colour strings. The constants are the possible key values.
 * MainData.LoadEtcsMore creates entries whose keys match eight of them.
 */
namespace DorreTor.data
{
    public class EtcItem
    {
        public double width { get; set; }

        public string Image { get; set; }

        public string Title { get; set; }

        public string key { get; set; }

        public string colors { get; set; }

        /// <summary>
        /// Key values for entries. LoadEtcsMore in MainData writes its keys as literals, such as
        /// "setup" and "SImg", that equal EtcSetup and EtcSImg.
        /// </summary>
        public const string EtcTags = "tag";
        public const string EtcLucky = "tryluck";
        public const string EtcLove = "love_ranking";
        public const string EtcTop = "download_ranking";
        public const string EtcReview = "review";
        public const string EtcApp = "app";
        public const string EtcFeedback = "feed";
        public const string EtcAbout = "about";
        public const string EtcSetup = "setup";
        public const string EtcUpdate = "update";
        public const string EtcBrowse = "browse";
        public const string EtcSpecial = "special";
        public const string EtcEveryday = "everyday";
        public const string EtcClearCache = "clearCache";
        public const string EtcUserLogin = "userLogin";
        public const string EtcHelper = "helper";
        public const string EtcRequestImg = "requestImg";
        public const string EtcMember = "member";
        public const string EtcBackDowload = "backdown";
        public const string EtcGuessLike = "guess_like";
        public const string EtcImgText = "img_text";
        public const string EtcSImg = "SImg";
    }
}
