/*
 * Binding converter that maps an integer focus state to one of three localized labels; it works in
 * one direction only.
 */
using System;
using System.Windows.Data;
using DorreTor.lang;

namespace DorreTor.module
{
    /// <summary>
    /// 转换Focus文字
    /// </summary>
    public class FouceTextConver : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed int: any other type throws InvalidCastException, and null
            // throws NullReferenceException.
            int KeyState = (int)value;
            switch (KeyState)
            {
                case 0:
                    return AppResource.AddFocus;
                case 1:
                    return AppResource.HasFocus;
                case 2:
                    return AppResource.EverFocus;
                // Any value other than 1 or 2, such as -1 or 5, shows the same text as 0.
                default:
                    return AppResource.AddFocus;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two-way bindings that write back through this converter will throw.
            throw new NotSupportedException();
        }
    }
}
