/*
 * Small helpers for the ad controls: the executing assembly's version text, checks for a Windows
 * Phone 7 OS or app platform, and the sizes used for full-screen, banner and interstitial ads.
 */
using Microsoft.Phone.Controls;
using System;
using System.Globalization;
using System.Windows;

namespace ElviRix.Advertising
{
    internal static class Utility
    {
        internal static string GetVersion()
        {
            var fullName = System.Reflection.Assembly.GetExecutingAssembly().FullName;
            // Takes the text between "Version=" and the next comma in the assembly's full name; 8
            // is the length of "Version=".
            int index = fullName.IndexOf("Version=", StringComparison.Ordinal);
            int end = fullName.IndexOf(",", index, StringComparison.Ordinal);

            var version = fullName.Substring(index + 8, end - index - 8);
            return version;
        }
        internal static bool IsWp7OS()
        {
            Version osVersion = Environment.OSVersion.Version;
            // Any OS with major version 7 or lower counts as Windows Phone 7.
            return (osVersion.Major <= 7);
        }

        internal static bool IsWp7App()
        {
            string platformVersion;
            platformVersion = ManifestCapabilities.AppPlatformVersion;
            double v;
            if (double.TryParse(platformVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out v))
            {
                // A numeric platform version of 7.1 or lower, such as 7.0 or 7.1, counts as a 7
                // app, while 8.0 does not. Text that doesn't parse falls back to an exact string
                // comparison.
                return v <= 7.1;
            }
            return platformVersion == "7.1" || platformVersion == "7.0";
        }
        internal static Size GetFullScreenSize()
        {
            // An old app or an old OS gets the fixed 480 by 800 size. Otherwise the screen width
            // and height properties of AdControlBase are used.
            if (IsWp7App()|| IsWp7OS())
            {
                return new Size(480, 800);
            }
            else
            {
                return new Size(AdControlBase.OrientaionBasedScreenWidth, AdControlBase.OrientaionBasedScreenHeight);
            }
        }

        internal static Size GetBannerSize()
        {
            return new Size(480, 80);
        }

        internal static Size GetInterstitialSize()
        {
            var orientation = AdControlBase.CachedPhoneApplicationFrame.Orientation;
            // Portrait and any unlisted value give 420 by 540. None and every landscape value
            // break out of the switch to 540 by 420.
            switch (orientation)
            {
                case PageOrientation.None:
                    break;
                case PageOrientation.Portrait:
                    return new Size(420, 540);
                case PageOrientation.Landscape:
                    break;
                case PageOrientation.LandscapeLeft:
                    break;
                case PageOrientation.LandscapeRight:
                    break;
                default:
                    return new Size(420, 540);
            }
            return new Size(540, 420);
        }
    }
}
