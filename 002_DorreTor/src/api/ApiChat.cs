/*
 * Chat-room response: the api that produced it, an array of ChatData messages and a feedback
 * integer. Each message carries the sender id, text, time, nickname and two rectangle colours,
 * plus a Color1 that is read from shared state rather than from the response.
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
    /// 聊天室数据
    /// </summary>
    public class ApiChat : Api
    {
        //请求当前数据的Api(注意此处只是有列表才有该参数)
        #region	'请求地址'
        public string api
        {
            get;
            set;
        }
        #endregion

        //聊天室的数据
        public ChatData[] data
        {
            get;
            set;
        }

        public int feedback
        {
            get;
            set;
        }

        public class ChatData : Api
        {
            public int user_id
            {
                get;
                set;
            }

            #region	'说的话'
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

            #region	'自己所该聊天室创作的矩形的颜色'
            public string Rect1
            {
                get;
                set;
            }
            #endregion

            #region	'其他人所创建的矩形的颜色'
            public string Rect2
            {
                get;
                set;
            }
            #endregion

            #region	'用户昵称的名称'
            public string name {
                get;
                set;
            }
            #endregion

            /// <summary>
            /// Computed on every read from scroll.MyStatic.strcolor, with no backing field and no
            /// change notification, so all messages show the same current colour and a binding sees
            /// a new one only when it is re-evaluated.
            /// </summary>
            public String Color1 {
                get {
                    return scroll.MyStatic.strcolor;
                }
            }
        }
    }
}
