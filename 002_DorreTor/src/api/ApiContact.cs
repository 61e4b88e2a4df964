/*
 * Contact entry: name, subtitle, key, phone, statistics link and analyze type.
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
    /// 联系我们
    /// </summary>
    public class ApiContact
    {
        //名称
        #region	'名称'
        public string name
        {
            get;
            set;
        }
        #endregion

        //备注
        #region	'备注'
        private string _subTitle;
        public string subtitle
        {
            get
            {
                return _subTitle;
            }
            set
            {
                // Null or empty input is ignored, which leaves the previous subtitle (null at
                // first) in place. Any other value is stored with a line break appended, so
                // "Hotline" becomes "Hotline\r\n", and reading it back does not return the exact
                // string assigned.
                if (!string.IsNullOrEmpty(value))
                {
                    _subTitle = value + "\r\n";
                }
            }
        }
        #endregion

        //标识
        #region	'标识'
        public string key
        {
            get;
            set;
        }
        #endregion

        //电话号码
        #region	'电话号码'
        public string phone
        {
            get;
            set;
        }
        #endregion

        //统计链接
        #region	'统计'
        public string link
        {
            get;
            set;
        }
        #endregion


        //统计类型名称
        #region	'统计类型'
        public string analyze
        {
            get;
            set;
        }
        #endregion
    }
}
