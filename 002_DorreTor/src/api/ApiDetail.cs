/*
 * Detail-page model for one image: name, key, image URLs, a key/value list of attributes, tags,
 * click-to actions, view type, number and four counters. The counters are strings in Count, so any
 * arithmetic needs parsing first. The nested Data and Count types derive from Api and so also
 * carry echo_message.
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
    ///详细页面的基本的数据信息
    /// </summary>
    public class ApiDetail:Api
    {
        #region	'名称'
        public string name
        {
            get;
            set;
        }
        #endregion
        #region	'加密标识'
        public string key
        {
            get;
            set;
        }
        #endregion
        public ApiImage image
        {
            get;
            set;
        }
        /// <summary>
        /// Ordered attribute pairs, each a key with its value, as defined by the nested Data type.
        /// </summary>
        public List<Data> data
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
        public List<ApiClickto> clickto
        {
            get;
            set;
        }

        public string dlview
        {
            get;
            set;
        }

        public string number
        {
            get;
            set;
        }

        public Count counts
        {
            get;
            set;
        }

        //数据项
        public class Data:Api
        {
            public string key
            {
                get;
                set;
            }

            #region	'值'
            public string value{
                get;
                set;
            }
            #endregion
        }

        /// <summary>
        /// Matches ApiItem.Counts field for field, but the two are distinct types, so a value of
        /// one cannot be assigned to the other.
        /// </summary>
        public class Count:Api
        {
            //喜欢数
            public string loved
            {
                get;
                set;
            }

            //分享数
            #region	'分享数'
            public string share
            {
                get;
                set;
            }
            #endregion

            #region	'下载数'
            public string down
            {
                get;
                set;
            }
            #endregion

            #region	'拼图数'
            public string puzzle
            {
                get;
                set;
            }
            #endregion
        }
    }
}
