// Stand-in for libmpv's OpenSubtitles language entry (three-letter code and display name).
namespace libmpv.OpenSubtitles.Models
{
    public class SubtitleLanguage
    {
        public SubtitleLanguage(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }
        public string Name { get; }

        public override string ToString() => Name;
    }
}
