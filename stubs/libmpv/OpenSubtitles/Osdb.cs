// Stand-in for libmpv's OpenSubtitles client. The online service is gone, so Osdb searches a local folder of
// subtitle files instead, named by the environment variable TORVIZO_SUBTITLES_DIR (searched with its subfolders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using libmpv.OpenSubtitles.Models;

namespace libmpv.OpenSubtitles
{
    public enum SearchMethod
    {
        Query
    }

    public interface IOsdb : IDisposable
    {
        Task LogInAsync(string language);
        Task<Subtitles[]> SearchSubtitlesAsync(SearchMethod method, string query, string language);
        Task LogOutAsync();
    }

    public class Osdb : IOsdb
    {
        private const string FolderVariable = "TORVIZO_SUBTITLES_DIR";

        private static readonly HashSet<string> SubtitleExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".srt", ".ass", ".ssa", ".sub", ".vtt", ".smi"
        };

        private string folder;

        public Task LogInAsync(string language)
        {
            string dir = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrWhiteSpace(dir))
                throw new InvalidOperationException("No subtitle folder: set the environment variable " + FolderVariable + " to a folder of subtitle files.");
            if (!Directory.Exists(dir))
                throw new DirectoryNotFoundException("The subtitle folder " + dir + " (" + FolderVariable + ") does not exist.");
            folder = dir;
            return Task.CompletedTask;
        }

        public Task<Subtitles[]> SearchSubtitlesAsync(SearchMethod method, string query, string language)
        {
            if (folder == null) throw new InvalidOperationException("Not logged in.");
            string root = folder;
            return Task.Run(() =>
            {
                string[] words = Tokens(query);
                string code = string.IsNullOrWhiteSpace(language) ? null : language.Trim();
                var found = new List<Subtitles>();
                foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                {
                    if (!SubtitleExtensions.Contains(Path.GetExtension(file))) continue;
                    string name = Path.GetFileNameWithoutExtension(file);
                    if (!Array.TrueForAll(words, w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) != -1)) continue;
                    string[] nameTokens = Tokens(name);
                    if (code != null && !Array.Exists(nameTokens, t => t.Equals(code, StringComparison.OrdinalIgnoreCase))) continue;
                    found.Add(new Subtitles(file, code ?? LanguageOf(nameTokens)));
                }
                found.Sort((a, b) => string.Compare(a.SubFileName, b.SubFileName, StringComparison.OrdinalIgnoreCase));
                return found.ToArray();
            });
        }

        public Task LogOutAsync()
        {
            folder = null;
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            folder = null;
        }

        private static string[] Tokens(string text)
        {
            return (text ?? string.Empty).Split(new[] { ' ', '.', '_', '-', ',', '[', ']', '(', ')', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static string LanguageOf(string[] nameTokens)
        {
            if (nameTokens.Length == 0) return null;
            string last = nameTokens[nameTokens.Length - 1];
            return last.Length == 3 && Array.TrueForAll(last.ToCharArray(), char.IsLetter) ? last : null;
        }
    }
}
