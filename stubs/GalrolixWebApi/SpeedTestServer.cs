// Stand-in for the speed-test servers that the NSpeedTest client stand-in talks to, served from the
// <SpeedTest> element of the data file.
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace GalrolixWebApi
{
    /// <summary>
    /// The speed-test server. Routes: GET speedtest/config (the caller's IP, ISP and country),
    /// GET speedtest/servers (the servers of the data file, each with a URL speedtest/{id}/ here),
    /// GET speedtest/{id}/latency, GET speedtest/{id}/download?size=N (N bytes),
    /// POST speedtest/{id}/upload (answers the number of bytes received).
    /// </summary>
    internal static class SpeedTestServer
    {
        internal static bool TryHandle(HttpListenerContext context, GalrolixWebApiServer server)
        {
            var request = context.Request;
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            if (parts.Length < 2 || !parts[0].Equals("speedtest", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var data = server.Data.Root.Element("SpeedTest");
            if (parts.Length == 2 && parts[1] == "config")
            {
                var isp = data.Element("Isp");
                GalrolixWebApiServer.Reply(context, 200, new XElement("Settings", new XElement("Client",
                    new XAttribute("Ip", request.RemoteEndPoint.Address.ToString()),
                    new XAttribute("Isp", (string)isp.Attribute("Name")),
                    new XAttribute("Country", (string)isp.Attribute("Country")))).ToString(), "application/xml");
                return true;
            }
            if (parts.Length == 2 && parts[1] == "servers")
            {
                var baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + "/speedtest/";
                GalrolixWebApiServer.Reply(context, 200, new XElement("Servers", data.Elements("Server").Select(a => new XElement("Server",
                    a.Attributes(), new XAttribute("Url", baseUrl + (string)a.Attribute("Id") + "/")))).ToString(), "application/xml");
                return true;
            }
            if (parts.Length != 3 || !data.Elements("Server").Any(a => (string)a.Attribute("Id") == parts[1]))
            {
                return false;
            }
            if (parts[2] == "latency")
            {
                GalrolixWebApiServer.Reply(context, 200, "OK");
            }
            else if (parts[2] == "download")
            {
                GalrolixWebApiServer.Reply(context, 200, new byte[int.Parse(request.QueryString["size"] ?? "0")], "application/octet-stream");
            }
            else if (parts[2] == "upload" && request.HttpMethod == "POST")
            {
                GalrolixWebApiServer.Reply(context, 200, GalrolixWebApiServer.ReadBody(request).Length.ToString());
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
