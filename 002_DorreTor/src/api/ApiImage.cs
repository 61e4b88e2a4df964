/*
 * URLs for one image at different sizes: small, big, original and a separate VIP original. The
 * empty constructor adds nothing to the default, so every URL stays null until assigned.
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
    /// 图片链接
    /// </summary>
    public class ApiImage
    {
        #region	'小图'
        public string small
        {
            get;
            set;
        }
        #endregion
        #region	'大图'
        public string big
        {
            get;
            set;
        }
        #endregion

        #region	'原图'
        public string original{
            get;
            set;
        }
        #endregion

        #region	'VIP原图'
        public string vip_original
        {
            get;
            set;
        }
        #endregion

        public ApiImage()
        {

        }
    }
}
