// Stand-in for the NSpeedTest library: its settings model (the client's connection and the servers).
using System.Collections.Generic;

namespace NSpeedTest.Models
{
    /// <summary>
    /// The client's public connection, as the configuration URL sees it, and the test servers.
    /// </summary>
    public class Settings
    {
        public string Ip { get; set; }

        public string Isp { get; set; }

        public string Country { get; set; }

        public List<Server> Servers { get; set; }
    }
}
