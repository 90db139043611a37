using System;
using System.IO;
using System.Net;
using libmpv.Extensions;
using libmpv.HttpWeb;
using belreren.Classes;

// The status that an M3U account's address answers: the HTTP status of a URL, 200 or 404 for a file.
public static class Auth
{
    public static int ValidateAccount(Account account)
    {
        string address = account.Address;
        if (!address.IsHttp())
        {
            return File.Exists(address) ? 200 : 404;
        }
        try
        {
            using (HttpWebClient client = new HttpWebClient { UserAgent = account.UserAgent, AllowAutoRedirect = true })
            using (client.OpenRead(new Uri(address)))
            {
                return 200;
            }
        }
        catch (WebException e)
        {
            return (int)((e.Response as HttpWebResponse)?.StatusCode ?? 0);
        }
    }
}
