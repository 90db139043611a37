/*
 * URL kinds Live, Vod and Series, pinned to the values 0, 1 and 2.
 */
namespace belreren.M3U
{
    public enum UrlTypeEnum
    {
        Live = 0,
        Vod = 1,
        Series = 2
    }
}
