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

    public void WriteLog(string Messages)
    {
        if (!MainWindow.ConfigMng.Instance.IsLogging)
        {
            return;
        }
        try
        {
            bool b = false;
            DateTime n = DateTime.Now;
            string fPath = LogPath + StringResolver.Resolve(-370820407) + n.ToString(StringResolver.Resolve(-370820412)) + StringResolver.Resolve(-370820395);
            FileStream fs;
            if (!File.Exists(fPath))
            {
                fs = new FileStream(fPath, FileMode.Create);
            }
            else
            {
                b = true;
                fs = new FileStream(fPath, FileMode.Append);
            }
            using (StreamWriter s = new StreamWriter(fs))
            {
                if (!b)
                {
                    s.Write(StringResolver.Resolve(-370820384));
                    s.WriteLine(n.ToString(StringResolver.Resolve(-370820363)));
                    s.WriteLine(StringResolver.Resolve(-370821882));
                }
                s.WriteLine(StringResolver.Resolve(-370821826), n.ToString(StringResolver.Resolve(-370821812)));
                s.WriteLine(Messages);
                s.WriteLine(StringResolver.Resolve(-370821797));
            }
        }
        catch { }
    }
}
