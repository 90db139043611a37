using System.Globalization;
using belreren.Config;
using Xunit;

namespace belreren.Tests;

// On Windows ApplicationData is the user's own folder, which these tests must not overwrite.
public sealed class UnixFactAttribute : FactAttribute
{
    public UnixFactAttribute()
    {
        if (OperatingSystem.IsWindows()) Skip = "SettingsMng's folder can only be redirected where ApplicationData is $XDG_CONFIG_HOME.";
    }
}

// SettingsMng keeps "belreren.cfg" (the roaming folder's location) in the user's ApplicationData folder, which
// on this system is $XDG_CONFIG_HOME: each test points it at a fresh temporary folder.
public sealed class SettingsMngTests : IDisposable
{
    /// <summary>
    /// Kept so that Dispose can restore the variable for the rest of the test process.
    /// </summary>
    private readonly string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string root = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string roaming;

    public SettingsMngTests()
    {
        // The trailing separator is needed because Loaded appends file names directly to this
        // path.
        roaming = Path.Combine(root, "roaming") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(Path.Combine(root, "config"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "config"));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", previous);
        Directory.Delete(root, true);
    }

    // The location file of an earlier run, naming the temporary roaming folder.
    private SettingsMng Loaded(string configJson = null)
    {
        // The location file names a file in the roaming folder; the settings themselves are read
        // from config.json beside it.
        File.WriteAllText(Path.Combine(root, "config", "belreren.cfg"), "{\"Location\":\"" + roaming + "belreren.cfg\"}");
        if (configJson != null)
        {
            Directory.CreateDirectory(roaming);
            File.WriteAllText(Path.Combine(roaming, "config.json"), configJson);
        }
        var settings = new SettingsMng();
        settings.LoadConfig();
        return settings;
    }

    [UnixFact]
    public void DefaultsAreWrittenWhenThereIsNoUsableConfig()
    {
        SettingsItem defaults = Loaded().Instance;

        Assert.Equal(("Dark", 750.0, 450.0, 50.0, 30.0, 60, "libmpv/Unknown"), (defaults.Theme, defaults.Width, defaults.Height, defaults.Volume, defaults.LogoSize, defaults.NetworkTimeout, defaults.PlayerUserAgent));

        // JSON that does not parse is rejected as a whole, so Volume keeps its default of 50.
        Assert.Equal(50.0, Loaded("{\"Theme\":\"red\",\"Volume\":7,").Instance.Volume);
        // A config without Theme is not used either. The second load reads the file the first one
        // left behind: defaults were written over the rejected config, so Volume is 50, not 7.
        Assert.Equal(("Dark", 50.0), (Loaded("{\"Volume\":7}").Instance.Theme, Loaded().Instance.Volume));
    }

    // Each range check: the first value past its bound is set back to the default, the last value inside stays.
    private static readonly (string Name, double Past, double Inside, double Default)[] Ranges =
    {
        ("Width", 320, 320.5, 750), ("Height", 180, 180.5, 450), ("AccountSize", 79.5, 80, 140), ("NetworkTimeout", 0, 1, 60),
        ("Volume", 100.5, 100, 50), ("PlaylistWidth", 150, 150.5, 250), ("PlayerFontSize", 7.5, 8, 12.667),
        ("LogoSize", 19.5, 20, 30), ("PipWidth", 0, 0.5, 640), ("PipHeight", 0, 0.5, 360), ("DigitalClockFontSize", 7.5, 8, 26.667)
    };

    [UnixFact]
    public void OutOfRangeValuesAreSetBackOnLoad()
    {
        foreach (var (name, past, inside, fallback) in Ranges)
        {
            // Every config sets Theme, because without it the whole file is rejected (see above).
            double Load(double value) => Convert.ToDouble(typeof(SettingsItem).GetProperty(name).GetValue(
                Loaded("{\"Theme\":\"red\",\"" + name + "\":" + value.ToString(CultureInfo.InvariantCulture) + "}").Instance));
            // For example, Width 320 falls back to 750 while 320.5 stays, and Volume 100.5 falls
            // back to 50 while 100 stays.
            Assert.Equal((name, fallback, inside), (name, Load(past), Load(inside)));
        }

        SettingsItem s = Loaded("{\"Theme\":\"red\",\"AudioDevice\":null,\"Pin\":null,\"PlayerUserAgent\":\"libmpv/libmpv 0.38\","
            + "\"RecordingLocation\":\"/media/rec/belreren.cfg\",\"SnapshotsLocation\":\"\"}").Instance;

        // Null strings become "". The "libmpv/" prefix is dropped from PlayerUserAgent.
        // RecordingLocation keeps only its folder.
        Assert.Equal(("red", "", "", "libmpv 0.38", "/media/rec/"), (s.Theme, s.AudioDevice, s.Pin, s.PlayerUserAgent, s.RecordingLocation));
        // An empty snapshots location falls back to a folder ending in belreren/Snapshots.
        Assert.EndsWith(Path.Combine("belreren", "Snapshots"), s.SnapshotsLocation);
    }

    [UnixFact]
    public void SavedSettingsAreReadBack()
    {
        SettingsMng settings = Loaded();
        settings.Instance.Volume = 35;
        settings.Instance.Theme = "orange";
        settings.Instance.Pin = "4321";
        // A negative brightness is stored and read back unchanged.
        settings.Instance.Brightness = -20;
        settings.SaveConfig();

        SettingsItem again = Loaded().Instance;

        Assert.Equal((35.0, "orange", "4321", -20.0), (again.Volume, again.Theme, again.Pin, again.Brightness));
    }
}
