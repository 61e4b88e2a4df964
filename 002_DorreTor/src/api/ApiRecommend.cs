/*
 * Recommended-apps response: the inherited echo_message and a data list of AppRecommend entries.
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
    /// 应用推荐Api数据项
    /// </summary>
    public class ApiRecommend:Api
    {
        //数据项
        public List<AppRecommend> data
        {
            get;
            set;
        } 
    }
}
