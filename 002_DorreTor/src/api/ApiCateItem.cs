/*
 * Response model for one category's listing: identifiers, display name, hot and newest URLs,
 * paging link, items, tags and colour filters. It reuses ApiList.Color for colour entries, so both
 * models share one colour element shape, and nests UrlHN for the two sort URLs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// 分类列表数据
    /// </summary>
    public class ApiCateItem : Api
    {
        public string tid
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

        public string type
        {
            get;
            set;
        }

        public string color_id
        {
            get;
            set;
        }

        public UrlHN url
        {
            get;
            set;
        }

        #region	'链接'
        public ApiLink link
        {
            get;
            set;
        }
        #endregion

        //数据项
        public List<ApiItem> data
        {
            get;
            set;
        }

        public List<TagItem> tags
        {
            get;
            set;
        }

        /// <summary>
        /// Element type taken from ApiList, so colour filters have the same shape in both models.
        /// </summary>
        public List<ApiList.Color> colorlist
        {
            get;
            set;
        }

        public string color
        {
            get;
            set;
        }

        /// <summary>
        /// Pair of alternate feed URLs, one for each sort order.
        /// </summary>
        public class UrlHN
        {
            #region	'最热'
            public string hot
            {
                get;
                set;
            }
            #endregion
            #region	'最新'
            public string newest
            {
                get;
                set;
            }
            #endregion
        }
    }
}
