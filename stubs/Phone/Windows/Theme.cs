// Stand-in for the phone's theme resources (PhoneAccentBrush, PhoneTextTitle1Style,
// PhoneFontSizeLarge...): fixed values of one dark-theme phone.
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows
{
    internal static class Theme
    {
        internal static object Get(string key)
        {
            if (key == null || !key.StartsWith("Phone")) return null;
            if (key.EndsWith("Brush")) return new SolidColorBrush(Color(key));
            if (key.EndsWith("Color")) return Color(key);
            if (key.EndsWith("Style")) return new Style(key.Contains("Text") ? typeof(TextBlock) : typeof(FrameworkElement));
            // Every PhoneFontSize key gives 24 here, while the phone's theme gives each size
            // (Small, Normal, Large...) its own value.
            if (key.StartsWith("PhoneFontSize")) return 24.0;
            if (key.StartsWith("PhoneFontFamily")) return new FontFamily("Segoe WP");
            if (key == "PhoneDarkThemeVisibility") return Visibility.Visible;
            if (key == "PhoneLightThemeVisibility") return Visibility.Collapsed;
            if (key.EndsWith("Opacity")) return 1.0;
            if (key.EndsWith("Thickness") || key.EndsWith("Margin") || key.EndsWith("Overhang")) return new Thickness(12);
            return null;
        }

        static Media.Color Color(string key)
        {
            if (key.StartsWith("PhoneAccent")) return Media.Color.FromArgb(255, 27, 161, 226);
            if (key.StartsWith("PhoneBackground") || key.StartsWith("PhoneChrome")) return Colors.Black;
            if (key.StartsWith("PhoneSubtle") || key.StartsWith("PhoneDisabled")) return Colors.Gray;
            if (key.StartsWith("PhoneTransparent")) return Colors.Transparent;
            return Colors.White;
        }
    }
}
