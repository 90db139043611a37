/*
 * Applies one arithmetic operation, chosen by the Operation property, to the bound value and the
 * converter parameter. Both are read as doubles with the invariant culture, whatever culture
 * argument is passed. Missing or unset inputs, an unknown operation, division by zero and any
 * conversion failure all return Binding.DoNothing, which leaves the target unchanged. ConvertBack
 * never writes back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace belreren.Classes
{
    public sealed class MathConverter : IValueConverter
    {
        private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

        public MathConverter()
        {
        }

        public MathOperation Operation { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DoConvert(value, parameter, Operation);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// Example: value 200 and parameter "2" with Divide give 100, while parameter "0" gives
        /// DoNothing rather than infinity.
        /// </summary>
        private static object DoConvert(object value, object parameter, MathOperation operation)
        {
            if (value == null || parameter == null || value == DependencyProperty.UnsetValue || parameter == DependencyProperty.UnsetValue || value == DBNull.Value || parameter == DBNull.Value)
            {
                return Binding.DoNothing;
            }
            try
            {
                double left = ToDouble(value);
                double right = ToDouble(parameter);
                switch (operation)
                {
                    case MathOperation.Add:
                        return left + right;
                    case MathOperation.Divide:
                        if (right != 0.0)
                        {
                            return left / right;
                        }
                        return Binding.DoNothing;
                    case MathOperation.Multiply:
                        return left * right;
                    case MathOperation.Subtract:
                        return left - right;
                    default:
                        return Binding.DoNothing;
                }
            }
            catch
            {
            }
            return Binding.DoNothing;
        }

        /// <summary>
        /// Null becomes 0.0. Strings parse with a dot as the decimal separator, so "1.5" is 1.5
        /// even under a comma culture.
        /// </summary>
        public static double ToDouble(object value)
        {
            return (value == null) ? 0.0 : System.Convert.ToDouble(value, InvariantCulture);
        }
    }
}
