/*
 * Keeps one BitmapImage in a static field shared by all code.
 */
using System.Windows.Media.Imaging;

namespace DorreTor
{
    public class GetImg
    {
        public GetImg() { }
        public static BitmapImage img = new BitmapImage();
    }
}
