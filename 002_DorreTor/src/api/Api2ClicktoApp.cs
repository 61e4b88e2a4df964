/*
 * Holds an app reference from a click-to response: an identifier name, a display title, and the
 * WP7 store and download addresses. ApiClickto exposes it through apps.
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
    /// Url类型Api
    /// </summary>
    public class Api2ClicktoApp
    {
        #region	'应用标识名称'
        public string name
        {
            get;
            set;
        }
        #endregion

        #region	'应用名称'
        public string title
        {
            get;
            set;
        }
        #endregion

        #region	'应用商店地址'
        public string wp7_store
        {
            get;
            set;
        }
        #endregion

        #region	'应用下载地址'
        public string wp7_app
        {
            get;
            set;
        }
        #endregion
    }
}
