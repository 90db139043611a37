// Stand-in for libmpv's player support types: error arguments, exception, raw property API and time formatting.
using System;
using System.Globalization;

namespace libmpv.Player
{
    public class MpvErrorEventArgs : EventArgs
    {
        public MpvErrorEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public class MpvPlayerException : Exception
    {
        public MpvPlayerException(string message) : base(message)
        {
        }
    }

    public class MpvApi
    {
        // Raw mpv properties have no effect on the stand-in.
        public void SetPropertyString(string name, string value)
        {
        }
    }

    public static class FormatTimeHelper
    {
        public static string ConvertSecToTime(double seconds)
        {
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds < 0) seconds = 0;
            TimeSpan t = TimeSpan.FromSeconds(Math.Floor(seconds));
            return t.TotalHours >= 1
                ? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)t.TotalHours, t.Minutes, t.Seconds)
                : string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", t.Minutes, t.Seconds);
        }
    }
}
