/*
 * Settings are resolved in two stages: the constructor finds a roaming directory, and LoadConfig
 * reads config.json from that directory into Instance. The roaming directory comes from the
 * Location entry of belreren.cfg in the user's application-data folder. If that entry is missing,
 * it comes from LocationHelper, and failing that from an application-data subfolder; the chosen
 * directory is written back into belreren.cfg. LoadConfig checks each value against its allowed
 * range and repairs it, or builds a full default set. SaveConfig is a no-op until Instance exists,
 * so LoadConfig must run first. Every file error is swallowed, so callers never see an exception
 * from these methods.
 */
namespace belreren.Config
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using global::libmpv.Extensions;
    using global::libmpv.Json;

    public class SettingsMng
    {
        public SettingsMng()
        {
            // SettingsPath is assigned before anything else because WriteSettings returns
            // immediately when it is empty; without this the fallback paths would never be
            // recorded.
            SettingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "belreren.cfg");
            try
            {
                if (File.Exists(SettingsPath))
                {
                    using (var stream = FileExtensions.OpenForRead(SettingsPath))
                    {
                        var cfg = JsonSerializer.DeserializeObject<ConfigItem>(stream);
                        // The stored Location may or may not end in the file name; stripping
                        // "belreren.cfg" handles both, e.g. "D:\data\belreren.cfg" becomes
                        // "D:\data\" while "D:\data" is left as is.
                        if (cfg != null && cfg.Location.Any())
                        {
                            RoamingDir = cfg.Location.Replace("belreren.cfg", "");
                        }
                    }
                }

                // Reached when belreren.cfg is absent, unreadable as a ConfigItem, or has an empty
                // Location.
                if (RoamingDir.IsNullOrEmpty())
                {
                    RoamingDir = LocationHelper.AbsolutePath("roaming");
                    if (RoamingDir.Any())
                    {
                        // The LocationHelper result is persisted into belreren.cfg so the next
                        // start takes the first branch and skips this lookup.
                        WriteSettings(RoamingDir);
                        LocationHelper.Protect("roaming");
                    }
                }
            }
            catch
            {
                // Any exception, from reading, deserializing or LocationHelper, discards a partly
                // found directory so the fallback below runs instead.
                RoamingDir = StringExtensions.Empty;
            }

            if (RoamingDir.IsNullOrEmpty())
            {
                // Last resort, reached also after the catch above; this directory is recorded in
                // belreren.cfg too.
                RoamingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "belreren");
                WriteSettings(RoamingDir);
            }
        }

        /// <summary>
        /// Null until LoadConfig runs; after LoadConfig it is never null, because an unusable file
        /// is replaced by defaults.
        /// </summary>
        public SettingsItem Instance { get; private set; }
        /// <summary>
        /// Publicly settable, and LoadConfig and SaveConfig use whatever value it holds at call
        /// time.
        /// </summary>
        public string RoamingDir { get; set; }
        public string SettingsPath { get; private set; }

        public void LoadConfig()
        {
            if (RoamingDir.Any())
            {
                var settingPath = Path.Combine(RoamingDir, "config.json");
                if (File.Exists(settingPath))
                {
                    try
                    {
                        using (var stream = FileExtensions.OpenForRead(settingPath))
                        {
                            Instance = JsonSerializer.DeserializeObject<SettingsItem>(stream);
                        }

                        // An empty Theme is the signal that the file is not a usable settings
                        // object; such a file falls through to the defaults below and is
                        // overwritten by SaveConfig.
                        if (Instance != null && Instance.Theme.Any())
                        {
                            // Each check below replaces only the value that is out of range and
                            // keeps the rest of the user's settings, e.g. a stored Width of 300
                            // becomes 750 while Height 600 stays.
                            if (Instance.Width <= 320.0)
                            {
                                Instance.Width = 750.0;
                            }

                            if (Instance.Height <= 180)
                            {
                                Instance.Height = 450;
                            }

                            if (Instance.AccountSize < 80.0)
                            {
                                Instance.AccountSize = 140.0;
                            }

                            if (Instance.NetworkTimeout <= 0)
                            {
                                Instance.NetworkTimeout = 60;
                            }

                            // Zero is treated as invalid here, so a saved Volume of 0 loads as 50;
                            // the valid range is above 0 up to 100.
                            if (Instance.Volume <= 0 || Instance.Volume > 100.0)
                            {
                                Instance.Volume = 50.0;
                            }

                            // Contrast, Brightness, Saturation and Hue share the same -100 to 100
                            // range and reset to the neutral 0 when outside it.
                            if (Instance.Contrast < -100.0 || Instance.Contrast > 100.0)
                            {
                                Instance.Contrast = 0.0;
                            }

                            if (Instance.Brightness < -100.0 || Instance.Brightness > 100.0)
                            {
                                Instance.Brightness = 0.0;
                            }

                            if (Instance.Saturation < -100.0 || Instance.Saturation > 100.0)
                            {
                                Instance.Saturation = 0.0;
                            }

                            if (Instance.Hue < -100.0 || Instance.Hue > 100.0)
                            {
                                Instance.Hue = 0.0;
                            }

                            if (Instance.PlaylistWidth <= 150.0)
                            {
                                Instance.PlaylistWidth = 250.0;
                            }

                            if (Instance.PlayerFontSize < 8.0)
                            {
                                Instance.PlayerFontSize = 12.667;
                            }

                            if (Instance.LogoSize < 20.0)
                            {
                                Instance.LogoSize = 30.0;
                            }

                            if (Instance.PipWidth <= 0.0)
                            {
                                Instance.PipWidth = 640;
                            }

                            if (Instance.PipHeight <= 0.0)
                            {
                                Instance.PipHeight = 360;
                            }

                            if (Instance.DigitalClockFontSize < 8.0)
                            {
                                Instance.DigitalClockFontSize = 26.667;
                            }

                            // Normalizes a null device name to an empty string so later string use
                            // does not meet null.
                            if (Instance.AudioDevice.IsNullOrEmpty())
                            {
                                Instance.AudioDevice = string.Empty;
                            }

                            if (Instance.Pin is null)
                            {
                                Instance.Pin = string.Empty;
                            }

                            // An empty agent gets the default; otherwise the two listed spellings
                            // are collapsed, e.g. "libmpv/libmpv/2" becomes "libmpv/2".
                            Instance.PlayerUserAgent = Instance.PlayerUserAgent.IsNullOrEmpty()
                                ? Instance.PlayerUserAgent = "libmpv/Unknown"
                                : Instance.PlayerUserAgent.Replace("libmpv/libmpv", "libmpv")
                                    .Replace("LibMPv/Unknown", "libmpv");

                            if (Instance.RecordingLocation.IsNullOrEmpty())
                            {
                                Instance.RecordingLocation = Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.Personal), "belreren",
                                    "Recording");
                            }
                            else
                            {
                                // The same "belreren.cfg" stripping as for the roaming directory
                                // is applied to each stored folder path, including Snapshots and
                                // Subtitle below.
                                Instance.RecordingLocation = Instance.RecordingLocation.Replace("belreren.cfg", "");
                            }

                            if (Instance.SnapshotsLocation.IsNullOrEmpty())
                            {
                                Instance.SnapshotsLocation = Path.Combine(
                                    Environment.GetFolderPath(Environment.SpecialFolder.Personal), "belreren",
                                    "Snapshots");
                            }
                            else
                            {
                                Instance.SnapshotsLocation = Instance.SnapshotsLocation.Replace("belreren.cfg", "");
                            }

                            Instance.SubtitleLocation = Instance.SubtitleLocation.IsNullOrEmpty()
                                ? Path.Combine(Path.GetTempPath(), "belreren")
                                : Instance.SubtitleLocation.Replace("belreren.cfg", "");

                            // Returning here skips the defaults and SaveConfig, so repaired values
                            // live only in memory until SaveConfig is called.
                            return;
                        }
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }

            // Reached when RoamingDir is empty, config.json is missing, parsing throws, or the
            // result is null or has no Theme; the values match the repair defaults used above.
            Instance = new SettingsItem
            {
                Theme = "Dark",
                Width = 750,
                Height = 450,
                IsMaximized = false,
                AutoUpdate = true,
                IsLogging = false,
                SortType = 0,
                AccountSize = 140.0,
                AccountView = false,
                IsLogo = false,
                LogoSize = 30.0,
                IsOsd = true,
                AutohidePlaylist = true,
                Volume = 50d,
                Contrast = 0d,
                Brightness = 0d,
                Saturation = 0d,
                Hue = 0d,
                RepeatMode = 0,
                IsDigitalClock = false,
                DigitalClockFontSize = 26.667,
                DigitalClockAlignment = 0,
                PipWidth = 640.0,
                PipHeight = 360.0,
                PipTop = 0.0,
                PipLeft = 0.0,
                PlaylistWidth = 250.0,
                PlayerFontSize = 12.667,
                AudioDevice = StringExtensions.Empty,
                PlayerUserAgent = "libmpv/Unknown",
                HeaderFields = StringExtensions.Empty,
                Referrer = StringExtensions.Empty,
                HttpProxy = StringExtensions.Empty,
                NetworkTimeout = 60,
                RecordingLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "belreren", "Recording"),
                SnapshotsLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "belreren", "Snapshots"),
                SubtitleLocation = Path.Combine(Path.GetTempPath(), "belreren"),
                Pin = StringExtensions.Empty
            };
            // Writes the defaults at once so the next LoadConfig finds a valid file.
            SaveConfig();
        }

        /// <summary>
        /// Writes belreren.cfg as a single JSON object {"Location": configLocation}, which the
        /// constructor reads back as ConfigItem.Location.
        /// </summary>
        public void WriteSettings(string configLocation)
        {
            if (SettingsPath.IsNullOrEmpty()) return;
            const string key = "Location";
            var locn = new Dictionary<string, object>
            {
                [key] = configLocation
            };
            try
            {
                using var stream = FileExtensions.OpenForWrite(SettingsPath);
                JsonSerializer.SerializeObject(stream, locn);
            }
            catch
            {
                // ignored
            }
        }

        public void SaveConfig()
        {
            // Nothing is written before LoadConfig has set Instance.
            if (Instance == null) return;
            if (RoamingDir.IsNullOrEmpty())
            {
                // Mirrors the constructor's last-resort directory, in case RoamingDir was cleared
                // through its public setter.
                RoamingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "belreren");
            }

            try
            {
                // The roaming directory may not exist yet on first run, and opening config.json
                // for writing inside it would then fail.
                if (!Directory.Exists(RoamingDir))
                {
                    Directory.CreateDirectory(RoamingDir);
                }

                var settingPath = Path.Combine(RoamingDir, "config.json");
                using var stream = FileExtensions.OpenForWrite(settingPath);
                JsonSerializer.SerializeObject(stream, Instance);
            }
            catch
            {
                // ignored
            }
        }
    }
}
