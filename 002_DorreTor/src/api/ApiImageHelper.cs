/*
 * Paged image-comment response: an ImgLink with prev, self and next page URLs, and an array of
 * ImgData comments. ImgData extends NotifyBaseClass so a change to top_hits can update bound views
 * in place. Color1 and Color2 are computed from app state rather than read from the response.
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
    ///链接之前之后
    /// </summary>
    public class ApiImageHelper
    {
        //前
        public ImgLink link
        {
            get;
            set;
        }

        //Data
        public ImgData[] data
        {
            get;
            set;
        }

        //链接信息
        public class ImgLink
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

        public class ImgData : NotifyBaseClass
        {
            /// <summary>
            /// 用户的id
            /// </summary>
            public int user_id
            {
                get;
                set;
            }
            /// <summary>
            /// 相关说话的内容
            /// </summary>
            #region	'说话的内容信息'
            public string content
            {
                get;
                set;
            }
            #endregion

            /// <summary>
            /// Backing field for top_hits.
            /// </summary>
            private int vier;
            public int top_hits
            {
                get
                {
                    return vier;
                }
                set
                {
                    // Raises the notification only on an actual change; assigning the same count
                    // again is silent.
                    if (vier != value)
                    {
                        vier = value;
                        this.NotifyPropertyChanged(p => p.top_hits);
                    }
                }
            }

            /// <summary>
            /// Reads scroll.MyStatic.strcolor on each access; with no notification, a binding picks
            /// up a changed colour only when it is re-evaluated.
            /// </summary>
            public String Color1
            {
                get
                {
                    return scroll.MyStatic.strcolor;
                }
            }


            public String Color2
            {
                get {
                    // Chooses the grey from the host background. A red channel of 0, as with a
                    // black background, gives the darker #FF656565, and any other value gives the
                    // lighter #FFD6D6D6. Only the red channel is tested, so a pure blue background
                    // also gets the darker grey.
                    if (App.Current.Host.Background.R == 0)
                    {
                        return "#FF656565";
                    }
                    else {
                        return "#FFD6D6D6";
                    }
                }
            }

            #region	'创建的时间'
            public string created
            {
                get;
                set;
            }
            #endregion

            public string posts
            {
                get;
                set;
            }

            #region	'点赞数'
            public string top
            {
                get;
                set;
            }
            #endregion

            public string nick_name
            {
                get;
                set;
            }

            public string face
            {
                get;
                set;
            }
        }
    }
}
