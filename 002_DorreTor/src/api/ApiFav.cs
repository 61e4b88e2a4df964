/*
 * Favourite response: the api to request, the current count and the limit, both integers that stay
 * 0 when never assigned.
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
    ///ApiFav
    /// </summary>
    public class ApiFav:Api
    {
        //请求地址(喜欢返回的Api)
        #region	'请求地址'
        public string api
        {
            get;
            set;
        }
        #endregion

        #region	'上传的数量'
        public int count
        {
            get;
            set;
        }
        #endregion

        #region	'能上传最大数'
        public int limit
        {
            get;
            set;
        }
        #endregion
    }
}
