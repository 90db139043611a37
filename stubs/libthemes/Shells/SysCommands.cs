// Stand-in for libthemes' SysCommands: window dragging and keeping the display awake during playback.
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

namespace libthemes.Shells
{
    public static class SysCommands
    {
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void CaptionDragMove(Window window, Point screenPoint)
        {
            if (window == null || Mouse.LeftButton != MouseButtonState.Pressed) return;
            window.DragMove();
        }

        public static void ToogleScreenSaver(bool enable)
        {
            SetThreadExecutionState(enable ? ES_CONTINUOUS : ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);
        }
    }
}
