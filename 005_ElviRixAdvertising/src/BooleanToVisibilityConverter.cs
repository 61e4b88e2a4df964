/*
 * Maps a bound boolean to Visibility, treating null as false so the element collapses. Converting
 * back maps only Visible to true, and Collapsed gives false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
namespace ElviRix.Advertising
{
    public class BooleanToVisibilityConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            // A non-boolean value makes this unboxing cast throw an InvalidCastException.
            var boolValue = (bool) value;
            return boolValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visible = (Visibility)value;
            return visible == Visibility.Visible;
        }
    }
}
