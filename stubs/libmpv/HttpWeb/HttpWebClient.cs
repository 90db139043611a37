// Stand-in for libmpv's HttpWebClient: a System.Net.WebClient whose settings are applied to every request it makes.
using System;
using System.Net;

namespace libmpv.HttpWeb
{
    public class HttpWebClient : WebClient
    {
        private readonly CookieContainer cookies = new CookieContainer();

        public string UserAgent { get; set; }
        public string Referer { get; set; }
        public string Accept { get; set; }
        public bool KeepAlive { get; set; } = true;
        public bool AllowAutoRedirect { get; set; } = true;
        public bool IgnoreCertificate { get; set; }
        public bool AutomaticDecompression { get; set; }
        public bool PreAuthenticate { get; set; }
        public string HttpProxy { get; set; }

        public void AddHeader(string name, string value) => Headers.Add(name, value);

        public void AddCookie(string name, string value, string domain) => cookies.Add(new Cookie(name, value, "/", domain));

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.PreAuthenticate = PreAuthenticate;
            if (!string.IsNullOrEmpty(HttpProxy)) request.Proxy = new WebProxy(new Uri(HttpProxy));
            if (request is HttpWebRequest http)
            {
                if (UserAgent != null) http.UserAgent = UserAgent;
                if (Referer != null) http.Referer = Referer;
                if (Accept != null) http.Accept = Accept;
                http.KeepAlive = KeepAlive;
                http.AllowAutoRedirect = AllowAutoRedirect;
                http.AutomaticDecompression = AutomaticDecompression ? DecompressionMethods.GZip | DecompressionMethods.Deflate : DecompressionMethods.None;
                http.CookieContainer = cookies;
                if (IgnoreCertificate) http.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }
            return request;
        }
    }
}
