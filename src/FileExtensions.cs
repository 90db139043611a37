/*
 * Opens file streams: reading needs an existing file and lets others read it too, while writing
 * creates or truncates the file and locks out every other opener.
 */
using System.IO;

public static class FileExtensions
{
    public static Stream OpenForRead(string path)
    {
        return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    public static Stream OpenForWrite(string path)
    {
        return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
    }
}
