/*
 * Recommended-app entry: id, title, detail and statistics URLs, info, type, image link and analyse
 * format, plus st, a double with change notification.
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
    ///游戏推荐应用
    /// </summary>
    public class AppRecommend:Api
    {
        #region	'ID'
        public int id
        {
            get;
            set;
        }
        #endregion

        #region	'标题'
        public string title{
            get;
            set;
        }
        #endregion

        #region	'详细页面'
        public string detail_url
        {
            get;
            set;
        }
        #endregion

        #region	'统计地址'
        public string stat_url
        {
            get;
            set;
        }
        #endregion

        #region	'名称'
        public string info{
            get;
            set;
        }
        #endregion

        #region	'图片类型'
        public string type {
            get;
            set;
        }
        #endregion

        #region	'链接'
        public string image
        {
            get;
            set;
        }
        #endregion

        #region	'格式 url/ geeker serial'
        public string analyse
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged, so
        /// bound views always re-read it.
        /// </summary>
        public double st
        {
            get {
                return _st;
            }
            set {
                _st = value;
                NotifyPropertyChanged("st");
            }
        }

        /// <summary>
        /// Starts at 1 rather than the default 0.
        /// </summary>
        private double _st = 1;
    }
}
