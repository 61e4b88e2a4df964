/*
 * Image chat response: the api that serves it, an array of TopData pinned entries with face and
 * nick_name, a paging link that reuses ApiImageHelper.ImgLink, and a list of ImgRequestData
 * messages. Each message carries id_top, text, time, nickname and face, plus a Color1 taken from
 * shared state rather than from the response.
 */
using System;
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
    ///ApiItem图片聊天
    /// </summary>
    public class ApiRequestImgChat
    {
        #region	'请求Api'
        public string api
        {
            get;
            set;
        }
        #endregion

        #region	'置项的实体类'
        public TopData[] tops
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// Same prev, self and next shape as in ApiImageHelper, so paging code can handle both
        /// responses alike.
        /// </summary>
        public ApiImageHelper.ImgLink link
        {
            get;
            set;
        }

        public List<ImgRequestData> data
        {
            get;
            set;
        }

        public class TopData
        {
            public string face
            {
                get;
                set;
            }
            public string nick_name
            {
                get;
                set;
            }
        }

        /// <summary>
        /// A plain class without notifications, so edits to a message after binding do not update
        /// the view.
        /// </summary>
        public class ImgRequestData
        {
            /// <summary>
            /// 发言的人
            /// </summary>
            #region	'所在置顶项'
            public int id_top
            {
                get;
                set;
            }
            #endregion

            #region	'颜色'
            /// <summary>
            /// Computed on each read from scroll.MyStatic.strcolor, with no field and no
            /// notification.
            /// </summary>
            public String Color1
            {
                get
                {
                    return scroll.MyStatic.strcolor;
                }
            }
            #endregion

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

            #region	'创建的时间'
            public string created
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
