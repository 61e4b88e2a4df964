/*
 * Startup response: integer settings for rotate, device_id, expires, model_id and the wallpaper
 * width and height, each 0 when never assigned. Because expires is an int, it cannot hold a value
 * beyond Int32.MaxValue.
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
    ///ApiInit
    /// </summary>
    public class ApiInit : Api
    {
        #region	'手机机型的点击自动方向识别编辑时间差'
        public int rotate
        {
            get;
            set;
        }
        #endregion

        #region	'全局ID'
        public int device_id
        {
            get;
            set;
        }
        #endregion

        #region	'时间戳(到服务器的时间戳)'
        public int expires
        {
            get;
            set;
        }
        #endregion

        #region	'手机型号 iPhone5'
        public int model_id
        {
            get;
            set;
        }
        #endregion

        #region	'壁纸宽度'
        public int bizhi_width
        {
            get;
            set;
        }
        #endregion

        #region	'壁纸高度'
        public int bizhi_height
        {
            get;
            set;
        }
        #endregion
    }
}
