/*
 * Special-collection entry: a name, the api that fetches its detail, a cover image and a data list
 * of SpecialApi pages, each with its own paging link and items.
 */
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
    /// 特辑
    /// </summary>
    public class Special : Api
    {
        #region	'特辑的名称'
        public string name
        {
            get;
            set;
        }
        #endregion

        #region	'特辑的链接地址'
        public string api
        {
            get;
            set;
        }
        #endregion

        #region	'特辑封面链接地址'
        public string image
        {
            get;
            set;
        }
        #endregion

        public List<SpecialApi> data
        {
            get;
            set;
        } 
    }
}
