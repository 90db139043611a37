/*
 * Data-only types with public read-write properties and empty constructors, holding the fields of
 * account, category, channel, genre, profile, series, token and category-list replies. None of
 * them has behaviour: other code fills and reads them. MagResponse<T> wraps any of them as its
 * payload js, and MagPlayerApi nests a user-info object. Members keep lowercase,
 * underscore-separated names, so renaming one changes the name that any name-based serializer or
 * caller matches.
 */
using System.Collections.Generic;

namespace belreren.M3U.Xtream.Entities
{
    public class MagAccountInfo
    {
        public MagAccountInfo()
        {
        }


        /// <summary>
        /// All four dates and the phone are kept as raw strings, and nothing here parses or checks
        /// their format.
        /// </summary>
        public string end_date { get; set; }
        public string expirydate { get; set; }
        public string phone { get; set; }
        public string date { get; set; }
    }

    public class MagCategory
    {
        public MagCategory()
        {
        }

        public string id { get; set; }
        public string title { get; set; }
        public string alias { get; set; }
    }

    public class MagChannel
    {
        public MagChannel()
        {
        }

        // Channel ID
        public string id { get; set; }
        // Channel name
        public string name { get; set; }
        // Channel url
        public string cmd { get; set; }
        // use http link / 302 redireect link + token
        public int use_http_tmp_link { get; set; }
        public string logo { get; set; }
    }

    public class MagGenre
    {
        public MagGenre()
        {
        }

        public string id { get; set; }
        public string title { get; set; }
        public string alias { get; set; }
        /// <summary>
        /// censored is an int rather than a bool, so any value read into it, not just 0 or 1, is
        /// kept as read.
        /// </summary>
        public int censored { get; set; }
    }

    public class MagPlayerApi
    {
        public MagPlayerApi()
        {
        }

        public MagUserInfo user_info { get; set; }
    }

    public class MagProfile
    {
        public MagProfile()
        {
        }

        public string block_msg { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// id and status are nullable, so a reply without them stays null rather than becoming 0;
        /// check HasValue before use.
        /// </summary>
        public int? id { get; set; }
        public int? status { get; set; }
    }

    public class MagResponse<T>
    {
        /// <summary>
        /// js is a public field, while every other member in this file is a property, so any code
        /// that binds only properties would skip it.
        /// </summary>
        public T js;

        public MagResponse()
        {
        }
    }

    public class MagSeries
    {
        public MagSeries()
        {
        }

        // Series ID
        public string id { get; set; }
        // Series name
        public string name { get; set; }
        // Series description
        public string description { get; set; }
        // Series cover image
        public string pic { get; set; }
        public string rtsp_url { get; set; }
        // Series seasons
        public int[] series { get; set; }
        /// <summary>
        /// category_id and genre_id hold ids as strings; they are not typed links to MagCategory or
        /// MagGenre objects.
        /// </summary>
        public string category_id { get; set; }
        public string genre_id { get; set; }
        // Series director
        public string director { get; set; }
        // Series actors
        public string actors { get; set; }
        public int accessed { get; set; }
        public string year { get; set; }
        public string added { get; set; }
        public string screenshot_uri { get; set; }
        public string cmd { get; set; }
    }

    public class MagToken
    {
        public MagToken()
        {
        }

        // Token string
        public string token { get; set; }
        public string cut_off_msg { get; set; }
        public string random { get; set; }
    }

    public class XtreamCategories
    {
        public XtreamCategories()
        {
        }

        /// <summary>
        /// Only the live list is held, and it stays null until assigned, so check for null before
        /// enumerating.
        /// </summary>
        public List<XtreamCategory> live { get; set; }
    }
}
