using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    // Account state shown by the player: filled from an Xtream "user_info" object or, for a MAG portal, from its account info.
    public class MagUserInfo
    {
        public string username { get; set; }
        public string password { get; set; }
        public string status { get; set; }
        public string exp_date { get; set; }
        public string active_cons { get; set; }
        public string max_connections { get; set; }
    }

    // One programme of a portal's short EPG (type=itv&action=get_short_epg), also built from Xtream EPG listings.
    public class MagEpgItem
    {
        public string name { get; set; }
        public string descr { get; set; }
        public long start_timestamp { get; set; }
        public long stop_timestamp { get; set; }
        public string t_time { get; set; }
        public string t_time_to { get; set; }
    }

    // Pages of the portal's ordered lists ({"total_items":..,"max_page_items":..,"data":[..]}).
    public class MagChannels
    {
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

    // A film of the portal's VOD list.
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

    // Answer of create_link: the playable command ("ffmpeg http://...").
    public class MagStream
    {
        public string cmd { get; set; }
    }
}
