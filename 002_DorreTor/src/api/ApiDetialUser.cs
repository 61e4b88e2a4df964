/*
 * User-centre summary: nickname, face image, VIP flag and a list of Loved entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;
using System.Collections.ObjectModel;

namespace DorreTor.api
{
    /// <summary>
    /// 用户中心
    /// </summary>
    public class ApiDetialUser
    {
        #region	'昵称'
        public string name
        {
            get;
            set;
        }
        #endregion

        #region	'头像'
        public string face
        {
            get;
            set;
        }
        #endregion

        #region	'VIP'
        public bool is_vip
        {
            get;
            set;
        }
        #endregion

        #region	'喜欢列表'
        private IList<Loved> _lovedListl;
        public IList<Loved> lovedList
        {
            get
            {
                return _lovedListl;
            }
            set
            {
                _lovedListl = value;
            }
        }
        #endregion

        /// <summary>
        /// Puts an ObservableCollection in place so lovedList is non-null right after construction
        /// and items added later raise collection-change notifications for bound lists.
        /// </summary>
        public ApiDetialUser() {
            this.lovedList = new ObservableCollection<Loved>();
        }
    }
}
