public static class Constants
{
    // Value of M3UEntry.UseHttpTmpLink for entries built from an Xtream Codes server (MAG entries carry 0 or 1).
    public const int UrlXtream = 2;
}

// Queries of the Xtream Codes API (see XtreamApi.FormatApiRequestUrl for the action each one sends).
public enum ContentKind
{
    PlayerApi,
    PanelApi,
    LiveCategories,
    LiveStreams,
    LiveStreamsByCategory,
    VodCategories,
    VodStreams,
    VodStreamsByCategory,
    Series,
    SeriesByCategory,
    SeriesInfo,
    SeriesCategories,
    EpgListings,
    ShortEpg,
    PlayerInfo
}
