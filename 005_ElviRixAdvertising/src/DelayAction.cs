/*
 * Runs an action once after a fixed delay: zero milliseconds runs it synchronously on the calling
 * thread, otherwise a private DelayTimer starts a DispatcherTimer and invokes the action on its
 * first tick, then stops it.
 */
using System;
using System.Windows.Threading;

namespace ElviRix.Advertising
{
    /// <summary>
    /// Delay an action for specific amount of time.
    /// </summary>
    internal class DelayAction
    {
        private readonly int _milliseconds;

        public DelayAction(int milliseconds)
        {
            // Zero is allowed and means immediate execution; negative values are rejected.
            if (milliseconds < 0)
            {
                throw new ArgumentException("milliseconds must greater than or equal to zero.");
            }

            _milliseconds = milliseconds;
        }

        public void Invoke(Action action)
        {
            if (action == null)
            {
                return;
            }

            if (_milliseconds == 0) 
            { 
                action();
                return;
            }

            // A new timer is made per call, so several Invoke calls each schedule their own run.
            DelayTimer timer = new DelayTimer(TimeSpan.FromMilliseconds(_milliseconds))
            {
                Tag = action
            };

            timer.Start();
        }

        #region DelayTimer

        private class DelayTimer
        {
            private readonly TimeSpan _interval = TimeSpan.FromMilliseconds(0);

            public DelayTimer(TimeSpan internval)
            {
                _interval = internval;
            }

            /// <summary>
            /// Held as object and cast back to Action on tick; anything else is ignored.
            /// </summary>
            public object Tag { private get; set; }

            public void Start()
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = _interval;
                timer.Tick += timer_Tick;
                timer.Start();
            }

            private void timer_Tick(object sender, EventArgs e)
            {
                DispatcherTimer timer = (DispatcherTimer)sender;
                // Stopped before the callback so it fires once even if the callback throws or
                // takes long.
                timer.Stop();

                Action callback = Tag as Action;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        #endregion
    }
}
