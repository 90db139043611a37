/*
 * Relays a click on the close button as CloseClick, a bubbling routed event raised with the
 * control itself as source, so the control or any ancestor can handle it through AddHandler or the
 * event accessors.
 */
namespace belreren.Controls.Notification
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class KeyboardControl : UserControl
    {
        public static readonly RoutedEvent CloseClickEvent = EventManager.RegisterRoutedEvent(
            nameof(CloseClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyboardControl));

        public KeyboardControl()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler CloseClick
        {
            add => AddHandler(CloseClickEvent, value);
            remove => RemoveHandler(CloseClickEvent, value);
        }

        private void CloseButtonOnClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(CloseClickEvent, this));
        }
    }
}
