/*
 * In-app message entry: id, title, content and show_time, an unread flag that starts true and
 * notifies bound views when it changes, and a Color1 read from shared state.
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
    /// 更多内游消息的ApiItem
    /// </summary>
    public class ApiMoreMsg : NotifyBaseClass
    {
        //游戏ID
        public string id {
            get;
            set;
        }
        //游戏名称
        public string title
        {
            get;
            set;
        }
        //游戏描述
        public string content
        {
            get;
            set;
        }

        public string show_time
        {
            get;
            set;
        }

        //是否已读
        private bool _isNoReader = true;
        public bool IsNoReader
        {
            get {
                return _isNoReader;
            }
            set
            {
                // Only a real change raises IsNoReader, so marking an already-read message as read
                // again is silent.
                if (_isNoReader != value) {
                    _isNoReader = value;
                    NotifyPropertyChanged("IsNoReader");
                }
            }
        }
        //颜色
        public string Color1 {
            get {
                return scroll.MyStatic.strcolor;
            }
        }
    }
}
