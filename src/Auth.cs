using System.IO;
using System.Net.Http;
using libmpv.Extensions;
using belreren.Classes;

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
            using (HttpClient client = new HttpClient())
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, address))
            {
                if (!string.IsNullOrEmpty(account.UserAgent))
                {
                    request.Headers.TryAddWithoutValidation("User-Agent", account.UserAgent);
                }
                using (HttpResponseMessage response = client.Send(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    return (int)response.StatusCode;
                }
            }
        }
        catch
        {
            return 0;
        }
    }
}
