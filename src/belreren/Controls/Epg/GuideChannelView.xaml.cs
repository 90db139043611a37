/*
 * WPF control that shows the guide entries of one channel, held as an observable MagEpgItem
 * collection, together with the channel name and a font size. It turns its cancel button's click
 * into its own bubbling CancelEpgClick routed event, so an ancestor element can react without
 * knowing the button.
 */
namespace belreren.Controls.Epg
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using M3U.Xtream.Entities;

    public partial class GuideChannelView : UserControl
    {
        public GuideChannelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An ObservableCollection lets bound views follow added or removed entries; the default is
        /// null, so nothing is shown until a collection is assigned.
        /// </summary>
        public static readonly DependencyProperty GuideSourceProperty = DependencyProperty.Register(
            nameof(GuideSource), typeof(ObservableCollection<MagEpgItem>),
            typeof(GuideChannelView), new PropertyMetadata(null));

        public static readonly DependencyProperty GuideFontSizeProperty =
            DependencyProperty.Register(nameof(GuideFontSize), typeof(double),
                typeof(GuideChannelView), new PropertyMetadata(18.0));

        /// <summary>
        /// Bubble routing lets any ancestor handle the cancel through an attached handler, not only
        /// code holding a direct reference to this control.
        /// </summary>
        public static readonly RoutedEvent CancelEpgClickEvent =
            EventManager.RegisterRoutedEvent(nameof(CancelEpgClick), RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(GuideChannelView));

        public event RoutedEventHandler CancelEpgClick
        {
            add => AddHandler(CancelEpgClickEvent, value);

            remove => RemoveHandler(CancelEpgClickEvent, value);
        }

        public static readonly DependencyProperty EpgChannelNameProperty =
            DependencyProperty.Register(nameof(EpgChannelName), typeof(string),
                typeof(GuideChannelView), new PropertyMetadata(null));

        public double GuideFontSize
        {
            get => (double) GetValue(GuideFontSizeProperty);

            set => SetValue(GuideFontSizeProperty, value);
        }

        public ObservableCollection<MagEpgItem> GuideSource
        {
            get => (ObservableCollection<MagEpgItem>) GetValue(GuideSourceProperty);

            set => SetValue(GuideSourceProperty, value);
        }

        public string EpgChannelName
        {
            get => (string) GetValue(EpgChannelNameProperty);

            set => SetValue(EpgChannelNameProperty, value);
        }

        private void EpgCancelButtonOnClick(object sender, RoutedEventArgs e)
        {
            // The new args name this control as the source, so handlers see the guide view rather
            // than the inner button as the origin.
            RaiseEvent(new RoutedEventArgs(CancelEpgClickEvent, this));
        }
    }
}
