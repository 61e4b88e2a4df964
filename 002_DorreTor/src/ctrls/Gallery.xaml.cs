/*
 * Drives an image viewer from toolkit gestures. A single tap is raised as OnGestureTap only after
 * a 250 ms pause, a double tap toggles between scale 1 and 2, a pinch scales freely and a drag
 * pans. Two transforms are involved, transform and transformImage, and the flag b picks which one
 * a drag moves and which clamp runs afterwards. The reset helpers snap scale into the range 1 to 3
 * and pull translation back inside the room the zoom adds, animating only when something is out of
 * range. Init must run before any gesture, because it creates the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
using DorreTor.data;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using DorreTor.lang;
namespace DorreTor.ctrls
{
    public partial class Gallery : UserControl
    {
        private const double doubleTapScale = 2;
        /// <summary>
        /// Created in Init. A tap or double tap arriving before Init throws NullReferenceException
        /// here.
        /// </summary>
        private DispatcherTimer timer;
        public IFace data
        {
            get;
            set;
        }
        /// <summary>
        /// Binds the face as DataContext so the XAML bindings read its Image and other properties.
        /// Calling Init twice builds a second timer and leaves the first one's Tick handler
        /// attached.
        /// </summary>
        public void Init(IFace face)
        {
            this.data = face;
            this.DataContext = this.data;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(250);
            timer.Tick += new EventHandler(timer_Tick);
        }
        /// <summary>
        /// Fires only when 250 ms pass with no double tap. Stopping first makes each tap produce
        /// one OnGestureTap.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            if (OnGestureTap != null)
            {
                OnGestureTap(sender, e);
            }
        }
        public event EventHandler<EventArgs> OnGestureTap;
        public Gallery()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restarting the timer on each tap lets a following double tap cancel the pending
        /// single-tap event.
        /// </summary>
        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        /// <summary>
        /// True means drags move transform and DragCompleted runs ImageReset; false means drags
        /// move transformImage and DragCompleted runs reset2. It becomes false on zoom-in or pinch
        /// start, and true again when the scale returns to 1.
        /// </summary>
        bool b = true;
        double initialScale = 1.0;
        /// <summary>
        /// Stopping the timer drops the single tap that began this double tap. Example: ScaleX 1 is
        /// below 2, so the scale animates to 2 and b turns false. ScaleX 2 or more animates back to
        /// 1 and b turns true.
        /// </summary>
        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            timer.Stop();
            if (transformImage.ScaleX < doubleTapScale)
            {
                double temp = doubleTapScale;
                rest_s_x.To = temp;
                rest_s_y.To = temp;
                rest_s.Begin();

                // The target scale is also written directly. The ScaleX > 1 test below and the
                // reset clamps read ScaleX after these writes.
                transformImage.ScaleY = temp;
                transformImage.ScaleX = temp;
                b = false;
                this.reset();
            }
            else
            {
                double temp = 1;
                rest_s_x.To = temp;
                rest_s_y.To = temp;
                rest_s.Begin();

                transformImage.ScaleY = temp;
                transformImage.ScaleX = temp;
                b = true;

                this.reset2();
            }

            // After a zoom-in ScaleX is 2, so Source is called and reset runs again. After a
            // zoom-out to 1 this block is skipped.
            if (transformImage.ScaleX > 1)
            {
                this.data.Source();
                this.reset();
            }

        }

        #region drag events
        /// <summary>
        /// Holds the drag's starting translation from DragStarted; DragDelta then adds each
        /// movement step to it.
        /// </summary>
        private Point point;
        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            if (b)
            {
                point = new Point(transform.TranslateX, transform.TranslateY);
            }
            else
            {
                point = new Point(transformImage.TranslateX, transformImage.TranslateY);
            }
        }

        /// <summary>
        /// Horizontal movement is always added, but vertical movement only counts when the active
        /// transform's ScaleY exceeds 1. Example: at scale 1, a step of (30, 40) moves X by 30 and
        /// leaves Y unchanged.
        /// </summary>
        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            if (b)
            {
                var o = e.GetPosition(sender as UIElement);

                point.X = point.X + e.HorizontalChange;
                if (transform.ScaleY > 1)
                {
                    point.Y = point.Y + e.VerticalChange;
                }

                animx.To = point.X;
                animy.To = point.Y;
                story.Begin();
            }
            else
            {
                var o = e.GetPosition(sender as UIElement);

                point.X = point.X + e.HorizontalChange;
                if (transformImage.ScaleY > 1)
                {
                    point.Y = point.Y + e.VerticalChange;
                }
                animxImage.To = point.X;
                animyImage.To = point.Y;
                storyImage.Begin();
            }
        }

        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            if (transformImage.ScaleX == 1)
            {
                if (move(transform.TranslateX))
                {
                    return;
                }
            }
            if (!b)
            {
                this.reset2();
            }
            else
            {
                this.ImageReset();
            }
        }

        /// <summary>
        /// Stopping rest_s keeps a running scale animation from overriding the pinch. The scale at
        /// pinch start is the base for PinchDelta, and b turns false so later drags pan
        /// transformImage.
        /// </summary>
        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            rest_s.Stop();
            this.initialScale = transformImage.ScaleX;
            b = false;
        }
        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // The scale is the base times the finger-distance ratio. Example: initialScale 1.5 and
            // DistanceRatio 2 give 3, and a ratio of 0.5 gives 0.75.
            transformImage.ScaleX = transformImage.ScaleY = initialScale * e.DistanceRatio;
        }

        /// <summary>
        /// Above scale 1 this only calls Source and does not clamp the scale. Below 1 it animates
        /// back to 1, sets b true and runs reset2. Example: a pinch ending at 0.7 returns to 1.
        /// </summary>
        private void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            if (transformImage.ScaleX == 1)
            {
                if (move(transform.TranslateX))
                {
                    return;
                }
            }
            else if (transformImage.ScaleX > 1)
            {
                this.data.Source();
            }
            else
            {
                double temp = 1;
                rest_s_x.To = temp;
                rest_s_y.To = temp;
                rest_s.Begin();

                transformImage.ScaleY = temp;
                transformImage.ScaleX = temp;

                b = true;
                this.reset2();
            }
        }
        #endregion

        private bool move(double org)
        {
            return false;
        }

        /// <summary>
        /// Clamps the scale into the range 1 to 3, then limits the outer transform's translation to
        /// plus or minus the extra half-size the zoom adds. Example: a 400-wide image at scale 2
        /// gives x = 200, so TranslateX 250 gives d = 50 and is pulled back to 200.
        /// </summary>
        private void reset()
        {
            if (transformImage.ScaleX < 1)
            {
                rest_s_x.To = 1;
                rest_s_y.To = 1;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 1;
            }
            else if (transformImage.ScaleX > 3)
            {
                rest_s_x.To = 3;
                rest_s_y.To = 3;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 3;
            }

            double x = (transformImage.ScaleX - 1) * image.ActualWidth / 2;
            double y = (transformImage.ScaleY - 1) * image.ActualHeight / 2;

            // Clamps the outer translate into [-x, x] on each axis.
            rest_x_t.To = transform.TranslateX;
            var d = transform.TranslateX - x;
            if (d > 0)
            {
                rest_x_t.To = x;
            }
            var e = transform.TranslateX + x;
            if (e < 0)
            {
                rest_x_t.To = -x;
            }
            rest_y_t.To = transform.TranslateY;
            var f = transform.TranslateY - y;
            if (f > 0)
            {
                rest_y_t.To = y;
            }
            var g = transform.TranslateY + y;
            if (g < 0)
            {
                rest_y_t.To = -y;
            }
            // Runs the translate animation only when at least one axis was out of range. The final
            // values are also written straight to the transform.
            if (d > 0 || e < 0 || f > 0 || g < 0)
            {
                rest_t.Begin();
                transform.TranslateX = rest_x_t.To.Value;
                transform.TranslateY = rest_y_t.To.Value;
            }
        }
        /// <summary>
        /// Same clamp as reset, but it reads and writes transformImage's translation; DragCompleted
        /// and the zoom-out paths use it while b is false or when the scale returns to 1.
        /// </summary>
        private void reset2()
        {
            if (transformImage.ScaleX < 1)
            {
                rest_s_x.To = 1;
                rest_s_y.To = 1;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 1;
            }
            else if (transformImage.ScaleX > 3)
            {
                rest_s_x.To = 3;
                rest_s_y.To = 3;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 3;
            }

            double x = (transformImage.ScaleX - 1) * image.ActualWidth / 2;
            double y = (transformImage.ScaleY - 1) * image.ActualHeight / 2;

            rest_x_t.To = transformImage.TranslateX;
            var d = transformImage.TranslateX - x;
            if (d > 0)
            {
                rest_x_t.To = x;
            }
            var e = transformImage.TranslateX + x;
            if (e < 0)
            {
                rest_x_t.To = -x;
            }
            rest_y_t.To = transformImage.TranslateY;
            var f = transformImage.TranslateY - y;
            if (f > 0)
            {
                rest_y_t.To = y;
            }
            var g = transformImage.TranslateY + y;
            if (g < 0)
            {
                rest_y_t.To = -y;
            }
            if (d > 0 || e < 0 || f > 0 || g < 0)
            {
                rest_t.Begin();
                transformImage.TranslateX = rest_x_t.To.Value;
                transformImage.TranslateY = rest_y_t.To.Value;
            }
        }

        /// <summary>
        /// Runs after a drag while b is true. It uses the same scale and bounds clamp as reset,
        /// applied to transform's translation through the rest_x_tImage and rest_y_tImage targets
        /// and the rest_tImage storyboard.
        /// </summary>
        private void ImageReset()
        {
            if (transformImage.ScaleX < 1)
            {
                rest_s_x.To = 1;
                rest_s_y.To = 1;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 1;
            }
            else if (transformImage.ScaleX > 3)
            {
                rest_s_x.To = 3;
                rest_s_y.To = 3;
                rest_s.Begin();

                transformImage.ScaleY = transformImage.ScaleX = 3;
            }

            double x = (transformImage.ScaleX - 1) * image.ActualWidth / 2;
            double y = (transformImage.ScaleY - 1) * image.ActualHeight / 2;

            rest_x_tImage.To = transform.TranslateX;
            var d = transform.TranslateX - x;
            if (d > 0)
            {
                rest_x_tImage.To = x;
            }
            var e = transform.TranslateX + x;
            if (e < 0)
            {
                rest_x_tImage.To = -x;
            }
            rest_y_tImage.To = transform.TranslateY;
            var f = transform.TranslateY - y;
            if (f > 0)
            {
                rest_y_tImage.To = y;
            }
            var g = transform.TranslateY + y;
            if (g < 0)
            {
                rest_y_tImage.To = -y;
            }
            if (d > 0 || e < 0 || f > 0 || g < 0)
            {
                rest_tImage.Begin();
                transform.TranslateX = rest_x_tImage.To.Value;
                transform.TranslateY = rest_y_tImage.To.Value;
            }
        }

        #region animpleted
        private void move_left_pre_Completed(object sender, EventArgs e)
        {
        }
        private void move_right_pre_Completed(object sender, EventArgs e)
        {
        }
        private void move_over_Completed(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
