using System;
using System.IO;
using System.Net;
using libmpv.Extensions;
using libmpv.HttpWeb;
using belreren.Classes;

public static class Auth
{
    /// <summary>
    /// Returns an HTTP-style status. Non-HTTP addresses are treated as local paths: 200 if the file
    /// exists, 404 if not. For HTTP, 200 means the stream opened. Otherwise it is the server's
    /// status, or 0 when no response came back.
    /// </summary>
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
            // Disposes the error response along with reading its status.
            using (e.Response)
            {
                return (int)((e.Response as HttpWebResponse)?.StatusCode ?? 0);
            }
        }
    }
}
