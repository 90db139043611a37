// Stand-in for libmpv's VideoView (the host of mpv's video window): a plain WPF element that shows the media
// title and the OSD text instead of video, and turns WPF mouse, wheel, drop and key input into its Video* events.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using libmpv.Host.Types;
using libmpv.Player;

namespace libmpv.Host
{
    public class VideoView : Border
    {
        private readonly TextBlock title = new TextBlock { Foreground = Brushes.Gray, FontSize = 18, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center };
        private readonly TextBlock osd = new TextBlock { Margin = new Thickness(12), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, TextWrapping = TextWrapping.Wrap };
        private MpvPlayerBase player;

        public VideoView()
        {
            Background = Brushes.Black;
            Focusable = true;
            AllowDrop = true;
            ClipToBounds = true;
            var grid = new Grid();
            grid.Children.Add(title);
            grid.Children.Add(osd);
            Child = grid;
        }

        public MpvPlayerBase Player
        {
            get => player;
            set
            {
                if (player != null) { player.DisplayChanged -= OnDisplayChanged; player.View = null; }
                player = value;
                if (player != null) { player.DisplayChanged += OnDisplayChanged; player.View = this; }
                OnDisplayChanged(this, EventArgs.Empty);
            }
        }

        public event VideoMouseEventHandler<MouseStateEventArgs> VideoMouseDown;
        public event VideoMouseEventHandler<MouseStateEventArgs> VideoMouseUp;
        public event VideoMouseEventHandler<MouseStateEventArgs> VideoMouseMove;
        public event EventHandler VideoMouseLeave;
        public event VideoMouseEventHandler<MouseWheelDeltaEventArgs> VideoMouseWheel;
        public event VideoMouseEventHandler<MouseDragDropEventArgs> VideoDragDrop;
        public event KeyEventHandler VideoPreviewKeyDown;

        public void HideCursor() => Cursor = Cursors.None;

        private void OnDisplayChanged(object sender, EventArgs e)
        {
            title.Text = player?.MediaTitle ?? string.Empty;
            osd.Text = player?.OsdText ?? string.Empty;
            if (player == null) return;
            osd.FontSize = Math.Max(8, player.OsdFontSize * 0.6);
            try { osd.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(player.OsdColor)); }
            catch (FormatException) { osd.Foreground = Brushes.White; }
        }

        private static MouseInput ButtonOf(MouseButton button) =>
            button == MouseButton.Left ? MouseInput.MouseLeft : button == MouseButton.Right ? MouseInput.MouseRight : MouseInput.None;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            VideoMouseDown?.Invoke(this, new MouseStateEventArgs(ButtonOf(e.ChangedButton), e.ClickCount, e.GetPosition(this)));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            VideoMouseUp?.Invoke(this, new MouseStateEventArgs(ButtonOf(e.ChangedButton), e.ClickCount, e.GetPosition(this)));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Cursor == Cursors.None) ClearValue(CursorProperty);
            VideoMouseMove?.Invoke(this, new MouseStateEventArgs(MouseInput.None, 0, e.GetPosition(this)));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            VideoMouseLeave?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            VideoMouseWheel?.Invoke(this, new MouseWheelDeltaEventArgs(e.Delta));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files && files.Length > 0)
                VideoDragDrop?.Invoke(this, new MouseDragDropEventArgs(files));
            e.Handled = true;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!e.Handled) VideoPreviewKeyDown?.Invoke(this, e);
        }
    }
}
