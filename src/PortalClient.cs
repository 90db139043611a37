using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;

using libmpv.Extensions;
using libmpv.HttpWeb;
using libmpv.Json;

public sealed partial class PortalClient
{
    #region 变量和常量区域

    /// <summary>
    /// Every field in this class is static. Values set while talking to one portal stay in effect
    /// for every later request from any caller until they are overwritten.
    /// </summary>
    private static string httpProxy;

    #endregion

    #region 私有静态字段区域

    // Mac地址前缀数组 / MAC address prefixes
    private static readonly string[] macPrefixes =
    {
        "00:19:e8:00:00:00",
        "00:01:79:00:00:00",
        "00:1c:19:00:00:00",
        "00:1a:79:00:00:00",
        "00:2a:79:00:00:00"
    };

    private static string deviceId = string.Empty;

    private static string serialNumber = string.Empty;

    private static string accountLogin = string.Empty;

    private static string accountPassword = string.Empty;

    private static string localeCode = "-1:-1:-1:-1:-1:";

    private static string languageCode = "-1";

    private static string serialRandom = string.Empty;

    private static string sessionId = string.Empty;

    private static string timeZone = StringResolver.Resolve(-370834019);

    private static string adId = string.Empty;

    private static string referrer = string.Empty;

    private static string portalAddress = string.Empty;

    // 连接类型 / Connection mode
    private static ConnectionMode connectionMode = ConnectionMode.Default;

    private static string firmware = StringResolver.Resolve(-370834014);

    private static string userAgent = StringResolver.Resolve(-370834286);

    /// <summary>
    /// The lookbehind needs "ajax_loader =" earlier in the same statement, with no semicolon or
    /// line break in between. Group 1 takes the path after the leading slash: "/a/b/load.php" gives
    /// "a/b/load.php".
    /// </summary>
    private static readonly Regex urlPattern = new Regex(@"(?<=ajax_loader\s*=[^;\n]*)\/((?:[\w\-]+\/)*[\w\-]+\.php)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    #endregion

    #region 静态属性访问器区域

    public static string DeviceId() => deviceId;

    public static void DeviceId(string value) => deviceId = value;

    public static string SerialNumber() => serialNumber;

    /// <summary>
    /// Empty input stores string.Empty. ExecuteRequest sends the Basic header only when this is
    /// non-empty and no token is given.
    /// </summary>
    public static void SerialNumber(string value) => serialNumber = value.Any() ? value : string.Empty;

    public static string AccountLogin() => accountLogin;

    public static void AccountLogin(string value) => accountLogin = value;

    public static string AccountPassword() => accountPassword;

    public static void AccountPassword(string value) => accountPassword = value;

    public static string LocaleCode() => localeCode;

    public static void LocaleCode(string value) => localeCode = value;

    public static string LanguageCode() => languageCode;

    public static void LanguageCode(string value) => languageCode = value;

    public static string SerialRandom() => serialRandom;

    public static void SerialRandom(string value) => serialRandom = value;

    public static string SessionId() => sessionId;

    public static void SessionId(string value) => sessionId = value;

    public static string TimeZone() => timeZone;

    /// <summary>
    /// Backslashes are turned into slashes first so both separators get the same replacement. Empty
    /// input restores the default zone.
    /// </summary>
    public static void TimeZone(string value) => timeZone = value.Any() ? value.Replace(@"\", @"/").Replace(@"/", StringResolver.Resolve(-370825910)) : StringResolver.Resolve(-370834019);

    public static string AdId() => adId;

    public static void AdId(string value) => adId = value;

    public static string Referrer() => referrer;

    public static void Referrer(string value) => referrer = value;

    public static string PortalAddress() => portalAddress;

    public static void PortalAddress(string value) => portalAddress = value;

    public static string UserAgent() => userAgent;

    public static void UserAgent(string value)
    {
        if (value.Any())
        {
            // Empty input restores the default agent.
            userAgent = value.Replace(@"\", @"/").Replace(StringResolver.Resolve(-370825910), @"/");
        }
        else
        {
            userAgent = StringResolver.Resolve(-370834286);
        }
    }

    public static string HttpProxy() => httpProxy;

    public static void HttpProxy(string value) => httpProxy = value.GetSafeProxy();

    public static string Firmware() => firmware;

    /// <summary>
    /// Escaped here because the value is pasted into query strings without further encoding. Empty
    /// or null input restores the default.
    /// </summary>
    public static void Firmware(string value) => firmware = !value.IsNullOrEmpty() ? Uri.EscapeUriString(value) : StringResolver.Resolve(-370834014);

    #endregion

    #region 门户地址解析 / Portal address resolution

    /// <summary>
    /// 解析门户地址 / Resolves the portal address
    /// </summary>
    public static async Task<string> ResolvePortalAddressAsync(string portalUrl, string mac, CancellationToken cancellationToken)
    {
        // Every call starts over in Default mode. The mode and Referrer this method leaves behind
        // are used by all following requests. Returns null for a non-HTTP address or for one that
        // Uri cannot parse.
        connectionMode = ConnectionMode.Default;
        if (!portalUrl.IsHttp())
        {
            return null;
        }

        // Addresses with this ending are used as given and never probed. The nested ending also
        // switches to Fallback mode and builds a player_api query from the device id, MAC, serial
        // and firmware.
        if (portalUrl.EndsWith(StringResolver.Resolve(-370821472)))
        {
            if (portalUrl.EndsWith(StringResolver.Resolve(-370821445)))
            {
                connectionMode = ConnectionMode.Fallback;
                Referrer(portalUrl);
                return portalUrl + "/player_api.php?username=" + DeviceId() + "&password=" + mac + "&ip=" + SerialNumber() + "&symd=" + Firmware() + "&action=get_available_playlists&na_type=0";
            }
            return portalUrl + StringResolver.Resolve(-370821545);
        }

        string result = null;
        int prefixIndex = portalUrl.IndexOfAnyArray(macPrefixes);
        // AdId is derived from the MAC before any probe, because probe requests send it as a
        // cookie.
        AdId(HashTokens.Sha1Prefix(mac));
        try
        {
            Uri uri = new Uri(portalUrl);
            string probePath = StringResolver.Resolve(-370821427);
            if (prefixIndex != -1)
            {
                // The cases rely on the order of macPrefixes: index 0 is the first prefix in that
                // array, and so on. Reordering the array changes which address form each prefix
                // gets.
                switch (prefixIndex)
                {
                    case 0:
                        probePath = StringResolver.Resolve(-370821427);
                        result = string.Format(StringResolver.Resolve(-370821435), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370821382), uri.Host, uri.Port));
                        break;
                    case 1:
                        result = string.Format(StringResolver.Resolve(-370822895), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370822857), uri.Host, uri.Port));
                        break;
                    case 2:
                        probePath = StringResolver.Resolve(-370821427);
                        result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370822857), uri.Host, uri.Port));
                        break;
                    case 3:
                        probePath = StringResolver.Resolve(-370822811);
                        result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370822786), uri.Host, uri.Port));
                        break;
                    case 4:
                        probePath = StringResolver.Resolve(-370821178);
                        result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370822777), uri.Host, uri.Port));
                        break;
                }

                // Prefix index 1 keeps its fixed address without probing. The other prefixes
                // replace it with whatever the probe finds, or null.
                if (prefixIndex != 1)
                {
                    result = await ProbePortalAsync(result, probePath + StringResolver.Resolve(-370822748), mac, cancellationToken);
                }
            }
            else
            {
                // With no known prefix, up to five host, referrer and page combinations are probed
                // in this order, stopping at the first hit. Each attempt overwrites Referrer, so
                // the referrer left set is the one from the last attempt made.
                result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                Referrer(string.Format(StringResolver.Resolve(-370822857), uri.Host, uri.Port));
                result = await ProbePortalAsync(result, StringResolver.Resolve(-370822709), mac, cancellationToken);

                if (result.IsNullOrEmpty())
                {
                    result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                    Referrer(string.Format(StringResolver.Resolve(-370822777), uri.Host, uri.Port));
                    result = await ProbePortalAsync(result, StringResolver.Resolve(-370822701), mac, cancellationToken);
                }

                if (result.IsNullOrEmpty())
                {
                    result = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);
                    Referrer(string.Format(StringResolver.Resolve(-370822786), uri.Host, uri.Port));
                    result = await ProbePortalAsync(result, StringResolver.Resolve(-370822672), mac, cancellationToken);
                }

                if (result.IsNullOrEmpty())
                {
                    result = string.Format(StringResolver.Resolve(-370821435), uri.Host, uri.Port);
                    Referrer(string.Format(StringResolver.Resolve(-370821382), uri.Host, uri.Port));
                    result = await ProbePortalAsync(result, StringResolver.Resolve(-370822709), mac, cancellationToken);
                }

                if (result.IsNullOrEmpty())
                {
                    result = string.Format(StringResolver.Resolve(-370821435), uri.Host, uri.Port);
                    Referrer(string.Format(StringResolver.Resolve(-370823143), uri.Host, uri.Port));
                    result = await ProbePortalAsync(result, StringResolver.Resolve(-370822672), mac, cancellationToken);
                }
            }

            // When probing found nothing, a fixed address is chosen by prefix, and no prefix falls
            // to the default case. Index 1 never reaches this point, since its result was set
            // without probing.
            if (result.IsNullOrEmpty())
            {
                switch (prefixIndex)
                {
                    case 0:
                        result = string.Format(StringResolver.Resolve(-370823119), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370821382), uri.Host, uri.Port));
                        break;
                    case 4:
                        string encodedMac = mac.Replace(StringResolver.Resolve(-370821240), "%3A");
                        result = string.Format(StringResolver.Resolve(-370823066), new object[] { uri.Host, uri.Port, DeviceId(), encodedMac, SerialNumber(), Firmware() });
                        Referrer(string.Format(StringResolver.Resolve(-370822777), uri.Host, uri.Port));
                        break;
                    default:
                        result = string.Format(StringResolver.Resolve(-370822972), uri.Host, uri.Port);
                        Referrer(string.Format(StringResolver.Resolve(-370822857), uri.Host, uri.Port));
                        break;
                }
            }
        }
        catch
        {
        }
        // Any failure, including an address Uri cannot parse, returns the result reached so far,
        // which may be null.
        return result;
    }

    /// <summary>
    /// 探测门户页面中的地址 / Probes a portal page for its address
    /// </summary>
    private static async Task<string> ProbePortalAsync(string host, string path, string mac, CancellationToken cancellationToken)
    {
        // Returns null unless the fetched text matches urlPattern. The address returned has one of
        // three shapes, chosen by the probe path and by what the host and the full match contain.
        string result = null;
        try
        {
            string page = await RequestAsync<string>(host, path, mac, null, cancellationToken);
            if (page.Any())
            {
                Match match = urlPattern.Match(page);
                if (match.Success && match.Groups[1].Success)
                {
                    string found = match.Groups[1].Value.TrimFast(' ');
                    if (found.Any())
                    {
                        // Probing this path also switches the mode to Fallback, which the later
                        // profile check starts from.
                        if (path.StartsWith(StringResolver.Resolve(-370821178)))
                        {
                            string encodedMac = mac.Replace(StringResolver.Resolve(-370821240), "%3A");
                            connectionMode = ConnectionMode.Fallback;
                            result = host + found + "/player_api.php?username=" + DeviceId() + "&password=" + encodedMac + "&ip=" + SerialNumber() + "&symd=" + Firmware() + "&action=get_available_playlists&na_type=0";
                        }
                        else if (host.FastIndexOfString(StringResolver.Resolve(-370821593)) == -1 && match.Groups[0].Value.FastIndexOfString(StringResolver.Resolve(-370821556)) != -1)
                        {
                            result = host + StringResolver.Resolve(-370821538) + found + StringResolver.Resolve(-370821545);
                        }
                        else
                        {
                            result = host + found + StringResolver.Resolve(-370821545);
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return result;
    }

    #endregion

    #region 播放列表 / Playlists

    /// <summary>
    /// 登录门户并读取分类 / Logs in to the portal and reads the categories
    /// </summary>
    public static async Task<PlaylistSnapshot> LoadPlaylistAsync(string portalUrl, string mac, CancellationToken cancellationToken)
    {
        // A non-HTTP address clears the stored portal address, so the builders that check
        // PortalAddress also return empty snapshots afterwards.
        if (!portalUrl.IsHttp())
        {
            PortalAddress(StringExtensions.Empty);
            return new PlaylistSnapshot(null, null, null, null, '0', null, null, null, null, null);
        }

        // Stored first because every request below takes its host from PortalAddress.
        PortalAddress(portalUrl);
        MagUserInfo userInfo = null;
        List<MagGenre> genres = new List<MagGenre>();
        List<MagCategory> vodCategories = new List<MagCategory>();
        List<MagCategory> seriesCategories = new List<MagCategory>();

        MagToken token = await GetTokenAsync(mac, cancellationToken);
        string tokenValue = null;
        string message = null;
        if (token != null)
        {
            tokenValue = token.token;
            if (tokenValue.Any())
            {
                // The profile check must follow the token request, since it picks the connection
                // mode and uses the session values GetTokenAsync has just set.
                message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
                if (message == null)
                {
                    userInfo = new MagUserInfo();
                    MagUserInfo target = userInfo;
                    // The four reads run one after another. Each returns null on failure or on an
                    // empty list, so the snapshot may carry null lists even though they start out
                    // empty.
                    target.exp_date = await GetExpiryDateAsync(mac, tokenValue, cancellationToken);
                    genres = await GetGenresAsync(mac, tokenValue, cancellationToken);
                    vodCategories = await GetVodCategoriesAsync(mac, tokenValue, cancellationToken);
                    seriesCategories = await GetSeriesCategoriesAsync(mac, tokenValue, cancellationToken);
                }
                else if (message == StringResolver.Resolve(-370822472))
                {
                    // This is the generic message CheckProfileAsync returns when the portal gave
                    // no reason. It is dropped so the caller sees no error, although no categories
                    // were loaded.
                    message = null;
                }
            }
            else if (token.cut_off_msg.Any())
            {
                // With an empty token, a cut-off message is passed on. Without one, the snapshot
                // carries neither an error nor data.
                message = token.cut_off_msg;
            }
        }

        return new PlaylistSnapshot(message, genres, vodCategories, seriesCategories, '0', tokenValue, null, null, null, userInfo);
    }

    /// <summary>
    /// 获取并校验令牌 / Gets and validates the token
    /// </summary>
    public static async Task<string> ValidateTokenAsync(string mac, CancellationToken cancellationToken)
    {
        // Returns the token only when the profile check accepts it, and StringExtensions.Empty
        // otherwise.
        if (!PortalAddress().IsHttp())
        {
            return StringExtensions.Empty;
        }

        MagToken token = await GetTokenAsync(mac, cancellationToken);
        if (token != null && token.token.Any())
        {
            string message = await CheckProfileAsync(mac, token.token, cancellationToken);
            if (message != null)
            {
                token.token = StringExtensions.Empty;
            }
            return token.token;
        }
        return StringExtensions.Empty;
    }

    /// <summary>
    /// 创建频道播放列表 / Builds the channel playlist
    /// </summary>
    public static async Task<PlaylistSnapshot> BuildPlaylistAsync(string category, string mac, string token, CancellationToken cancellationToken)
    {
        // channelEntries stays null unless the portal returns at least one channel, so a 'V'
        // snapshot with null items means nothing was found.
        EntryListHolder holder = new EntryListHolder();
        if (!PortalAddress().IsHttp() || category.IsNullOrEmpty())
        {
            return new PlaylistSnapshot(null, null, null, null, '0', token, null, null, null, null);
        }

        string tokenValue = token;
        holder.channelEntries = null;
        if (tokenValue.IsNullOrEmpty())
        {
            MagToken magToken = await GetTokenAsync(mac, cancellationToken);
            if (magToken != null)
            {
                tokenValue = magToken.token;
            }
        }

        if (tokenValue.Any())
        {
            // The profile is checked even when a token is supplied, because the check also settles
            // the connection mode for the requests that follow.
            string message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
            if (message == null)
            {
                List<MagChannel> channels = await GetAllChannelsAsync(mac, tokenValue, cancellationToken);
                if (channels != null && channels.Count > 0)
                {
                    AllChannelsState channelsState = new AllChannelsState();
                    channelsState.entryHolder = holder;
                    channelsState.logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
                    channelsState.entryHolder.channelEntries = new List<M3UEntry>(channels.Count);
                    AsyncEnumerableExtensions.ForEachEnumerable<MagChannel>(channels, new Action<MagChannel, int>(channelsState.AddIndexedChannel), 1, cancellationToken);
                }
            }
        }

        return new PlaylistSnapshot(null, holder.channelEntries, null, null, 'V', tokenValue, null, null, null, null);
    }

    /// <summary>
    /// 获取播放条目 / Gets the play entry
    /// </summary>
    public static async Task<PlayEntry> ResolvePlayEntryAsync(UrlTypeEnum urlType, string mac, string command, string series, string channelId, string token, CancellationToken cancellationToken)
    {
        if (mac.IsNullOrEmpty() || command.IsNullOrEmpty())
        {
            return null;
        }

        string streamUrl = null;
        string tokenValue = token;
        List<MagEpgItem> epg = null;
        try
        {
            // Unlike the list builders, this method checks the profile only when it had to fetch a
            // fresh token. A supplied token is used as is.
            if (tokenValue.IsNullOrEmpty())
            {
                MagToken magToken = await GetTokenAsync(mac, cancellationToken);
                if (magToken != null)
                {
                    tokenValue = magToken.token;
                }

                string message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
                if (message != null)
                {
                    tokenValue = null;
                }
            }

            if (tokenValue.Any())
            {
                // Live commands go through EncodeCommand, while VOD and series commands only have
                // one substring replaced by "+". The EPG is fetched for live entries only.
                bool needsEpg = urlType == UrlTypeEnum.Live;
                string encodedCommand = needsEpg ? EncodeCommand(command, command.Length) : command.Replace(StringResolver.Resolve(-370820465), "+");
                streamUrl = await ResolveStreamCommandAsync(urlType, mac, encodedCommand, series, tokenValue, cancellationToken);
                if (needsEpg)
                {
                    epg = await GetEpgAsync(mac, tokenValue, channelId, cancellationToken);
                }
            }
        }
        catch
        {
        }

        // Without a stream URL the whole result is null, and any EPG already fetched is dropped.
        return !streamUrl.IsNullOrEmpty() ? new PlayEntry(tokenValue, streamUrl, epg) : null;
    }

    /// <summary>
    /// 创建点播播放列表 / Builds the VOD playlist
    /// </summary>
    public static async Task<PlaylistSnapshot> LoadVodPlaylistAsync(string category, string mac, string token, CancellationToken cancellationToken)
    {
        if (!PortalAddress().IsHttp() || category.IsNullOrEmpty())
        {
            return new PlaylistSnapshot(null, null, null, null, '0', token, null, null, null, null);
        }

        string tokenValue = token;
        List<M3UEntry> entries = new List<M3UEntry>();
        try
        {
            if (tokenValue.IsNullOrEmpty())
            {
                MagToken magToken = await GetTokenAsync(mac, cancellationToken);
                if (magToken != null)
                {
                    tokenValue = magToken.token;
                }
            }

            if (tokenValue.Any())
            {
                string message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
                if (message == null)
                {
                    entries = await LoadVodPagesAsync(category, mac, tokenValue, cancellationToken);
                }
            }
        }
        catch
        {
        }

        // A failure part way returns the entries gathered so far, still with kind 'V'.
        return new PlaylistSnapshot(null, entries, null, null, 'V', tokenValue, null, null, null, null);
    }

    /// <summary>
    /// 创建剧集来源 / Builds the series source
    /// </summary>
    public static async Task<PlaylistSnapshot> LoadSourceAsync(string seriesName, string seriesId, string category, string mac, string token, int mode, CancellationToken cancellationToken)
    {
        if (!PortalAddress().IsHttp() || category.IsNullOrEmpty())
        {
            return new PlaylistSnapshot(null, null, null, null, '0', token, null, null, null, null);
        }

        string tokenValue = token;
        List<M3UEntry> entries = new List<M3UEntry>();
        if (tokenValue.IsNullOrEmpty())
        {
            MagToken magToken = await GetTokenAsync(mac, cancellationToken);
            if (magToken != null)
            {
                tokenValue = magToken.token;
            }
        }

        if (tokenValue.Any())
        {
            string message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
            if (message == null)
            {
                // Mode 3 collects the episodes of the series named seriesName, with the id passed
                // both encoded and raw. Mode 2 pages through seriesId within the category, and
                // mode 1 uses a fixed id. Any other mode returns an empty list.
                switch (mode)
                {
                    case 3:
                        entries = await LoadSeriesEpisodesAsync(seriesName, seriesId.Replace(StringResolver.Resolve(-370821240), "%3A"), seriesId, mac, tokenValue, cancellationToken);
                        break;
                    case 2:
                        entries = await LoadSeriesPagesAsync(seriesId, category, mac, tokenValue, cancellationToken);
                        break;
                    case 1:
                        entries = await LoadSeriesPagesAsync(StringResolver.Resolve(-370832999), category, mac, tokenValue, cancellationToken);
                        break;
                }
            }
        }

        return new PlaylistSnapshot(null, entries, null, null, 'S', tokenValue, null, null, null, null);
    }

    /// <summary>
    /// 创建直播播放列表 / Builds the live playlist
    /// </summary>
    public static async Task<PlaylistSnapshot> LoadPortalPlaylistAsync(string category, string mac, string token, CancellationToken cancellationToken)
    {
        if (!PortalAddress().IsHttp() || category.IsNullOrEmpty())
        {
            return new PlaylistSnapshot(null, null, null, null, '0', token, null, null, null, null);
        }

        string tokenValue = token;
        List<M3UEntry> entries = new List<M3UEntry>();
        if (tokenValue.IsNullOrEmpty())
        {
            MagToken magToken = await GetTokenAsync(mac, cancellationToken);
            if (magToken != null)
            {
                tokenValue = magToken.token;
            }
        }

        if (tokenValue.Any())
        {
            string message = await CheckProfileAsync(mac, tokenValue, cancellationToken);
            if (message == null)
            {
                entries = await LoadChannelPagesAsync(category, mac, tokenValue, cancellationToken);
            }
        }

        return new PlaylistSnapshot(null, entries, null, null, 'L', tokenValue, null, null, null, null);
    }

    /// <summary>
    /// 获取用户信息 / Gets the user info
    /// </summary>
    public static async Task<MagUserInfo> GetUserInfoAsync(string url, CancellationToken cancellationToken)
    {
        MagUserInfo result = null;
        try
        {
            string source = url;
            if (source.IsHttp())
            {
                // The user and password are taken as the third- and second-last path segments:
                // "a/b/u1/p1/123.ts" yields "u1" and "p1". The length check keeps index Length - 3
                // from going below 0.
                string[] parts = source.Split(new char[] { '/' });
                if (parts.Length > 2)
                {
                    string user = parts[parts.Length - 3];
                    string password = parts[parts.Length - 2];
                    Uri uri = new Uri(source);
                    string path = StringResolver.Resolve(-370832387) + user + StringResolver.Resolve(-370832868) + password;
                    string host = string.Format(StringResolver.Resolve(-370822817), uri.Host, uri.Port);

                    MagPlayerApi playerInfo = await RequestAsync<MagPlayerApi>(host, path, null, null, cancellationToken);
                    if (playerInfo?.user_info != null && playerInfo.user_info.status.Any())
                    {
                        result = playerInfo.user_info;
                    }

                    // The second answer replaces the first whenever it has user_info, even without
                    // a status. The first answer counts only with a non-empty status.
                    path = StringResolver.Resolve(-370832851) + user + StringResolver.Resolve(-370832868) + password;
                    MagPlayerApi panelInfo = await RequestAsync<MagPlayerApi>(host, path, null, null, cancellationToken);
                    if (panelInfo?.user_info != null)
                    {
                        result = panelInfo.user_info;
                    }
                }
            }
        }
        catch
        {
        }
        return result;
    }

    #endregion

    #region 账户与认证 / Account and authentication

    /// <summary>
    /// 检查账户资料 / Checks the account profile
    /// </summary>
    private static async Task<string> CheckProfileAsync(string mac, string token, CancellationToken cancellationToken)
    {
        string path;
        MagResponse<MagProfile> response;

        // Modes are tried within one call in the order Default, Alternate, Fallback, and the first
        // accepted one is kept for later calls. A call made while the mode is already Alternate or
        // Fallback skips the earlier modes.
        if (connectionMode == ConnectionMode.Default)
        {
            path = StringResolver.Resolve(-370822478);
            try
            {
                response = await RequestAsync<MagResponse<MagProfile>>(PortalAddress(), path, mac, token, cancellationToken);
                if (response?.js != null)
                {
                    // Default and Alternate accept either a profile id or status 0 with no block
                    // message. Fallback below accepts only the second form.
                    bool accepted = response.js.id.HasValue || (response.js.status.HasValue && response.js.status.Value == 0 && response.js.block_msg.IsNullOrEmpty());
                    if (accepted)
                    {
                        connectionMode = ConnectionMode.Default;
                        return null;
                    }
                }
            }
            catch
            {
            }
            connectionMode = ConnectionMode.Alternate;
        }

        string encodedMac = mac.Replace(StringResolver.Resolve(-370821240), "%3A");
        long timestamp = StringExtensions.CurrentUnixTimestamp();

        if (connectionMode == ConnectionMode.Alternate)
        {
            path = DeviceId().IsNullOrEmpty()
                ? string.Format(StringResolver.Resolve(-370832378), new object[] { encodedMac, SerialNumber(), AccountPassword(), SerialRandom(), LanguageCode(), timestamp, SessionId() })
                : string.Format(StringResolver.Resolve(-370822444), new object[] { DeviceId(), encodedMac, DeviceId(), SerialNumber(), AccountPassword(), SerialRandom(), LanguageCode(), timestamp, SessionId() });
            try
            {
                response = await RequestAsync<MagResponse<MagProfile>>(PortalAddress(), path, mac, token, cancellationToken);
                if (response?.js != null)
                {
                    bool accepted = response.js.id.HasValue || (response.js.status.HasValue && response.js.status.Value == 0 && response.js.block_msg.IsNullOrEmpty());
                    if (accepted)
                    {
                        connectionMode = ConnectionMode.Alternate;
                        return null;
                    }
                }
            }
            catch
            {
            }
            connectionMode = ConnectionMode.Fallback;
        }

        // Returned unchanged when the Fallback answer has no js body. LoadPlaylistAsync treats
        // exactly this value as no error.
        string message = StringResolver.Resolve(-370822472);
        if (connectionMode == ConnectionMode.Fallback)
        {
            path = string.Format(StringResolver.Resolve(-370831516), new object[] { Firmware(), DeviceId(), AccountLogin(), AccountPassword(), LocaleCode(), encodedMac, DeviceId(), SerialNumber(), SerialRandom(), LanguageCode(), timestamp, SessionId() });
            try
            {
                response = await RequestAsync<MagResponse<MagProfile>>(PortalAddress(), path, mac, token, cancellationToken);
                if (response?.js != null)
                {
                    if (response.js.status.HasValue && response.js.status.Value == 0 && response.js.block_msg.IsNullOrEmpty())
                    {
                        connectionMode = ConnectionMode.Fallback;
                        return null;
                    }

                    // The block message comes first, followed by a separator. msg then either
                    // replaces the generic text or is appended after it.
                    if (response.js.block_msg.Any())
                    {
                        message = response.js.block_msg + StringResolver.Resolve(-370833091);
                    }

                    if (response.js.msg.Any())
                    {
                        if (message.IsNullOrEmpty() || message == StringResolver.Resolve(-370822472))
                        {
                            message = response.js.msg;
                        }
                        else
                        {
                            message += response.js.msg;
                        }
                    }

                    if (message.Any())
                    {
                        message = message.Replace(StringResolver.Resolve(-370833098), StringResolver.Resolve(-370833091)).Replace(StringResolver.Resolve(-370833087), StringResolver.Resolve(-370833091));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed Fallback request returns the exception text as the message.
                message = ex.Message;
            }
            // After Fallback is refused the mode goes back to Default, so the next call tries all
            // three again.
            connectionMode = ConnectionMode.Default;
        }

        return message;
    }

    /// <summary>
    /// 获取认证令牌 / Gets the authentication token
    /// </summary>
    private static async Task<MagToken> GetTokenAsync(string mac, CancellationToken cancellationToken)
    {
        // SessionId and AdId are regenerated on every call, and the profile paths embed SessionId
        // and SerialRandom. A token and these session values must therefore come from the same
        // call. SerialRandom is reset to empty when the answer carries none.
        MagToken result = null;
        try
        {
            SessionId(HashTokens.GenerateRandom(40, StringResolver.Resolve(-370832543)));
            AdId(HashTokens.Sha1Prefix(mac));
            string random = HashTokens.GenerateRandom(32, StringResolver.Resolve(-370832504));
            string encodedMac = mac.Replace(StringResolver.Resolve(-370821240), "%3A");
            string path = StringResolver.Resolve(-370832481) + random + StringResolver.Resolve(-370832458) + SessionId() + StringResolver.Resolve(-370832442) + encodedMac + StringResolver.Resolve(-370832430);
            // Sent without a token, so ExecuteRequest adds the Basic header when a serial is set,
            // plus the extra cookie used for token-less requests.
            MagResponse<MagToken> response = await RequestAsync<MagResponse<MagToken>>(PortalAddress(), path, mac, null, cancellationToken);
            if (response?.js != null)
            {
                SerialRandom(response.js.random.Any() ? response.js.random : StringExtensions.Empty);
                result = response.js;
            }
        }
        catch
        {
        }
        return result;
    }

    /// <summary>
    /// 获取到期日期 / Gets the expiry date
    /// </summary>
    private static async Task<string> GetExpiryDateAsync(string mac, string token, CancellationToken cancellationToken)
    {
        string result = null;
        try
        {
            string path = StringResolver.Resolve(-370821521);
            MagResponse<MagAccountInfo> response = await RequestAsync<MagResponse<MagAccountInfo>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null)
            {
                // Fields are checked in this order and the first non-empty one wins. The result is
                // null when none is set.
                if (response.js.end_date.Any())
                {
                    result = response.js.end_date;
                }
                else if (response.js.phone.Any())
                {
                    result = response.js.phone;
                }
                else if (response.js.expirydate.Any())
                {
                    result = response.js.expirydate;
                }
                else if (response.js.date.Any())
                {
                    result = response.js.date;
                }
            }
        }
        catch
        {
        }
        return result;
    }

    #endregion

    #region 分类与节目单 / Categories and EPG

    // 获取频道数据 / Gets all channels
    private static async Task<List<MagChannel>> GetAllChannelsAsync(string mac, string token, CancellationToken cancellationToken)
    {
        List<MagChannel> result = null;
        try
        {
            string path = StringResolver.Resolve(-370822939);
            MagResponse<MagChannels> response = await RequestAsync<MagResponse<MagChannels>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null)
            {
                result = response.js.data;
            }
        }
        catch
        {
        }
        return result;
    }

    // 获取频道分类 / Gets the genres
    private static async Task<List<MagGenre>> GetGenresAsync(string mac, string token, CancellationToken cancellationToken)
    {
        List<MagGenre> result = null;
        try
        {
            string path = StringResolver.Resolve(-370822147);
            MagResponse<List<MagGenre>> response = await RequestAsync<MagResponse<List<MagGenre>>>(PortalAddress(), path, mac, token, cancellationToken);
            // An empty list is turned into null, as in the VOD, series and EPG reads. Callers
            // cannot tell an empty answer from a failed one.
            if (response?.js != null && response.js.Count > 0)
            {
                result = response.js;
            }
        }
        catch
        {
        }
        return result;
    }

    public static async Task<List<MagEpgItem>> GetEpgAsync(string mac, string token, string channelId, CancellationToken cancellationToken)
    {
        List<MagEpgItem> result = null;
        try
        {
            string path = StringResolver.Resolve(-370832621) + channelId + StringResolver.Resolve(-370832562);
            MagResponse<List<MagEpgItem>> response = await RequestAsync<MagResponse<List<MagEpgItem>>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null && response.js.Count > 0)
            {
                result = response.js;
            }
        }
        catch
        {
        }
        return result;
    }

    // 获取电影分类 / Gets the VOD categories
    private static async Task<List<MagCategory>> GetVodCategoriesAsync(string mac, string token, CancellationToken cancellationToken)
    {
        List<MagCategory> result = null;
        try
        {
            string path = StringResolver.Resolve(-370832827);
            MagResponse<List<MagCategory>> response = await RequestAsync<MagResponse<List<MagCategory>>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null && response.js.Count > 0)
            {
                result = response.js;
            }
        }
        catch
        {
        }
        return result;
    }

    // 获取剧集分类 / Gets the series categories
    private static async Task<List<MagCategory>> GetSeriesCategoriesAsync(string mac, string token, CancellationToken cancellationToken)
    {
        List<MagCategory> result = null;
        try
        {
            string path = StringResolver.Resolve(-370833059);
            MagResponse<List<MagCategory>> response = await RequestAsync<MagResponse<List<MagCategory>>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null && response.js.Count > 0)
            {
                result = response.js;
            }
        }
        catch
        {
        }
        return result;
    }

    #endregion

    #region 分页列表 / Paged lists

    // 获取频道列表 / Gets the channel list page by page
    private static async Task<List<M3UEntry>> LoadChannelPagesAsync(string category, string mac, string token, CancellationToken cancellationToken)
    {
        ChannelListState listState = new ChannelListState();
        listState.channelList = new List<M3UEntry>(1024);
        try
        {
            ChannelPageState pageState = new ChannelPageState();
            pageState.listState = listState;
            int pageNumber = 1;
            // nextIndex lives in the shared page state, so numbering runs on across pages. If page
            // 1 adds 14 entries, page 2 starts at 15.
            pageState.nextIndex = 1;
            pageState.logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
            string format = StringResolver.Resolve(-370822622);
            // Paging stops on cancellation, on an empty or failed page, once pageNumber passes
            // pageCount, or when it reaches 40. At most 39 pages are read: with pageCount 3, pages
            // 1 to 3 are requested. Entries gathered before a failure are still returned.
            while (!cancellationToken.IsCancellationRequested)
            {
                string path = string.Format(format, category, pageNumber);
                try
                {
                    MagResponse<MagChannels> response = await RequestAsync<MagResponse<MagChannels>>(PortalAddress(), path, mac, token, cancellationToken);
                    if (response?.js?.data != null && response.js.data.Count > 0)
                    {
                        int totalItems = response.js.total_items.GetValueOrDefault();
                        int pageSize = response.js.max_page_items;
                        int pageCount = FastNumber.Ceiling(totalItems, pageSize);
                        // The delegate is created on the first page and reused for every later
                        // one.
                        AsyncEnumerableExtensions.ForEachEnumerable<MagChannel>(response.js.data, pageState.channelAction ?? (pageState.channelAction = new Action<MagChannel>(pageState.AddChannelEntry)), cancellationToken);
                        pageNumber++;
                        if (pageNumber > pageCount || pageNumber == 40)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
        }
        catch
        {
        }
        return listState.channelList;
    }

    // 获取点播列表 / Gets the VOD list page by page
    private static async Task<List<M3UEntry>> LoadVodPagesAsync(string category, string mac, string token, CancellationToken cancellationToken)
    {
        VodListState listState = new VodListState();
        listState.vodEntries = new List<M3UEntry>(1024);
        try
        {
            VodPageState pageState = new VodPageState();
            pageState.listState = listState;
            int pageNumber = 1;
            pageState.nextIndex = 1;
            pageState.logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
            string format = StringResolver.Resolve(-370832754);
            // Same stop rules and running numbering as LoadChannelPagesAsync.
            while (!cancellationToken.IsCancellationRequested)
            {
                string path = string.Format(format, category, pageNumber);
                try
                {
                    MagResponse<MagVodList> response = await RequestAsync<MagResponse<MagVodList>>(PortalAddress(), path, mac, token, cancellationToken);
                    if (response?.js?.data != null && response.js.data.Count > 0)
                    {
                        int totalItems = response.js.total_items.GetValueOrDefault();
                        int pageSize = response.js.max_page_items;
                        int pageCount = FastNumber.Ceiling(totalItems, pageSize);
                        AsyncEnumerableExtensions.ForEachEnumerable<MagVod>(response.js.data, pageState.vodAction ?? (pageState.vodAction = new Action<MagVod>(pageState.AddVodEntry)), cancellationToken);
                        pageNumber++;
                        if (pageNumber > pageCount || pageNumber == 40)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
        }
        catch
        {
        }
        return listState.vodEntries;
    }

    // 获取剧集列表 / Gets the series list page by page
    private static async Task<List<M3UEntry>> LoadSeriesPagesAsync(string seriesId, string category, string mac, string token, CancellationToken cancellationToken)
    {
        SeriesListState listState = new SeriesListState();
        listState.seriesEntries = new List<M3UEntry>(1024);
        try
        {
            SeriesBuildContext buildContext = new SeriesBuildContext();
            buildContext.listState = listState;
            int pageNumber = 1;
            buildContext.nextIndex = 1;
            buildContext.logoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
            string format = StringResolver.Resolve(-370833322);
            // Same stop rules and running numbering as LoadChannelPagesAsync, with seriesId as the
            // first format argument.
            while (!cancellationToken.IsCancellationRequested)
            {
                string path = string.Format(format, seriesId, category, pageNumber);
                try
                {
                    MagResponse<MagSeriesList> response = await RequestAsync<MagResponse<MagSeriesList>>(PortalAddress(), path, mac, token, cancellationToken);
                    if (response?.js?.data != null && response.js.data.Count > 0)
                    {
                        int totalItems = response.js.total_items.GetValueOrDefault();
                        int pageSize = response.js.max_page_items;
                        int pageCount = FastNumber.Ceiling(totalItems, pageSize);
                        AsyncEnumerableExtensions.ForEachEnumerable<MagSeries>(response.js.data, buildContext.seriesAction ?? (buildContext.seriesAction = new Action<MagSeries>(buildContext.AddSeriesEntry)), cancellationToken);
                        pageNumber++;
                        if (pageNumber > pageCount || pageNumber == 40)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
        }
        catch
        {
        }
        return listState.seriesEntries;
    }

    // 获取剧集分集 / Gets the episodes of a series
    private static async Task<List<M3UEntry>> LoadSeriesEpisodesAsync(string seriesName, string encodedId, string seriesId, string mac, string token, CancellationToken cancellationToken)
    {
        SeriesSearchState search = new SeriesSearchState();
        search.searchName = seriesName;
        search.cancellation = cancellationToken;
        search.matchedEntries = new List<M3UEntry>(1024);
        try
        {
            PageContext page = new PageContext();
            page.searchState = search;
            int pageNumber = 1;
            // pageIndex numbers the episodes across all pages, starting at 1.
            page.pageIndex = 1;
            page.pageLogoSize = belreren.MainWindow.ConfigMng.Instance.LogoSize;
            string format = StringResolver.Resolve(-370833007);
            // A new SeriesPageState per page resets found, so a match ends the scan of that page
            // only. Later pages are still requested, and a same-named series there adds more
            // episodes.
            while (!page.searchState.cancellation.IsCancellationRequested)
            {
                string path = string.Format(format, encodedId, seriesId, pageNumber);
                try
                {
                    MagResponse<MagSeriesList> response = await RequestAsync<MagResponse<MagSeriesList>>(PortalAddress(), path, mac, token, page.searchState.cancellation);
                    if (response?.js?.data != null && response.js.data.Count > 0)
                    {
                        SeriesPageState pageState = new SeriesPageState();
                        pageState.context = page;
                        int totalItems = response.js.total_items.GetValueOrDefault();
                        int pageSize = response.js.max_page_items;
                        int pageCount = FastNumber.Ceiling(totalItems, pageSize);
                        pageState.found = false;
                        AsyncEnumerableExtensions.ForEachStoppable<MagSeries>(response.js.data, new Action<MagSeries>(pageState.ProcessSeries), new Func<bool>(pageState.IsFound), pageState.context.searchState.cancellation);
                        pageNumber++;
                        if (pageNumber > pageCount || pageNumber == 40)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                catch
                {
                    break;
                }
            }
        }
        catch
        {
        }
        return search.matchedEntries;
    }

    #endregion

    #region 播放地址 / Stream links

    // 从URL类型获取播放命令 / Resolves the stream command by URL type
    private static async Task<string> ResolveStreamCommandAsync(UrlTypeEnum urlType, string mac, string command, string series, string token, CancellationToken cancellationToken)
    {
        string streamType;
        // VOD and series share one stream type. Every other URL type, live included, uses the
        // other.
        if (urlType == UrlTypeEnum.Vod || urlType == UrlTypeEnum.Series)
        {
            streamType = StringResolver.Resolve(-370822321);
        }
        else
        {
            streamType = StringResolver.Resolve(-370822347);
        }

        string result = null;
        try
        {
            string path = StringResolver.Resolve(-370822311) + streamType + StringResolver.Resolve(-370822315) + command + StringResolver.Resolve(-370822284) + series + StringResolver.Resolve(-370822269);
            MagResponse<MagStream> response = await RequestAsync<MagResponse<MagStream>>(PortalAddress(), path, mac, token, cancellationToken);
            if (response?.js != null && response.js.cmd.Any())
            {
                // After one substring is removed, a reply containing spaces yields its second
                // word, so "a b c" gives "b". A reply without spaces is used whole.
                string cmd = response.js.cmd.Replace(StringResolver.Resolve(-370824491), StringExtensions.Empty);
                string[] parts = cmd.Split(new char[] { ' ' });
                result = parts.Length > 1 ? parts[1].SafeTrim(' ') : cmd.SafeTrim(' ');
            }
        }
        catch
        {
        }
        return result;
    }

    #endregion

    #region 编码解码

    /// <summary>
    /// URL编码辅助方法 / URL encoding helper method
    /// </summary>
    /// <param name="command">要编码的字符串 / String to encode</param>
    /// <param name="length">字符串长度 / String length</param>
    /// <returns>编码后的字符串 / Encoded string</returns>
    private static string EncodeCommand(string command, int length)
    {
        // 如果字符串为空，返回空字符串 / Return empty string if input is null or empty
        if (command.IsNullOrEmpty())
        {
            return string.Empty;
        }

        // 创建StringBuilder对象，预分配容量为字符串长度的两倍
        var sb = new StringBuilder(length * 2);

        // Only the first length characters are read. A length beyond the string throws inside the
        // loop, and the catch then returns the command unchanged. For example, "a b/c:d" becomes
        // "a+b%2Fc%3Ad". Percent signs, ampersands and question marks pass through unencoded.
        try
        {
            // 遍历字符串中的每个字符
            for (int index = 0; index < length; index++)
            {
                // 获取当前字符 / Get current character
                char c = command[index];

                // 根据字符类型进行编码处理 / Encode based on character type
                switch (c)
                {
                    // Backslashes are dropped, not encoded.
                    case '\\':
                        break;
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                    // A literal plus becomes the same "+" as a space, so the two can no longer be
                    // told apart.
                    case '+':
                        // 空格和控制字符编码为+ / Encode whitespace and control characters as +
                        sb.Append("+");
                        break;
                    case '/':
                        sb.Append("%2F");
                        break;
                    case ':':
                        // 冒号编码为%3A / Encode colon as %3A
                        sb.Append("%3A");
                        break;
                    default:
                        // 其他字符直接添加 / Append other characters directly
                        sb.Append(c);
                        break;
                }
            }
        }
        catch
        {
            // 异常处理：清空StringBuilder并添加原始字符串 / Error handling: clear StringBuilder and append original string
            sb.Length = 0;
            sb.Append(command);
        }

        // 返回编码后的字符串 / Return encoded string
        return sb.ToString();
    }

    #endregion 编码解码

    #region 网络请求

    /// <summary>
    /// Web请求方法 / Web request method
    /// </summary>
    /// <typeparam name="T">返回数据类型 / Return data type</typeparam>
    internal static async Task<T> RequestAsync<T>(string hostUrl, string path, string mac, string token, CancellationToken cancellationToken)
    {
        HttpRequestWorker<T> worker = new HttpRequestWorker<T>();
        worker.hostUrl = hostUrl;
        worker.requestPath = path;
        worker.token = token;
        worker.mac = mac;
        // The worker is synchronous and runs on the thread pool. The token only stops a request
        // that has not started yet, and in that case the await throws OperationCanceledException.
        // Continuations do not return to the caller's context.
        return await Task.Run<T>(new Func<T>(worker.ExecuteRequest), cancellationToken).ConfigureAwait(false);
    }

    #endregion 网络请求

    #region 数据结构区域

    /// <summary>
    /// 连接类型枚举 / Connection mode enumeration
    /// </summary>
    public enum ConnectionMode
    {
        /// <summary>
        /// The numeric order matches the order in which CheckProfileAsync tries the modes.
        /// </summary>
        Default = 0,
        Alternate = 1,
        Fallback = 2
    }

    private sealed class EntryListHolder
    {
        public List<M3UEntry> channelEntries;
    }

    private sealed class SeriesBuildContext
    {
        public int nextIndex;
        public double logoSize;
        public SeriesListState listState;
        public Action<MagSeries> seriesAction;

        internal void AddSeriesEntry(MagSeries series)
        {
            List<M3UEntry> entries = listState.seriesEntries;
            int index = nextIndex;
            nextIndex = index + 1;
            entries.Add(new M3UEntry(index, series.name, series.cmd, series.screenshot_uri, logoSize, series.id, series.category_id, series.description, series.accessed, UrlTypeEnum.Series));
        }
    }

    private sealed partial class AllChannelsState
    {
        public double logoSize;
        public EntryListHolder entryHolder;

        /// <summary>
        /// Takes its number from the caller, unlike the other builders, which count with nextIndex.
        /// </summary>
        internal void AddIndexedChannel(MagChannel channel, int index)
        {
            entryHolder.channelEntries.Add(new M3UEntry(index, channel.name, channel.cmd, channel.logo, logoSize, channel.id, null, null, channel.use_http_tmp_link, UrlTypeEnum.Live));
        }
    }

    private sealed class SeriesSearchState
    {
        public string searchName;
        public List<M3UEntry> matchedEntries;
        public CancellationToken cancellation;
    }

    private sealed class ChannelListState
    {
        public List<M3UEntry> channelList;
    }

    private sealed class PageContext
    {
        public int pageIndex;
        public double pageLogoSize;
        public SeriesSearchState searchState;
    }

    private sealed class VodListState
    {
        public List<M3UEntry> vodEntries;
    }

    private sealed class SeriesEpisodeHandler
    {
        public MagSeries series;
        public SeriesPageState owner;

        /// <summary>
        /// Each episode number becomes its own entry, titled with a fixed prefix plus the number
        /// and reusing the series command, image and description. The number text also serves as
        /// the entry id.
        /// </summary>
        internal void AddEpisodeEntry(int episode)
        {
            List<M3UEntry> entries = owner.context.searchState.matchedEntries;
            int index = owner.context.pageIndex;
            owner.context.pageIndex = index + 1;
            entries.Add(new M3UEntry(index, StringResolver.Resolve(-370821889) + episode.ToString(), series.cmd, series.screenshot_uri, owner.context.pageLogoSize, episode.ToString(), null, series.description, series.accessed, UrlTypeEnum.Series));
        }
    }

    private sealed partial class ChannelPageState
    {
        public int nextIndex;
        public double logoSize;
        public ChannelListState listState;
        public Action<MagChannel> channelAction;

        internal void AddChannelEntry(MagChannel channel)
        {
            List<M3UEntry> entries = listState.channelList;
            int index = nextIndex;
            nextIndex = index + 1;
            entries.Add(new M3UEntry(index, channel.name, channel.cmd, channel.logo, logoSize, channel.id, null, null, channel.use_http_tmp_link, UrlTypeEnum.Live));
        }
    }

    private sealed class SeriesPageState
    {
        public bool found;
        public PageContext context;

        internal void ProcessSeries(MagSeries series)
        {
            SeriesEpisodeHandler handler = new SeriesEpisodeHandler();
            handler.owner = this;
            handler.series = series;
            if (handler.series.name.EqualsFast(context.searchState.searchName))
            {
                AsyncEnumerableExtensions.ForEachEnumerable<int>(handler.series.series, new Action<int>(handler.AddEpisodeEntry), context.searchState.cancellation);
                found = true;
            }
        }

        internal bool IsFound() => found;
    }

    private sealed partial class VodPageState
    {
        public int nextIndex;
        public double logoSize;
        public VodListState listState;
        public Action<MagVod> vodAction;

        internal void AddVodEntry(MagVod vod)
        {
            List<M3UEntry> entries = listState.vodEntries;
            int index = nextIndex;
            nextIndex = index + 1;
            entries.Add(new M3UEntry(index, vod.name, vod.cmd, vod.screenshot_uri, logoSize, vod.id, vod.category_id, vod.description, vod.accessed, UrlTypeEnum.Vod));
        }
    }

    private sealed class HttpRequestWorker<T>
    {
        public string hostUrl;
        public string requestPath;
        public string token;
        public string mac;

        /// <summary>
        /// Any failure, such as a network error or a body that does not deserialize to T, yields
        /// default(T), which is null for the reference types used here. An empty body gives the
        /// same result.
        /// </summary>
        internal T ExecuteRequest()
        {
            // 创建默认返回值 / Create default return value
            T result = default(T);
            try
            {
                using (HttpWebClient client = new HttpWebClient())
                {
                    // 创建完整URI / Create full URI
                    Uri uri = new Uri(hostUrl + requestPath);

                    // 配置HTTP请求参数 / Configure HTTP request parameters
                    client.UserAgent = UserAgent();
                    // User agent, referrer and proxy are read from the static settings at send
                    // time, so a change affects only requests started afterwards.
                    client.Referer = Referrer();
                    client.Accept = LookupStrings.JsonAccept;
                    client.KeepAlive = true;
                    client.AllowAutoRedirect = true;
                    client.IgnoreCertificate = false;
                    client.AutomaticDecompression = true;
                    client.HttpProxy = HttpProxy();

                    // A token is sent as a Bearer header. Without one, a Basic header built from
                    // the serial number is sent only when a serial is set.
                    if (token.Any())
                    {
                        client.PreAuthenticate = true;
                        client.AddHeader("authorization", "Bearer " + token);
                    }

                    // 添加授权头 / Add authorization header
                    else if (SerialNumber().Any())
                        client.AddHeader("authorization", "Basic " + SerialNumber() + StringResolver.Resolve(-370821311));

                    // Cookies are added only when a MAC is given, and GetUserInfoAsync passes
                    // none. Token-less requests get an extra fixed "mac" cookie ahead of the real
                    // one.
                    if (mac.Any())
                    {
                        string host = uri.Host;

                        if (token.IsNullOrEmpty())
                        {
                            client.AddCookie("mac", StringResolver.Resolve(-370821251), host);
                        }

                        // 添加完整的Cookie集合 / Add complete cookie collection
                        client.AddCookie("mac", mac.Replace(StringResolver.Resolve(-370821240), "%3A"), host);
                        client.AddCookie("stb_lang", "en", host);
                        client.AddCookie("timezone", TimeZone(), host);
                        client.AddCookie("adid", AdId(), host);
                    }

                    // 发送HTTP GET请求并获取响应 / Send HTTP GET request and get response
                    string response = ((WebClient)client).DownloadString(uri);

                    if (response.Any())
                    {
                        // 如果目标类型是字符串，直接返回原始内容 / Return raw content if target type is string
                        if (typeof(T) == typeof(string))
                        {
                            // With T as string the body is returned raw, which ProbePortalAsync
                            // needs for its pattern match.
                            result = (T)(object)response;
                        }
                        // 否则使用JSON反序列化为对象 / Otherwise deserialize JSON to object
                        else
                        {
                            result = JsonSerializer.DeserializeObject<T>(response);
                        }
                    }
                }
            }
            catch
            {
                result = default(T);
            }
            return result;
        }
    }

    private sealed class SeriesListState
    {
        public List<M3UEntry> seriesEntries;
    }

    #endregion
}
