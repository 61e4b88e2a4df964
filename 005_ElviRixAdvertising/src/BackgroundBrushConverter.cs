/*
 * Turns a bound AdControl into its background brush. It returns a transparent brush when
 * IsBackgroundTransparent is set, black when no Background is assigned, and otherwise the
 * control's own Background. A null value gives null, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ElviRix.Advertising
{
    public class BackgroundBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            var adControl = (AdControl)value;
            if (adControl.IsBackgroundTransparent)
            {
                return new SolidColorBrush(Colors.Transparent);
            }
            if (adControl.Background == null)
            {
                return new SolidColorBrush(Colors.Black);
            }
            return adControl.Background;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
