/*
 * Checks a remote JSON document for a release newer than this build and offers to run an updater.
 * The document is fetched from one resolved URL, with a second URL as a fallback when the reply
 * does not start with '{'. Its release date field is then compared with the date from
 * GetBuildDate. If it is newer, a Yes/No/Cancel prompt is shown on the UI thread. Yes saves the
 * configuration, starts the updater from the application directory and kills this process; the
 * other answers do nothing. Exceptions inside the check are swallowed, so a failed check ends
 * silently.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using libmpv.Extensions;
using libmpv.HttpWeb;
using libmpv.Json;
using belreren;
using belreren.Controls.MessageBox;
using belreren.Helpers;

public sealed class UpdateChecker
{
    /// <summary>
    /// Set only when the downloaded document has the matching key; otherwise it keeps its previous
    /// value, which starts as null.
    /// </summary>
    public static string UpdateUrl;

    public static async Task CheckForUpdatesAsync()
    {
        await Task.Run(async delegate
        {
            try
            {
                string updatestr = UpdateChecker.DownloadString(StringResolver.Resolve(-370824360));
                // A reply that does not begin with '{', such as an error page, triggers the
                // fallback URL.
                if (!(updatestr.FirstOrDefault() == '{'))
                {
                    updatestr = UpdateChecker.DownloadString(StringResolver.Resolve(-370824299));
                }
                Dictionary<string, object> fields = JsonSerializer.DeserializeObject<Dictionary<string, object>>(updatestr);
                if (fields != null && fields.ContainsKey(StringResolver.Resolve(-370824220)))
                {
                    if (fields.ContainsKey(StringResolver.Resolve(-370824201)))
                    {
                        UpdateChecker.UpdateUrl = (string)fields[StringResolver.Resolve(-370824201)];
                    }
                    DateTime lastreleasetime;
                    // TryParse uses the current culture; a date that cannot be parsed means no
                    // prompt is shown.
                    if (DateTime.TryParse((string)fields[StringResolver.Resolve(-370824220)], out lastreleasetime))
                    {
                        DateTime buildDate = UpdateChecker.GetBuildDate();
                        if (buildDate < lastreleasetime)
                        {
                            // The prompt runs through the dispatcher at Send priority, the
                            // highest, because message boxes must be shown on the UI thread.
                            await DispatcherHelper.InvokeSynchronouslyOnUI<Task>(async delegate
                            {
                                // Unlike the URL field, this key is read with no ContainsKey
                                // check, so the document must contain it.
                                string version = (string)fields[StringResolver.Resolve(-370824676)];
                                MainWindow.Log.WriteLog(StringResolver.Resolve(-370824661) + version);
                                MsgBoxResult msgres = await MessageBox.Show(null, StringResolver.Resolve(-370824652) + version + StringResolver.Resolve(-370824610), StringResolver.Resolve(-370824564), MsgBoxButtons.YesNoCancel);
                                if (msgres == MsgBoxResult.Yes)
                                {
                                    // The configuration is saved first because Kill ends the
                                    // process at once, without any normal shutdown.
                                    MainWindow.ConfigMng.SaveConfig();
                                    string updaterNameWithExtension = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringResolver.Resolve(-370824551));
                                    Process.Start(new ProcessStartInfo(updaterNameWithExtension)
                                    {
                                        UseShellExecute = true
                                    });
                                    Process.GetCurrentProcess().Kill();
                                }
                            }, System.Windows.Threading.DispatcherPriority.Send);
                        }
                    }
                }
            }
            catch
            {
            }
        });
    }

    public static string DownloadString(string url)
    {
        string result;
        try
        {
            string jsonData;
            using (HttpWebClient wc = new HttpWebClient())
            {
                wc.Accept = LookupStrings.JsonAccept;
                wc.KeepAlive = true;
                wc.AllowAutoRedirect = true;
                wc.IgnoreCertificate = false;
                wc.AutomaticDecompression = true;
                // Redirects are followed and compressed responses are decoded. An empty body, like
                // any failure, becomes null, so callers must handle null.
                jsonData = wc.DownloadString(new Uri(url));
                if (jsonData.IsNullOrEmpty())
                {
                    jsonData = null;
                }
            }
            result = jsonData;
        }
        catch
        {
            result = null;
        }
        return result;
    }

    private static DateTime GetBuildDate()
    {
        // Parsed with the current culture. A value that cannot be parsed throws, which the try in
        // CheckForUpdatesAsync catches, ending the check.
        return DateTime.Parse(StringResolver.Resolve(-370824533));
    }
}
