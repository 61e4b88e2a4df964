/*
 * Feedback-thread entry: posts, a new_reply flag, content, created time, an integer status and two
 * source strings, Soure and Soure1.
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
    ///意见反馈后信息类
    /// </summary>
    public class ApiFeedback:Api
    {
        #region	'说话的内容信息'
        public string posts
        {
            get;
            set;
        }
        #endregion

        #region	'是否有新消息'
        public bool new_reply
        {
            get;
            set;
        }
        #endregion

        #region	'内容'
        public string content {
            get;
            set;
        }
        #endregion

        #region	'发送时间'
        public string created {
            get;
            set;
        }
        #endregion

        #region	'哪那发的'
        public int status
        {
            get;
            set;
        }
        #endregion

        #region	'哪那发的'
        public string Soure{
            get;
            set;
        }
        #endregion end

        #region	'哪那发的'
        public string Soure1{
            get;
            set;
        }
        #endregion
        /// <summary>
        /// Not taken from the response: each read returns scroll.MyStatic.strcolor, so every entry
        /// shares the colour current at binding time, and no change notification is raised.
        /// </summary>
        public String Color1
        {
            get {
                return scroll.MyStatic.strcolor;
            }
        }
    }
}
