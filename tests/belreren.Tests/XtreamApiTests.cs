using System.Text;
using System.Text.Json;
using belreren.M3U;
using belreren.M3U.Xtream.Entities;
using Xunit;

namespace belreren.Tests;

public class XtreamApiTests
{
    private const string User = "anna", Password = "s3cret";

    // The account's user agent as it is typed, and as it must reach the server.
    private const string AccountUserAgent = @"VLC\/3.0.20 LibVLC%2F3.0.20", UserAgentSent = "VLC/3.0.20 LibVLC/3.0.20";

    // As the Library page does before it opens an Xtream account.
    public XtreamApiTests() => XtreamApi.SetUserAgent(AccountUserAgent);

    private static string B64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    // An Xtream Codes server with one account; with `panelOnly` it is an old panel that has no player_api.php.
    private static LocalServer Xtream(bool panelOnly = false) => new LocalServer(request =>
    {
        var q = request.QueryString;
        string path = request.Url.AbsolutePath;
        bool panel = path == "/panel_api.php";
        // Returns 404 for player_api.php when panelOnly is set, so the client has to fall back to
        // panel_api.php.
        if (!panel && (panelOnly || path != "/player_api.php"))
            return (404, "Not Found");
        // A wrong password, user name or user agent is refused with 403.
        if (q["username"] != User || q["password"] != Password || request.UserAgent != UserAgentSent)
            return (403, "Forbidden");
        // panel_api.php is answered as if it had no action. With no action, the answer is the
        // login info, whose server_info repeats the host and port of the request.
        object answer = (panel ? null : q["action"]) switch
        {
            null => new
            {
                user_info = new { username = q["username"], password = q["password"], status = "Active", exp_date = "1893456000", active_cons = "0", max_connections = "2", auth = 1 },
                server_info = new { url = request.Url.Host, port = request.Url.Port.ToString() }
            },
            "get_live_categories" => new[] { new { category_id = "1", category_name = "Live of " + q["username"] } },
            "get_vod_categories" => new[] { new { category_id = "2", category_name = "Films of " + q["username"] } },
            "get_series_categories" => new[] { new { category_id = "3", category_name = "Series of " + q["username"] } },
            "get_short_epg" => new
            {
                epg_listings = new object[]
                {
                    new { title = B64("News at " + q["stream_id"]), description = B64("Météo ☀ " + q["stream_id"]),
                        start = "2024-03-01 20:00:00", end = "2024-03-01 20:30:00", start_timestamp = "1709323200", stop_timestamp = "1709325000" },
                    new { title = "Not base64!", description = "" }
                }
            },
            _ => null
        };
        // The first EPG listing's texts are base64 of UTF-8 text; the second is plain text with no
        // times.
        return answer == null ? (404, "unknown action") : (200, JsonSerializer.Serialize(answer));
    });

    [Fact]
    public async Task LoadAccountPutsCategoriesInTheirTabsWithUserAndServerInfo()
    {
        using var server = Xtream();

        PlaylistSnapshot account = await XtreamApi.LoadAccountAsync(server.Root, "My TV", User, Password, default);

        // 'X' marks an Xtream account.
        Assert.Equal('X', account.GetKind());
        Assert.Equal("Live of anna", Assert.Single(account.GetItems().Cast<XtreamCategory>()).category_name);
        Assert.Equal("Films of anna", Assert.Single(account.GetGroups().Cast<XtreamCategory>()).category_name);
        Assert.Equal("Series of anna", Assert.Single(account.GetTags().Cast<XtreamCategory>()).category_name);
        MagUserInfo user = account.GetUserInfo();
        Assert.Equal(("anna", "s3cret", "Active", "1893456000", "0", "2"), (user.username, user.password, user.status, user.exp_date, user.active_cons, user.max_connections));
        // The snapshot keeps the host in GetUrl, the port in GetLogo and the account's name in
        // GetEpgUrl.
        Assert.Equal(("127.0.0.1", server.Port.ToString(), "My TV"), (account.GetUrl(), account.GetLogo(), account.GetEpgUrl()));
    }

    [Fact]
    public async Task PlayerInfoFallsBackToPanelApiAndRefusedLoginIsNoAccount()
    {
        using var server = Xtream(panelOnly: true);

        XtreamPlayerApi info = await XtreamApi.LoadPlayerInfoAsync(server.Root, User, Password, default);
        Assert.Equal("Active", info.user_info.status);
        Assert.Equal(server.Port.ToString(), info.server_info.port);
        // player_api.php is always tried first; panel_api.php is requested only after it fails.
        Assert.StartsWith("/player_api.php?", server.Requests[0]);
        Assert.StartsWith("/panel_api.php?", server.Requests[1]);

        // A refused login gives null, both for the player info and for the whole account.
        Assert.Null(await XtreamApi.LoadPlayerInfoAsync(server.Root, User, "wrong", default));
        Assert.Null(await XtreamApi.LoadAccountAsync(server.Root, "My TV", User, "wrong", default));
    }

    [Fact]
    public async Task EpgTextsAreDecodedFromBase64AndTimesComeThrough()
    {
        using var server = Xtream();

        List<XtreamEpgListings> epg = await XtreamApi.LoadEpgAsync(server.Root, User, Password, "42", default);

        // Read where PlayerPage lists them (AddEpgListing).
        Assert.Equal(("News at 42", "Météo ☀ 42"), (epg[0].title, epg[0].description));
        // The timestamps arrive as strings and are parsed to long, e.g. "1709323200" gives
        // 1709323200L.
        Assert.Equal(("2024-03-01 20:00:00", "2024-03-01 20:30:00", 1709323200L, 1709325000L), (epg[0].start, epg[0].end, epg[0].start_timestamp, epg[0].stop_timestamp));
        // Text that is not base64 is kept as it is, and an empty description stays empty.
        Assert.Equal(("Not base64!", ""), (epg[1].title, epg[1].description));
    }

    [Fact]
    public void StreamUrlsForLiveFilmAndEpisode()
    {
        const string api = "http://127.0.0.1:8080";

        // As PlayerPage asks: live with "ts", a film or an episode with its container extension.
        Assert.Equal(api + "/live/anna/s3cret/101.ts", XtreamApi.BuildStreamUrl(api, User, Password, "101", UrlTypeEnum.Live, "live", "ts"));
        Assert.Equal(api + "/movie/anna/s3cret/202.mkv", XtreamApi.BuildStreamUrl(api, User, Password, "202", UrlTypeEnum.Vod, "movie", "mkv"));
    }
}
