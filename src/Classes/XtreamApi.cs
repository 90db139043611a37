/*
 * Fetches account details, categories, stream lists, series episodes and short EPG from an
 * Xtream-style HTTP API, and turns the results into PlaylistSnapshot objects holding M3UEntry
 * rows. Each public loader passes the server url, the credentials, an optional parameter and a
 * ContentKind to GetContentApiAsync. That method builds the request URL in FormatApiRequestUrl,
 * and MakeHttpRequestAsync then downloads the body on a thread-pool task and deserializes the JSON
 * into the requested type. The only shared state is the static user agent, which every request
 * reads, so SetUserAgent has to run before any request. Failures are absorbed at each level: the
 * HTTP layer returns default, and the playlist loaders return snapshots whose lists are null
 * instead of throwing.
 */
using libmpv.Extensions;
using libmpv.HttpWeb;
using libmpv.Json;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed partial class XtreamApi
{
    /// <summary>
    /// Process-wide user agent. It stays null until SetUserAgent runs, and each HttpWebClient
    /// copies it when it is created.
    /// </summary>
    private static string _userAgent;

    public static string GetUserAgent() => _userAgent;

    /// <summary>
    /// When ua.Any() is true, two substrings resolved from keys are each replaced by one shared
    /// resolved string. Otherwise a fixed resolved default is stored, so an empty argument still
    /// leaves a non-empty agent.
    /// </summary>
    public static void SetUserAgent(string ua) => _userAgent = ua.Any() ? ua.Replace(StringResolver.Resolve(-370825927), StringResolver.Resolve(-370825934)).Replace(StringResolver.Resolve(-370825910), StringResolver.Resolve(-370825934)) : StringResolver.Resolve(-370833510);

    public static async Task<PlaylistSnapshot> LoadAccountAsync(string url, string label, string username, string password, CancellationToken cancellation)
    {
        // An empty url gives a snapshot tagged '0' with every slot null. This is the same shape
        // the catch block returns, so callers check the tag instead of catching exceptions.
        if (url.IsNullOrEmpty())
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);

        PlaylistSnapshot result = null;
        try
        {
            // If both the primary and the fallback account requests return null, the method skips
            // the if block and result stays null. The caller then gets null, not a '0' snapshot.
            XtreamPlayerApi playerApi = await LoadPlayerInfoAsync(url, username, password, cancellation);
            if (playerApi is not null)
            {
                // If the response has no user_info, these reads throw NullReferenceException, and
                // the catch below turns that into a '0' snapshot.
                var magUserInfo = new MagUserInfo
                {
                    status = playerApi.user_info.status,
                    active_cons = playerApi.user_info.active_cons,
                    max_connections = playerApi.user_info.max_connections,
                    exp_date = playerApi.user_info.exp_date,
                    username = playerApi.user_info.username,
                    password = playerApi.user_info.password
                };

                // The three category requests run one after another. Each one can return null,
                // because GetContentApiAsync returns default on failure, and a null list goes into
                // the snapshot unchanged.
                List<XtreamCategory> liveCategories = await LoadLiveCategoriesAsync(url, username, password, cancellation);
                List<XtreamCategory> vodCategories = await LoadVodCategoriesAsync(url, username, password, cancellation);
                List<XtreamCategory> seriesCategories = await LoadSeriesCategoriesAsync(url, username, password, cancellation);
                // With server_info present, the snapshot carries the server url, port and the
                // caller's label. Without it, those three slots are null. In both cases the
                // snapshot is tagged 'X' and keeps the copied user info.
                result = playerApi.server_info is not null ? new PlaylistSnapshot(null, liveCategories, vodCategories, seriesCategories, 'X', null, playerApi.server_info.url, playerApi.server_info.port, label, magUserInfo) : new PlaylistSnapshot(null, liveCategories, vodCategories, seriesCategories, 'X', null, null, null, null, magUserInfo);
            }
        }
        catch
        {
            // Any exception thrown in the try block ends here, including a cancelled Task.Run or a
            // malformed URL rejected by new Uri.
            result = new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);
        }

        return result;
    }

    public static async Task<PlaylistSnapshot> LoadLivePlaylistAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        if (url.IsNullOrEmpty())
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);

        List<M3UEntry> m3UEntries = null;
        try
        {
            List<XtreamChannels> channels;

            // A non-empty category id selects the category-filtered request. Otherwise every live
            // stream is requested.
            if (categoryId.Any())
            {
                channels = await LoadLiveStreamsByCategoryAsync(url, username, password, categoryId, cancellation);
            }
            else
            {
                channels = await LoadLiveStreamsAsync(url, username, password, cancellation);
            }

            if (channels is not null && channels.Count > 0)
            {
                // The logo size is read from configuration once, before the loop, and every entry
                // shares that value.
                double logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                m3UEntries = new List<M3UEntry>(channels.Count);
                // The stream_id string fills both the third and the sixth constructor slots. If an
                // exception is thrown partway through, the catch leaves m3UEntries partly filled,
                // and that partial list is returned.
                channels.ForEachEnumerable((channel, index) => m3UEntries.Add(new M3UEntry(index, channel.name, channel.stream_id.ToString(), channel.stream_icon, logoSize, channel.stream_id.ToString(), "live", string.Empty, Constants.UrlXtream, UrlTypeEnum.Live, channel.epg_channel_id)), 1, cancellation);
            }
        }
        catch
        {
        }

        // The entries go in the second slot with tag 'L'. The slot is null when there are no
        // channels or when the request failed.
        return new PlaylistSnapshot(null, m3UEntries, null, null, 'L', null, null, null, null, null);
    }

    public static async Task<PlaylistSnapshot> LoadVodPlaylistAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        if (url.IsNullOrEmpty())
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);

        List<M3UEntry> m3UEntries = null;
        try
        {
            List<XtreamChannels> channelsList;
            if (categoryId.Any())
            {
                channelsList = await LoadVodStreamsByCategoryAsync(url, username, password, categoryId, cancellation);
            }
            else
            {
                channelsList = await LoadVodStreamsAsync(url, username, password, cancellation);
            }

            if (channelsList is not null && channelsList.Count > 0)
            {
                double logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                m3UEntries = new List<M3UEntry>(channelsList.Count);
                // Unlike the live loader, the sixth slot holds container_extension instead of
                // stream_id, and each entry is marked "movie" and UrlTypeEnum.Vod.
                channelsList.ForEachEnumerable((channel, index) => m3UEntries.Add(new M3UEntry(index, channel.name, channel.stream_id.ToString(), channel.stream_icon, logoSize, channel.container_extension, "movie", string.Empty, Constants.UrlXtream, UrlTypeEnum.Vod, channel.epg_channel_id)), 1, cancellation);
            }
        }
        catch
        {
        }

        // Tagged 'V'. The list is null when the response was empty or failed.
        return new PlaylistSnapshot(null, m3UEntries, null, null, 'V', null, null, null, null, null);
    }

    public static async Task<PlaylistSnapshot> LoadPlaylistByKindAsync(string url, string username, string password, string parameter, int kind, CancellationToken cancellation)
    {
        // kind 1 treats parameter as a category id and loads that category's series. kind 2 treats
        // it as a series id and loads its episodes. Any other kind makes no request and returns an
        // empty, non-null list tagged 'S'.
        return kind == 1 ? await LoadSeriesPlaylistAsync(url, username, password, parameter, cancellation) : kind == 2 ? await LoadSeriesEpisodesAsync(url, username, password, parameter, cancellation) : new PlaylistSnapshot(null, new List<M3UEntry>(), null, null, 'S', null, null, null, null, null);
    }

    public static async Task<PlaylistSnapshot> LoadSeriesPlaylistAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        // Both the url and the category id are required here. An empty category gives '0' instead
        // of falling back to the full series list.
        if (url.IsNullOrEmpty() || categoryId.IsNullOrEmpty())
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);

        List<M3UEntry> m3UEntries = null;
        try
        {
            List<XtreamSeries> data = await LoadSeriesByCategoryAsync(url, username, password, categoryId, cancellation);
            if (data is not null && data.Count > 0)
            {
                // The lambda captures this counter and increments it, so entries are numbered in
                // enumeration order. For example, three series get 1, 2 and 3.
                int index = 1;
                double logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                m3UEntries = new List<M3UEntry>(data.Count);
                // The third slot is empty, and series_id takes the sixth slot, which holds
                // container_extension in the VOD loader.
                data.ForEachEnumerable(series => m3UEntries.Add(new M3UEntry(index++, series.name, string.Empty, series.cover, logoSize, series.series_id.ToString(), "series", string.Empty, Constants.UrlXtream, UrlTypeEnum.Series)), cancellation);
            }
        }
        catch
        {
        }

        return new PlaylistSnapshot(null, m3UEntries, null, null, 'S', null, null, null, null, null);
    }

    public static async Task<PlaylistSnapshot> LoadSeriesEpisodesAsync(string url, string username, string password, string seriesId, CancellationToken cancellation)
    {
        if (url.IsNullOrEmpty() || seriesId.IsNullOrEmpty())
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);

        List<M3UEntry> m3UEntries = null;
        try
        {
            XtreamSeriesInfo seriesInfo = await LoadSeriesInfoAsync(url, username, password, seriesId, cancellation);
            // episodes is enumerated by season, with each season's Value holding its episodes.
            // Count is therefore the number of seasons, not episodes. For example, two seasons of
            // ten episodes each start with capacity 2 and grow to 20 entries.
            if (seriesInfo?.episodes != null && seriesInfo.episodes.Count > 0)
            {
                int index = 1;
                double logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                m3UEntries = new List<M3UEntry>(seriesInfo.episodes.Count);
                // The shared counter carries on across seasons, so season two's first episode
                // follows season one's last. Image and plot are null when info is null. The ninth
                // slot gets 0 instead of Constants.UrlXtream.
                seriesInfo.episodes.ForEachEnumerable(season => season.Value.ForEachEnumerable(episode => m3UEntries.Add(new M3UEntry(index++, episode.title, episode.id.ToString(), episode.info?.movie_image, logoSize, episode.container_extension, StringResolver.Resolve(-370833523), episode.info?.plot, 0, UrlTypeEnum.Series)), cancellation), cancellation);
            }
        }
        catch
        {
        }

        return new PlaylistSnapshot(null, m3UEntries, null, null, 'S', null, null, null, null, null);
    }

    public static async Task<XtreamPlayerApi> LoadPlayerInfoAsync(string url, string username, string password, CancellationToken cancellation)
    {
        if (url.IsNullOrEmpty())
            return null;

        // The PlayerApi request is tried first. Only a null result, whether from failure or an
        // empty body, triggers the PanelApi request.
        XtreamPlayerApi playerApi = await LoadUserInfoAsync(url, username, password, cancellation);
        if (playerApi is null)
        {
            playerApi = await LoadUserInfoFallbackAsync(url, username, password, cancellation);
        }

        return playerApi;
    }

    public static async Task<List<XtreamEpgListings>> LoadEpgAsync(string url, string username, string password, string stream_id, CancellationToken cancellation)
    {
        // An empty url returns null without making a request.
        List<XtreamEpgListings> listings = url.IsNullOrEmpty() ? null : await LoadShortEpgAsync(url, username, password, stream_id, cancellation);
        // Titles and descriptions are decoded in place from Base64. A value that is not valid
        // Base64 is kept as it is.
        listings?.ForEach(listing => { listing.title = DecodeBase64(listing.title); listing.description = DecodeBase64(listing.description); });
        return listings;
    }

    private static string DecodeBase64(string text)
    {
        try
        {
            // For example, "SGk=" decodes to the bytes of "Hi". Bytes that are not valid UTF-8
            // become replacement characters and do not throw.
            return text.IsNullOrEmpty() ? text : Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
        catch (FormatException)
        {
            // Only FormatException is caught. Any other exception propagates to LoadEpgAsync.
            return text;
        }
    }

    public static string BuildStreamUrl(string url, string username, string password, string stream_id, UrlTypeEnum type, string streamType, string token)
    {
        // Four shapes, all joined by the same resolved string. A live stream without a token omits
        // streamType. A live stream with a token includes streamType and appends the token after a
        // second resolved string. Non-live streams always include streamType, and add the token
        // the same way when one is given. An empty url gives an empty string.
        return url.IsNullOrEmpty()
            ? StringExtensions.Empty
            : type == UrlTypeEnum.Live
            ? token.IsNullOrEmpty() ? url + StringResolver.Resolve(-370825934) + username + StringResolver.Resolve(-370825934) + password + StringResolver.Resolve(-370825934) + stream_id : url + StringResolver.Resolve(-370825934) + streamType + StringResolver.Resolve(-370825934) + username + StringResolver.Resolve(-370825934) + password + StringResolver.Resolve(-370825934) + stream_id + StringResolver.Resolve(-370820473) + token
            : token.IsNullOrEmpty() ? url + StringResolver.Resolve(-370825934) + streamType + StringResolver.Resolve(-370825934) + username + StringResolver.Resolve(-370825934) + password + StringResolver.Resolve(-370825934) + stream_id : url + StringResolver.Resolve(-370825934) + streamType + StringResolver.Resolve(-370825934) + username + StringResolver.Resolve(-370825934) + password + StringResolver.Resolve(-370825934) + stream_id + StringResolver.Resolve(-370820473) + token;
    }

    public static async Task<XtreamPlayerApi> LoadUserInfoAsync(string url, string username, string password, CancellationToken cancellation)
    {
        // Primary account request. The result is null on any failure or on an empty body.
        return await GetContentApiAsync<XtreamPlayerApi>(url, username, password, null, ContentKind.PlayerApi, cancellation);
    }

    public static async Task<XtreamPlayerApi> LoadUserInfoFallbackAsync(string url, string username, string password, CancellationToken cancellation)
    {
        // Returns the same type as LoadUserInfoAsync but uses the PanelApi URL, which has a
        // different prefix and no suffix.
        return await GetContentApiAsync<XtreamPlayerApi>(url, username, password, null, ContentKind.PanelApi, cancellation);
    }

    public static async Task<XtreamPanel> LoadPanelAsync(string url, string username, string password, CancellationToken cancellation)
    {
        // Issues the same PanelApi request as LoadUserInfoFallbackAsync but deserializes it into
        // XtreamPanel.
        return await GetContentApiAsync<XtreamPanel>(url, username, password, null, ContentKind.PanelApi, cancellation);
    }

    public static async Task<List<XtreamCategory>> LoadVodCategoriesAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamCategory>>(url, username, password, null, ContentKind.VodCategories, cancellation);
    }

    public static async Task<List<XtreamChannels>> LoadVodStreamsAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamChannels>>(url, username, password, null, ContentKind.VodStreams, cancellation);
    }

    public static async Task<List<XtreamChannels>> LoadVodStreamsByCategoryAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamChannels>>(url, username, password, categoryId, ContentKind.VodStreamsByCategory, cancellation);
    }

    public static async Task<List<XtreamCategory>> LoadSeriesCategoriesAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamCategory>>(url, username, password, null, ContentKind.SeriesCategories, cancellation);
    }

    public static async Task<List<XtreamSeries>> LoadSeriesListAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamSeries>>(url, username, password, null, ContentKind.Series, cancellation);
    }

    public static async Task<List<XtreamSeries>> LoadSeriesByCategoryAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamSeries>>(url, username, password, categoryId, ContentKind.SeriesByCategory, cancellation);
    }

    public static async Task<XtreamSeriesInfo> LoadSeriesInfoAsync(string url, string username, string password, string series_id, CancellationToken cancellation)
    {
        return await GetContentApiAsync<XtreamSeriesInfo>(url, username, password, series_id, ContentKind.SeriesInfo, cancellation);
    }

    public static async Task<List<XtreamChannels>> LoadLiveStreamsAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamChannels>>(url, username, password, null, ContentKind.LiveStreams, cancellation);
    }

    public static async Task<List<XtreamChannels>> LoadLiveStreamsByCategoryAsync(string url, string username, string password, string categoryId, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamChannels>>(url, username, password, categoryId, ContentKind.LiveStreamsByCategory, cancellation);
    }

    public static async Task<List<XtreamCategory>> LoadLiveCategoriesAsync(string url, string username, string password, CancellationToken cancellation)
    {
        return await GetContentApiAsync<List<XtreamCategory>>(url, username, password, null, ContentKind.LiveCategories, cancellation);
    }

    public static async Task<List<XtreamEpgListings>> LoadEpgListingsAsync(string url, string username, string password, CancellationToken cancellation)
    {
        // The parameter passed is null, and concatenating null into the URL adds nothing. The ?.
        // returns null when the request fails.
        return (await GetContentApiAsync<XtreamEpg>(url, username, password, null, ContentKind.EpgListings, cancellation))?.epg_listings;
    }

    public static async Task<List<XtreamEpgListings>> LoadShortEpgAsync(string url, string username, string password, string stream_id, CancellationToken cancellation)
    {
        // Unwraps epg_listings. The result is null if the request failed or the response had no
        // listings.
        return (await GetContentApiAsync<XtreamEpg>(url, username, password, stream_id, ContentKind.ShortEpg, cancellation))?.epg_listings;
    }

    public static async Task<XtreamPlayerApi> LoadPlayerInfoByIdAsync(string url, string username, string password, CancellationToken cancellation)
    {
        // Uses the PlayerInfo kind, whose URL starts with its own resolved prefix instead of the
        // shared one.
        return await GetContentApiAsync<XtreamPlayerApi>(url, username, password, null, ContentKind.PlayerInfo, cancellation);
    }

    private static async Task<T> GetContentApiAsync<T>(string url, string username, string password, string parameter, ContentKind kind, CancellationToken cancellation)
    {
        // new Uri throws on an empty or malformed string, for example from the switch's default
        // branch, before any request is made. That exception is not caught here, so only callers
        // with their own catch turn it into an empty result.
        string requestUrl = FormatApiRequestUrl(url, username, password, parameter, kind);
        return await MakeHttpRequestAsync<T>(new Uri(requestUrl), cancellation);
    }

    private static string FormatApiRequestUrl(string url, string username, string password, string parameter, ContentKind kind)
    {
        // Most kinds share one resolved prefix, then the username, a resolved separator, the
        // password and a kind-specific suffix. PanelApi and PlayerInfo use their own prefixes and
        // no suffix. Credentials and parameter are concatenated raw, without URL encoding.
        return kind switch
        {
            ContentKind.PlayerApi => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password,
            ContentKind.LiveCategories => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833881),
            ContentKind.LiveStreams => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833831),
            ContentKind.LiveStreamsByCategory => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833800) + parameter,
            ContentKind.PanelApi => url + StringResolver.Resolve(-370833772) + username + StringResolver.Resolve(-370832868) + password,
            ContentKind.VodCategories => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833741),
            ContentKind.VodStreams => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833708),
            ContentKind.VodStreamsByCategory => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370833678) + parameter,
            ContentKind.SeriesCategories => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370835155),
            ContentKind.Series => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370835135),
            ContentKind.SeriesByCategory => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370835094) + parameter,
            ContentKind.SeriesInfo => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370835072) + parameter,
            ContentKind.ShortEpg => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370835015) + parameter,
            ContentKind.EpgListings => url + StringResolver.Resolve(-370833913) + username + StringResolver.Resolve(-370832868) + password + StringResolver.Resolve(-370834992) + parameter,
            ContentKind.PlayerInfo => url + StringResolver.Resolve(-370835441) + username + StringResolver.Resolve(-370832868) + password,
            _ => StringExtensions.Empty,
        };
    }

    private static async Task<T> MakeHttpRequestAsync<T>(Uri requestUri, CancellationToken cancellation)
    {
        // The cancellation token only stops the task from starting. Once running, the synchronous
        // DownloadString call is not interrupted by it.
        return await Task.Run(() =>
        {
            try
            {
                T content = default;
                using (var httpWebClient = new HttpWebClient())
                {
                    httpWebClient.UserAgent = GetUserAgent();
                    // The Referer comes from a resolved format string filled with the request's
                    // host and port.
                    httpWebClient.Referer = string.Format(StringResolver.Resolve(-370822817), requestUri.Host, requestUri.Port);
                    httpWebClient.Accept = LookupStrings.JsonAccept;
                    httpWebClient.KeepAlive = true;
                    httpWebClient.AllowAutoRedirect = true;
                    httpWebClient.IgnoreCertificate = false;
                    httpWebClient.AutomaticDecompression = true;
                    // Each request takes its proxy setting from PortalClient at the moment it
                    // runs.
                    httpWebClient.HttpProxy = PortalClient.HttpProxy();
                    string webContent = httpWebClient.DownloadString(requestUri);
                    // An empty body skips deserialization, so the method returns default, which is
                    // null for the reference types used here.
                    if (webContent.Any())
                    {
                        content = JsonSerializer.DeserializeObject<T>(webContent);
                    }
                }

                return content;
            }
            catch
            {
                // Network, HTTP and JSON errors all return default. Callers therefore cannot tell
                // a failed request from an empty response.
                return default;
            }
        }, cancellation).ConfigureAwait(false);
    }
}
