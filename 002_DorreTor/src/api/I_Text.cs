/*
 * Article content carried in ApiItem.image_text: start date, group id, cover image, body text and
 * a list of name/link pairs, plus two height strings for the view. Changing height1 or height2
 * raises a notification so a bound layout picks up the new value; they start at "70" and "0".
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;

namespace DorreTor.api
{
    /// <summary>
    /// 接口类型文章
    /// </summary>
    public class I_Text:NotifyBaseClass
    {
        #region	'开始日期'
        public string start_date
        {
            get;
            set;
        }
        #endregion

        #region	'相关的组ID'
        public string group_id
        {
            get;
            set;
        }
        #endregion

        #region	'文章的封面'
        public string image
        {
            get;
            set;
        }
        #endregion

        #region	'详细内容'
        public string info_text
        {
            get;
            set;
        }
        #endregion

        public List<I_Text.Urls> urls { get; set; }

        private String _height1 = "70";
        public String height1
        {
            get
            {
                return _height1;
            }
            set
            {
                // Notifies on every assignment, whether or not the value changed; the values are
                // strings, so whatever is assigned reaches the binding as text.
                _height1 = value;
                NotifyPropertyChanged("height1");
            }
        }

        private String _height2 = "0";
        public String height2
        {
            get
            {
                return _height2;
            }
            set
            {
                _height2 = value;
                NotifyPropertyChanged("height2");
            }
        }

        /// <summary>
        /// Named link entry; name and link are plain strings.
        /// </summary>
        public class Urls
        {
            #region	'应用名称'
            public string name
            {
                get;
                set;
            }
            #endregion
            #region	'下载的链接地址'
            public string link
            {
                get;
                set;
            }
            #endregion
        }
    }
}
