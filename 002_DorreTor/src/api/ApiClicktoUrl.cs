/*
 * One entry of ApiClickto.urls: the process name and type, the download link and an accompanying
 * key parameter, all plain strings.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// Url类型Api
    /// </summary>
    public class ApiClicktoUrl
    {
        #region	'调用进程名称'
        public string name
        {
            get;
            set;
        }
        #endregion

        #region	'下载路径地址'
        public string link
        {
            get;
            set;
        }
        #endregion

        #region	'加密参数'
        public string key
        {
            get;
            set;
        }
        #endregion

        #region	'调用进程类型'
        public string from
        {
            get;
            set;
        }
        #endregion
    }
}
