/*
 * Tag entry for tag lists: the category tid as a string, the display name and the url that loads
 * the tag's data. AouthPage escapes both name and url before passing them to the search page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// Api列表项
    /// </summary>
    public class ApiItemTags
    {
        //标签大类别(全部,我的,活动)
        public String tid
        {
            get;
            set;
        }
        #region	'标签名称'
        public string name{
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
