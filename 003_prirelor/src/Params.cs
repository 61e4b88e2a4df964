/*
 * Device and app details passed once to PrireLor.initialized. Most are appended as query fields to
 * the page request URL, uuid is posted with stats, and folder names the isolated-storage folder
 * for cached images.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace prirelor
{
    public class Params
    {
        public string _appkey { get; set; }
        public string uuid { get; set; }
        public string os_version { get; set; }
        public string brand { get; set; }
        public string model { get; set; }
        public string version { get; set; }
        public int versionCode { get; set; }
        public string channel { get; set; }
        public double screen_width { get; set; }
        public double screen_height { get; set; }
        public int is_vip { get; set; }
        public string folder { get; set; }
        public double width { get; set; }
        public double height { get; set; }
    }
}
