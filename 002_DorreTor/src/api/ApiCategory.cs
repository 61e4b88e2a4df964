/*
 * Home-page category entry: a numeric tid, name, cover icon and the url from which that category's
 * data is fetched. Unlike ApiCateItem, tid here is an int.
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
    /// 首页分类Api
    /// </summary>
    public class ApiCategory : Api
    {
        public int tid
        {
            get;
            set;
        }

        #region	'分类名称'
        public string name
        {
            get;
            set;
        }
        #endregion 

        #region	'分类封面'
        public string icon
        {
            get;
            set;
        }
        #endregion

        #region	'数据链接地址'
        public string url
        {
            get;
            set;
        }
        #endregion

    }
}
