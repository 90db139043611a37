// Stand-in for libmpv's OpenSubtitles result: one subtitle file found in the local subtitle folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace libmpv.OpenSubtitles.Models
{
    public class Subtitles
    {
        private readonly string sourcePath;

        internal Subtitles(string sourcePath, string languageCode)
        {
            this.sourcePath = sourcePath;
            SubFileName = Path.GetFileName(sourcePath);
            LanguageName = languageCode ?? string.Empty;
            SubRating = string.Empty;
            MovieReleaseName = Path.GetFileName(Path.GetDirectoryName(sourcePath));
        }

        public string SubFileName { get; }
        public string LanguageName { get; }
        public string SubRating { get; }
        public string MovieReleaseName { get; }

        public async Task<string> Download(string directory)
        {
            try
            {
                Directory.CreateDirectory(directory);
                string target = Path.Combine(directory, SubFileName);
                if (!string.Equals(Path.GetFullPath(target), Path.GetFullPath(sourcePath), StringComparison.OrdinalIgnoreCase))
                    using (FileStream from = File.OpenRead(sourcePath))
                    using (FileStream to = File.Create(target))
                        await from.CopyToAsync(to).ConfigureAwait(false);
                return target;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
