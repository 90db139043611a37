using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using libmpv.Extensions;

internal static partial class ImageExtensions
{
    public static readonly ImageSource DefaultImage = new BitmapImage(new Uri(StringResolver.Resolve(-370820591), UriKind.Absolute));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static async Task<ImageSource> LoadImageAsync(this string url, string fallbackUrl, CancellationToken cancellationToken)
    {
        return url.IsHttp() ? await Task.Run(() => GetImageFromHttp(url, fallbackUrl), cancellationToken) : DefaultImage;
    }
}
