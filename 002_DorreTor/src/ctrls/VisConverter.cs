/*
 * Converts a double to Visibility for one-way bindings, showing the element only when the value is
 * exactly 1.0. ConvertBack is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.IO.IsolatedStorage;
namespace DorreTor.ctrls
{
    public class VisConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Equality is exact, so 1.0000001 or 2 gives Collapsed. A value that is not a boxed
            // double makes the cast throw, and null gives NullReferenceException.
            return (double)value == 1 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
