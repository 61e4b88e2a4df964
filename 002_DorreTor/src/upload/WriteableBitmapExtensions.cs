/*
 * These are WriteableBitmap helpers that crop a pixel rectangle or dump the pixels to bytes.
 * Pixels is a row-major int[] with one int per pixel, so byte offsets are pixel indexes times 4.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace DorreTor.upload
{
	public static class WriteableBitmapExtensions
	{
		private const int SizeOfArgb = 4;

		public static WriteableBitmap Crop(this WriteableBitmap bmp, int x, int y, int width, int height)
		{
			// stride is counted in pixels, not bytes.
			int stride = bmp.PixelWidth;

			// An origin past the right or bottom edge gives a 0x0 bitmap. x equal to the width
			// passes and later yields width 0.
			if (x > stride || y > bmp.PixelHeight)
			{
				return new WriteableBitmap(0, 0);
			}

			if (x < 0)
			{
				x = 0;
			}

			// The size is clamped to the edge. For example, in a 480-wide image, x=400 with width
			// 200 becomes width 80.
			if (x + width > stride)
			{
				width = stride - x;
			}

			if (y < 0)
			{
				y = 0;
			}

			if (y + height > bmp.PixelHeight)
			{
				height = bmp.PixelHeight - y;
			}

			WriteableBitmap result = new WriteableBitmap(width, height);

			for (int row = 0; row < height; ++row)
			{
				// BlockCopy works in bytes. For y=10, row 0, stride 480 and x=5, the offset is
				// (10*480+5)*4 = 19220.
				int sourceIndex = ((y + row) * stride + x) * SizeOfArgb;
				int destinationIndex = row * width * SizeOfArgb;
				Buffer.BlockCopy(bmp.Pixels, sourceIndex, result.Pixels, destinationIndex, width * SizeOfArgb);
			}

			return result;
		}

		public static WriteableBitmap Crop(this WriteableBitmap bmp, Rect region)
		{
			// The casts truncate fractional Rect values.
			return bmp.Crop((int)region.X, (int)region.Y, (int)region.Width, (int)region.Height);
		}

		/// <summary>  
		/// 将 WriteableBitmap 转换成 byte[]  
		/// </summary>  
		public static byte[] ToByteArray(this WriteableBitmap bmp)
		{
			int[] p = bmp.Pixels;
			// len is in bytes, at 4 per pixel.
			int len = p.Length * 4;
			byte[] result = new byte[len];
			Buffer.BlockCopy(p, 0, result, 0, len);
			return result;
		}
	}
}
