/*
 * Property bags in the same lower snake-case style as the Mag types, with no logic.
 * XtreamPlayerApi pairs an account record, reused from MagUserInfo, with the server's url and
 * port, and the port is kept as a string. Series details group episodes under string keys. EPG
 * listings carry both text and numeric start and end times.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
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

    public class XtreamPanel
    {
    }

    public class XtreamCategory
    {
        public string category_id { get; set; }
        public string category_name { get; set; }
    }

    public class XtreamChannels
    {
        public string stream_id { get; set; }
        public string name { get; set; }
        public string stream_icon { get; set; }
        public string epg_channel_id { get; set; }
        public string container_extension { get; set; }
    }

    public class XtreamSeries
    {
        public string series_id { get; set; }
        public string name { get; set; }
        public string cover { get; set; }
    }

    public class XtreamSeriesInfo
    {
        /// <summary>
        /// Each key maps to its own episode list and can appear only once; a null dictionary means
        /// no episodes were set.
        /// </summary>
        public Dictionary<string, List<XtreamEpisode>> episodes { get; set; }
    }

    public class XtreamEpisode
    {
        public string id { get; set; }
        public string title { get; set; }
        public string container_extension { get; set; }
        /// <summary>
        /// A nested object that is null when absent, so code reading movie_image or plot must check
        /// it first.
        /// </summary>
        public XtreamEpisodeInfo info { get; set; }
    }

    public class XtreamEpisodeInfo
    {
        public string movie_image { get; set; }
        public string plot { get; set; }
    }

    public class XtreamEpg
    {
        public List<XtreamEpgListings> epg_listings { get; set; }
    }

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
