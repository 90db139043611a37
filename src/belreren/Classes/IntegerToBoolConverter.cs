/*
 * Turns a boxed int into true only when it is positive: 3 gives true, while 0, -2 or null give
 * false. Any other boxed type makes the cast throw. ConvertBack returns the parameter for true,
 * and UnsetValue otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntegerToBoolConverter : IValueConverter
    {
        public IntegerToBoolConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && (int)value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null && (bool)value) ? parameter : DependencyProperty.UnsetValue;
        }
    }
}
