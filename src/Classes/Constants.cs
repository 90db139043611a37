public static class Constants
{
    public const int UrlXtream = 2;
}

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
