/*
 * Appends timestamped messages to a log file whose name is built from a path prefix and the
 * current time. Nothing is written while logging is turned off in the configuration. A newly
 * created file gets a header before its first entry. Errors inside the write are swallowed, so a
 * failed write is silent.
 */
using System;
using System.IO;
using belreren;

public sealed class FileLogger
{
    private readonly string LogPath;
    public FileLogger(string filePath)
    {
        LogPath = filePath;
    }

    public void WriteLog(string message)
    {
        if (!MainWindow.ConfigMng.Instance.IsLogging)
        {
            return;
        }
        try
        {
            bool appending = false;
            DateTime now = DateTime.Now;
            // The name depends on the formatted current time, so calls whose times format to the
            // same text write to the same file.
            string fPath = LogPath + StringResolver.Resolve(-370820407) + now.ToString(StringResolver.Resolve(-370820412)) + StringResolver.Resolve(-370820395);
            FileStream fs;
            if (!File.Exists(fPath))
            {
                fs = new FileStream(fPath, FileMode.Create);
            }
            else
            {
                appending = true;
                fs = new FileStream(fPath, FileMode.Append);
            }
            // Disposing the writer also closes fs, which has no using of its own.
            using (StreamWriter writer = new StreamWriter(fs))
            {
                // The header is written only when this call created the file. Appended entries get
                // just their timestamp line, the message and a closing line.
                if (!appending)
                {
                    writer.Write(StringResolver.Resolve(-370820384));
                    writer.WriteLine(now.ToString(StringResolver.Resolve(-370820363)));
                    writer.WriteLine(StringResolver.Resolve(-370821882));
                }
                writer.WriteLine(StringResolver.Resolve(-370821826), now.ToString(StringResolver.Resolve(-370821812)));
                writer.WriteLine(message);
                writer.WriteLine(StringResolver.Resolve(-370821797));
            }
        }
        catch { }
    }
}
