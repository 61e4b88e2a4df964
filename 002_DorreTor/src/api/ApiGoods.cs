/*
 * Product card: link, title, description and price, all strings; the price is kept as text, so its
 * formatting comes from the response and any sum needs parsing.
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
    /// 商品
    /// </summary>
    public class ApiGoods
    {
        #region	'商品的链接'
        public string link
        {
            get;
            set;
        }
        #endregion

        #region	'商品的标题'
        public string title
        {
            get;
            set;
        }
        #endregion

        #region	'商品的描述'
        public string desc
        {
            get;
            set;
        }
        #endregion
        #region	'商品的价格'
        public string price
        {
            get;
            set;
        }
        #endregion
    }
}
