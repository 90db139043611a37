/*
 * Read-only result holding a stream's token, link and EPG list. EpgFirstOrDefault scans the list
 * in order and returns the first item the predicate accepts, or null when the list or predicate is
 * null or nothing matches.
 */
using System;
using System.Collections.Generic;
using belreren.M3U.Xtream.Entities;

namespace belreren.M3U.Models
{
    public class PlayEntry
    {
        public PlayEntry(string token, string link, IList<MagEpgItem> epg)
        {
            Token = token;
            Link = link;
            Epg = epg;
        }

        public string Token { get; }
        public string Link { get; }
        public IList<MagEpgItem> Epg { get; }

        public MagEpgItem EpgFirstOrDefault(Func<MagEpgItem, bool> predicate)
        {
            if (Epg == null || predicate == null) return null;

            for (var i = 0; i < Epg.Count; i++) {
                var item = Epg[i];
                if (predicate(item)) {
                    return item;
                }
            }

            return null;
        }
    }
}
