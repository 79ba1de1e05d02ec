// Stand-in for the Galrolix Web API and the speed-test servers: a small HttpListener server that
// does the work behind every URL of the app's App.config from a plain data file (webapi-data.xml),
// and answers SNTP on the same port number over UDP (SntpServer).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GalrolixWebApi
{
    /// <summary>
    /// The Web API stand-in. Routes (any application-name prefix before /api/ is ignored):
    /// GET api/info/status, GET api/security/key, POST api/kei, GET api/token/{otp},
    /// POST api/errorsarchive, GET api/speedtest/download, POST api/speedtest/upload,
    /// HEAD/GET downloads/{file}, HEAD/GET connectivity, and speedtest/... (SpeedTestServer).
    /// </summary>
    public class GalrolixWebApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lockData = new object();
        private readonly SntpServer _sntp;
        private Thread _thread;

        /// <param name="port">Port on 127.0.0.1 and localhost.</param>
        /// <param name="dataFile">The data file (webapi-data.xml).</param>
        /// <param name="workDir">Holds uploads/ (received archives) and downloads/ (served files).</param>
        public GalrolixWebApiServer(int port, string dataFile, string workDir)
        {
            Data = XDocument.Load(dataFile);
            UploadsDir = Directory.CreateDirectory(Path.Combine(workDir, "uploads")).FullName;
            DownloadsDir = Directory.CreateDirectory(Path.Combine(workDir, "downloads")).FullName;
            BaseUrl = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            _sntp = new SntpServer(port);
        }

        public string BaseUrl { get; }
        public XDocument Data { get; }
        public string UploadsDir { get; }
        public string DownloadsDir { get; }

        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "webapi-data.xml");
            var workDir = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "GalrolixWebApi");
            using (var server = new GalrolixWebApiServer(port, dataFile, workDir))
            {
                server.Start();
                Console.WriteLine("Galrolix Web API stand-in on " + server.BaseUrl + " and SNTP on UDP port " + port + " (uploads: " + server.UploadsDir + ", downloads: " + server.DownloadsDir + "); Ctrl+C stops it.");
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
            _sntp.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
            _sntp.Dispose();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var api = path.IndexOf("/api/", StringComparison.OrdinalIgnoreCase);
                if (api >= 0)
                {
                    HandleApi(context, path.Substring(api + "/api/".Length).ToLowerInvariant());
                }
                else if (path.StartsWith("/downloads/", StringComparison.OrdinalIgnoreCase))
                {
                    var file = Path.Combine(DownloadsDir, Path.GetFileName(Uri.UnescapeDataString(path.Substring("/downloads/".Length))));
                    if (File.Exists(file))
                    {
                        Reply(context, 200, context.Request.HttpMethod == "HEAD" ? null : File.ReadAllBytes(file), "application/octet-stream");
                    }
                    else
                    {
                        Reply(context, 404, "not found");
                    }
                }
                else if (path.Equals("/connectivity", StringComparison.OrdinalIgnoreCase))
                {
                    Reply(context, 200, context.Request.HttpMethod == "HEAD" ? null : "OK");
                }
                else if (!SpeedTestServer.TryHandle(context, this))
                {
                    Reply(context, 404, "not found");
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { Reply(context, 500, ex.Message); } catch (Exception) { }
            }
        }

        private void HandleApi(HttpListenerContext context, string route)
        {
            var request = context.Request;
            if (route == "info/status")
            {
                Reply(context, 200, new XDocument(Data.Root.Element("Status")).ToString(), "application/xml");
                return;
            }
            if (route == "security/key")
            {
                Reply(context, 200, "\"" + KeyOf(request.Headers["hostNameKC"], request.Headers["machineIdKC"]) + "\"", "application/json");
                return;
            }
            // Every other call is signed: KCWEBAPIKEY = MD5 of "key!yyyy/MM/dd" (UTC).
            if (!IsSigned(request))
            {
                Reply(context, 401, "refused");
                return;
            }
            if (route == "kei" && request.HttpMethod == "POST")
            {
                var form = ReadForm(request);
                Reply(context, 200, KeiScore(form).ToString());
            }
            else if (route.StartsWith("token/"))
            {
                Reply(context, 200, IsKnownToken(route.Substring("token/".Length), false) ? "true" : "false");
            }
            else if (route == "errorsarchive" && request.HttpMethod == "POST")
            {
                var accepted = IsKnownToken(request.Headers["Token"], true);
                if (accepted)
                {
                    var body = ReadBody(request);
                    var fileName = Path.GetFileName(request.Headers["FileName"] ?? "archive.zip");
                    File.WriteAllBytes(Path.Combine(UploadsDir, fileName), body);
                    File.WriteAllText(Path.Combine(UploadsDir, fileName + ".txt"), "Token=" + request.Headers["Token"] + Environment.NewLine + "PZIP=" + request.Headers["PZIP"]);
                }
                Reply(context, 200, accepted ? "true" : "false");
            }
            else if (route == "speedtest/download")
            {
                var size = int.Parse(request.Headers["size"] ?? "0");
                Reply(context, 200, Encoding.ASCII.GetBytes(new string('0', size)), "application/octet-stream");
            }
            else if (route == "speedtest/upload" && request.HttpMethod == "POST")
            {
                var received = ReadBody(request);
                Reply(context, 200, (received.Length > 0 && request.ContentType != null && request.ContentType.Contains("multipart/form-data") && Encoding.ASCII.GetString(received).Contains("byteArray")) ? "true" : "false");
            }
            else
            {
                Reply(context, 404, "not found");
            }
        }

        /// <summary>
        /// The key of one machine: derived from the secret of the data file, the host name and the machine id.
        /// </summary>
        public string KeyOf(string hostName, string machineId)
        {
            return Md5Hex((string)Data.Root.Element("KeySecret") + "|" + hostName + "|" + machineId);
        }

        private bool IsSigned(HttpListenerRequest request)
        {
            var key = KeyOf(request.Headers["hostNameKC"], request.Headers["machineIdKC"]);
            var expected = Md5Hex(key + "!" + DateTime.UtcNow.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture));
            return string.Equals(request.Headers["KCWEBAPIKEY"], expected, StringComparison.Ordinal);
        }

        /// <summary>
        /// The score of the user on the machine; -1 for an unknown user, -2 for a known user
        /// without data for this machine. An empty country matches the office and user in any country.
        /// </summary>
        private int KeiScore(Dictionary<string, string> form)
        {
            string Field(string name) => form.TryGetValue(name, out var value) ? value : string.Empty;
            var ofUser = Data.Root.Element("KeiScores").Elements("Kei").Where(a =>
                (Field("CountryCode") == string.Empty || string.Equals((string)a.Attribute("CountryCode"), Field("CountryCode"), StringComparison.OrdinalIgnoreCase))
                && string.Equals((string)a.Attribute("OfficeName"), Field("OfficeName"), StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)a.Attribute("UserName"), Field("UserName"), StringComparison.OrdinalIgnoreCase)).ToList();
            if (!ofUser.Any())
            {
                return -1;
            }
            var ofMachine = ofUser.FirstOrDefault(a => string.Equals((string)a.Attribute("MachineId"), Field("MachineId"), StringComparison.OrdinalIgnoreCase));
            return ofMachine == null ? -2 : (int)ofMachine.Attribute("Value");
        }

        /// <summary>
        /// A token the data file knows; an archive upload uses it up.
        /// </summary>
        private bool IsKnownToken(string token, bool useUp)
        {
            lock (_lockData)
            {
                var known = Data.Root.Element("Tokens").Elements("Token").FirstOrDefault(a => a.Value == token);
                if (known != null && useUp)
                {
                    known.Remove();
                }
                return known != null;
            }
        }

        private static string Md5Hex(string text)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }

        internal static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            return Encoding.UTF8.GetString(ReadBody(request)).Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty);
        }

        internal static void Reply(HttpListenerContext context, int status, string text, string contentType = "text/plain")
        {
            Reply(context, status, text == null ? null : Encoding.UTF8.GetBytes(text), contentType);
        }

        internal static void Reply(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            if (body != null)
            {
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            context.Response.Close();
        }
    }
}
