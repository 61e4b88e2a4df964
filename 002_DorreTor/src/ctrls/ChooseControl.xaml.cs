/*
 * Overlay that lets the user pick a library photo or take a new one, handing the resulting stream
 * back through the _GetBack event; tapping the background raises _GetBack2 instead. The overlay is
 * sized to the host screen and, once loaded, slides its inner grid down into place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Phone.Tasks;

namespace DorreTor.ctrls
{
    public partial class ChooseControl : UserControl
    {
        public event GetBack _GetBack;
        public event GetBack2 _GetBack2;

        /// <summary>
        /// Top margin of the sliding grid: the load animation adds 20 per 5 ms tick, going from
        /// -180 to 0 in nine ticks, then resets so a later Loaded replays the slide. The timer
        /// stops only when num equals 0 exactly, so 180 must stay a multiple of the step.
        /// </summary>
        private int num = -180;

        public ChooseControl()
        {
            InitializeComponent();
            waGrid.Width = Application.Current.Host.Content.ActualWidth;
            waGrid.Height = Application.Current.Host.Content.ActualHeight;
            Loaded += new RoutedEventHandler(ChooseControl_Loaded);
        }

        void ChooseControl_Loaded(object sender, RoutedEventArgs e)
        {
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(5) };
            timer.Tick += (s1, e1) =>
            {
                num += 20;
                grid.Margin = new Thickness(0, num, 0, 0);
                if (num == 0)
                {
                    timer.Stop();
                    num = -180;
                }
            };
            timer.Start();
        }

        private void btnClick1(object sender, RoutedEventArgs e)
        {
            PhotoChooserTask PhotoTask = new PhotoChooserTask();
            // The picker crops to 410 x 440 pixels and also offers the camera.
            PhotoTask.PixelWidth = 410;
            PhotoTask.PixelHeight = 440;
            PhotoTask.ShowCamera = true;
            PhotoTask.Completed += (s1, e1) =>
            {
                try
                {

                    // The second argument tells the listener the source, true for the photo
                    // chooser and false for the camera; a cancelled or failed task passes a null
                    // stream, and exceptions thrown by the listener are swallowed.
                    if (e1.TaskResult == TaskResult.OK)
                    {
                        _GetBack(e1.ChosenPhoto, true);
                    }
                    else
                    {
                        _GetBack(null, true);
                    }
                }
                catch
                {

                }
            };
            PhotoTask.Show();
        }

        private void btnClick2(object sender, RoutedEventArgs e)
        {
            CameraCaptureTask CameraTask = new CameraCaptureTask();
            CameraTask.Completed += (s1, e1) =>
            {
                try
                {

                    if (e1.TaskResult == TaskResult.OK)
                    {
                        _GetBack(e1.ChosenPhoto, false);
                    }
                    else
                    {
                        _GetBack(null, false);
                    }
                }
                catch
                {

                }
            };
            CameraTask.Show();
        }


        private void gridTap(object sender, GestureEventArgs e)
        {
            _GetBack2();
        }
    }
}
