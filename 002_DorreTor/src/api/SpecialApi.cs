/*
 * Detail page of a special collection: a paging link and a list of SpecialQ items, each with a
 * name, image, description and a detail URL for requesting that item's content.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// 特辑详细Api
    /// </summary>
    public class SpecialApi:Api
    {
        #region	'链接'
        public ApiLink link
        {
            get;
            set;
        }
        #endregion


        #region	'特辑列表'
        public List<SpecialQ> data
        {
            get;
            set;
        }

        /// <summary>
        /// A plain class, not derived from Api, so items carry no echo_message and raise no
        /// notifications.
        /// </summary>
        public class SpecialQ {
            public string name
            {
                get;
                set;
            }
            #region	'图片'
            public string image
            {
                get;
                set;
            }
            #endregion
            #region	'请求详细内容Api'
            public string detail
            {
                get;
                set;
            }
            #endregion
            #region	'描述'
            public string description
            {
                get;
                set;
            }
            #endregion
        }
        #endregion
    }
}
