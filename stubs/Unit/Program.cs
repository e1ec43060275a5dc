// Stand-in for a network processor unit (no device here): answers GET /remoteconfig.cgi on
// 127.0.0.1 with the values given on its command line, and 404 to anything else.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Unit
{
    public static class Program
    {
        /// <summary>
        /// Unit.exe --http 8080 [--id 1] [--port 55000] [--protocol P] [--version V] [--name N]
        /// [--description D] [--arguments A] [--web true|false]
        /// </summary>
        public static void Main(string[] args)
        {
            var listener = Listen(args);
            Console.WriteLine($"Unit listening on {string.Join(" ", listener.Prefixes)}");
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Listen(string[] args)
        {
            var values = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                values[args[i].TrimStart('-')] = args[i + 1];
            }

            string Value(string key, string fallback) => values.TryGetValue(key, out var value) ? value : fallback;

            var body = Encoding.UTF8.GetBytes(new JObject
            {
                ["unitTypeId"] = int.Parse(Value("id", "1")),
                ["port"] = int.Parse(Value("port", "55000")),
                ["protocol"] = Value("protocol", "1.0"),
                ["version"] = Value("version", "1.0.0"),
                ["productName"] = Value("name", "Unit"),
                ["description"] = Value("description", ""),
                ["arguments"] = Value("arguments", ""),
                ["hasWebControl"] = bool.Parse(Value("web", "true")),
            }.ToString());

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{Value("http", "80")}/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    var found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/remoteconfig.cgi";
                    context.Response.StatusCode = found ? 200 : 404;
                    context.Response.ContentType = "application/json";
                    if (found) context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
