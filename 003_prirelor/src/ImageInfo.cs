/*
 * Describes an image's format, size in pixels, bit depth and channel count. isWebP treats both
 * Webp and Webpx as WebP.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace prirelor
{
    public class ImageInfo
    {
        public ImageType format;  //图像格式
        public int width;         //图像宽（像素）
        public int height;        //图像高（像素）
        public int bits;          //比特数
        public int channels;      //颜色通道数

        public bool isWebP()
        {
            return format == ImageType.Webp || format == ImageType.Webpx;
        }
    }
}
