// Stand-in for libmpv's MpvPlayerBase (the mpv video player). It decodes and shows nothing: it opens the source
// to find out whether it can be played, keeps every value the program sets and reads, runs a playback clock,
// records the source's bytes, and raises its events in the order mpv does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using libmpv.Foundation;

namespace libmpv.Player
{
    public abstract class MpvPlayerBase
    {
        private const string VideoKind = "video", AudioKind = "audio", SubKind = "sub";

        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
        private readonly DispatcherTimer clock;
        private readonly Stopwatch watch = new Stopwatch();
        private readonly List<string> subtitleFiles = new List<string>();
        private int generation;
        private bool paused;
        private double basePosition;
        private CancellationTokenSource recording;

        internal System.Windows.FrameworkElement View;
        internal string OsdText;
        internal event EventHandler DisplayChanged;

        protected MpvPlayerBase()
        {
            clock = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, OnClock, dispatcher) { IsEnabled = false };
        }

        public MpvApi Api { get; } = new MpvApi();
        public bool IsMediaLoaded { get; private set; }
        public bool IsPlaying => IsMediaLoaded && !paused;
        public bool IsRecording => recording != null;
        public bool IsPausedForCache { get; private set; }
        public bool IsMuted { get; set; }
        public int Volume { get; set; } = 100;
        public double Duration { get; private set; }
        public string MediaTitle { get; private set; }
        public string CurrentUrl { get; private set; }
        public string AspectRatio { get; set; }
        public long Contrast { get; set; }
        public long Brightness { get; set; }
        public long Saturation { get; set; }
        public long Hue { get; set; }
        public string HeaderFields { get; set; }
        public string Referrer { get; set; }
        public string UserAgent { get; set; }
        public long NetworkTimeout { get; set; } = 60;
        public string HttpProxy { get; set; }
        public long OsdFontSize { get; set; } = 55;
        public long OsdBorderSize { get; set; } = 3;
        public string OsdColor { get; set; } = "#FFFFFFFF";
        public string OsdBorderColor { get; set; } = "#FF000000";
        public string AudioDevice { get; set; } = "auto";
        public Dictionary<string, Dictionary<string, string>> TrackList { get; private set; } = new Dictionary<string, Dictionary<string, string>>();

        private string videoTrack = "no", audioTrack = "no", subtitleTrack = "no";
        public string VideoTrack { get => videoTrack; set => videoTrack = TrackId(VideoKind, value); }
        public string AudioTrack { get => audioTrack; set => audioTrack = TrackId(AudioKind, value); }
        public string SubtitleTrack { get => subtitleTrack; set => subtitleTrack = TrackId(SubKind, value); }

        public double Position
        {
            get
            {
                double p = basePosition + watch.Elapsed.TotalSeconds;
                return Duration > 0 ? Math.Min(p, Duration) : p;
            }
            set
            {
                if (!IsMediaLoaded) return;
                basePosition = Math.Max(0, Duration > 0 ? Math.Min(value, Duration) : value);
                if (watch.IsRunning) watch.Restart(); else watch.Reset();
            }
        }

        public event EventHandler MediaLoaded;
        public event EventHandler MediaUnloaded;
        public event EventHandler MediaFinished;
        public event EventHandler MediaPaused;
        public event EventHandler MediaResumed;
        public event EventHandler MediaTracksChanged;
        public event EventHandler<MpvErrorEventArgs> MediaError;

        public List<AudioDeviceEntry> AudioDeviceList()
        {
            // Only the autoselect entry is returned here, whereas mpv's audio-device-list also
            // names each output device it finds.
            return new List<AudioDeviceEntry> { new AudioDeviceEntry("auto", "Autoselect device") };
        }

        public void Load(string url, string title, bool force)
        {
            Unload();
            int gen = ++generation;
            CurrentUrl = url;
            MediaTitle = string.IsNullOrEmpty(title) ? Extensions.StringExtensions.SafeFileName(url) : title;
            paused = false;
            IsPausedForCache = true;
            Display();
            OpenAsync(url).ContinueWith(t => dispatcher.BeginInvoke(new Action(() => Opened(gen, t))));
        }

        public void Resume()
        {
            if (!paused) return;
            paused = false;
            if (!IsMediaLoaded) return;
            watch.Start();
            clock.Start();
            Raise(() => MediaResumed);
        }

        public void Pause()
        {
            if (paused) return;
            paused = true;
            if (!IsMediaLoaded) return;
            Freeze();
            Raise(() => MediaPaused);
        }

        public void Stop()
        {
            bool active = IsMediaLoaded || IsPausedForCache;
            Unload();
            if (active) Raise(() => MediaUnloaded);
        }

        public void ShowText(string text, string durationMs)
        {
            OsdText = text;
            Display();
            if (string.IsNullOrEmpty(text)) return;
            double.TryParse(durationMs, NumberStyles.Float, CultureInfo.InvariantCulture, out double ms);
            // An unparsable or non-positive duration shows the text for 3000 ms here, whereas mpv
            // falls back to its osd-duration (1000 ms by default) for -1.
            var hide = new DispatcherTimer(DispatcherPriority.Background, dispatcher) { Interval = TimeSpan.FromMilliseconds(ms > 0 ? ms : 3000) };
            hide.Tick += (s, e) =>
            {
                hide.Stop();
                if (OsdText == text) { OsdText = null; Display(); }
            };
            hide.Start();
        }

        public void ShowInfo()
        {
            string info = MediaTitle + Environment.NewLine + CurrentUrl + Environment.NewLine
                + FormatTimeHelper.ConvertSecToTime(Position) + " / " + FormatTimeHelper.ConvertSecToTime(Duration)
                + Environment.NewLine + "Volume: " + Volume + (IsMuted ? " (muted)" : string.Empty)
                + (string.IsNullOrEmpty(AspectRatio) ? string.Empty : Environment.NewLine + "Aspect: " + AspectRatio);
            ShowText(info, "1000");
        }

        public void TakeSnapshot(string filePath)
        {
            if (!IsMediaLoaded || View == null || View.ActualWidth < 1 || View.ActualHeight < 1)
                throw new MpvPlayerException("Nothing is shown to take a snapshot of.");
            // The image is a render of the WPF element that hosts the player, not a decoded video
            // frame as mpv's screenshot commands produce.
            var bitmap = new RenderTargetBitmap((int)View.ActualWidth, (int)View.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(View);
            string ext = Path.GetExtension(filePath).ToUpperInvariant();
            BitmapEncoder encoder = ext == ".JPG" || ext == ".JPEG" ? new JpegBitmapEncoder() : new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            using (var file = File.Create(filePath)) encoder.Save(file);
        }

        public void AddSubtitle(string path)
        {
            if (!IsMediaLoaded) return;
            subtitleFiles.Add(path);
            subtitleTrack = subtitleFiles.Count.ToString(CultureInfo.InvariantCulture);
            BuildTrackList();
        }

        public void RemoveSubtitle()
        {
            int index;
            if (!int.TryParse(subtitleTrack, out index) || index < 1 || index > subtitleFiles.Count) return;
            subtitleFiles[index - 1] = null;
            subtitleTrack = "no";
            BuildTrackList();
        }

        public void StartRecording(string filePath)
        {
            if (!IsMediaLoaded || recording != null) return;
            var cts = new CancellationTokenSource();
            recording = cts;
            string source = CurrentUrl;
            Task.Run(() => RecordAsync(source, filePath, cts.Token));
        }

        public void StopRecording()
        {
            recording?.Cancel();
            recording = null;
        }

        // mpv's config file and Lua/JavaScript scripts need mpv itself; the stand-in has nothing to apply them to.
        public void LoadConfig(string confPath)
        {
        }

        public void LoadScripts(string dir)
        {
        }

        private void Unload()
        {
            generation++;
            StopRecording();
            clock.Stop();
            watch.Reset();
            basePosition = 0;
            Duration = 0;
            IsMediaLoaded = false;
            IsPausedForCache = false;
            CurrentUrl = null;
            MediaTitle = null;
            subtitleFiles.Clear();
            videoTrack = audioTrack = subtitleTrack = "no";
            TrackList = new Dictionary<string, Dictionary<string, string>>();
            Display();
        }

        private void Freeze()
        {
            basePosition = Position;
            watch.Reset();
            clock.Stop();
        }

        private async Task<double> OpenAsync(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) throw new MpvPlayerException("No file or URL given.");
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && !uri.IsFile)
            {
                // Other network schemes succeed here unchecked with duration 0, whereas mpv tries
                // to open them and reports a load error when it can't.
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return 0;
                using (HttpClient http = CreateClient())
                using (HttpResponseMessage response = await http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                        throw new MpvPlayerException("Failed to open " + url + " (HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase + ").");
                }
                // HTTP sources always get duration 0 here, so the clock never finds their end,
                // whereas mpv reads the length from the stream when it has one.
                return 0;
            }
            string path = uri != null && uri.IsFile ? uri.LocalPath : url;
            if (!File.Exists(path)) throw new MpvPlayerException("Failed to open " + url + " (file not found).");
            return await dispatcher.InvokeAsync(() => ProbeDuration(path)).Task.Unwrap().ConfigureAwait(false);
        }

        private static Task<double> ProbeDuration(string path)
        {
            var done = new TaskCompletionSource<double>();
            var probe = new MediaPlayer { IsMuted = true };
            var timeout = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
            Action<double> finish = d =>
            {
                timeout.Stop();
                probe.Close();
                done.TrySetResult(d);
            };
            probe.MediaOpened += (s, e) => finish(probe.NaturalDuration.HasTimeSpan ? probe.NaturalDuration.TimeSpan.TotalSeconds : 0);
            probe.MediaFailed += (s, e) => finish(0);
            timeout.Tick += (s, e) => finish(0);
            timeout.Start();
            probe.Open(new Uri(Path.GetFullPath(path)));
            return done.Task;
        }

        private void Opened(int gen, Task<double> open)
        {
            if (gen != generation) return;
            IsPausedForCache = false;
            if (open.IsFaulted || open.IsCanceled)
            {
                string message = open.Exception?.GetBaseException().Message ?? "Timed out opening " + CurrentUrl;
                CurrentUrl = null;
                MediaTitle = null;
                Display();
                MediaError?.Invoke(this, new MpvErrorEventArgs(message));
                return;
            }
            Duration = open.Result;
            IsMediaLoaded = true;
            BuildTrackList(false);
            Display();
            Raise(() => MediaLoaded);
            Raise(() => MediaTracksChanged);
            if (!paused)
            {
                watch.Start();
                clock.Start();
                Raise(() => MediaResumed);
            }
        }

        private void OnClock(object sender, EventArgs e)
        {
            if (!IsMediaLoaded || paused || Duration <= 0 || Position < Duration) return;
            // At the end it pauses on the last frame, as mpv with keep-open=yes and no loop (how the program sets it).
            paused = true;
            Freeze();
            Raise(() => MediaPaused);
            Raise(() => MediaFinished);
        }

        private void BuildTrackList(bool raise = true)
        {
            var subs = new Dictionary<string, string>();
            if (subtitleFiles.Exists(f => f != null))
            {
                subs["Off"] = "no";
                for (int i = 0; i < subtitleFiles.Count; i++)
                    if (subtitleFiles[i] != null)
                        subs[i + 1 + ": " + Path.GetFileName(subtitleFiles[i])] = (i + 1).ToString(CultureInfo.InvariantCulture);
            }
            // The video and audio lists stay empty here, whereas mpv lists the tracks it finds in
            // the opened media.
            TrackList = new Dictionary<string, Dictionary<string, string>>
            {
                { VideoKind, new Dictionary<string, string>() },
                { AudioKind, new Dictionary<string, string>() },
                { SubKind, subs }
            };
            if (raise) Raise(() => MediaTracksChanged);
        }

        private string TrackId(string kind, string value)
        {
            if (value != null && TrackList.TryGetValue(kind, out Dictionary<string, string> tracks) && tracks.TryGetValue(value, out string id))
                return id;
            return string.IsNullOrEmpty(value) ? "no" : value;
        }

        private HttpClient CreateClient()
        {
            var handler = new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate };
            if (!string.IsNullOrEmpty(HttpProxy)) handler.Proxy = new WebProxy(new Uri(HttpProxy));
            var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(NetworkTimeout > 0 ? NetworkTimeout : 60) };
            if (!string.IsNullOrEmpty(UserAgent)) http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", UserAgent);
            if (!string.IsNullOrEmpty(Referrer)) http.DefaultRequestHeaders.TryAddWithoutValidation("Referer", Referrer);
            if (!string.IsNullOrEmpty(HeaderFields))
                foreach (string field in HeaderFields.Split(','))
                {
                    int colon = field.IndexOf(':');
                    if (colon > 0) http.DefaultRequestHeaders.TryAddWithoutValidation(field.Substring(0, colon).Trim(), field.Substring(colon + 1).Trim());
                }
            return http;
        }

        /// <summary>
        /// Copies the source from its first byte through a fresh request or file read, whereas
        /// mpv's stream-record writes the stream it is playing from the moment recording starts.
        /// </summary>
        private async Task RecordAsync(string source, string filePath, CancellationToken token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            using (FileStream target = File.Create(filePath))
            {
                if (Uri.TryCreate(source, UriKind.Absolute, out Uri uri) && !uri.IsFile)
                {
                    using (HttpClient http = CreateClient())
                    {
                        http.Timeout = Timeout.InfiniteTimeSpan;
                        using (Stream stream = await http.GetStreamAsync(uri, token).ConfigureAwait(false))
                            await stream.CopyToAsync(target, 81920, token).ConfigureAwait(false);
                    }
                }
                else
                {
                    using (FileStream file = File.OpenRead(uri != null ? uri.LocalPath : source))
                        await file.CopyToAsync(target, 81920, token).ConfigureAwait(false);
                }
            }
        }

        private void Display() => DisplayChanged?.Invoke(this, EventArgs.Empty);

        // The event is read when the queued call runs, so a handler removed meanwhile is not called.
        private void Raise(Func<EventHandler> get) => dispatcher.BeginInvoke(new Action(() => get()?.Invoke(this, EventArgs.Empty)));
    }
}
