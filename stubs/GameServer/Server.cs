// Game server stand-in: the HTTP side. A plain HttpListener on 127.0.0.1 that serves the bootstrap files
// (ini.json and the version file, written per request so its URLs point at this server), the resource files
// (tips.json, html pages, banners), the game API under /api/ (see Api.cs) and the Photon relay's WebSocket on /photon/
// (Relay.cs). Data comes from a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
    public sealed class Server
    {
        /// <summary>Port the server listens on.</summary>
        public int Port { get; private set; }
        /// <summary>Folder holding android/, resource/, master/, asset/ ... (see README).</summary>
        public string DataDir { get; private set; }
        /// <summary>Base URL of this server, without a trailing slash.</summary>
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
        /// <summary>Delay added before each API reply (a test sets it to see a client timeout).</summary>
        public TimeSpan ApiDelay = TimeSpan.Zero;

        public readonly Api Api;
        /// <summary>The Photon relay on /photon/ (Relay.cs).</summary>
        public readonly Relay Relay = new Relay();
        readonly HttpListener listener = new HttpListener();

        Server(int port, string dataDir)
        {
            Port = port;
            DataDir = Path.GetFullPath(dataDir);
            Api = new Api(this);
        }

        public static void Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("REVOLVE_SERVER_PORT"), out port)) port = 5080;
            var server = Start(port, args.Length > 0 ? args[0] : FindDataDir());
            Console.WriteLine("game server stand-in on " + server.BaseUrl + "/ data " + server.DataDir);
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
        }

        /// <summary>Starts a server on 127.0.0.1:port serving dataDir; Stop ends it.</summary>
        public static Server Start(int port, string dataDir)
        {
            var server = new Server(port, dataDir);
            server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.listener.Start();
            Task.Run(() => server.Loop());
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        /// <summary>The data folder of this project: stubs/GameServer/data found upwards from the current or program folder.</summary>
        public static string FindDataDir()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    var path = Path.Combine(dir.FullName, "stubs", "GameServer", "data");
                    if (Directory.Exists(path)) return path;
                    if (dir.Name == "GameServer" && Directory.Exists(Path.Combine(dir.FullName, "data"))) return Path.Combine(dir.FullName, "data");
                }
            }
            throw new DirectoryNotFoundException("stubs/GameServer/data");
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var _ = Task.Run(() => Handle(context));
            }
        }

        async Task Handle(HttpListenerContext context)
        {
            var res = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path == "/photon/" && context.Request.IsWebSocketRequest)
                {
                    await Relay.Serve(context);
                    return;
                }
                if (path.StartsWith("/api/"))
                {
                    if (ApiDelay > TimeSpan.Zero) await Task.Delay(ApiDelay);
                    var reply = Api.Handle(path.Substring(5), ReadParams(context.Request), context.Request.Headers);
                    res.StatusCode = reply.Status;
                    res.AddHeader("X-Master-Version", Api.MasterVersion);
                    Write(res, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body)));
                }
                else if (path.StartsWith("/android/version/") && path.EndsWith(".json"))
                {
                    // The version file names this server and the data folders; it is filled in for each request.
                    var file = Path.Combine(DataDir, "android", "version", Path.GetFileName(path));
                    if (!File.Exists(file)) { NotFound(res); return; }
                    var text = File.ReadAllText(file)
                        .Replace("{server}", BaseUrl)
                        .Replace("{data}", new Uri(DataDir + "/").AbsoluteUri.TrimEnd('/'));
                    Write(res, "application/json", Encoding.UTF8.GetBytes(text));
                }
                else if (path == "/android/ini.json" || path.StartsWith("/resource/") || path.StartsWith("/admin/") || path == "/testfile")
                {
                    var relative = Uri.UnescapeDataString(path.TrimStart('/'));
                    var file = Path.GetFullPath(Path.Combine(DataDir, relative));
                    if (!file.StartsWith(DataDir + Path.DirectorySeparatorChar) || !File.Exists(file)) { NotFound(res); return; }
                    Write(res, ContentType(file), File.ReadAllBytes(file));
                }
                else
                {
                    NotFound(res);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try
                {
                    res.StatusCode = 500;
                    Write(res, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = "500", message = "予期せぬエラーが発生しました。", transition = 0 })));
                }
                catch (Exception) { }
            }
            // One line for each request answered.
            Console.WriteLine("{0} {1} {2}", context.Request.HttpMethod, context.Request.Url.PathAndQuery, res.StatusCode);
        }

        static void NotFound(HttpListenerResponse res)
        {
            res.StatusCode = 404;
            Write(res, "text/plain", Encoding.UTF8.GetBytes("not found"));
        }

        static void Write(HttpListenerResponse res, string contentType, byte[] body)
        {
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.OutputStream.Close();
        }

        static string ContentType(string file)
        {
            switch (Path.GetExtension(file))
            {
                case ".json": return "application/json";
                case ".html": return "text/html; charset=utf-8";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }

        /// <summary>Query fields, then form fields of a POST body. Values are taken as sent (the client does not escape them).</summary>
        static Dictionary<string, string> ReadParams(HttpListenerRequest req)
        {
            var result = new Dictionary<string, string>();
            Parse(req.Url.Query.TrimStart('?'), false, result);
            if (req.HasEntityBody)
            {
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    Parse(reader.ReadToEnd(), true, result);
                }
            }
            return result;
        }

        static void Parse(string text, bool form, Dictionary<string, string> into)
        {
            foreach (var pair in text.Split('&').Where(x => x.Length > 0))
            {
                var i = pair.IndexOf('=');
                var key = i < 0 ? pair : pair.Substring(0, i);
                var value = i < 0 ? string.Empty : pair.Substring(i + 1);
                if (form) { key = key.Replace('+', ' '); value = value.Replace('+', ' '); }
                into[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
            }
        }
    }
}
