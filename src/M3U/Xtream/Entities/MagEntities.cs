/*
 * Plain property bags with lower snake-case names and no logic. The three list types share one
 * paging shape: a total that may be absent, a page size and the items. Connection counts and the
 * expiry are held as strings, while EPG times come both as numeric timestamps and as text.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class MagUserInfo
    {
        public string username { get; set; }
        public string password { get; set; }
        public string status { get; set; }
        public string exp_date { get; set; }
        public string active_cons { get; set; }
        public string max_connections { get; set; }
    }

    public class MagEpgItem
    {
        public string name { get; set; }
        public string descr { get; set; }
        /// <summary>
        /// Held as a long next to the t_time strings; nothing here keeps the two forms in step.
        /// </summary>
        public long start_timestamp { get; set; }
        public long stop_timestamp { get; set; }
        public string t_time { get; set; }
        public string t_time_to { get; set; }
    }

    public class MagChannels
    {
        /// <summary>
        /// Nullable, so a missing total reads as null rather than 0, unlike max_page_items.
        /// </summary>
        public int? total_items { get; set; }
        public int max_page_items { get; set; }
        public List<MagChannel> data { get; set; }
    }

    public class MagVodList
    {
        public int? total_items { get; set; }
        public int max_page_items { get; set; }
        public List<MagVod> data { get; set; }
    }

    public class MagSeriesList
    {
        public int? total_items { get; set; }
        public int max_page_items { get; set; }
        public List<MagSeries> data { get; set; }
    }

    public class MagVod
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string category_id { get; set; }
        public string screenshot_uri { get; set; }
        public string cmd { get; set; }
        public int accessed { get; set; }
    }

    public class MagStream
    {
        public string cmd { get; set; }
    }
}
