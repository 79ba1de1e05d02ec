// Stand-in for the NSpeedTest library: a small speed-test client over HTTP. The configuration URL
// answers <Settings><Client Ip Isp Country/></Settings>, the server-list URL
// <Servers><Server Id Name Sponsor Country Url/></Servers>; each server answers GET {Url}latency,
// GET {Url}download?size=N (N bytes) and POST {Url}upload (the number of bytes received).
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using NSpeedTest.Models;

namespace NSpeedTest
{
    /// <summary>
    /// Measures latency and transfer speeds (Mbps) against the servers of the server list.
    /// </summary>
    public class SpeedTestClient : ISpeedTestClient
    {
        private const int TRANSFER_SIZE = 1024 * 1024;
        private static readonly HttpClient _httpClient = new HttpClient();
        private readonly string _configUrl;
        private readonly string _serverUrl;

        public SpeedTestClient(string configUrl, string serverUrl)
        {
            _configUrl = configUrl;
            _serverUrl = serverUrl;
        }

        public Settings GetSettings()
        {
            var client = XDocument.Parse(_httpClient.GetStringAsync(_configUrl).Result).Root.Element("Client");
            var servers = XDocument.Parse(_httpClient.GetStringAsync(_serverUrl).Result).Root.Elements("Server");
            return new Settings
            {
                Ip = (string)client.Attribute("Ip"),
                Isp = (string)client.Attribute("Isp"),
                Country = (string)client.Attribute("Country"),
                Servers = servers.Select(a => new Server
                {
                    Id = (int)a.Attribute("Id"),
                    Name = (string)a.Attribute("Name"),
                    Sponsor = (string)a.Attribute("Sponsor"),
                    Country = (string)a.Attribute("Country"),
                    Url = (string)a.Attribute("Url")
                }).ToList()
            };
        }

        /// <returns>The average time of retryCount small GETs, in milliseconds.</returns>
        public int TestServerLatency(Server server, int retryCount = 3)
        {
            var watch = Stopwatch.StartNew();
            for (var i = 0; i < retryCount; i++)
            {
                _httpClient.GetStringAsync(server.Url + "latency").Wait();
            }
            return (int)(watch.ElapsedMilliseconds / retryCount);
        }

        public double TestDownloadSpeed(Server server, int simultaniousDownloads = 2, int retryCount = 1)
        {
            return _Measure(simultaniousDownloads, retryCount, async () =>
                (await _httpClient.GetByteArrayAsync(server.Url + "download?size=" + TRANSFER_SIZE).ConfigureAwait(false)).Length);
        }

        public double TestUploadSpeed(Server server, int simultaniousUploads = 2, int retryCount = 1)
        {
            var packet = new byte[TRANSFER_SIZE];
            new Random().NextBytes(packet);
            return _Measure(simultaniousUploads, retryCount, async () =>
            {
                var response = await _httpClient.PostAsync(server.Url + "upload", new ByteArrayContent(packet)).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                return long.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            });
        }

        /// <summary>
        /// Runs retryCount rounds of parallel transfers and returns the bytes moved over the time
        /// taken, in Mbps.
        /// </summary>
        private static double _Measure(int parallel, int retryCount, Func<Task<long>> transfer)
        {
            long bytes = 0;
            var watch = Stopwatch.StartNew();
            for (var i = 0; i < retryCount; i++)
            {
                bytes += Task.WhenAll(Enumerable.Range(0, parallel).Select(_ => transfer())).Result.Sum();
            }
            return bytes * 8 / 1024.0 / 1024.0 / watch.Elapsed.TotalSeconds;
        }
    }
}
