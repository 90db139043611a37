using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using belreren.M3U.Xtream.Entities;
using libmpv.HttpWeb;

public sealed partial class PlaylistLoader
{
    public static async Task<IList> LoadFileAsync(string path, CancellationToken cancel)
    {
        try
        {
            return await ParseStreamAsync(FileExtensions.OpenForRead(path), cancel);
        }
        catch
        {
        }

        return null;
    }

    public static async Task<IList> DownloadAsync(string url, string option, CancellationToken cancel)
    {
        try
        {
            using (HttpWebClient client = new HttpWebClient())
            {
                client.KeepAlive = true;
                client.AllowAutoRedirect = true;
                client.AutomaticDecompression = true;
                client.HttpProxy = PortalClient.HttpProxy();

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

        return await Task.Run(() => context.Parse(), cancel).ConfigureAwait(false);
    }

    public static async Task<MagUserInfo> GetUserInfoAsync(string username, string password, CancellationToken cancel)
    {
        try
        {
            MagPlayerApi api = await GetPlayerApiAsync(username, password, cancel);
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

        return await Task.Run(() => context.Fetch(), cancel).ConfigureAwait(false);
    }

    private sealed partial class StreamParseContext
    {
        public Stream Source;
    }

    private sealed partial class PlayerApiContext
    {
        public string Password;
        public string Username;
    }
}
