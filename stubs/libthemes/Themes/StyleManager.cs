// Stand-in for libthemes' StyleManager: puts the chosen theme's brushes into the application's resources.
using System.Windows;
using System.Windows.Media;

namespace libthemes.Themes
{
    public static class StyleManager
    {
        public static void SetAppTheme(Theme theme)
        {
            ResourceDictionary r = Application.Current.Resources;
            Color hover = Color.FromArgb(0x40, theme.Foreground.R, theme.Foreground.G, theme.Foreground.B);
            r["AccentColorBrush"] = Frozen(theme.Accent);
            r["BackgroundColorBrush"] = Frozen(theme.Background);
            r["SolidBackgroundBrush"] = Frozen(theme.Background);
            r["ForegroundColorBrush"] = Frozen(theme.Foreground);
            r["IconForegroundBrush"] = Frozen(theme.Foreground);
            r["MouseOverBrush"] = Frozen(hover);
            r["PillBtnHoverBackground"] = Frozen(hover);
        }

        private static SolidColorBrush Frozen(Color c)
        {
            var b = new SolidColorBrush(c);
            b.Freeze();
            return b;
        }
    }
}
