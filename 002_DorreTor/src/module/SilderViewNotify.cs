/*
 * Attached property that acts once set on a RadSlideView to a value other than its default 0. The
 * view then starts its slide show on load and restarts it whenever its items change while it is
 * stopped. The value only triggers this; the interval is always 3000 ms. The view's ItemsSource is
 * expected to be an ObservableCollection<ApiSilder>.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;
using DorreTor.api;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DorreTor.module
{
    public class SilderViewNotify
    {
        /// <summary>
        /// Registered with a change callback; GetTimer and SetTimer are the accessors XAML uses for
        /// attached properties.
        /// </summary>
        public static readonly DependencyProperty TimerProperty = DependencyProperty.RegisterAttached("Timer",
              typeof(double), typeof(SilderViewNotify), new PropertyMetadata((double)0, new PropertyChangedCallback(OnTimerWithTimerChanged)));

        public static double GetTimer(DependencyObject obj)
        {
            return (double)obj.GetValue(TimerProperty);
        }

        public static void SetTimer(DependencyObject obj, double value)
        {
            obj.SetValue(TimerProperty, value);
        }

        private static void OnTimerWithTimerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets other than RadSlideView are ignored.
            RadSlideView slide = d as RadSlideView;
            if (slide != null)
            {
                // 加载完成
                slide.Loaded += new RoutedEventHandler((s1, e1) =>
                    {
                        // An empty source does not start the show at load; the CollectionChanged
                        // handler starts it once items arrive.
                        if (EnumerableExtensions.Count(slide.ItemsSource) > 0)
                        {
                            slide.StartSlideShow(TimeSpan.FromMilliseconds(3000));
                        }
                        (slide.ItemsSource as ObservableCollection<ApiSilder>).CollectionChanged += new NotifyCollectionChangedEventHandler((s2, e2) =>
                            {
                                // The check and restart are posted to the dispatcher so they run
                                // on the UI thread; a show already running is left alone.
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                    {
                                        if (!slide.IsSlideShowRunning)
                                        {
                                            slide.StartSlideShow(TimeSpan.FromMilliseconds(3000));
                                        }
                                    });
                            });
                    });
            }
        }
    }
}
