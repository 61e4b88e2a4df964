/*
 * Response to adding or removing a tag: two arrays of ImageTag, one for the image's tags and one
 * for the user's, each tag carrying a numeric id, an identifier name and display text.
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
    ///添加标签或者取消标签返回的信息
    /// </summary>
    public class ApiAddTags:Api
    {
        //图片的信息
        public ImageTag[] image
        {
            get;
            set;
        }

        //用户相关的信息
        public ImageTag[] user
        {
            get;
            set;
        }

        /// <summary>
        /// Element type shared by both arrays.
        /// </summary>
        public class ImageTag
        {
            //标签的唯一标识
            public int id
            {
                get;
                set;
            }

            //标签的标识名称
            public string name
            {
                get;
                set;
            }

            //标签现实名称
            public string display
            {
                get;
                set;
            }
        }
    }
}
