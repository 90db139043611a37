namespace belreren.M3U
{
    // Kind of stream an entry stands for: a live channel, a film or a series (or one of its episodes).
    public enum UrlTypeEnum
    {
        Live = 0,
        Vod = 1,
        Series = 2
    }
}
