/*
 * Server message attached to an Api response through echo_message: the text in data and an integer
 * type, with constants naming 0, 1 and 2 as none, alert and toast.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    ///消息类型
    /// </summary>
    public class ApiEcho
    {
        //空
        public const int TYPE_NONE = 0;
        //弹出消息
        public const int TYPE_ALERT = 1;
        //通知消息
        public const int TYPE_TOAST = 2;
      
        #region	'消息内容'
        public string data
        {
            get;
            set;
        }
        #endregion

        #region	'消息类型'
        public int type
        {
            get;
            set;
        }
        #endregion

    }
}
