using System.Globalization;
using belreren.Classes;
using Xunit;

namespace belreren.Tests;

public class LibsTests
{
    // Recordings, named with the program's own strings: "<prefix> yyyy-MM-dd_HH-mm-ss-fff.<ext>" (UTC)
    // in a folder created when missing.
    [Fact]
    public void DatedFilePathForRecordingsAndSnapshots()
    {
        // The GUID folder keeps runs apart, and the Recording folder below it does not exist yet,
        // so the test sees it created.
        string folder = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"), "Recording");
        try
        {
            DateTime before = DateTime.UtcNow;
            string path = folder.BuildDatedFilePath(StringResolver.Resolve(-370807109), StringResolver.Resolve(-370830296));
            DateTime after = DateTime.UtcNow;

            Assert.True(Directory.Exists(folder));
            Assert.Equal(folder, Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            Assert.Matches(@"^Recording \d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}-\d{3}\.ts$", name);
            // The name starts with "Recording " (10 characters), followed by the 23-character
            // stamp.
            DateTime stamp = DateTime.ParseExact(name.Substring(10, 23), "yyyy-MM-dd_HH-mm-ss-fff", CultureInfo.InvariantCulture);
            // The name keeps only milliseconds, so a stamp taken in the same millisecond as before
            // can fall just under it.
            Assert.InRange(stamp, before.AddMilliseconds(-1), after);
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }

    // A logo's first bytes decide whether it is decoded: a big-endian TIFF starts "MM", 0, 42.
    [Fact]
    public void BigEndianTiffIsAnImage()
    {
        Assert.True(ImageFormatDetector.IsImageSignature(0x4D, 0x4D, 0x00));
    }

    // WPF asks a command with a null parameter before its binding has a value.
    [Fact]
    public void ValueTypedCommandTakesANullParameter()
    {
        int received = -1;
        var command = new RelayCommand<int>(value => received = value);
        Assert.True(command.CanExecute((object)null));
        command.Execute((object)null);
        Assert.Equal(0, received);
    }
}
