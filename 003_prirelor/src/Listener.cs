/*
 * Callback contract between the page display code and the host app. The delegates match the event
 * handlers of SimpleOnPrirelorEventListener, and the interface also supplies the fallback image
 * and how long cached page data stays fresh.
 */
using System;
using System.Windows.Media.Imaging;

namespace prirelor
{
    public delegate void onShown(bool isShow,string view_info,int type);
    public delegate void onFinish();
    public delegate void onClick(String type,String link,String link_type,String custom);


    public interface OnPrirelorEventListener
    {

        void onShown(bool isShow, String view_info,int type);


        void onFinish();


        BitmapImage getDefaultImage();

        /// <summary>
        /// HandleImage compares this with a difference of getLocalTime values, so it is in seconds.
        /// </summary>
        long getDataCacheTime();
        

        bool onClick(String type, String link, String link_type,String custom);
    }
}
