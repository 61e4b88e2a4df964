/*
 * Plain holder for an image's format, dimensions, bit depth and channel count.
 */
namespace DorreTor.module
{
    public class ImageInfo
    {
        public ImageType format;
        public int width;
        public int height;
        public int bits;
        public int channels;
    }
}
