// Stand-in for libthemes' MetroWindow: a plain WPF Window whose fullscreen and picture-in-picture switches change its style and state.
using System.Windows;

namespace libthemes.Controls
{
    public class MetroWindow : Window
    {
        private bool isFullscreen;
        private bool isPiP;
        private WindowStyle savedStyle = WindowStyle.SingleBorderWindow;
        private WindowState savedState = WindowState.Normal;
        private ResizeMode savedResize = ResizeMode.CanResize;

        public bool IsFullscreen
        {
            get { return isFullscreen; }
            set
            {
                if (isFullscreen == value) return;
                isFullscreen = value;
                if (value)
                {
                    if (!isPiP) Save();
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.NoResize;
                    WindowState = WindowState.Normal;
                    WindowState = WindowState.Maximized;
                }
                else if (!isPiP)
                {
                    Restore();
                }
                Topmost = isPiP && !value;
            }
        }

        public bool IsPiPChanged
        {
            get { return isPiP; }
            set
            {
                if (isPiP == value) return;
                isPiP = value;
                if (value)
                {
                    if (!isFullscreen) Save();
                    WindowStyle = WindowStyle.None;
                    ResizeMode = ResizeMode.CanResize;
                    WindowState = WindowState.Normal;
                    Topmost = true;
                }
                else
                {
                    Topmost = false;
                    if (!isFullscreen) Restore();
                }
            }
        }

        private void Save()
        {
            savedStyle = WindowStyle;
            savedState = WindowState;
            savedResize = ResizeMode;
        }

        private void Restore()
        {
            WindowStyle = savedStyle;
            ResizeMode = savedResize;
            WindowState = savedState;
        }
    }
}
