/*
 * Initializes the dispatcher helper when the application object is built, then applies the red
 * theme after base startup runs.
 */
using System.Windows;
using libthemes.Themes;
using belreren.Helpers;

namespace Playback
{
    public sealed partial class PlayerApp : Application
    {
        public PlayerApp()
        {
            DispatcherHelper.Initialize();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            StyleManager.SetAppTheme(ThemesStyle.Red);
        }
    }
}
