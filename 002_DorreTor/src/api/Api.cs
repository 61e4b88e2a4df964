/*
 * Base for API response types: gives each one an echo_message slot on top of NotifyBaseClass.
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
    /// Api基础类
    /// </summary>
    public class Api : NotifyBaseClass
    {
        public ApiEcho echo_message
        {
            get;
           set;
        }
    }
}
