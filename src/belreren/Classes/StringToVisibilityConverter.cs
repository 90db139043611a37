/*
 * Collapses an element unless it is bound to a string that the IsNullOrEmpty extension reports as
 * non-empty. "abc" gives Visible, while null or a non-string such as a boxed int gives Collapsed.
 * ConvertBack returns Binding.DoNothing, so the source is never updated.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using libmpv.Extensions;

namespace belreren.Classes
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public sealed class StringToVisibilityConverter : IValueConverter
    {
        public StringToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text;
            if ((text = (value as string)) == null)
            {
                return Visibility.Collapsed;
            }
            return !text.IsNullOrEmpty() ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
