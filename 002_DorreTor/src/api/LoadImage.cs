using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    /// <summary>
    /// 启动图片
    /// </summary>
    public class LoadImage:Api
    {
        //启动图片的链接地址
        public string url;
        //启动图片的原图尺寸
        public int size;
    }
}
