// Stand-in for libthemes' NumericUpDown: a text box holding a nullable number, bindable through the Value dependency property.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace libthemes.Controls
{
    public class NumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public NumericUpDown()
        {
            MinWidth = 40;
            TextChanged += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(Text)) { Value = null; return; }
                if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double v) && v != Value) Value = v;
            };
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumericUpDown)d;
            var value = (double?)e.NewValue;
            bool same = double.TryParse(box.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double shown) ? value == shown : value == null;
            if (!same) box.Text = value == null ? string.Empty : value.Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
