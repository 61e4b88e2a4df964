/*
 * List entry used throughout the feeds: image data, links, author, user actions, share info and
 * counters, plus view-only properties. fav and Colors combine the entry's love status with the
 * login state from App.Current.oAuth. Fav() sends a tap either to oAuth.Fav or to a login prompt.
 * The class declares its own PropertyChanged event and NotifyPropertyChanged(string), which the
 * Colors setter uses to make bindings re-read both Colors and counts.
 */
using System.Collections.Generic;
using System.ComponentModel;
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
    /// Api列表项
    /// </summary>
    public class ApiItem : Api,INotifyPropertyChanged
    {
        #region	'卡片标题启动'
        public bool enterable
        {
            get;
            set;
        }
        #endregion

        #region	'加密标识字符串'
        public string key
        {
            get;
            set;
        }
        #endregion

        #region	'AD专用'
        public int group_id
        {
            get;
            set;
        }
        #endregion

        #region	'图片信息'
        public string number
        {
            get;
            set;
        }
        #endregion

        //图片实体
        public ApiImage image
        {
            get;
            set;
        }
        #region	'图片方位信息类型'
        public string dlview
        {
            get;
            set;
        }
        #endregion

        //详细页面链接
        #region	'详细页面链接'
        public string detail
        {
            get;
            set;
        }
        #endregion

        #region	'外部链接页面'
        public List<ApiClickto> clickto
        {
            get;
            set;
        }
        #endregion

        #region	'联系我们'
        public ApiContact contact
        {
            get;
            set;
        }
        #endregion

        #region	'文章的实体类(每日一帖用到的实体类)'
        public I_Text image_text
        {
            get;
            set;
        }
        #endregion

        #region	'作者'
        public Author author
        {
            get;
            set;
        }
        #endregion

        #region	'个人'
        public User user
        {
            get;
            set;
        }
        #endregion

        #region	'分享'
        public Share share
        {
            get;
            set;
        }
        #endregion

        #region	'点赞数拼图数'
        public Counts counts
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// 作者
        /// </summary>
        public class Author
        {
            public string name
            {
                get;
                set;
            }

            public string face
            {
                get;
                set;
            }

            public bool is_vip
            {
                get;
                set;
            }

            public string info
            {
                get;
                set;
            }
        }


        /// <summary>
        /// Per-user actions on the entry: the addtag API and the Love state with its create and
        /// remove API URLs.
        /// </summary>
        public class User : Api
        {
            #region	'添加标签的Api'
            public string addtag
            {
                get;
                set;
            }
            #endregion

            #region	'Love的Api'
            public Love love
            {
                get;
                set;
            }
            /// <summary>
            /// status tells whether the entry is marked as loved; fav and Colors both read it.
            /// </summary>
            public class Love : Api
            {

                #region	'操作状态'
                public bool status
                {
                    get;
                    set;
                }
                #endregion

                #region	'创建Api'
                public string create
                {
                    get;
                    set;
                }
                #endregion

                #region	'移除Api'
                public string remove{
                    get;
                    set;
                }
                #endregion

            }
            #endregion
        }

        /// <summary>
        /// Share details: the api to request, the url to share and the pic image link.
        /// </summary>
        public class Share : Api
        {
            #region	'请求分享的Api'
            public string api
            {
                get;
                set;
            }
            #endregion

            #region	'请求分享的Api'
            public string url
            {
                get;
                set;
            }
            #endregion

            #region	'分享图片链接的地址'
            public string pic
            {
                get;
                set;
            }
            #endregion
        }

        /// <summary>
        /// Counters kept as strings, so a missing value stays null rather than 0 and display needs
        /// no formatting.
        /// </summary>
        public class Counts:Api
        {
            #region	'喜欢数'
            public string loved
            {
                get;
                set;
            }
            #endregion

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

        /// <summary>
        /// True only when all of these hold: user and user.love are present, love.status is true
        /// and oAuth.available() reports a login. A logged-out user therefore sees false even for
        /// an entry marked loved. No notification is raised for fav, so it is read again only when
        /// a binding re-evaluates.
        /// </summary>
        public bool fav
        {
            get {
                return user != null && user.love != null && user.love.status && App.Current.oAuth.available();
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        public string StrColor {
            // The same shared colour as the Color1 properties elsewhere, read from
            // scroll.MyStatic.strcolor on each access.
            get {
                return scroll.MyStatic.strcolor;
            }
        }
        private string _Colors;
        public string Colors
        {
            get {
                // Recomputed on every read: red #b60404 only for a logged-in user with
                // user.love.status true, and white otherwise, including when user or love is null.
                // Whatever the setter stored is replaced on the next read, so assigning Colors
                // mainly serves to raise the notifications.
                if (App.Current.oAuth.available()) {

                    if (user != null)
                    {
                        if (user.love != null && user.love.status)
                        {
                            _Colors = "#b60404";
                        }
                        else
                        {
                            _Colors = "#FFFFFFFF";
                        }
                    }
                    else {
                        _Colors = "#FFFFFFFF";
                    }
                }
                else {
                    _Colors = "#FFFFFFFF";
                }
                
             

                return _Colors;
            }
            set
            {
                _Colors = value;
                // Signals counts as well, so bindings re-read the counters together with the
                // colour.
                NotifyPropertyChanged("counts");
                NotifyPropertyChanged("Colors");
            }
        }

        /// <summary>
        /// When logged in, hands this entry to oAuth.Fav; otherwise shows the login prompt with the
        /// BarLove text and leaves the entry untouched.
        /// </summary>
        public void Fav() {

            if (App.Current.oAuth.available())
            {
                App.Current.oAuth.Fav(this);
            }
            else {
                Common.ShowLoginTips(lang.AppResource.BarLove);
            }
           
        }

        public void NotifyPropertyChanged(string propertyName) {
            // Copies the delegate first so a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
