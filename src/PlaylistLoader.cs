/*
 * Turns M3U playlist text from a local file or an HTTP download into a list of entries, and
 * fetches account details from a portal. Both loaders hand the opened stream to ParseStreamAsync,
 * which parses it on a pool thread through StreamParseContext. GetUserInfoAsync runs
 * PlayerApiContext.Fetch the same way. Every public loader turns any exception into a null result,
 * so callers cannot tell a missing file from a failed request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using belreren.M3U;
using belreren.M3U.Models;
using belreren.M3U.Xtream.Entities;
using libmpv.HttpWeb;

public sealed partial class PlaylistLoader
{
    public static async Task<IList> LoadFileAsync(string path, CancellationToken cancel)
    {
        try
        {
            // The stream is disposed here after parsing finishes, even though the StreamReader in
            // Parse has already disposed it.
            using (Stream stream = FileExtensions.OpenForRead(path))
            {
                return await ParseStreamAsync(stream, cancel);
            }
        }
        catch
        {
        }

        return null;
    }

    public static async Task<IList> DownloadAsync(string url, string userAgent, CancellationToken cancel)
    {
        try
        {
            using (HttpWebClient client = new HttpWebClient())
            {
                client.UserAgent = userAgent;
                client.KeepAlive = true;
                client.AllowAutoRedirect = true;
                client.AutomaticDecompression = true;
                client.HttpProxy = PortalClient.HttpProxy();

                // A null stream skips parsing and falls through to the final null return, just
                // like an exception does.
                using (Stream stream = client.OpenRead(new Uri(url)))
                {
                    if (stream != null)
                    {
                        return await ParseStreamAsync(stream, cancel).ConfigureAwait(false);
                    }
                }
            }
        }
        catch
        {
        }

        return null;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static async Task<IList> ParseStreamAsync(Stream source, CancellationToken cancel)
    {
        var context = new StreamParseContext();
        context.Source = source;

        // The token only stops the work from starting. A parse that is already running ignores
        // cancellation and reads until the stream ends.
        return await Task.Run(() => context.Parse(), cancel).ConfigureAwait(false);
    }

    public static async Task<MagUserInfo> GetUserInfoAsync(string username, string password, CancellationToken cancel)
    {
        try
        {
            MagPlayerApi api = await GetPlayerApiAsync(username, password, cancel);
            // A null result comes back when the API object is missing, when it has no user_info,
            // or when anything throws.
            if (api?.user_info != null)
            {
                return api.user_info;
            }

            return null;
        }
        catch
        {
            return null;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static async Task<MagPlayerApi> GetPlayerApiAsync(string username, string password, CancellationToken cancel)
    {
        var context = new PlayerApiContext();
        context.Password = password;
        context.Username = username;

        // The cancel token is not passed further; Fetch always uses CancellationToken.None and
        // blocks until the request completes.
        return await Task.Run(() => context.Fetch(), cancel).ConfigureAwait(false);
    }

    private sealed partial class StreamParseContext
    {
        public Stream Source;

        /// <summary>
        /// Matches key="value" pairs whose key is word characters or hyphens. Unquoted values are
        /// not captured.
        /// </summary>
        private static readonly Regex attributePattern = new Regex(@"([\w\-]+)\s*=\s*""([^""]*)""", RegexOptions.Compiled);

        internal List<M3UEntry> Parse()
        {
            List<M3UEntry> entries = new List<M3UEntry>();
            using (StreamReader reader = new StreamReader(Source, Encoding.UTF8, true))
            {
                // Leading blank lines are skipped. If the first non-blank line is not an #EXTM3U
                // header (in any case), an empty list is returned.
                string line = reader.ReadLine();
                while (line != null && line.Trim().Length == 0)
                    line = reader.ReadLine();
                if (line == null || !line.TrimStart().StartsWith("#EXTM3U", StringComparison.OrdinalIgnoreCase))
                    return entries;

                double logoSize = LogoSize();
                string info = null;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Only the most recent #EXTINF line is kept. Other # lines are ignored and do
                    // not clear it.
                    if (line.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
                    {
                        info = line;
                    }
                    else if (line.Length > 0 && line[0] != '#')
                    {
                        // Any non-comment line is treated as a URL. Indexes start at 1, and
                        // resetting info means a URL with no #EXTINF before it gets no attributes.
                        entries.Add(CreateEntry(entries.Count + 1, info, line, logoSize));
                        info = null;
                    }
                }
            }

            return entries;
        }

        private static M3UEntry CreateEntry(int index, string info, string url, double logoSize)
        {
            string title = null;
            Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (info != null)
            {
                int comma = -1;
                bool quoted = false;
                // Finds the first comma outside double quotes. For #EXTINF:-1 group-title="News,
                // World",Channel 1 the quoted comma is skipped, so the title is Channel 1 and the
                // group is News, World.
                for (int i = 0; i < info.Length && comma == -1; i++)
                {
                    if (info[i] == '"')
                        quoted = !quoted;
                    else if (info[i] == ',' && !quoted)
                        comma = i;
                }

                string head = comma == -1 ? info : info.Substring(0, comma);
                // Keys are case-insensitive, and a repeated key keeps its last value.
                foreach (Match match in attributePattern.Matches(head))
                    attributes[match.Groups[1].Value] = match.Groups[2].Value;
                if (comma != -1)
                    title = info.Substring(comma + 1).Trim();
            }

            attributes.TryGetValue("tvg-logo", out string logo);
            attributes.TryGetValue("tvg-id", out string id);
            attributes.TryGetValue("group-title", out string group);
            // The title falls back to tvg-name and then to the URL itself, so it is never empty.
            if (string.IsNullOrEmpty(title))
                attributes.TryGetValue("tvg-name", out title);
            if (string.IsNullOrEmpty(title))
                title = url;
            return new M3UEntry(index, title, url, logo, logoSize, id, group, null, 0, UrlTypeEnum.Live);
        }

        private static double LogoSize()
        {
            try
            {
                return ConfiguredLogoSize();
            }
            catch
            {
                // Any failure while reading the configured size yields a default of 30.0.
                return 30.0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static double ConfiguredLogoSize() => belreren.MainWindow.ConfigMng.Instance.LogoSize;
    }

    private sealed partial class PlayerApiContext
    {
        public string Password;
        public string Username;

        internal MagPlayerApi Fetch()
        {
            Uri portal = new Uri(PortalClient.PortalAddress());
            string host = string.Format(StringResolver.Resolve(-370822817), portal.Host, portal.Port);
            // The portal path is built by putting the raw username and password between resolved
            // string pieces. GetResult blocks this pool thread until the request finishes.
            return PortalClient.RequestAsync<MagPlayerApi>(host, StringResolver.Resolve(-370832387) + Username + StringResolver.Resolve(-370832868) + Password, null, null, CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
