// Stand-in for the NSpeedTest library: its server model.
namespace NSpeedTest.Models
{
    /// <summary>
    /// One test server; Url is the base of its latency, download and upload addresses.
    /// </summary>
    public class Server
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Sponsor { get; set; }

        public string Country { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Milliseconds, once measured by the caller.
        /// </summary>
        public int Latency { get; set; }
    }
}
