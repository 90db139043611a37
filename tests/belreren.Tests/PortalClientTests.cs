using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using Xunit;

namespace belreren.Tests;

// A Stalker (MAG) portal installed under `folder`: xpcom.common.js names the loader, load.php hands out tokens
// at the handshake and answers every other query only for a token it handed out. It serves only the account's
// user agent, MAC and adid (the first 32 hex digits of the MAC's SHA-1) cookies.
internal sealed class StalkerPortal : IDisposable
{
    private readonly string folder;
    private readonly Dictionary<string, string> macOfToken = new Dictionary<string, string>();
    private int issued;

    public StalkerPortal(string folder)
    {
        this.folder = folder;
        Server = new LocalServer(Answer);
    }

    public LocalServer Server { get; }
    public string CutOffMessage { get; set; }
    // The profile forms asked for (0 short, 1 full, 2 full with login and firmware); the first `RefusedForms` of
    // them are refused, with `BlockMessage` when there is one.
    public List<int> ProfileForms { get; } = new List<int>();
    public int RefusedForms { get; set; }
    public string BlockMessage { get; set; }
    public string Loader => Server.Root + folder + "server/load.php";

    public string MacOf(string token)
    {
        lock (macOfToken) return token != null && macOfToken.TryGetValue(token, out string mac) ? mac : null;
    }

    public void Expire(string token)
    {
        lock (macOfToken) macOfToken.Remove(token);
    }

    private static (int, string) Js(object js) => (200, JsonSerializer.Serialize(new { js }));

    private (int, string) Answer(HttpListenerRequest request)
    {
        // SHA-1 gives 40 hex digits; adid keeps the first 32 of them, in lower case.
        string adid = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(PortalClientTests.Mac))).ToLowerInvariant().Substring(0, 32);
        // The MAC cookie must be URL-escaped, so its colons arrive as %3A. The user agent must
        // arrive decoded: the account's "Safari%2F533.3" has to reach the server as
        // "Safari/533.3".
        if (request.UserAgent != PortalClientTests.UserAgentSent || request.Cookies["adid"]?.Value != adid
            || request.Cookies["mac"]?.Value != Uri.EscapeDataString(PortalClientTests.Mac))
            return (403, "Forbidden");
        string path = request.Url.AbsolutePath;
        if (path == folder + "c/xpcom.common.js")
            return (200, "function common_xpcom(){\n  this.ajax_loader = this.portal_protocol + \"://\" + this.portal_ip + \"/\" + this.portal_path + \"/server/load.php\";\n}");
        if (path != folder + "server/load.php")
            return (404, "Not Found");

        var q = request.QueryString;
        string query = q["type"] + "/" + q["action"];
        if (query == "stb/handshake")
        {
            // 40 is the length of a SHA-1 in hex. A handshake missing any of these three values is
            // rejected.
            if (q["token"]?.Length != 32 || q["prehash"]?.Length != 40 || string.IsNullOrEmpty(q["mac"]))
                return (400, "bad handshake");
            if (CutOffMessage != null)
                return Js(new { token = "", cut_off_msg = CutOffMessage });
            string token;
            // Tokens are "tk", a running count and the MAC without colons, e.g. "tk1001A79123456".
            // Every handshake issues a new token, so a renewed token always differs from the one
            // it replaces.
            lock (macOfToken) macOfToken[token = "tk" + ++issued + q["mac"].Replace(":", "")] = q["mac"];
            // random is the count as 8 hex digits, e.g. 1 gives "00000001".
            return Js(new { token, random = issued.ToString("x8") });
        }

        string auth = request.Headers["Authorization"] ?? "";
        string tok = auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
        string mac = MacOf(tok);
        // An unknown or expired token still gets status 200, with a plain-text body instead of
        // JSON, so the client has to detect the failure from the content.
        if (mac == null)
            return (200, "Authorization failed.");

        switch (query)
        {
            case "stb/get_profile":
                // No sn gives form 0; sn without ver gives form 1; sn with ver gives form 2.
                int form = q["sn"] == null ? 0 : q["ver"] == null ? 1 : 2;
                ProfileForms.Add(form);
                if (form > 0 && !(q["metrics"] ?? "").Contains(mac))
                    return (400, "no MAC in the metrics");
                // A refused form answers status 2 when there is no message, and status 1 with
                // block_msg when there is one.
                if (form < RefusedForms)
                    return Js(BlockMessage == null ? (object)new { status = 2 } : new { status = 1, block_msg = BlockMessage, msg = "" });
                return Js(new { id = issued, status = 0 });
            case "account_info/get_main_info":
                return Js(new { end_date = "2031-01-31 23:59", phone = "" });
            case "itv/get_genres":
                return Js(new[] { new { id = "*", title = "All" }, new { id = "7", title = "News" } });
            case "vod/get_categories":
                return Js(new[] { new { id = "11", title = "Films" } });
            case "series/get_categories":
                return Js(new[] { new { id = "21", title = "Shows" } });
            case "itv/create_link":
            case "vod/create_link":
                // A channel's command has a link only as itv, a film's or an episode's only as vod.
                string cmd = q["cmd"].Replace("ffmpeg ", "");
                if (cmd.Contains("/ch/") != (q["type"] == "itv"))
                    return Js(new { cmd = "" });
                // A relative command gets the loopback host. play_token is joined with '&' if the
                // command already has a query, otherwise with '?'.
                string link = (cmd.StartsWith("/") ? "http://127.0.0.1" : "") + cmd + (cmd.Contains('?') ? "&" : "?") + "play_token=" + tok;
                // series is added to the link unless it is "not_use".
                return Js(new { cmd = "ffmpeg " + link + (q["series"] == "not_use" ? "" : "&series=" + q["series"]) });
            case "itv/get_short_epg":
                int size = int.Parse(q["size"]);
                // Returns `size` shows, one hour apart.
                return Js(Enumerable.Range(1, size).Select(i => new { name = "Channel " + q["ch_id"] + " show " + i, start_timestamp = 1700000000L + i * 3600 }));
        }
        return (404, "unknown query");
    }

    public void Dispose() => Server.Dispose();
}

public class PortalClientTests
{
    internal const string Mac = "00:1A:79:12:34:56", UserAgentSent = "MAG254 stbapp ver: 2 rev: 250 Safari/533.3";

    // As the Library page does before it opens a MAG account, with the account's settings.
    public PortalClientTests()
    {
        PortalClient.HttpProxy("");
        // "%2F" in the stored user agent has to reach the portal as "/" (UserAgentSent).
        PortalClient.UserAgent("MAG254 stbapp ver: 2 rev: 250 Safari%2F533.3");
        PortalClient.DeviceId("D5E6F7A8B9C0");
        PortalClient.SerialNumber("062014N012345");
        PortalClient.TimeZone("Europe/Berlin");
        PortalClient.Firmware("0.2.18-r23-254");
    }

    [Fact]
    public async Task DiscoversThePortalAndLogsIn()
    {
        using var portal = new StalkerPortal("/stalker_portal/");

        string address = await PortalClient.ResolvePortalAddressAsync(portal.Server.Root + "/c/", Mac, default);
        PlaylistSnapshot login = await PortalClient.LoadPlaylistAsync(address, Mac, default);

        Assert.Equal(portal.Loader + "?", address);
        // After a successful login the name is null and the description holds the session token.
        Assert.Null(login.GetName());
        Assert.Equal(Mac, portal.MacOf(login.GetDescription()));
        Assert.Equal(new[] { "All", "News" }, login.GetItems().Cast<MagGenre>().Select(g => g.title));
        Assert.Equal("Films", Assert.Single(login.GetGroups().Cast<MagCategory>()).title);
        Assert.Equal("Shows", Assert.Single(login.GetTags().Cast<MagCategory>()).title);
        Assert.Equal("2031-01-31 23:59", login.GetUserInfo().exp_date);
    }

    [Fact]
    public async Task DiscoveryRules()
    {
        using var portal = new StalkerPortal("/nowhere/");
        string root = portal.Server.Root;

        // An address that already names load.php is used as it is, with "?" appended, and no
        // request is made.
        Assert.Equal(root + "/stalker_portal/server/load.php?", await PortalClient.ResolvePortalAddressAsync(root + "/stalker_portal/server/load.php", Mac, default));
        Assert.Empty(portal.Server.Requests);
        // Schemes other than HTTP give null.
        Assert.Null(await PortalClient.ResolvePortalAddressAsync("ftp://127.0.0.1/c/", Mac, default));

        // No xpcom.common.js in any of the usual folders: the portal.php default.
        Assert.Equal(root + "/portal.php?", await PortalClient.ResolvePortalAddressAsync(root + "/c/", Mac, default));
        // The folders are probed in this order, and each is tried once before falling back.
        Assert.Equal(new[] { "/c/xpcom.common.js", "/client/xpcom.common.js", "/c_/xpcom.common.js", "/stalker_portal/c/xpcom.common.js", "/stalker_portal/c_/xpcom.common.js" }, portal.Server.Requests);

        // A portal at the root, whose loader is built from portal_path.
        using var atRoot = new StalkerPortal("/");
        Assert.Equal(atRoot.Loader + "?", await PortalClient.ResolvePortalAddressAsync(atRoot.Server.Root + "/c/", Mac, default));
    }

    // The profile forms in turn: the short one, the full one, the full one with login and firmware, whose refusal
    // gives the portal's message; a refusal without any text opens no account. A handshake refused with a message.
    [Fact]
    public async Task ProfileLadderAndRefusedLogins()
    {
        using var portal = new StalkerPortal("/stalker_portal/") { RefusedForms = 1 };
        async Task<PlaylistSnapshot> Open()
        {
            portal.ProfileForms.Clear();
            return await PortalClient.LoadPlaylistAsync(await PortalClient.ResolvePortalAddressAsync(portal.Loader, Mac, default), Mac, default);
        }

        PlaylistSnapshot login = await Open();
        // With only the short form refused, the client moves on to the full form and stops there.
        Assert.Equal(new[] { 0, 1 }, portal.ProfileForms);
        Assert.Null(login.GetName());
        Assert.NotNull(login.GetUserInfo());

        portal.RefusedForms = 3;
        portal.BlockMessage = "Device " + Mac + " is blocked.<br>Call your provider";
        PlaylistSnapshot blocked = await Open();
        Assert.Equal(new[] { 0, 1, 2 }, portal.ProfileForms);
        // "<br>" becomes CRLF, and a CRLF is added at the end.
        Assert.Equal("Device " + Mac + " is blocked.\r\nCall your provider\r\n", blocked.GetName());
        Assert.Null(blocked.GetUserInfo());

        portal.BlockMessage = null;
        PlaylistSnapshot nothing = await Open();
        Assert.Equal(new[] { 0, 1, 2 }, portal.ProfileForms);
        // A refusal with no text gives no name, no user info and no items.
        Assert.Equal((null, null, 0), (nothing.GetName(), nothing.GetUserInfo(), nothing.GetItems().Count));

        portal.CutOffMessage = "Your subscription has ended";
        PlaylistSnapshot cutOff = await Open();
        Assert.Equal("Your subscription has ended", cutOff.GetName());
        // On a cut-off, the name holds the portal's message and there is no token.
        Assert.True(string.IsNullOrEmpty(cutOff.GetDescription()));
    }

    [Fact]
    public async Task PlayRenewsAnExpiredTokenAndGetsLinkAndShortEpg()
    {
        using var portal = new StalkerPortal("/stalker_portal/");
        string address = await PortalClient.ResolvePortalAddressAsync(portal.Loader, Mac, default);
        string token = (await PortalClient.LoadPlaylistAsync(address, Mac, default)).GetDescription();
        const string cmd = "ffmpeg http://127.0.0.1/ch/1001_";

        // As PlayerPage plays a live channel: create_link with the session's token; on failure a new token, then again.
        portal.Expire(token);
        // A call with an expired token gives null rather than throwing, which tells the caller to
        // renew the token.
        Assert.Null(await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Live, Mac, cmd, "not_use", "1001", token, default));
        string renewed = await PortalClient.ValidateTokenAsync(Mac, default);
        PlayEntry live = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Live, Mac, cmd, "not_use", "1001", renewed, default);

        Assert.NotEqual(token, renewed);
        Assert.Equal(Mac, portal.MacOf(renewed));
        Assert.Equal(renewed, live.Token);
        Assert.Equal("http://127.0.0.1/ch/1001_?play_token=" + renewed, live.Link);
        // The portal returns exactly `size` shows, so the client asked for 10.
        Assert.Equal(10, live.Epg.Count);
        Assert.Equal("Channel 1001 show 1", live.Epg[0].name);

        // A film without a token logs in by itself, asks for a vod link and no EPG.
        PlayEntry film = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Vod, Mac, "/media/film_7.mkv", "not_use", "7", null, default);
        Assert.Equal("http://127.0.0.1/media/film_7.mkv?play_token=" + film.Token, film.Link);
        Assert.Equal(Mac, portal.MacOf(film.Token));
        Assert.Null(film.Epg);

        // An episode as PlayerPage plays it: the series' command, the episode's number as series and id.
        PlayEntry episode = await PortalClient.ResolvePlayEntryAsync(UrlTypeEnum.Series, Mac, "/media/show_5.mkv", "3", "3", film.Token, default);
        // The episode's number is sent as series and then appears in the link.
        Assert.Equal("http://127.0.0.1/media/show_5.mkv?play_token=" + film.Token + "&series=3", episode.Link);
    }
}
