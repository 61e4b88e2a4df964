/*
 * User statistics response: a Loved block with count and limit, Others blocks with count and api
 * for downloads, shares, puzzles and uploads, plus a paging link and a data list of ApiItem. Loved
 * turns its numeric limit into a display string and a header colour when the limit changes.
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
    /// Api我喜欢的格式
    /// </summary>
    public class ApiLove:NotifyBaseClass
    {
        #region	'喜欢的列表'
        public Loved loved
        {
            get;
            set;
        }
        #endregion

        #region	'下载列表'
        public Others download
        {
            get;
            set;
        }
        #endregion

        #region	'分享数'
        public Others share
        {
            get;
            set;
        }
        #endregion

        #region	'拼图数'
        public Others puzzle
        {
            get;
            set;
        }
        #endregion
        #region	'上传数'
        public Others upload
        {
            get;
            set;
        }
        #endregion

        #region	'链接'
        public ApiLink link
        {
            get;
            set;
        }
        #endregion

        #region	'数据项'
        public List<ApiItem> data
        {
            get;
            set;
        }
        #endregion

        public class Loved : Api
        {
            #region	'喜欢数'
            public int count
            {
                get;
                set;
            }
            #endregion

            #region	'最大'
            public String toplimit
            {
                get;
                set;
            }
            #endregion

            #region	'列名的颜色'
            /// <summary>
            /// Starts white; the limit setter only ever sets it to red.
            /// </summary>
            public string _colName = "#FFFFFF";

            public string colName {
                get {
                    return _colName;
                }
                set {
                    // Stores only a different value; no notification is raised.
                    if (_colName != value) {
                        _colName = value;
                    }
                }
            }
            #endregion

            #region 限制
            /// <summary>
            /// Starts at 0, so assigning 0 first is not a change and leaves toplimit null and
            /// colName white.
            /// </summary>
            public int _limit = 0;
            public int limit {
                get {
                    return _limit;
                }
                set {
                    if (_limit != value) {
                        _limit = value;

                        // Zero or negative means unlimited: colName turns red and toplimit becomes
                        // 无限. A positive value such as 50 gives toplimit "50" and leaves colName
                        // as it was.
                        if (_limit <= 0)
                        {
                            _colName = "#FF0000";
                            toplimit = "无限";
                        }
                        else {
                            toplimit = _limit + "";
                        }
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// count is a string here, unlike the int Loved.count.
        /// </summary>
        public class Others:Api {

            #region	'拥有的数量'
            public string count{
                get;
                set;
            }
            #endregion

            #region	'请求API'
            public string api
            {
                get;
                set;
            }
            #endregion
        }
    }
}
