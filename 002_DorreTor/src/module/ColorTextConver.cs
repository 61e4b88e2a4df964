/*
 * Turns an int status into a color string for XAML bindings. A value of 0, or any value other than
 * 1 or 2, gives a fixed hex color; 1 and 2 give the theme's PhoneForegroundBrush color as text.
 * ConvertBack is not supported.
 */
using System;
using System.Windows.Data;////IValueConveter
using System.Windows;////Application
using System.Windows.Media;////SolidColorBrush, SolidColorBrush

namespace DorreTor.module
{
   	public class ColorTextConver : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The bound value must be a boxed int, or this cast throws.
			int i = (int)value;
			switch (i)
			{
				case 0:
					return "#558c2e";
				case 1:
				case 2:
					return (Application.Current.Resources["PhoneForegroundBrush"] as SolidColorBrush).Color.ToString();
				default:
					return "#558c2e";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
