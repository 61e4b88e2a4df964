// Stand-in for Silverlight's bitmaps (System.Windows.Media.Imaging): BitmapImage loads its
// UriSource (http through the proxy, or an app resource) and raises ImageOpened/ImageFailed;
// WriteableBitmap has real pixels; JPEG/PNG decode and JPEG encode hand on to StbImageSharp and
// StbImageWriteSharp. Rendering an element into a bitmap is a renderer's job: those pixels stay blank,
// but for an Image showing a bitmap, whose pixels are that bitmap's stretched to its size.
using System.IO;
using System.Net.Http;
using System.Windows.Media;
using StbImageSharp;
using StbImageWriteSharp;

namespace System.Windows.Media.Imaging
{
    [Flags]
    public enum BitmapCreateOptions { None = 0, DelayCreation = 2, IgnoreImageCache = 8, BackgroundCreation = 16 }

    public class DownloadProgressEventArgs : EventArgs { public int Progress { get; set; } }

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
        /// <summary>ARGB pixels, premultiplied as Silverlight keeps them (opaque images are unchanged).</summary>
        internal int[] pixels = new int[0];

        public virtual void SetSource(Stream streamSource)
        {
            var ms = new MemoryStream();
            streamSource.CopyTo(ms);
            Decode(ms.ToArray());
        }

        internal void Decode(byte[] bytes)
        {
            var img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            PixelWidth = img.Width; PixelHeight = img.Height;
            pixels = new int[img.Width * img.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = img.Data[i * 4], g = img.Data[i * 4 + 1], b = img.Data[i * 4 + 2], a = img.Data[i * 4 + 3];
                pixels[i] = (a << 24) | (r * a / 255 << 16) | (g * a / 255 << 8) | (b * a / 255);
            }
        }

        /// <summary>Encodes the pixels as a JPEG of the given size (nearest-neighbour scaling).</summary>
        internal void WriteJpeg(Stream target, int width, int height, int quality)
        {
            var data = new byte[width * height * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int sx = PixelWidth == 0 ? 0 : x * PixelWidth / width, sy = PixelHeight == 0 ? 0 : y * PixelHeight / height;
                    int p = pixels.Length == 0 ? 0 : pixels[sy * PixelWidth + sx];
                    int o = (y * width + x) * 3;
                    data[o] = (byte)(p >> 16); data[o + 1] = (byte)(p >> 8); data[o + 2] = (byte)p;
                }
            new ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, target, quality);
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        static readonly HttpClient http = new HttpClient();
        Uri uri;
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public BitmapCreateOptions CreateOptions { get; set; } = BitmapCreateOptions.DelayCreation;
        /// <summary>
        /// Kept but ignored, since Decode always builds the full-size image, while Silverlight
        /// decodes to the requested width or height.
        /// </summary>
        public int DecodePixelWidth { get; set; }
        public int DecodePixelHeight { get; set; }
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        public Uri UriSource
        {
            get { return uri; }
            set { uri = value; if (value != null) Load(value); }
        }

        public override void SetSource(Stream streamSource)
        {
            base.SetSource(streamSource);
            Opened();
        }

        void Opened() { ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        void Failed(Exception e) { ImageFailed?.Invoke(this, new ExceptionRoutedEventArgs { ErrorException = e, OriginalSource = this }); }

        void Load(Uri u)
        {
            var d = Dispatcher;
            if (u.IsAbsoluteUri && (u.Scheme == "http" || u.Scheme == "https"))
            {
                System.Windows.Threading.Dispatcher.RequestStarted();
                http.GetByteArrayAsync(u).ContinueWith(t => d.BeginInvoke(() =>
                {
                    System.Windows.Threading.Dispatcher.RequestEnded();
                    if (uri != u) return;
                    if (t.IsFaulted) { Failed(t.Exception.InnerException); return; }
                    try { Decode(t.Result); }
                    catch (Exception e) { Failed(e); return; }
                    // Raised once at 100 after the whole download, where Silverlight reports
                    // progress as the bytes arrive.
                    DownloadProgress?.Invoke(this, new DownloadProgressEventArgs { Progress = 100 });
                    Opened();
                }));
                return;
            }
            d.BeginInvoke(() =>
            {
                if (uri != u) return;
                try
                {
                    Stream s = null;
                    if (u.IsAbsoluteUri && u.Scheme == "isostore")
                        s = IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication().OpenFile(u.AbsolutePath.TrimStart('/'), FileMode.Open);
                    else s = Application.GetResourceStream(u)?.Stream;
                    if (s == null) throw new FileNotFoundException(u.OriginalString);
                    using (s) base.SetSource(s);
                }
                catch (Exception e) { Failed(e); return; }
                Opened();
            });
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth; PixelHeight = pixelHeight;
            pixels = new int[pixelWidth * pixelHeight];
        }

        public WriteableBitmap(BitmapSource source)
        {
            PixelWidth = source.PixelWidth; PixelHeight = source.PixelHeight;
            pixels = (int[])source.pixels.Clone();
        }

        /// <summary>An element rendered into a bitmap: its size, blank pixels (no renderer here), but
        /// an Image's bitmap stretched to the image's size.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var f = element as FrameworkElement;
            PixelWidth = f == null ? 1 : Math.Max(1, (int)f.ActualWidth); PixelHeight = f == null ? 1 : Math.Max(1, (int)f.ActualHeight);
            pixels = new int[PixelWidth * PixelHeight];
            if (element is Controls.Image image && image.Source is BitmapSource b && b.PixelWidth > 0 && b.PixelHeight > 0)
                for (int y = 0; y < PixelHeight; y++)
                    for (int x = 0; x < PixelWidth; x++)
                        pixels[y * PixelWidth + x] = b.pixels[y * b.PixelHeight / PixelHeight * b.PixelWidth + x * b.PixelWidth / PixelWidth];
        }

        public int[] Pixels { get { return pixels; } }

        /// <summary>
        /// Draws nothing in this stub, unlike Silverlight, which renders the element into the
        /// bitmap's pixels.
        /// </summary>
        public void Render(UIElement element, Transform transform) { }
        /// <summary>
        /// No-op in this stub, where Silverlight redraws the bitmap from its pixels.
        /// </summary>
        public void Invalidate() { }
    }

    public static class Extensions
    {
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            bitmap.WriteJpeg(targetStream, targetWidth, targetHeight, quality);
        }

        public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
        {
            var w = bitmap.PixelWidth; var h = bitmap.PixelHeight;
            bitmap.SetSource(sourceStream);
        }
    }
}
