// Stand-in for libmpv's string helpers (null-safe trimming, searching, paths, validation, Unix time).
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace libmpv.Extensions
{
    public static class StringExtensions
    {
        public static readonly string Empty = string.Empty;
        public static readonly string NewLine = Environment.NewLine;

        private static readonly Regex MacPattern = new Regex("^[0-9A-Fa-f]{2}(:[0-9A-Fa-f]{2}){5}$", RegexOptions.Compiled);

        public static bool IsNullOrEmpty(this string s) => string.IsNullOrEmpty(s);

        public static bool Any(this string s) => !string.IsNullOrEmpty(s);

        public static char FirstOrDefault(this string s) => string.IsNullOrEmpty(s) ? '\0' : s[0];

        public static string SafeTrim(this string s, params char[] trimChars)
        {
            if (s == null) return Empty;
            return trimChars == null || trimChars.Length == 0 ? s.Trim() : s.Trim(trimChars);
        }

        public static string TrimFast(this string s, params char[] trimChars) => SafeTrim(s, trimChars);

        public static string UnsafeSubstring(this string s, int startIndex, int length) => s.Substring(startIndex, length);

        public static int IndexOfAnyArray(this string s, string[] values) => IndexOfAny(s, values, StringComparison.Ordinal);

        public static int IndexOfAnyArrayInsensitive(this string s, string[] values) => IndexOfAny(s, values, StringComparison.OrdinalIgnoreCase);

        private static int IndexOfAny(string s, string[] values, StringComparison comparison)
        {
            if (s == null || values == null) return -1;
            for (int i = 0; i < values.Length; i++)
                if (!string.IsNullOrEmpty(values[i]) && s.IndexOf(values[i], comparison) != -1)
                    return i;
            return -1;
        }

        public static int FastIndexOfString(this string s, string value)
        {
            if (s == null || value == null) return -1;
            return s.IndexOf(value, StringComparison.Ordinal);
        }

        public static int FastIndexOfStringInsensitive(this string s, string value)
        {
            if (s == null || value == null) return -1;
            return s.IndexOf(value, StringComparison.OrdinalIgnoreCase);
        }

        private static string StripQuery(string path)
        {
            if (path == null) return Empty;
            int cut = path.IndexOfAny(new[] { '?', '#' });
            if (cut != -1 && path.IndexOf("://", StringComparison.Ordinal) != -1) path = path.Substring(0, cut);
            return path.TrimEnd('/', '\\');
        }

        private static string LastSegment(string path)
        {
            path = StripQuery(path);
            int slash = path.LastIndexOfAny(new[] { '/', '\\' });
            return slash == -1 ? path : path.Substring(slash + 1);
        }

        public static string SafeExtension(this string path)
        {
            string name = LastSegment(path);
            int dot = name.LastIndexOf('.');
            return dot == -1 ? Empty : name.Substring(dot);
        }

        public static string SafeFileName(this string path) => LastSegment(path);

        public static string FastToUpper(this string s) => s == null ? Empty : s.ToUpperInvariant();

        public static bool EqualsFast(this string a, string b) => string.Equals(a, b, StringComparison.Ordinal);

        public static bool IsDigit(this string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (c < '0' || c > '9') return false;
            return true;
        }

        public static long ParseLong(this string s)
        {
            long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v);
            return v;
        }

        public static string UnixTimeStampToString(this long unixSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unixSeconds).LocalDateTime.ToString("g", CultureInfo.CurrentCulture);
        }

        public static long CurrentUnixTimestamp() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public static bool IsHttp(this string s)
        {
            return s != null && (s.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || s.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        public static bool IsValidMac(this string s) => s != null && MacPattern.IsMatch(s.Trim());

        public static bool IsValidPortal(this string s)
        {
            return IsHttp(s?.Trim()) && Uri.TryCreate(s.Trim(), UriKind.Absolute, out Uri uri) && uri.Host.Length > 0;
        }

        public static string GetSafeProxy(this string s)
        {
            s = SafeTrim(s);
            if (s.Length == 0) return Empty;
            if (s.IndexOf("://", StringComparison.Ordinal) == -1) s = "http://" + s;
            return Uri.TryCreate(s, UriKind.Absolute, out Uri uri) && uri.Host.Length > 0 ? uri.GetLeftPart(UriPartial.Authority) : Empty;
        }
    }
}
