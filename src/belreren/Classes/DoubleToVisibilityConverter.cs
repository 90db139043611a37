/*
 * Shows an element only for a double between 0 and 100 inclusive: 50.0 gives Visible, while 100.5
 * or -1 gives Hidden. A boxed int or null gives Hidden because only a double passes the type test.
 * ConvertBack always returns 0.0.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    [ValueConversion(typeof(double), typeof(Visibility))]
    public sealed class DoubleToVisibilityConverter : IValueConverter
    {
        public DoubleToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double num;
            if (!(value is double))
            {
                return Visibility.Hidden;
            }
            num = (double)value;
            // NaN fails both comparisons, so it yields Visible.
            return (num > 100.0 || num < 0.0) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0.0;
        }
    }
}
