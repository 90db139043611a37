namespace belreren.Controls.Subtitles
{
    /// <summary>
    /// Handlers get the raising object as sender and the download details in e.
    /// </summary>
    public delegate void DownloadedSubEventHandler(object sender, DownloadedSubEventArgs e);
}
