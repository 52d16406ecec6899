// Stand-in for the maker's telemetry server, which can't be had here. It answers
// GET <prefix>api/IsTelemetryEnabled with "false", so the programs that ask it (the
// TelemetryServiceUrl setting) send no telemetry; anything else gets 404. It prints each request.
// Usage: TelemetryServer.exe [prefix], by default http://127.0.0.1:7072/
using System;
using System.Net;
using System.Text;

namespace TelemetryServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:7072/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                var path = context.Request.Url.AbsolutePath;
                Console.WriteLine(context.Request.HttpMethod + " " + path);
                var answer = Encoding.UTF8.GetBytes(path.EndsWith("/api/IsTelemetryEnabled", StringComparison.OrdinalIgnoreCase) ? "false" : string.Empty);
                context.Response.StatusCode = answer.Length > 0 ? 200 : 404;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }
    }
}
