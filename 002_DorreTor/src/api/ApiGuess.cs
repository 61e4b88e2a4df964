/*
 * List response holding only a data list of ApiItem entries, plus the inherited echo_message.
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
    /// Api列表数据
    /// </summary>
    public class ApiGuess :Api
    { 
        //数据项
        public List<ApiItem> data
        {
            get;
            set;
        }
    }
}
