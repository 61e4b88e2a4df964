/*
 * Data shapes for the page list the server returns, read and written by property name with
 * DataContractJsonSerializer. A JPages response either carries the pages or gives a url to fetch
 * instead. Each JPage has a display window in start_time and end_time, the image URL, optional
 * click data and stat URLs, and the show limit and animation choice that the display code reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace prirelor
{
    public class JClick
    {
        public String type {set;get;}
        public JLink link { set; get; }
        public String custom { set; get; }
        public int callback { set; get; }
    }
    public class JLink
    {
        public String type { set; get; }
        public String url {set;get;}
    }
    public class JNetwork
    {
        public bool is_wifi {set;get;}
        public bool is_3g { set; get; }
        public bool is_2g { set; get; }
    }
    public class JPage
    {
        public int id { set; get; }
        public int app_id { set; get; }
        public String title { set; get; }
        public int type { set; get; }
        public JNetwork network { set; get; }
        /// <summary>
        /// When above zero, the number of times this page id may be shown before the default image
        /// is used instead.
        /// </summary>
        public int show_mode { set; get; }
        /// <summary>
        /// 1 picks the zoom animation, 2 the Pinterest one, and any other value the default.
        /// </summary>
        public int load_type { set; get; }
        public int statable { set; get; }
        public int clickable { set; get; }
        public JClick click_data { set; get; }
        public int status { set; get; }
        /// <summary>
        /// Compared with WelCommon.getLocalTime, so these are seconds since 1970. getImage requires
        /// start_time &lt; now &lt; end_time.
        /// </summary>
        public long start_time { set; get; }
        public long end_time { set; get; }
        public String show_image { set; get; }
        public JStat stat { set; get; }
        public int delay_time { set; get; }
        public String view_info { set; get; }
    }
    public class JPages
    {
        /// <summary>
        /// Used only when url is empty; a non-empty url makes RequestPages follow it and ignore
        /// these pages.
        /// </summary>
        public JPage[] pages { set; get; }
        public String url { set; get; }
    }
}
