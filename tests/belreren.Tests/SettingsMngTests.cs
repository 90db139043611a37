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
    private readonly string previous = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly string root = Path.Combine(Path.GetTempPath(), "belreren-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string roaming;

    public SettingsMngTests()
    {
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
    public void FirstRunChoosesARoamingFolderAndFindsItAgain()
    {
        var first = new SettingsMng();

        Assert.True(File.Exists(Path.Combine(root, "config", "belreren.cfg")));
        Assert.True(Directory.Exists(first.RoamingDir));
        Assert.Equal(first.RoamingDir, new SettingsMng().RoamingDir);
    }

    [UnixFact]
    public void DefaultsAreWrittenWhenThereIsNoUsableConfig()
    {
        SettingsItem defaults = Loaded().Instance;

        Assert.Equal(("Dark", 750.0, 450.0, 50.0, 30.0, 60, "libmpv/Unknown"), (defaults.Theme, defaults.Width, defaults.Height, defaults.Volume, defaults.LogoSize, defaults.NetworkTimeout, defaults.PlayerUserAgent));
        Assert.Equal("Dark", Loaded().Instance.Theme);
        Assert.Contains("\"Theme\": \"Dark\"", File.ReadAllText(Path.Combine(roaming, "config.json")));

        Assert.Equal(50.0, Loaded("{\"Theme\":\"red\",\"Volume\":7,").Instance.Volume);
        Assert.Equal(("Dark", 50.0), (Loaded("{\"Volume\":7}").Instance.Theme, Loaded().Instance.Volume));
    }

    [UnixFact]
    public void OutOfRangeValuesAreSetBackOnLoad()
    {
        SettingsItem s = Loaded("{\"Theme\":\"red\",\"Width\":320,\"Height\":180,\"AccountSize\":79,\"NetworkTimeout\":0,\"Volume\":100.5,"
            + "\"Contrast\":-101,\"Brightness\":101,\"Saturation\":-300,\"Hue\":300,\"PlaylistWidth\":150,\"PlayerFontSize\":7.9,\"LogoSize\":19,"
            + "\"PipWidth\":0,\"PipHeight\":-5,\"DigitalClockFontSize\":7,\"AudioDevice\":null,\"Pin\":null,\"PlayerUserAgent\":\"libmpv/libmpv 0.38\","
            + "\"RecordingLocation\":\"/media/rec/belreren.cfg\",\"SnapshotsLocation\":\"\"}").Instance;

        Assert.Equal("red", s.Theme);
        Assert.Equal(new[] { 750.0, 450, 140, 60, 50, 0, 0, 0, 0, 250, 12.667, 30, 640, 360, 26.667 },
            new[] { s.Width, s.Height, s.AccountSize, s.NetworkTimeout, s.Volume, s.Contrast, s.Brightness, s.Saturation, s.Hue, s.PlaylistWidth, s.PlayerFontSize, s.LogoSize, s.PipWidth, s.PipHeight, s.DigitalClockFontSize });
        Assert.Equal(("", "", "libmpv 0.38", "/media/rec/"), (s.AudioDevice, s.Pin, s.PlayerUserAgent, s.RecordingLocation));
        Assert.EndsWith(Path.Combine("belreren", "Snapshots"), s.SnapshotsLocation);

        // Values at the edges of their ranges stay.
        s = Loaded("{\"Theme\":\"red\",\"Width\":321,\"Height\":181,\"Volume\":100,\"Contrast\":-100,\"Hue\":100,\"LogoSize\":20,\"PlayerFontSize\":8}").Instance;
        Assert.Equal(new[] { 321.0, 181, 100, -100, 100, 20, 8 }, new[] { s.Width, s.Height, s.Volume, s.Contrast, s.Hue, s.LogoSize, s.PlayerFontSize });
    }

    [UnixFact]
    public void SavedSettingsAreReadBack()
    {
        SettingsMng settings = Loaded();
        settings.Instance.Volume = 35;
        settings.Instance.Theme = "orange";
        settings.Instance.Pin = "4321";
        settings.Instance.Brightness = -20;
        settings.SaveConfig();

        SettingsItem again = Loaded().Instance;

        Assert.Equal((35.0, "orange", "4321", -20.0), (again.Volume, again.Theme, again.Pin, again.Brightness));
    }
}
