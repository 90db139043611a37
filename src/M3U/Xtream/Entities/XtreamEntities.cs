using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    // player_api.php (and panel_api.php) without action: {"user_info":{..},"server_info":{..}}
    public class XtreamPlayerApi
    {
        public MagUserInfo user_info { get; set; }
        public XtreamServerInfo server_info { get; set; }
    }

    public class XtreamServerInfo
    {
        public string url { get; set; }
        public string port { get; set; }
    }

    // panel_api.php answer (only asked for, nothing of it is read).
    public class XtreamPanel
    {
    }

    // One entry of get_live_categories / get_vod_categories / get_series_categories.
    public class XtreamCategory
    {
        public string category_id { get; set; }
        public string category_name { get; set; }
    }

    // One stream of get_live_streams / get_vod_streams.
    public class XtreamChannels
    {
        public string stream_id { get; set; }
        public string name { get; set; }
        public string stream_icon { get; set; }
        public string epg_channel_id { get; set; }
        public string container_extension { get; set; }
    }

    // One series of get_series.
    public class XtreamSeries
    {
        public string series_id { get; set; }
        public string name { get; set; }
        public string cover { get; set; }
    }

    // get_series_info: the episodes by season number.
    public class XtreamSeriesInfo
    {
        public Dictionary<string, List<XtreamEpisode>> episodes { get; set; }
    }

    public class XtreamEpisode
    {
        public string id { get; set; }
        public string title { get; set; }
        public string container_extension { get; set; }
        public XtreamEpisodeInfo info { get; set; }
    }

    public class XtreamEpisodeInfo
    {
        public string movie_image { get; set; }
        public string plot { get; set; }
    }

    // get_short_epg / get_simple_data_table: {"epg_listings":[..]}
    public class XtreamEpg
    {
        public List<XtreamEpgListings> epg_listings { get; set; }
    }

    // One programme; title and description arrive base64-encoded.
    public class XtreamEpgListings
    {
        public string title { get; set; }
        public string description { get; set; }
        public string start { get; set; }
        public string end { get; set; }
        public long start_timestamp { get; set; }
        public long stop_timestamp { get; set; }
    }
}
