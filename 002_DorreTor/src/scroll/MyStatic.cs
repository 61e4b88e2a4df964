using System;
using System.Globalization;
using System.Windows;
using Microsoft.Phone.Shell;

namespace DorreTor.scroll
{
    /// <summary>
    /// App-wide state shared by pages: the text colour for the current theme, the system tray's
    /// wait indicator, and the slide control's completion flag.
    /// </summary>
    public static class MyStatic
    {
        /// <summary>
        /// Text colour picked by App from the theme's background.
        /// </summary>
        public static string strcolor;

        /// <summary>
        /// Set while a slide of SilderControl has completed its move.
        /// </summary>
        public static bool isComelt;

        /// <summary>
        /// The system tray's progress indicator, shown on the current page while waiting.
        /// </summary>
        public static ProgressIndicator pi = new ProgressIndicator();

        /// <summary>
        /// Shows the tray's busy indicator with text, the tray at the given opacity.
        /// </summary>
        public static void WaitState(string text, double opacity)
        {
            pi.Text = text;
            pi.IsIndeterminate = true;
            pi.IsVisible = true;
            SystemTray.Opacity = opacity;
            var page = App.Current.RootFrame.Content as DependencyObject;
            if (page != null)
            {
                SystemTray.SetProgressIndicator(page, pi);
            }
        }

        public static void WaitState()
        {
            WaitState("", 0);
        }

        /// <summary>
        /// Hides the busy indicator.
        /// </summary>
        public static void Cancel()
        {
            pi.IsVisible = false;
            pi.IsIndeterminate = false;
            pi.Text = "";
        }

        /// <summary>
        /// The month's name for the lock-screen preview's date, e.g. 12 gives "December".
        /// </summary>
        public static string GetMouth(int month)
        {
            return CultureInfo.GetCultureInfo("en-US").DateTimeFormat.GetMonthName(month);
        }
    }
}
