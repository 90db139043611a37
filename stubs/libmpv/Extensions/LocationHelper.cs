// Stand-in for libmpv's LocationHelper: folders kept next to the program (portable data).
using System;
using System.IO;

namespace libmpv.Extensions
{
    public static class LocationHelper
    {
        public static string AbsolutePath(string relative)
        {
            try
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative);
                Directory.CreateDirectory(path);
                string probe = Path.Combine(path, Path.GetRandomFileName());
                File.WriteAllText(probe, string.Empty);
                File.Delete(probe);
                return path;
            }
            catch (Exception)
            {
                return StringExtensions.Empty;
            }
        }

        public static void Protect(string relative)
        {
            var dir = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relative));
            if (dir.Exists) dir.Attributes |= FileAttributes.Hidden | FileAttributes.NotContentIndexed;
        }
    }
}
