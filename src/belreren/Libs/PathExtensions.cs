/*
 * Builds a timestamped file path under a directory, creating the directory when missing and
 * deleting any file already at that path.
 */
using System;
using System.IO;
public static class PathExtensions{
public static string BuildDatedFilePath(this string directory,string prefix,string extension){
// The stamp uses UTC time down to milliseconds, formatted by a resolved pattern.
DateTime now=DateTime.UtcNow;string stamp=string.Format(StringResolver.Resolve(-370820539),now.Year,now.Month,now.Day,now.Hour,now.Minute,now.Second,now.Millisecond);if(!Directory.Exists(directory))Directory.CreateDirectory(directory);string path=Path.Combine(directory,prefix+StringResolver.Resolve(-370820465)+stamp+StringResolver.Resolve(-370820473)+extension);if(File.Exists(path))File.Delete(path);return path;
}
}
