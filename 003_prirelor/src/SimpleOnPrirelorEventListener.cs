/*
 * Listener that turns the interface calls into C# events a page can subscribe to, offers no
 * default image and reports a fixed cache time. Each raise first checks for subscribers, so an
 * event nobody handles is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace prirelor
{
    public class SimpleOnPrirelorEventListener : OnPrirelorEventListener
    {
        public event onShown shown;

        public event onFinish finish;

        public event onClick click;

        public void onShown(bool isShow, string view_info, int type)
        {
            if (this.shown != null)
            {
                this.shown(isShow, view_info, type);
            }
        }

        public void onFinish()
        {
            if (this.finish != null)
            {
                this.finish();
            }
        }

        /// <summary>
        /// Returning null makes defaultImage leave the view's current source as it is.
        /// </summary>
        public BitmapImage getDefaultImage()
        {
            return null;
        }

        /// <summary>
        /// Compared with a difference in seconds, so 3600000 keeps cached pages fresh for about 41
        /// days.
        /// </summary>
        public long getDataCacheTime()
        {
            return 3600000;
        }

        public bool onClick(string type, string link, string link_type, string custom)
        {
            if (this.click != null)
            {
                this.click(type, link, link_type, custom);
            }

            // Always returns false; PrireLor ignores the result.
            return false;
        }
    }
}
