using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xunit;

namespace belreren.Tests;

public class StringResolverTests
{
    /// <summary>
    /// CallerFilePath supplies this file's path at compile time; "src" is two folders above it.
    /// </summary>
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
                    // The nearest line above that starts with an access modifier is taken as the
                    // enclosing member; if it has no '(', that member is a property.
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
        // Stops the test from passing when the regex finds no calls at all.
        Assert.True(checkedNames > 20);
    }
}
