// Stand-in for libmpv's video view input types: mouse, wheel and drop event arguments and their handler.
using System;
using System.Windows;

namespace libmpv.Host.Types
{
    public delegate void VideoMouseEventHandler<T>(object sender, T e) where T : EventArgs;

    public enum MouseInput
    {
        None,
        MouseLeft,
        MouseRight
    }

    public class MouseStateEventArgs : EventArgs
    {
        public MouseStateEventArgs(MouseInput button, int clickCount, Point location)
        {
            Button = button;
            ClickCount = clickCount;
            Location = location;
        }

        public MouseInput Button { get; }
        public int ClickCount { get; }
        public Point Location { get; }
    }

    public class MouseWheelDeltaEventArgs : EventArgs
    {
        public MouseWheelDeltaEventArgs(int delta)
        {
            Delta = delta;
        }

        public int Delta { get; }
    }

    public class MouseDragDropEventArgs : EventArgs
    {
        public MouseDragDropEventArgs(string[] files)
        {
            Files = files;
        }

        public string[] Files { get; }
    }
}
