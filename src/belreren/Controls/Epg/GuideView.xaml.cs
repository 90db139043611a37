/*
 * WPF control that displays a single MagEpgItem guide entry with an adjustable font size, exposed
 * as dependency properties for binding. It contains no logic beyond storing these two values.
 */
namespace belreren.Controls.Epg
{
    using System.Windows;
    using System.Windows.Controls;
    using M3U.Xtream.Entities;

    public partial class GuideView : UserControl
    {
        public GuideView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty EpgSourceProperty =
            DependencyProperty.Register(nameof(EpgSource), typeof(MagEpgItem),
                typeof(GuideView), new PropertyMetadata(null));


        /// <summary>
        /// Default 18.0 matches the guide font size used by GuideChannelView.
        /// </summary>
        public static readonly DependencyProperty EpgFontSizeProperty =
            DependencyProperty.Register(nameof(EpgFontSize), typeof(double),
                typeof(GuideView), new PropertyMetadata(18.0));

        public MagEpgItem EpgSource
        {
            get => (MagEpgItem) GetValue(EpgSourceProperty);

            set => SetValue(EpgSourceProperty, value);
        }

        public double EpgFontSize
        {
            get => (double) GetValue(EpgFontSizeProperty);

            set => SetValue(EpgFontSizeProperty, value);
        }
    }
}
