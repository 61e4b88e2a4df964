/*
 * Result entry for a click-to action: an analyze type string, one app descriptor and an array of
 * download URL entries.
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
    /// 点赞之后返回结果标识
    /// </summary>
    public class ApiClickto
    {
        #region	'统计类型'
        public string analyze
        {
            get;
            set;
        }
        #endregion

        //URL类型
        public Api2ClicktoApp apps
        {
            get;
            set;
        }

        //下载列表
        public ApiClicktoUrl[] urls
        {
            get;
            set;
        }
    }
}
