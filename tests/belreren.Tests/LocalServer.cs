using System.Net;
using System.Net.Sockets;
using System.Text;

// The tests share static state of the program (PortalClient, SchedulerService, the settings folder variable): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace belreren.Tests;

// An HTTP server on 127.0.0.1 for one test: each request is answered by the test's handler; Dispose stops it.
internal sealed class LocalServer : IDisposable
{
    private readonly HttpListener listener = new HttpListener();
    private readonly Func<HttpListenerRequest, (int Status, string Body)> handler;
    private readonly List<string> requests = new List<string>();

    public LocalServer(Func<HttpListenerRequest, (int Status, string Body)> handler)
    {
        this.handler = handler;
        // Port 0 lets the system pick a free loopback port; the probe is stopped at once so that
        // HttpListener can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add(Root + "/");
        listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public int Port { get; }

    public string Root => "http://127.0.0.1:" + Port;

    // Path and query of every request served so far.
    public string[] Requests
    {
        get { lock (requests) return requests.ToArray(); }
    }

    private async Task ServeAsync()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // Once Dispose stops the listener, GetContextAsync throws, and that ends the loop.
            try { context = await listener.GetContextAsync(); }
            catch { return; }
            // Each request is recorded before its handler runs, so a request whose handler throws
            // is still listed. It is unescaped so that tests compare readable paths.
            lock (requests) requests.Add(Uri.UnescapeDataString(context.Request.Url.PathAndQuery));
            (int status, string body) answer;
            // A throwing handler becomes a 500 carrying the exception's message, and the next
            // request is still served.
            try { answer = handler(context.Request); }
            catch (Exception ex) { answer = (500, ex.Message); }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.body ?? "");
            // If the client has gone away, writing the answer throws; that is ignored so the loop
            // goes on.
            try
            {
                context.Response.StatusCode = answer.status;
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch
            {
            }
        }
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }
}
