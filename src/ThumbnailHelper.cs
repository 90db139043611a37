/*
 * Turns HTTP image URLs into frozen WPF image sources, downloading and decoding on a worker
 * thread. A non-HTTP URL, a failed download, data that lacks a recognized image signature, and
 * decode errors all yield the single shared default image. Freezing both the default and each
 * loaded image lets them be used from any thread.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using libmpv.Extensions;
using libmpv.HttpWeb;

internal static partial class ImageExtensions
{
    public static readonly ImageSource DefaultImage = new BitmapImage(new Uri(StringResolver.Resolve(-370820591), UriKind.Absolute));

    static ImageExtensions()
    {
        DefaultImage.Freeze();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static async Task<ImageSource> LoadImageAsync(this string url, string userAgent, CancellationToken cancellationToken)
    {
        // The token only governs starting the task: once GetImageFromHttp is running, cancellation
        // does not stop the download. A token cancelled beforehand makes the await throw instead
        // of returning the default.
        return url.IsHttp() ? await Task.Run(() => GetImageFromHttp(url, userAgent), cancellationToken) : DefaultImage;
    }

    private static ImageSource GetImageFromHttp(string url, string userAgent)
    {
        try
        {
            byte[] data;
            using (HttpWebClient client = new HttpWebClient())
            {
                client.UserAgent = userAgent;
                data = client.DownloadData(url);
            }
            // Fewer than three bytes can't be checked against a signature, so such data also gets
            // the default image.
            if (data == null || data.Length < 3 || !ImageFormatDetector.IsImageSignature(data[0], data[1], data[2]))
            {
                return DefaultImage;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole stream during EndInit, so the image no longer needs the
            // MemoryStream and can be frozen.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(data);
            image.EndInit();
            image.Freeze();
            return image;
        }
        catch
        {
            return DefaultImage;
        }
    }
}
