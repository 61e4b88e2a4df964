/*
 * Splash-image response: start and end times stime and etime as long public fields, a number
 * string, and separate LoadImage data for landscape (heng) and portrait (shu). ApiadvertWelcome
 * extends it with a link and a view position.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// 启动图片
    /// </summary>
    public class ApiLoadImage:Api
    {
        //开始时间
        public long stime;
        public long etime;

        #region	'该图片生命值，到指定次数+1，当生命指到指定值时，可接受客户端随机数++,-- 防止客户端修改返回来的预览次数'
        public string number
        {
            get;
            set;
        }
        #endregion

        //横屏的数据
        public LoadImage heng;
        //竖屏的数据
        public LoadImage shu;
      
    }



    public class ApiadvertWelcome : ApiLoadImage
    {
        //链接
        public string link
        {
            get;
            set;
        }
        //方位
        public string view
        {
            get;
            set;
        }
    }
}
