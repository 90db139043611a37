public static class Constants
{
    /// <summary>
    /// URL-type code given to Xtream live and VOD entries. Episode entries pass 0.
    /// </summary>
    public const int UrlXtream = 2;
}

/// <summary>
/// Each member selects one request URL in FormatApiRequestUrl. A kind with no case there gives an
/// empty string.
/// </summary>
public enum ContentKind
{
    PlayerApi,
    PanelApi,
    VodCategories,
    VodStreams,
    VodStreamsByCategory,
    SeriesCategories,
    LiveStreams,
    LiveStreamsByCategory,
    Series,
    SeriesByCategory,
    SeriesInfo,
    LiveCategories,
    EpgListings,
    ShortEpg,
    PlayerInfo
}
