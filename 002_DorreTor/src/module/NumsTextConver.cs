/*
 * One-way binding converter that formats an integer count for display as two digits, as the number
 * itself, or as "--".
 */
using System;
using System.Windows.Data;

namespace DorreTor.module
{
    /// <summary>
    /// 转换关注文字
    /// </summary>
    public class NumsTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int Focus = (int)value;
            if (Focus < 10)
            {
                // Single digits get a leading zero, so 7 becomes "07".
                return string.Format("0{0}", Focus);
            }
            else if (Focus < 1000)
            {
                // Returns the boxed int rather than a string, and the binding converts it; for
                // example, 42 shows as 42.
                return Focus;
            }
            else
            {
                // Values of 1000 and above, such as 1234, show as "--".
                return "--";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
