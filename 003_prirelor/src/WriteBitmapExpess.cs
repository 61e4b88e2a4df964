/*
 * Extension helpers for bitmaps and numbers. Crop clamps a rectangle to the source bitmap and then
 * copies its pixels out row by row. ToInt converts a double with Convert.ToInt32, which rounds to
 * the nearest integer and sends halves to the even neighbour.
 */
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;

namespace prirelor
{
    /// <summary>
    /// Provides helper functions for WriteableBitmap
    /// </summary>
    public static class WriteBitmapExpess
    {
        /// <summary>
        /// 截取矩形区域
        /// </summary>
        public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
        {
            int iWbWidth = bmp.PixelWidth;
            int iWbHeight = bmp.PixelHeight;
            // A start beyond the right or bottom edge returns an empty bitmap. A start exactly on
            // the edge passes and gives a zero-size crop.
            if (x > iWbWidth || y > iWbHeight)
            {
                //超界，返回空
                return new WriteableBitmap(0, 0);
            }

            // A negative start is moved to 0 without shrinking width or height, so the rectangle
            // shifts instead of being cut.
            if (x < 0)
            {
                x = 0;
            }
            // Width is cut to what remains of the row: a 100-pixel-wide source with x 90 and width
            // 20 gives width 10.
            if (x + width > iWbWidth)
            {
                width = iWbWidth - x;
            }
            if (y < 0)
            {
                y = 0;
            }
            if (y + height > iWbHeight)
            {
                height = iWbHeight - y;
            }
            WriteableBitmap wb = new WriteableBitmap(width, height);
            for (int j = 0; j < height; j++)
            {
                // Pixels holds one int per pixel, and BlockCopy counts bytes, so offsets are
                // multiplied by 4. Row y+j of the source starts (y+j)*iWbWidth+x pixels in.
                int iSrcOffset = ((y + j) * iWbWidth + x) * 4;
                int iDesOffset = j * width * 4;
                System.Buffer.BlockCopy(bmp.Pixels, iSrcOffset, wb.Pixels, iDesOffset, (width * 4)); 
            }
            return wb;
        }

        public static int ToInt(this double dou)
        {
            return System.Convert.ToInt32(dou);
        }
    }
}
