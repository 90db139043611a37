/*
 * Routed event data carrying the path of a downloaded subtitle file; the path is set once in the
 * constructor and is read-only afterwards.
 */
using System.Windows;

namespace belreren.Controls.Subtitles
{
    public class DownloadedSubEventArgs : RoutedEventArgs
    {
        public DownloadedSubEventArgs(RoutedEvent routedEvent, string filePath) : base(routedEvent)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
