/*
 * Holds the application's preferences as plain settable properties with a parameterless
 * constructor, so the object can be created empty and filled one value at a time. Nothing
 * validates ranges or formats: strings start null, numbers start at zero, and any assigned value
 * is kept as is.
 */
namespace belreren.Config
{
    public class SettingsItem
    {
        public SettingsItem()
        {
        }

        public string Theme { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsMaximized { get; set; }

        public bool AutoUpdate { get; set; }

        public bool IsLogging { get; set; }

        public int SortType { get; set; }

        public double AccountSize { get; set; }

        public bool AccountView { get; set; }

        public bool IsLogo { get; set; }

        public double LogoSize { get; set; }

        public bool IsOsd { get; set; }

        public bool AutohidePlaylist { get; set; }

        public double Volume { get; set; }

        public double Contrast { get; set; }

        public double Brightness { get; set; }

        public double Saturation { get; set; }

        public double Hue { get; set; }

        /// <summary>
        /// The player page maps a same-named setting as 0 to repeat off, 1 to repeat one, and any
        /// other value to repeat all.
        /// </summary>
        public int RepeatMode { get; set; }

        public bool IsDigitalClock { get; set; }

        public double DigitalClockFontSize { get; set; }

        /// <summary>
        /// The player page reads a same-named setting: 0 is top-right, 1 bottom-right, 2 top-left
        /// and 3 bottom-left; any other value leaves the clock where its layout puts it.
        /// </summary>
        public int DigitalClockAlignment { get; set; }

        public double PipWidth { get; set; }

        public double PipHeight { get; set; }

        public double PipTop { get; set; }

        public double PipLeft { get; set; }

        public double PlaylistWidth { get; set; }

        public double PlayerFontSize { get; set; }

        public string AudioDevice { get; set; }

        public string PlayerUserAgent { get; set; }

        public string HeaderFields { get; set; }

        public string Referrer { get; set; }

        public string HttpProxy { get; set; }

        public int NetworkTimeout { get; set; }

        public string RecordingLocation { get; set; }

        public string SnapshotsLocation { get; set; }

        public string SubtitleLocation { get; set; }

        public string Pin { get; set; }
    }
}
