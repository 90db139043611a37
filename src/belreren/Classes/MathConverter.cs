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

        private static object DoConvert(object value, object parameter, MathOperation operation)
        {
            if (value == null || parameter == null || value == DependencyProperty.UnsetValue || parameter == DependencyProperty.UnsetValue || value == DBNull.Value || parameter == DBNull.Value)
            {
                return Binding.DoNothing;
            }
            try
            {
                double num = ToDouble(value);
                double num2 = ToDouble(parameter);
                switch (operation)
                {
                    case MathOperation.Add:
                        return num + num2;
                    case MathOperation.Divide:
                        if (num2 != 0.0)
                        {
                            return num / num2;
                        }
                        return Binding.DoNothing;
                    case MathOperation.Multiply:
                        return num * num2;
                    case MathOperation.Subtract:
                        return num - num2;
                    default:
                        return Binding.DoNothing;
                }
            }
            catch
            {
            }
            return Binding.DoNothing;
        }

        public static double ToDouble(object value)
        {
            return (value == null) ? 0.0 : System.Convert.ToDouble(value, InvariantCulture);
        }
    }
}
