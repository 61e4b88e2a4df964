/*
 * Start opens a popup holding a text block and starts a dispatcher timer. Update runs once
 * straight away and then on every tick, optionally forcing a garbage collection before showing the
 * usage in kilobytes. Stop halts the timer and closes the popup. The timer field doubles as the
 * running flag, so Start does nothing until Stop has cleared it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Microsoft.Phone.Info;

namespace MemoryDiagnostics
{
    /// <summary>
    /// Shows the app's current memory use in a popup, refreshed on a timer, while switched on in
    /// the settings.
    /// </summary>
    public static class MemoryDiagnosticsHelper
    {
        private static DispatcherTimer timer;
        private static Popup popup;
        private static TextBlock text;
        private static bool forceGc;

        public static bool isStart
        {
            get { return timer != null; }
        }

        public static void Start(TimeSpan timespan, bool forceGc)
        {
            if (timer != null) return;
            MemoryDiagnosticsHelper.forceGc = forceGc;
            text = new TextBlock();
            popup = new Popup { Child = text, IsOpen = true };
            timer = new DispatcherTimer { Interval = timespan };
            timer.Tick += (s, e) => Update();
            Update();
            timer.Start();
        }

        public static void Stop()
        {
            if (timer == null) return;
            timer.Stop();
            timer = null;
            popup.IsOpen = false;
            popup = null;
        }

        private static void Update()
        {
            if (forceGc) GC.Collect();
            // Integer division gives whole kilobytes, e.g. 2,500,000 bytes show as 2441 with the
            // culture's grouping.
            text.Text = string.Format("{0:N0} KB", DeviceStatus.ApplicationCurrentMemoryUsage / 1024);
        }
    }
}
