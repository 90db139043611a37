// Stand-in for libmpv's OpenSubtitles result: one subtitle file found in the local subtitle folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace libmpv.OpenSubtitles.Models
{
    public class Subtitles
    {
        // OpenSubtitles uses the ISO 639-2/B codes; .NET knows the 639-2/T ones.
        private static readonly Dictionary<string, string> BibliographicCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "alb", "sqi" }, { "arm", "hye" }, { "baq", "eus" }, { "bur", "mya" }, { "chi", "zho" }, { "cze", "ces" },
            { "dut", "nld" }, { "fre", "fra" }, { "geo", "kat" }, { "ger", "deu" }, { "gre", "ell" }, { "ice", "isl" },
            { "mac", "mkd" }, { "mao", "mri" }, { "may", "msa" }, { "per", "fas" }, { "rum", "ron" }, { "slo", "slk" },
            { "tib", "bod" }, { "wel", "cym" }, { "pob", "por" }
        };

        private readonly string sourcePath;

        internal Subtitles(string sourcePath, string languageCode)
        {
            this.sourcePath = sourcePath;
            SubFileName = Path.GetFileName(sourcePath);
            LanguageName = NameOfLanguage(languageCode) ?? languageCode ?? string.Empty;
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

        internal static string NameOfLanguage(string code)
        {
            if (string.IsNullOrEmpty(code) || code.Length != 3) return null;
            string iso = BibliographicCodes.TryGetValue(code, out string t) ? t : code;
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                if (string.Equals(culture.ThreeLetterISOLanguageName, iso, StringComparison.OrdinalIgnoreCase))
                    return culture.EnglishName;
            return null;
        }
    }
}
