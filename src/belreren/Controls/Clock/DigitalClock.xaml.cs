/*
 * WPF clock control that only holds time values and a font size as dependency properties so they
 * can be bound and styled. Nothing in this class advances the time; Hours, Minutes and Seconds
 * change only when callers or bindings set them.
 */
namespace belreren.Controls.Clock
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class DigitalClock : UserControl
    {
        public DigitalClock()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Default 26.667 matches the default DigitalClockFontSize in the settings, so an unbound
        /// clock looks the same as a freshly configured one.
        /// </summary>
        public static readonly DependencyProperty ClockFontSizeProperty = DependencyProperty.Register(
            nameof(ClockFontSize), typeof(double), typeof(DigitalClock), new PropertyMetadata(26.667));

        public double ClockFontSize
        {
            get => (double) GetValue(ClockFontSizeProperty);
            set => SetValue(ClockFontSizeProperty, value);
        }

        /// <summary>
        /// Hours, Minutes and Seconds default to 0 and carry no range validation, so any int a
        /// caller sets is stored as given.
        /// </summary>
        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(
            nameof(Hours), typeof(int), typeof(DigitalClock), new PropertyMetadata(0));


        public int Hours
        {
            get => (int) GetValue(HoursProperty);
            set => SetValue(HoursProperty, value);
        }

        public static readonly DependencyProperty MinutesProperty =
            DependencyProperty.Register(nameof(Minutes), typeof(int),
                typeof(DigitalClock), new PropertyMetadata(0));

        public int Minutes
        {
            get => (int) GetValue(MinutesProperty);
            set => SetValue(MinutesProperty, value);
        }

        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(
            nameof(Seconds),
            typeof(int), typeof(DigitalClock), new PropertyMetadata(0));

        public int Seconds
        {
            get => (int) GetValue(SecondsProperty);

            set => SetValue(SecondsProperty, value);
        }
    }
}
