/*
 * General list response: name, colour, ApiItem entries, tags, colour filters, paging link, tid,
 * ads, click-to actions, slider images, hot and newest URLs, a featured article item and a
 * followed flag. AouthPage parses this type from the upload API and picks the tapped entry by its
 * index in data, so data order must match the order of the list shown.
 */
using System;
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
    /// Api列表数据
    /// </summary>
    public class ApiList:Api
    {
        #region	'名字'
        public string name
        {
            get;
            set;
        }
        #endregion

        #region	'列表颜色'
        public string color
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

        //家伙我负责的标签
        public List<TagItem> tags
        {
            get;
            set;
        }

        //家伙我负责的颜色
        public List<Color> colorlist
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

        //标签的界面
        public String tid
        {
            get;
            set;
        }
        #region	'广告'
        public List<ApiAdvText> adv_text
        {
            get;
            set;
        }
        #endregion

        #region	'活动'
        public List<ApiClickto> clickto
        {
            get;
            set;
        }
        #endregion

        #region	'轮播图'
        public List<ApiSilder> slider
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Alternate feed URLs for the two sort orders; same shape as ApiCateItem.UrlHN, but a
        /// separate type derived from Api.
        /// </summary>
        public Url url
        {
            get;
            set;
        }
        #region	'接口文章'
        /// <summary>
        /// An ApiItem rather than an I_Text; the article itself sits in that item's image_text.
        /// </summary>
        public ApiItem image_text
        {
            get;
            set;
        }
        #endregion

        #region	'是否已经关注'
        public bool followed
        {
            get;
            set;
        }
        #endregion

        public class Url : Api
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

        /// <summary>
        /// Colour filter entry with a numeric id, name and url; ApiCateItem.colorlist reuses it.
        /// </summary>
        public class Color:Api {
            public int id {
                get;
                set;
            }
            public string name {
                get;
                set;
            }
            public string url {
                get;
                set;
            }
        }
    }
}
