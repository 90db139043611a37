using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

namespace belreren.Tests;

public class StringResolverTests
{
    private static string SourceFolder([CallerFilePath] string file = null) => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "src"));

    // Views bind properties by name: every name that the code raises through the table must be the property whose setter
    // raises it, or (raised from a method) a property that exists.
    [Fact]
    public void RaisedPropertyNamesAreThePropertiesTheyAnnounce()
    {
        var raise = new Regex(@"(?:RaisePropertyChanged|OnPropertyChanged|OnPropertyRaised)\(StringResolver\.Resolve\((-?\d+)\)\)");
        var member = new Regex(@"^\s*(?:public|private|protected|internal)\b");
        string[] files = Directory.GetFiles(SourceFolder(), "*.cs", SearchOption.AllDirectories);
        string allSources = string.Join("\n", files.Select(File.ReadAllText));
        int checkedNames = 0;
        foreach (string file in files)
        {
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                foreach (Match call in raise.Matches(lines[i]))
                {
                    string name = StringResolver.Resolve(int.Parse(call.Groups[1].Value));
                    string header = lines.Take(i).Reverse().First(line => member.IsMatch(line));
                    string where = Path.GetFileName(file) + ":" + (i + 1);
                    if (!header.Contains('('))
                        Assert.True(Regex.IsMatch(header, @"\b" + name + @"\s*(\{.*)?$"), where + " raises '" + name + "' in: " + header.Trim());
                    else
                        Assert.True(Regex.IsMatch(allSources, @"(?:public|internal|protected|private)[^;()=\n]*\s" + name + @"\s*(?:\{|=>|\r?\n\s*\{)"), where + " raises '" + name + "', no such property");
                    checkedNames++;
                }
            }
        }
        Assert.True(checkedNames > 20);
    }

    // The list queries that the servers answer; their callers read the main window's settings, so only the program runs them.
    [Fact]
    public void ListQueriesAreTheServersActions()
    {
        Assert.Equal("&action=get_live_streams", StringResolver.Resolve(-370833831));
        Assert.Equal("&action=get_live_streams&category_id=", StringResolver.Resolve(-370833800));
        Assert.Equal("&action=get_vod_streams", StringResolver.Resolve(-370833708));
        Assert.Equal("&action=get_vod_streams&category_id=", StringResolver.Resolve(-370833678));
        Assert.Equal("&action=get_series", StringResolver.Resolve(-370835135));
        Assert.Equal("&action=get_series&category_id=", StringResolver.Resolve(-370835094));
        Assert.Equal("&action=get_series_info&series_id=", StringResolver.Resolve(-370835072));
        Assert.StartsWith("type=itv&action=get_all_channels&", StringResolver.Resolve(-370822939));
        string channels = string.Format(StringResolver.Resolve(-370822622), "7", 3);
        Assert.StartsWith("type=itv&action=get_ordered_list&genre=7&", channels);
        Assert.Contains("&p=3&", channels);
        string films = string.Format(StringResolver.Resolve(-370832754), "9", 2);
        Assert.StartsWith("type=vod&action=get_ordered_list&category=9&", films);
        Assert.Contains("&p=2&", films);
        string seasons = string.Format(StringResolver.Resolve(-370833322), "41", "12", 1);
        Assert.StartsWith("type=series&action=get_ordered_list&movie_id=41&category=12&", seasons);
        Assert.Contains("&p=1&", seasons);
        Assert.StartsWith("type=series&action=get_ordered_list&movie_id=41&", string.Format(StringResolver.Resolve(-370833007), "41", null, 1));
    }

    [Fact]
    public void AnUnknownIdThrows()
    {
        Assert.Throws<KeyNotFoundException>(() => StringResolver.Resolve(12345));
    }
}
