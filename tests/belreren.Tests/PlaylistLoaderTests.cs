using System.Collections;
using belreren.M3U;
using belreren.M3U.Models;
using Xunit;

namespace belreren.Tests;

public class PlaylistLoaderTests
{
    private static string TempFile(string text)
    {
        string path = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N") + ".m3u");
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public async Task ReadsAPlaylistFileWithEitherLineEnding()
    {
        // The file starts with a BOM and mixes CRLF and LF line endings. The second entry has an
        // empty title, an #EXTVLCOPT line and a blank line before its URL. The last URL has no
        // #EXTINF line and no final newline.
        string path = TempFile("\uFEFF#EXTM3U x-tvg-url=\"http://127.0.0.1/epg.xml\"\r\n"
            + "#EXTINF:-1 tvg-id=\"one.tv\" tvg-logo=\"http://127.0.0.1/1.png\" group-title=\"News, World\",One, the first\r\n"
            + "http://127.0.0.1/1.ts\n"
            + "#EXTINF:-1 tvg-name=\"Two\",\n#EXTVLCOPT:http-user-agent=VLC\n\nhttp://127.0.0.1/2.ts\r\n"
            + "http://127.0.0.1/3.ts");
        try
        {
            // PlayerPage casts the result to List<M3UEntry>.
            List<M3UEntry> entries = Assert.IsType<List<M3UEntry>>(await PlaylistLoader.LoadFileAsync(path, default));

            Assert.Equal(3, entries.Count);
            M3UEntry one = entries[0];
            // Only the comma after the attributes ends them, so the title keeps its own comma.
            // group-title becomes StreamType.
            Assert.Equal((1, "One, the first", "http://127.0.0.1/1.ts", "http://127.0.0.1/1.png", "one.tv", "News, World", UrlTypeEnum.Live),
                (one.Index, one.Title, one.Url, one.LogoUrl, one.Id, one.StreamType, one.UrlType));
            // When the #EXTINF title is empty, the title comes from tvg-name.
            Assert.Equal((2, "Two", "http://127.0.0.1/2.ts"), (entries[1].Index, entries[1].Title, entries[1].Url));
            // With no #EXTINF line, the title is the URL itself.
            Assert.Equal((3, "http://127.0.0.1/3.ts"), (entries[2].Index, entries[2].Title));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task NoHeaderOrEmptyFileGivesNoEntriesAndAMissingFileNone()
    {
        string noHeader = TempFile("#EXTINF:-1,One\nhttp://127.0.0.1/1.ts\n");
        try
        {
            // A file without #EXTM3U gives an empty list, while a missing file gives null.
            Assert.Empty(await PlaylistLoader.LoadFileAsync(noHeader, default));
            Assert.Null(await PlaylistLoader.LoadFileAsync(noHeader + ".missing", default));
        }
        finally
        {
            File.Delete(noHeader);
        }
    }

    [Fact]
    public async Task DownloadsAPlaylistWithTheAccountsUserAgent()
    {
        using var server = new LocalServer(request => request.Url.AbsolutePath == "/list.m3u"
            ? (200, "#EXTM3U\n#EXTINF:-1," + request.UserAgent + "\nhttp://127.0.0.1/1.ts\n")
            : (404, "Not Found"));

        IList items = await PlaylistLoader.DownloadAsync(server.Root + "/list.m3u", "MyPlayer/2.0", default);

        // The server echoes the user agent as the title, so this shows that it was sent unchanged.
        Assert.Equal("MyPlayer/2.0", Assert.IsType<M3UEntry>(Assert.Single(items)).Title);
        // A 404 gives null, not an empty list.
        Assert.Null(await PlaylistLoader.DownloadAsync(server.Root + "/gone.m3u", "MyPlayer/2.0", default));
    }
}
