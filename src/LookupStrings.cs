public static class LookupStrings
{
    /// <summary>
    /// Plain text and the wildcard also accept servers that send JSON under another content type.
    /// </summary>
    public const string JsonAccept = "application/json, text/plain, */*";

    public const string ExtInfPrefix = "#EXTINF:-1,";

    /// <summary>
    /// Pairs of label|patterns separated by '|'. The first pair is the default filter.
    /// </summary>
    public const string OpenFileFilter = "Media and playlist files|*.m3u;*.m3u8;*.mp4;*.mkv;*.avi;*.mov;*.wmv;*.flv;*.webm;*.mpg;*.mpeg;*.m4v;*.ts;*.m2ts;*.mts;*.3gp;*.vob;*.ogv;*.mp3;*.aac;*.flac;*.wav;*.ogg;*.m4a;*.wma;*.opus|Playlists|*.m3u;*.m3u8|Subtitles|*.srt;*.ass;*.ssa;*.sub|All files|*.*";

    /// <summary>
    /// Stored upper case with a leading dot. An exact, case-sensitive match needs the input in that
    /// same form.
    /// </summary>
    public static readonly string[] MediaExtensions =
    {
        ".MP4", ".MKV", ".AVI", ".MOV", ".WMV", ".FLV", ".WEBM", ".MPG", ".MPEG", ".M4V", ".TS", ".M2TS", ".MTS", ".3GP", ".VOB", ".OGV",
        ".MP3", ".AAC", ".FLAC", ".WAV", ".OGG", ".M4A", ".WMA", ".OPUS"
    };
}
