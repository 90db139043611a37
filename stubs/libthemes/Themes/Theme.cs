// Stand-in for libthemes' theme model: a named set of colours (accent, background, foreground).
using System;
using System.Windows.Media;

namespace libthemes.Themes
{
    public class Theme
    {
        internal string Name { get; }
        internal Color Accent { get; }
        internal Color Background { get; }
        internal Color Foreground { get; }

        internal Theme(string name, Color accent, Color background, Color foreground)
        {
            Name = name;
            Accent = accent;
            Background = background;
            Foreground = foreground;
        }

        public static Theme FromName(string name)
        {
            foreach (Theme t in ThemesStyle.All)
                if (string.Equals(t.Name, name?.Trim(), StringComparison.OrdinalIgnoreCase))
                    return t;
            return null;
        }
    }
}
