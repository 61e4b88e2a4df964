/*
 * Zooms and pans an image view in response to touch gestures, driving the transform through
 * storyboards. Init must run first: it sets the data context and creates the 250 ms timer that
 * separates a single tap from a double tap. Each tap restarts that timer and a double tap stops
 * it, so OnGestureTap fires only when no second tap follows in time. Double tap and pinch change
 * the scale, and drag changes the translation. Double tap, pinch and most drags end by calling
 * reset, which pulls scale and translation back into bounds, and a double tap or pinch that leaves
 * the scale above 1 also calls data.Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace DorreTor.ctrls
{
    public partial class Gallery2 : UserControl
    {
        public IFace data { get; set; }
        /// <summary>
        /// Scale a double tap zooms to from any smaller scale; at or above it, a double tap returns
        /// to scale 1.
        /// </summary>
        private const double doubleTapScale = 2;
        private DispatcherTimer timer;
        /// <summary>
        /// Subscribers of OnGestureTap; they are called only from timer_Tick, never directly from a
        /// tap.
        /// </summary>
        private EventHandler<EventArgs> lp;
        /// <summary>
        /// Scale captured when a pinch starts; each delta multiplies this fixed value, so ratios do
        /// not compound across deltas.
        /// </summary>
        private double initialScale = 1F;
        /// <summary>
        /// Running translation target for the current drag, seeded from the transform when the drag
        /// starts.
        /// </summary>
        private Point point;

        public Gallery2()
        {
            InitializeComponent();
        }

        public void Init(IFace face)
        {
            data = face;
            this.DataContext = data;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(250);
            timer.Tick += new EventHandler(timer_Tick);
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes one tap raise one event; subscribers receive the timer as
            // sender.
            timer.Stop();
            if (lp != null)
                lp(sender, e);
        }

        public event EventHandler<EventArgs> OnGestureTap
        {
            add
            {
                lp += value;
            }
            remove
            {
                lp -= value;
            }
        }

        #region 手势事件

        private void GestureListener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Restarting rather than only starting means each new tap pushes the 250 ms deadline
            // out again.
            timer.Stop();
            timer.Start();
        }

        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            // Cancels any pending single tap so a double tap never also raises OnGestureTap.
            timer.Stop();
            // Example: at scale 1.5 this zooms to 2; at 2 or 3 it goes back to 1.
            if (this.transform.ScaleX < doubleTapScale)
            {
                double scale = doubleTapScale;
                this.rest_s_x.To = scale;
                this.rest_s_y.To = scale;
                this.rest_s.Begin();
                this.transform.ScaleY = scale;
                this.transform.ScaleX = scale;
            }
            else
            {
                double scale = 1;
                this.rest_s_x.To = scale;
                this.rest_s_y.To = scale;
                this.rest_s.Begin();
                this.transform.ScaleY = scale;
                this.transform.ScaleX = scale;
            }
            if (this.transform.ScaleX > 1)
            {
                this.data.Source();
            }
            // At scale 1 the allowed offset (scale − 1) × size / 2 is 0, so reset pulls any
            // leftover translation back to the centre.
            this.reset();
        }

        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            // Seeding from the current translation makes the drag deltas continue from where the
            // image already sits.
            this.point = new Point(this.transform.TranslateX, this.transform.TranslateY);
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            e.GetPosition(sender as UIElement);
            point.X += e.HorizontalChange;
            // Vertical panning is allowed only when zoomed; at scale 1 the image moves
            // horizontally only.
            if (this.transform.ScaleY > 1)
            {
                point.Y += e.VerticalChange;
            }
            this.animx.To = point.X;
            this.animy.To = point.Y;
            this.story.Begin();
        }

        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            // At scale 1, move gets the drag first; reset runs unless move returns true.
            if (this.transform.ScaleX == 1 && this.move(this.transform.TranslateX))
                return;
            this.reset();
        }

        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Stops the reset scale animation before reading the scale it would otherwise keep
            // changing.
            this.rest_s.Stop();
            this.initialScale = transform.ScaleX;
        }

        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // Example: starting at 1.5 with DistanceRatio 2 gives 3, while ratio 3 gives 4.5,
            // capped at 4. The scale can drop below 1 here; reset raises it again when the pinch
            // completes.
            var scale = initialScale * e.DistanceRatio;
            if (scale > 4)
            {
                scale = 4;
            }
            animx_s.To = scale;
            animy_s.To = scale;
            story_s.Begin();
        }

        private void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            if (this.transform.ScaleX > 1)
            {
                this.data.Source();
            }
            this.reset();
        }

        private bool move(double org)
        {
            return false;
        }

        /// <summary>
        /// Clamps scale to the range 1 to 3, then limits translation so the scaled image cannot be
        /// pushed past its own edge; the allowed offset each way is (scale − 1) × size / 2.
        /// </summary>
        private void reset()
        {
            if (this.transform.ScaleX < 1)
            {
                this.rest_s_x.To = 1;
                this.rest_s_y.To = 1;
                this.rest_s.Begin();
                this.transform.ScaleY = this.transform.ScaleX = 1;
            }
            else if (this.transform.ScaleX > 3F)
            {
                this.rest_s_x.To = 3F;
                this.rest_s_y.To = 3F;
                this.rest_s.Begin();
                this.transform.ScaleY = this.transform.ScaleX = 3F;
            }

            double width = (this.transform.ScaleX - 1) * this.image.ActualWidth / 2;
            double height = (this.transform.ScaleY - 1) * this.image.ActualHeight / 2;

            this.rest_x_t.To = this.transform.TranslateX;
            // Example: scale 2 and ActualWidth 400 give width 200; TranslateX 250 gives diffX 50,
            // so the target becomes 200, and TranslateX −250 gives diffX2 −50, so the target
            // becomes −200.
            double diffX = this.transform.TranslateX - width;
            if (diffX > 0)
            {
                this.rest_x_t.To = width;
            }
            double diffX2 = this.transform.TranslateX + width;
            if (diffX2 < 0)
            {
                this.rest_x_t.To = -width;
            }
            this.rest_y_t.To = this.transform.TranslateY;
            double diffY = this.transform.TranslateY - height;
            if (diffY > 0)
            {
                this.rest_y_t.To = height;
            }
            double diffY2 = this.transform.TranslateY + height;
            if (diffY2 < 0)
            {
                this.rest_y_t.To = -height;
            }

            // The translation animation runs only when a bound was crossed; otherwise the current
            // offset is left alone.
            if (diffX > 0 || diffX2 < 0 || diffY > 0 || diffY2 < 0)
            {
                this.rest_t.Begin();
                this.transform.TranslateX = this.rest_x_t.To.Value;
                this.transform.TranslateY = this.rest_y_t.To.Value;
            }
        }
        #endregion

        private void move_left_pre_Completed(object sender, EventArgs e)
        {
        }

        private void move_right_pre_Completed(object sender, EventArgs e)
        {
        }
    }
}
