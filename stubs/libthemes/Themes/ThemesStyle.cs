// Stand-in for libthemes' built-in themes: the eight themes that the theme switch cycles through.
using System.Windows.Media;

namespace libthemes.Themes
{
    public static class ThemesStyle
    {
        private static readonly Color Dark = Color.FromRgb(0x1E, 0x1E, 0x1E);
        private static readonly Color Bright = Color.FromRgb(0xF2, 0xF2, 0xF2);

        public static readonly Theme Red = new Theme("red", Color.FromRgb(0xE5, 0x39, 0x35), Dark, Colors.White);
        public static readonly Theme Orange = new Theme("orange", Color.FromRgb(0xFB, 0x8C, 0x00), Dark, Colors.White);
        public static readonly Theme Pink = new Theme("pink", Color.FromRgb(0xD8, 0x1B, 0x60), Dark, Colors.White);
        public static readonly Theme Green = new Theme("green", Color.FromRgb(0x43, 0xA0, 0x47), Dark, Colors.White);
        public static readonly Theme Teal = new Theme("teal", Color.FromRgb(0x00, 0x89, 0x7B), Dark, Colors.White);
        public static readonly Theme Blue = new Theme("blue", Color.FromRgb(0x1E, 0x88, 0xE5), Dark, Colors.White);
        public static readonly Theme Light = new Theme("light", Color.FromRgb(0x1E, 0x88, 0xE5), Bright, Color.FromRgb(0x20, 0x20, 0x20));
        public static readonly Theme White = new Theme("white", Color.FromRgb(0x60, 0x60, 0x60), Colors.White, Colors.Black);

        internal static readonly Theme[] All = { Red, Orange, Pink, Green, Teal, Blue, Light, White };
    }
}
