/*
 * Generic operation result: a state string, an error message and an integer data count, with
 * issuccess derived from state.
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
    ///通用返回信息
    /// </summary>
    public class ApiRes
    {
        #region	'操作返回状态0成功'
        public bool issuccess {
            get {
                // Exact string comparison: only "0" counts as success, while null, "", " 0" or
                // "00" all give false.
                if (state == "0")
                {
                    return true;
                }
                else {
                    return false;
                }
            }
        }
        public string state
        {
            get;
            set;
        }
        #endregion

        #region	'返回错误信息'
        public string error {
            get;
            set;
        }
        #endregion

        #region	'成功操作返回的数量'
        public int data
        {
            get;
            set;
        }
        #endregion
    }
}
