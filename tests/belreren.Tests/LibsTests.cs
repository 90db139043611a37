using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace belreren.Tests;

public class LibsTests
{
    // The portal's "adid" cookie: the first 32 lower-case hex digits of the MAC's SHA-1; the handshake's random strings.
    [Fact]
    public void HashTokensForThePortalSession()
    {
        const string mac = "00:1A:79:12:34:56";
        string sha1 = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(mac))).ToLowerInvariant();

        Assert.Equal(sha1.Substring(0, 32), HashTokens.Sha1Prefix(mac));

        string first = HashTokens.GenerateRandom(40, "0123456789abcdef"), second = HashTokens.GenerateRandom(40, "0123456789abcdef");
        Assert.Equal(40, first.Length);
        Assert.All(first + second, c => Assert.Contains(c, "0123456789abcdef"));
        Assert.NotEqual(first, second);
    }

    // Recordings and snapshots, named with the program's own strings: "<prefix> yyyy-MM-dd_HH-mm-ss-fff.<ext>" (UTC)
    // in a folder created when missing.
    [Fact]
    public void DatedFilePathForRecordingsAndSnapshots()
    {
        string folder = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"), "Recording");
        try
        {
            DateTime before = DateTime.UtcNow;
            string path = folder.BuildDatedFilePath(StringResolver.Resolve(-370807109), StringResolver.Resolve(-370830296));
            DateTime after = DateTime.UtcNow;
            string snapshot = folder.BuildDatedFilePath(StringResolver.Resolve(-370829754), StringResolver.Resolve(-370829739));

            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            Assert.Matches(@"^Recording \d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}-\d{3}\.ts$", name);
            DateTime stamp = DateTime.ParseExact(name.Substring(10, 23), "yyyy-MM-dd_HH-mm-ss-fff", CultureInfo.InvariantCulture);
            Assert.InRange(stamp, before.AddMilliseconds(-1), after);
            Assert.Matches(@"^Snapshot \d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}-\d{3}\.png$", Path.GetFileName(snapshot));
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }
}
