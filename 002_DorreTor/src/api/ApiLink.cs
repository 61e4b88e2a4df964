/*
 * Paging links of a list response: URLs for the previous, current and next page. AouthPage passes
 * link.next to Common.NaviSilderViewPage along with the items.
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
    ///链接
    /// </summary>
    public class ApiLink:Api
    {
        #region	'前一页'
        public string prev
        {
            get;
            set;
        }
        #endregion

        #region	'当前页'
        public string self
        {
            get;
            set;
        }
        #endregion

        #region	'下一页'
        public string next
        {
            get;
            set;
        }
        #endregion
    }

   
}
