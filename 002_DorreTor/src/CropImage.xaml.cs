/*
 * This page lets the user choose a crop area on a JPEG read from the isolated-storage file
 * "crop_img", then writes the cropped result back to that same file. OnNavigatedTo decodes the
 * file through LoadImage and sets isNew. The image's first SizeChanged then runs InitImage once,
 * which records the image's screen offset and pixel scale and calls InitCropRect to place the four
 * corner pins. Touch-down picks a pin or the whole rectangle. Touch-move repositions pins, redraws
 * the four shading panels and converts the selection into bitmap pixels. The crop button uses
 * those pixel values, saves the JPEG and navigates to one of two upload pages.
 */
using DorreTor.module;
using DorreTor.upload;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using Microsoft.Phone;
using System.IO;
using System.IO.IsolatedStorage;

namespace DorreTor
{
    public partial class CropImage : PhoneApplicationPage
    {
        /// <summary>
        /// Pin geometry constants. The methods below write the same sizes as the literals 24.0 (pin
        /// edge) and 12.0 (half edge), so any size change must be made in both places.
        /// </summary>
        private const double doublePinSize = 48;
        private const double halfPinSize = 12;
        private const double pinSize = 24;
        /// <summary>
        /// The pin element being dragged, or null when none is. It is set on touch-down and cleared
        /// on touch-up.
        /// </summary>
        private Rectangle activePin;
        /// <summary>
        /// Set just before a new image is loaded, so that InitImage does its one-time setup on the
        /// next SizeChanged and skips later ones.
        /// </summary>
        private bool isNew;
        /// <summary>
        /// Smallest selection size in screen units. InitCropRect sets it to the starting crop box,
        /// and MoveFree will not shrink the selection below it.
        /// </summary>
        private double minHeight = 1;
        private double minWidth = 1;
        private bool moveRect;
        /// <summary>
        /// Top-left of CroppedImage in root-visual coordinates. Every pin RealLeft/RealTop value
        /// lives in that space, so touch positions measured against the image have this offset
        /// added.
        /// </summary>
        private Point offset;
        /// <summary>
        /// Pin positions. RealLeft/RealTop are the top-left of a 24-unit square, so the selection
        /// runs from PinTL to PinBR plus 24 in each direction.
        /// </summary>
        private PinRect PinBL = new PinRect();
        private PinRect PinBR = new PinRect();
        private PinRect PinTL = new PinRect();
        private PinRect PinTR = new PinRect();
        /// <summary>
        /// Static, so the list is shared by every instance of the page. Index 0 shows the live
        /// selection ratio and index 1 shows the image's own ratio.
        /// </summary>
        private static ObservableCollection<Ratio> ratios = new ObservableCollection<Ratio>();
        /// <summary>
        /// Selection size in bitmap pixels. It is recomputed on every Image_MouseMove and consumed
        /// by cropButton_Click.
        /// </summary>
        private int realHeight;
        private int realWidth;
        /// <summary>
        /// Displayed units per bitmap pixel. Dividing screen distances by it gives pixel distances.
        /// </summary>
        private double scale = 1.0;
        /// <summary>
        /// Selection's top-left in bitmap pixels, measured from the image's own top-left.
        /// </summary>
        private int startX;
        private int startY;
        /// <summary>
        /// Offset from the touch point to the top-left of whatever was grabbed. Adding it back on
        /// move keeps the grabbed point under the finger instead of snapping the corner to it.
        /// </summary>
        private Point tapDiff = new Point(0.0, 0.0);
        private WriteableBitmap writeableBitmap;
        /// <summary>
        /// Output size used for the saved JPEG and for the 480:800 aspect of the starting crop box.
        /// </summary>
        private double width = 480.0, height = 800.0;
        /// <summary>
        /// Largest 480:800 box in pixels that fits the loaded bitmap. OnNavigatedTo computes it.
        /// </summary>
        private int widthRatio;
        private int heightRatio;
        /// <summary>
        /// Pixel width (X) and height (Y) of the decoded bitmap, filled in by LoadImage.
        /// </summary>
        private System.Windows.Point pt = new System.Windows.Point();

        /// <summary>
        /// Pins are bound to their PinRect objects through DataContext. The handlers then move a
        /// pin only by changing the RealLeft/RealTop of its PinRect.
        /// </summary>
        public CropImage()
        {
            this.InitializeComponent();
            this.BuildApplicationBar();

            //隐藏状态栏
            SystemTray.SetOpacity(this, 0);
            Ratio.GetStandartRatios(ratios);
            TL.DataContext = this.PinTL;
            BL.DataContext = this.PinBL;
            TR.DataContext = this.PinTR;
            BR.DataContext = this.PinBR;
            // Fires whenever the image is resized. InitImage does nothing unless isNew is set, so
            // only the first resize after a load places the crop box.
            this.CroppedImage.SizeChanged += (s, e) => { InitImage(); };
        }

        private void aboutButton_Click(object sender, EventArgs e)
        {
            Common.NaviToPage("/About.xaml");
        }

        //创建ApplicationBar
        private void BuildApplicationBar()
        {
            this.ApplicationBar = new ApplicationBar();
            ApplicationBarIconButton button = new ApplicationBarIconButton(new Uri("/icon/share.png", UriKind.Relative));
            button.Text = "裁剪";
            button.Click += new EventHandler(this.cropButton_Click);
            // The button stays disabled until InitCropRect has run once. That ensures startX,
            // startY, realWidth and realHeight hold values computed for the current image before a
            // crop is possible.
            button.IsEnabled = false;
            this.ApplicationBar.Buttons.Add(button);
            this.ApplicationBar.Opacity = 0.5;
        }

        private void cropButton_Click(object sender, EventArgs e)
        {
            // Cuts the selection out of the bitmap using the pixel rectangle last computed by
            // Image_MouseMove, and replaces the field with the cut-out.
            writeableBitmap = this.writeableBitmap.Crop(this.startX, this.startY, this.realWidth, this.realHeight);
            // Set up the image.
            System.Windows.Controls.Image img = new System.Windows.Controls.Image();
            // Stretch.Fill makes the cut-out fill the full width×height element regardless of its
            // own aspect. Rendering that element into a new WriteableBitmap produces pixels at the
            // output size.
            img.Stretch = Stretch.Fill;
            img.Width = width;
            img.Height = height;
            img.Source = this.writeableBitmap;

            WriteableBitmap wb = new WriteableBitmap(img, null);
            wb.Invalidate();
            using (MemoryStream stream = new System.IO.MemoryStream())
            {
                // Encodes with orientation 0 and quality 100. SaveJpeg leaves the stream position
                // at its end.
                wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (iso.FileExists("crop_img"))
                    {
                        iso.DeleteFile("crop_img");
                    }
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("crop_img", System.IO.FileMode.Create, iso))
                    {
                        // Rewinds to the start, because CopyTo copies from the current position
                        // and would write nothing without it.
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.CopyTo(fileStream);
                    }
                }
            }
            // The app-level "IdFrom" flag picks the destination page. Both pages get crop=1 so
            // they know to read the new "crop_img".
            if (App.Current.Get<bool>("IdFrom"))
            {
                Common.NaviToPage("/UploadPrivacy.xaml?crop=1");
            }
            else
            {
                Common.NaviToPage("/DetialUpload.xaml?crop=1"); 
            }
        }
        //获取图片显示的大小
        private Point GetImageSize()
        {
            // Before layout has run, RenderSize is 0×0, so the method falls back to
            // ActualWidth/ActualHeight. Otherwise the rendered size wins.
            return (this.CroppedImage.RenderSize.Height == 0.0 && this.CroppedImage.RenderSize.Width == 0.0) ? new Point(this.CroppedImage.ActualWidth, this.CroppedImage.ActualHeight) : new Point(this.CroppedImage.RenderSize.Width, this.CroppedImage.RenderSize.Height);
        }
        //鼠标按下
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is relative to the image. Adding offset moves it into the root-visual
            // space where the pins are stored.
            Point position = e.GetPosition(this.CroppedImage);
            this.activePin = null;
            this.moveRect = false;
            if (IsRectTapped(position.X + this.offset.X, position.Y + this.offset.Y))
            {
                this.moveRect = true;
            }
            // Pins are tested after the rectangle and in a fixed order, so a later match overrides
            // both activePin and tapDiff. Where hit areas overlap, BR wins, then BL, TR, TL. A pin
            // grab always beats a rectangle drag, because Image_MouseMove only moves the rectangle
            // when activePin is null.
            if (IsPinTapped(this.PinTL, position.X + this.offset.X, position.Y + this.offset.Y))
            {
                this.activePin = TL;
            }
            if (IsPinTapped(this.PinTR, position.X + this.offset.X, position.Y + this.offset.Y))
            {
                this.activePin = TR;
            }
            if (IsPinTapped(this.PinBL, position.X + this.offset.X, position.Y + this.offset.Y))
            {
                this.activePin = BL;
            }
            if (IsPinTapped(this.PinBR, position.X + this.offset.X, position.Y + this.offset.Y))
            {
                this.activePin = BR;
            }
        }
        //鼠标放开
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.moveRect = false;
            this.activePin = null;
        }
        //鼠标移动
        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            // InitCropRect calls this with null. Then the position is (0,0), and with no pin or
            // rectangle grabbed only the shading and pixel values are refreshed.
            Point position = (e == null) ? new Point() : e.GetPosition(this.CroppedImage);
            double pinLeft = position.X + offset.X + tapDiff.X;
            double pinTop = position.Y + offset.Y + tapDiff.Y;
            // Distances between the TL and BR pin corners. The visible selection is each of these
            // plus 24.
            double pinWidth = this.PinBR.RealLeft - this.PinTL.RealLeft;
            double pinHeight = this.PinBR.RealTop - this.PinTL.RealTop;

            //判断用户是否移动了已经选择的区域
            if ((this.activePin == null) && this.moveRect)
            {
                if (pinLeft < offset.X)
                {
                    pinLeft = offset.X;
                }
                // Keeps the whole rectangle inside the image. For example, with offset.X 0, a
                // render width of 480 and pinWidth 200, pinLeft is capped at 256, so the right
                // edge lands at 256 + 224 = 480.
                if (pinLeft > offset.X + this.CroppedImage.RenderSize.Width - pinWidth - 24.0)
                {
                    pinLeft = (offset.X + this.CroppedImage.RenderSize.Width) - pinWidth - 24.0;
                }
                if (pinTop < offset.Y)
                {
                    pinTop = offset.Y;
                }
                if (pinTop > (offset.Y + this.CroppedImage.RenderSize.Height) - pinHeight - 24.0)
                {
                    pinTop = (offset.Y + this.CroppedImage.RenderSize.Height) - pinHeight - 24.0;
                }
                this.PinTL.RealLeft = pinLeft;
                this.PinTL.RealTop = pinTop;
                this.PinBL.RealLeft = pinLeft;
                this.PinBL.RealTop = pinTop + pinHeight;
                this.PinBR.RealLeft = pinLeft + pinWidth;
                this.PinBR.RealTop = pinTop + pinHeight;
                this.PinTR.RealLeft = pinLeft + pinWidth;
                this.PinTR.RealTop = pinTop;
            }
            else if (this.activePin != null)
            {
                // Moves only the grabbed corner, plus the two pins that share its x or y. Clamping
                // to image edges and minimum size happens in there.
                this.MoveFree(pinLeft, pinTop);
            }
            Point imageSize = this.GetImageSize();
            // Lays out four shading panels around the selection. Left and right cover the full
            // image height, while top and bottom span only the selection width. Math.Max keeps
            // every size at or above zero when a pin sits on an edge.
            this.LeftBack.SetValue(Canvas.LeftProperty, this.offset.X);
            this.LeftBack.SetValue(Canvas.TopProperty, this.offset.Y);
            this.LeftBack.Height = Math.Max(0.0, Math.Ceiling(imageSize.Y));
            this.LeftBack.Width = Math.Max(0.0, this.PinTL.Left - this.offset.X);
            this.RightBack.SetValue(Canvas.LeftProperty, this.PinBR.Left + 24.0);
            this.RightBack.SetValue(Canvas.TopProperty, this.offset.Y);
            this.RightBack.Height = Math.Max(0.0, Math.Ceiling(imageSize.Y));
            // Runs from the right edge of the selection (BR plus 24) to the right edge of the
            // image.
            this.RightBack.Width = Math.Max(0.0, (Math.Ceiling(imageSize.X) + this.offset.X) - 24.0 - this.PinBR.Left);
            this.TopBack.SetValue(Canvas.LeftProperty, (double)this.PinTL.Left);
            this.TopBack.SetValue(Canvas.TopProperty, this.offset.Y);
            this.TopBack.Height = Math.Max(0.0, this.PinTL.Top - this.offset.Y);
            this.TopBack.Width = Math.Max(0.0, ((this.PinBR.Left - this.PinTL.Left) + 24.0));
            this.BottomBack.SetValue(Canvas.LeftProperty, (double)this.PinTL.Left);
            this.BottomBack.SetValue(Canvas.TopProperty, this.PinBR.Top + 24.0);
            this.BottomBack.Height = Math.Max(0.0, (Math.Ceiling(imageSize.Y) + this.offset.Y) - 24.0 - this.PinBR.Top);
            this.BottomBack.Width = Math.Max(0.0, ((this.PinBR.Left - this.PinTL.Left) + 24.0));
            // Recomputed because the branches above may have moved the pins since the values were
            // first read.
            pinWidth = this.PinBR.RealLeft - this.PinTL.RealLeft;
            pinHeight = this.PinBR.RealTop - this.PinTL.RealTop;
            //显示选择图片的比例
            ratios[0].Rate = (pinWidth + 24.0) / (pinHeight + 24.0);
            // Screen distance from the image's top-left, divided by scale and rounded. For
            // example, with scale 0.5, a TL 100 units right of offset.X gives startX 200.
            this.startX = (int)Math.Round((double)((this.PinTL.RealLeft - this.offset.X) / this.scale));
            this.startY = (int)Math.Round((double)((this.PinTL.RealTop - this.offset.Y) / this.scale));
            // Selection width includes the 24-unit pin. With pinWidth 200 and scale 0.5, (200 +
            // 24) / 0.5 = 448 pixels.
            this.realWidth = (int)Math.Round((double)((pinWidth + 24.0) / this.scale));
            this.realHeight = (int)Math.Round((double)((pinHeight + 24.0) / this.scale));
            ratios[0].SetName(this.realWidth, this.realHeight);

        }
        //初始化当前操作区域，即选择区域
        private void InitCropRect(double rate, bool inversed)
        {
            // Builds the largest box with the width:height aspect (480:800, so num is 0.6) that
            // fits the rendered image. It tries full width first when the image is taller than
            // wide, and full height otherwise, falling back to the other side when the first
            // choice overflows.
            Size renderSize = this.CroppedImage.RenderSize;
            double num = (double)width / (double)height;
            if (renderSize.Width < renderSize.Height)
            {
                // Example: a 480x720 render gives 480 x 800, which is too tall. The fallback gives
                // 432 x 720. If width equals height, the second branch handles it.
                this.minWidth = renderSize.Width;
                this.minHeight = renderSize.Width / num;
                if (this.minHeight > renderSize.Height)
                {
                    this.minHeight = renderSize.Height;
                    this.minWidth = num * renderSize.Height;
                }
            }
            else
            {
                this.minHeight = renderSize.Height;
                this.minWidth = num * renderSize.Height;
                if (this.minWidth > renderSize.Width)
                {
                    this.minWidth = renderSize.Width;
                    this.minHeight = renderSize.Width / num;
                }
            }
            // Places the box at the image's top-left. Because minWidth and minHeight equal this
            // box, corner drags can later widen or heighten it but never make it smaller than it
            // starts.
            double frameLeft = this.offset.X;
            double frameTop = this.offset.Y;
            this.PinTL.RealLeft = frameLeft;
            this.PinTL.RealTop = frameTop;
            this.PinBL.RealLeft = frameLeft;
            this.PinBL.RealTop = frameTop + this.minHeight - 24.0;
            this.PinTR.RealLeft = frameLeft + this.minWidth - 24.0;
            this.PinTR.RealTop = frameTop;
            this.PinBR.RealLeft = frameLeft + this.minWidth - 24.0;
            this.PinBR.RealTop = frameTop + this.minHeight - 24.0;
            // Refreshes the shading and pixel crop values for the new pins, and only then enables
            // the crop button.
            this.Image_MouseMove(null, null);
            (base.ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            try
            {
                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream("crop_img", System.IO.FileMode.Open, iso))
                    {
                        this.isNew = true;
                        LoadImage(fileStream);
                        // Scales 480×800 by the smaller of the two pixel/target factors, so the
                        // box fits the bitmap. For example, a 960×1200 image gives factors 2 and
                        // 1.5; 1.5 wins, giving 720×1200.
                        double num3 = pt.X / width;

                        double num4 = pt.Y / height;
                        if (num3 > num4)
                        {
                            widthRatio = Convert.ToInt32(width * num4);
                            heightRatio = Convert.ToInt32(height * num4);
                        }
                        else if (num4 > num3)
                        {
                            widthRatio = Convert.ToInt32(width * num3);
                            heightRatio = Convert.ToInt32(height * num3);
                        }
                        else if (num3 == num4)
                        {
                            widthRatio = Convert.ToInt32(width * num3);
                            heightRatio = Convert.ToInt32(height * num4);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A missing "crop_img" (FileMode.Open throws) or a decode failure ends here
                // silently. The image is never set and the crop button stays disabled.
                return;
            }
        }
        private void LoadImage(Stream stream)
        {
            // Storing the pixel size in pt and setting the source happen before the visibility
            // changes. The source change resizes the image, which triggers InitImage.
            writeableBitmap = PictureDecoder.DecodeJpeg(stream);
            pt = new System.Windows.Point(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight);
            this.CroppedImage.Source = this.writeableBitmap;
            this.HowTo.Visibility = System.Windows.Visibility.Collapsed;
            this.CropCanvas.Visibility = System.Windows.Visibility.Visible;
            this.CropPanel.Visibility = System.Windows.Visibility.Visible;
            this.ApplicationBar.Opacity =0;
        }
        private void InitImage()
        {
            // Clearing the flag first makes sure later SizeChanged events do not reset the user's
            // selection.
            if (this.isNew)
            {
                this.isNew = false;
                GeneralTransform transform = this.CroppedImage.TransformToVisual(Application.Current.RootVisual);
                // Maps the image's (0,0) into root-visual coordinates. This is the origin for
                // every pin position.
                this.offset = transform.Transform(new Point(0.0, 0.0));

                ratios[1].SetName(this.writeableBitmap.PixelWidth, this.writeableBitmap.PixelHeight);
                ratios[1].Rate = ((double)this.writeableBitmap.PixelWidth) / ((double)this.writeableBitmap.PixelHeight);
                // Based on width only. For example, a 1920-pixel-wide bitmap shown 480 units wide
                // gives 0.25.
                this.scale = this.CroppedImage.RenderSize.Width / ((double)this.writeableBitmap.PixelWidth);
                this.InitCropRect(1.0, false);
            }
        }
        private bool IsPinTapped(PinRect pin, double left, double top)
        {
            // The hit area is 48 units square, centred on the 24-unit pin (from RealLeft−12 to
            // RealLeft+36). A pin at 100 therefore accepts touches from 88 to 136 on that axis.
            bool flag = ((((left < (pin.RealLeft - 12.0)) || (left > (pin.RealLeft + 36.0))) || (top < (pin.RealTop - 12.0))) || (top > (pin.RealTop + 36.0))) ? false : true;
            if (flag)
            {
                // A side effect of a successful test. Image_MouseMove adds this back so the pin
                // keeps its grab offset.
                this.tapDiff = new Point(pin.RealLeft - left, pin.RealTop - top);
            }
            return flag;
        }
        private bool IsRectTapped(double left, double top)
        {
            // The selection spans from TL's corner to BR's corner plus 24. A hit stores the offset
            // to TL, which becomes the rectangle's new top-left when it is dragged.
            bool flag = new Rect(new Point(this.PinTL.RealLeft, this.PinTL.RealTop), new Point(this.PinBR.RealLeft + 24.0, this.PinBR.RealTop + 24.0)).Contains(new Point(left, top));
            if (flag)
            {
                this.tapDiff = new Point(this.PinTL.RealLeft - left, this.PinTL.RealTop - top);
            }
            return flag;
        }
        //优化Pin的移动
        private void MoveFree(double x, double y)
        {
            // x and y are the proposed top-left of the grabbed pin. Each branch clamps them
            // between the image edge and the opposite corner less the minimum size, then writes
            // them to the grabbed pin and its two neighbours.
            double pinLeft = x;
            double pinTop = y;
            if (this.activePin.Equals(TL))
            {
                if (pinLeft >= this.offset.X)
                {
                    // The largest TL left that still leaves a selection minWidth wide up to BR's
                    // right edge (BR plus 24).
                    double num3 = (this.PinBR.RealLeft + 24.0) - this.minWidth;
                    if (pinLeft > num3)
                    {
                        pinLeft = num3;
                    }
                }
                else
                {
                    pinLeft = this.offset.X;
                }
                if (pinTop >= this.offset.Y)
                {
                    double num4 = (this.PinBR.RealTop + 24.0) - this.minHeight;
                    if (pinTop > num4)
                    {
                        pinTop = num4;
                    }
                }
                else
                {
                    pinTop = this.offset.Y;
                }
                double num5 = pinLeft;
                // These chained assignments copy one value. BL follows TL's left, and TR follows
                // TL's top.
                double num6 = pinLeft = num5;
                this.PinBL.RealLeft = num5;
                this.PinTL.RealLeft = num6;
                double num7 = pinTop;
                double num8 = pinTop = num7;
                this.PinTR.RealTop = num7;
                this.PinTL.RealTop = num8;
            }
            if (this.activePin.Equals(BL))
            {
                if (pinLeft >= this.offset.X)
                {
                    double num9 = (this.PinTR.RealLeft + 24.0) - this.minWidth;
                    if (pinLeft > num9)
                    {
                        pinLeft = num9;
                    }
                }
                else
                {
                    pinLeft = this.offset.X;
                }
                // BL's top must stay at least minHeight below TR's top, which gives the lower
                // limit. It must also stay on the image, which gives the upper limit.
                if (pinTop < ((this.PinTR.RealTop + this.minHeight) - 24.0))
                {
                    pinTop = (this.PinTR.RealTop + this.minHeight) - 24.0;
                }
                if (pinTop > (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0)
                {
                    pinTop = (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0;
                }
                double num10 = pinLeft;
                double num11 = pinLeft = num10;
                this.PinTL.RealLeft = num10;
                this.PinBL.RealLeft = num11;
                double num12 = pinTop;
                double num13 = pinTop = num12;
                this.PinBR.RealTop = num12;
                this.PinBL.RealTop = num13;
            }
            if (this.activePin.Equals(TR))
            {
                // TR's left must stay at least minWidth from BL's left, and the pin must stay
                // inside the image's right edge.
                if (pinLeft < ((this.PinBL.RealLeft + this.minWidth) - 24.0))
                {
                    pinLeft = (this.PinBL.RealLeft + this.minWidth) - 24.0;
                }
                if (pinLeft > (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0)
                {
                    pinLeft = (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0;
                }
                if (pinTop < this.offset.Y)
                {
                    pinTop = this.offset.Y;
                }
                if (pinTop > (this.PinBL.RealTop - this.minHeight) + 24.0)
                {
                    pinTop = (this.PinBL.RealTop - this.minHeight) + 24.0;
                }
                double num14 = pinLeft;
                double num15 = pinLeft = num14;
                this.PinBR.RealLeft = num14;
                this.PinTR.RealLeft = num15;
                double num16 = pinTop;
                double num17 = pinTop = num16;
                this.PinTL.RealTop = num16;
                this.PinTR.RealTop = num17;
            }
            if (this.activePin.Equals(BR))
            {
                if (pinLeft < ((this.PinTL.RealLeft + this.minWidth) - 24.0))
                {
                    pinLeft = (this.PinTL.RealLeft + this.minWidth) - 24.0;
                }
                if (pinLeft > (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0)
                {
                    pinLeft = (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0;
                }
                if (pinTop < ((this.PinTL.RealTop + this.minHeight) - 24.0))
                {
                    pinTop = (this.PinTL.RealTop + this.minHeight) - 24.0;
                }
                if (pinTop > (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0)
                {
                    pinTop = (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0;
                }
                // BR shares its left with TR and its top with BL, so those two pins move with it.
                this.PinTR.RealLeft = pinLeft;
                this.PinBL.RealTop = pinTop;
                this.PinBR.RealLeft = pinLeft;
                this.PinBR.RealTop = pinTop;
            }
        }
        //优化Pin的移动
        private void MoveInRatio(double y, double rate)
        {
            // Keeps the selection at width/height equal to rate while a corner moves. The argument
            // y is used as the pin's new left, and the matching top is derived from it. Each edge
            // clamp recomputes the other coordinate so the ratio holds.
            double num;
            double num2;
            double num3;
            double num4;

            if (this.activePin.Equals(BR))
            {
                num = y;
                // Height = width / rate, measured from PinTL, with the 24-unit pin added and
                // removed. For example, with TL at (0,0), rate 0.5 and left 76, the width is 100
                // and the height is 200, so the top is 176.
                num2 = ((((num + 24.0) - this.PinTL.RealLeft) / rate) + this.PinTL.RealTop) - 24.0;
                if (num > ((this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0))
                {
                    num = (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0;
                    num2 = ((((num + 24.0) - this.PinTL.RealLeft) / rate) + this.PinTL.RealTop) - 24.0;
                }
                if (num2 > ((this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0))
                {
                    num2 = (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0;
                    // When the bottom edge hits the image, the left is derived back from the
                    // height instead.
                    num = (((num2 + 24.0) - this.PinTL.RealTop) * rate) + this.PinTL.RealLeft - 24.0;
                }
                if (num < ((this.PinTL.RealLeft + this.minWidth) - 24.0))
                {
                    // Below the minimum size, the box snaps to minWidth×minHeight, which matches
                    // rate only when the minimum box has that same aspect.
                    num = (this.PinTL.RealLeft + this.minWidth) - 24.0;
                    num2 = (this.PinTL.RealTop + this.minHeight) - 24.0;
                }
                this.PinTR.RealLeft = num;
                this.PinBL.RealTop = num2;
                this.PinBR.RealLeft = num;
                this.PinBR.RealTop = num2;
            }
            if (this.activePin.Equals(TR))
            {
                num3 = y;
                // Grows upward from BL: the top is BL's bottom less width/rate.
                num2 = (this.PinBL.RealTop - (((num3 + 24.0) - this.PinBL.RealLeft) / rate)) + 24.0;
                if (num3 > ((this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0))
                {
                    num3 = (this.offset.X + this.CroppedImage.RenderSize.Width) - 24.0;
                    num2 = (this.PinBL.RealTop - (((num3 + 24.0) - this.PinBL.RealLeft) / rate)) + 24.0;
                }
                if (num2 < this.offset.Y)
                {
                    num2 = this.offset.Y;
                    num3 = (((this.PinBL.RealTop - num2) + 24.0) * rate) + this.PinBL.RealLeft - 24.0;
                }
                if (num3 < ((this.PinBL.RealLeft + this.minWidth) - 24.0))
                {
                    num3 = (this.PinBL.RealLeft + this.minWidth) - 24.0;
                    num2 = (this.PinBL.RealTop - this.minHeight) + 24.0;
                }
                this.PinBR.RealLeft = num3;
                this.PinTL.RealTop = num2;
                this.PinTR.RealLeft = num3;
                this.PinTR.RealTop = num2;
            }
            if (this.activePin.Equals(TL))
            {
                num4 = y;
                // The anchor is BR's bottom-right corner. The width is measured leftward from BR
                // plus 24 to the proposed left.
                num2 = (this.PinBR.RealTop - ((((this.PinBR.RealLeft + 24.0) - num4) / rate))) + 24.0;
                if (num4 > ((this.PinBR.RealLeft + 24.0) - this.minWidth))
                {
                    num4 = (this.PinBR.RealLeft + 24.0) - this.minWidth;
                    num2 = (this.PinBR.RealTop + 24.0) - this.minHeight;
                }
                if (num2 < this.offset.Y)
                {
                    num2 = this.offset.Y;
                    num4 = (this.PinBR.RealLeft + 24.0) - ((((this.PinBR.RealTop - num2) + 24.0) * rate));
                }
                if (num4 < this.offset.X)
                {
                    num4 = this.offset.X;
                    num2 = (this.PinBR.RealTop - ((((this.PinBR.RealLeft + 24.0) - num4) / rate))) + 24.0;
                }
                this.PinBL.RealLeft = num4;
                this.PinTR.RealTop = num2;
                this.PinTL.RealLeft = num4;
                this.PinTL.RealTop = num2;
            }
            if (this.activePin.Equals(BL))
            {
                num3 = y;
                num2 = ((((this.PinTR.RealLeft + 24.0) - num3) / rate) + this.PinTR.RealTop) - 24.0;
                if (num3 > ((this.PinTR.RealLeft + 24.0) - this.minWidth))
                {
                    num3 = (this.PinTR.RealLeft + 24.0) - this.minWidth;
                    num2 = (this.PinTR.RealTop + this.minHeight) - 24.0;
                }
                if (num2 > ((this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0))
                {
                    num2 = (this.offset.Y + this.CroppedImage.RenderSize.Height) - 24.0;
                    num3 = (this.PinTR.RealLeft - (((num2 + 24.0) - this.PinTR.RealTop) * rate)) + 24.0;
                }
                if (num3 < this.offset.X)
                {
                    num3 = this.offset.X;
                    num2 = ((((this.PinTR.RealLeft + 24.0) - num3) / rate) + this.PinTR.RealTop) - 24.0;
                }
                this.PinTL.RealLeft = num3;
                this.PinBR.RealTop = num2;
                this.PinBL.RealLeft = num3;
                this.PinBL.RealTop = num2;
            }
        }
        //切换边框的宽高比
        private void SwapWidthAndHeight(object sender, RoutedEventArgs e)
        {
            // Flips IsInverse on each entry in the shared ratio list.
            foreach (Ratio Ratio in ratios)
            {
                Ratio.IsInverse = !Ratio.IsInverse;
            }
        }
    }
}
