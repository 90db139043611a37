/*
 * A control that exposes a text message and an EPG item (MagEpgItem) as dependency properties,
 * both null by default, so its XAML and its parents can bind to them.
 */
namespace belreren.Controls.Notification
{
    using System.Windows;
    using System.Windows.Controls;
    using M3U.Xtream.Entities;

    public partial class PlayerNotifications : UserControl
    {
        public static readonly DependencyProperty NotificationMessageProperty = DependencyProperty.Register(
            nameof(NotificationMessage), typeof(string), typeof(PlayerNotifications), new PropertyMetadata(null));

        public static readonly DependencyProperty EpgNotificationProperty = DependencyProperty.Register(
            nameof(EpgNotification), typeof(MagEpgItem), typeof(PlayerNotifications), new PropertyMetadata(null));

        public PlayerNotifications()
        {
            InitializeComponent();
        }

        public string NotificationMessage
        {
            // Bindings and styles set the dependency property directly and skip these wrappers, so
            // logic added here would not run on bound changes.
            get => (string) GetValue(NotificationMessageProperty);
            set => SetValue(NotificationMessageProperty, value);
        }

        public MagEpgItem EpgNotification
        {
            get => (MagEpgItem) GetValue(EpgNotificationProperty);
            set => SetValue(EpgNotificationProperty, value);
        }
    }
}
