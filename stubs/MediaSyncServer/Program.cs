// Stand-in for the MediaSync server: the real server is not available here, so this loopback
// HTTP server logs each request and answers in the client's OperationResult<T> JSON shape.
// The server is the device's licence authority; this stand-in never activates a device.
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace MediaSyncServer
{
    public static class Program
    {
        private const string Refused = "{\"IsError\":false,\"Message\":\"Device is not active\",\"Data\":{\"IsActive\":false,\"Message\":null}}";
        private const string Success = "{\"IsError\":false,\"Message\":\"OK\",\"Data\":{\"IsActive\":false,\"Message\":\"OK\"}}";

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
            if (!prefix.EndsWith("/"))
            {
                prefix += "/";
            }

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("MediaSync server stand-in listening on " + prefix + " (Ctrl+C to stop)");

            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                listener.Stop();
            };

            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    break;
                }

                var request = context.Request;
                var rawUrl = request.RawUrl ?? "/";
                var queryStart = rawUrl.IndexOf('?');
                var path = Uri.UnescapeDataString(queryStart < 0 ? rawUrl : rawUrl.Substring(0, queryStart));
                var query = queryStart < 0 ? string.Empty : rawUrl.Substring(queryStart);
                Console.WriteLine(request.HttpMethod + " " + path + query);

                // "token\{id}" may arrive as token%5C{id} or token/{id}; both split into segments here.
                var segments = path.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries);
                var isActivation = segments.Any(s => s.Equals("token", StringComparison.OrdinalIgnoreCase)
                    || s.Equals("deviceid", StringComparison.OrdinalIgnoreCase));

                var body = Encoding.UTF8.GetBytes(isActivation ? Refused : Success);
                context.Response.StatusCode = 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }

            listener.Close();
            Console.WriteLine("Stopped.");
        }
    }
}
