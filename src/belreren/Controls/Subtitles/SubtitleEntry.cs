/*
 * Wraps one subtitle search result for display, exposing its name, language, rating and release,
 * plus a command that downloads it. Download reports progress through DownloadState, which raises
 * a change notification, saves the file to the configured subtitle folder, and passes the
 * resulting path, or null, to every DownloadCompleteAction subscriber.
 */
using libmpv.OpenSubtitles.Models;
using belreren.Notify;
using Subs = libmpv.OpenSubtitles.Models.Subtitles;

namespace belreren.Controls.Subtitles
{
    public class SubtitleEntry : NotifyPropertyBase
    {
        private readonly Subs _subtitles;
        private string _downloadState;

        public SubtitleEntry(Subs subtitles)
        {
            _subtitles = subtitles;
        }

        public SubtitleEntry(Subs subtitles, System.Action<string> downloadCompleteAction) : this(subtitles)
        {
            DownloadCompleteAction += downloadCompleteAction;
        }

        public string Name => _subtitles.SubFileName;

        public string Language => _subtitles.LanguageName;

        public string Rating => _subtitles.SubRating;

        public string Release => _subtitles.MovieReleaseName;

        public string DownloadState {
            get => _downloadState;
            set {
                _downloadState = value;
                OnPropertyRaised("DownloadState");
            }
        }

        /// <summary>
        /// Each read builds a new command bound to Download.
        /// </summary>
        public Classes.IRelayCommand DownloadCommand => new Classes.RelayCommand(Download);

        public async void Download()
        {
            var location = MainWindow.ConfigMng.Instance.SubtitleLocation;
            DownloadState = "Downloading..";

            var filePath = await _subtitles.Download(location);
            // A null path is treated as failure, but subscribers are still called with that null,
            // so they must check for it.
            DownloadState = filePath != null ? "  Downloaded" : "  Failed";
            DownloadCompleteAction?.Invoke(filePath);
        }

        public event System.Action<string> DownloadCompleteAction;

        public Subs Subtitle => _subtitles;
    }
}
