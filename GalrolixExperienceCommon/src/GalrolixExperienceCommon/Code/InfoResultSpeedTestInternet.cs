using System;

namespace GalrolixExperienceCommon.Code
{
    /// <summary>
    /// The result of the internet speed test: the speeds, the server used and the client's
    /// public connection.
    /// </summary>
    public class InfoResultSpeedTestInternet : InfoResultSpeedTest
    {
        public InfoResultSpeedTestInternet() : base("Speed Test Internet")
        {
        }

        public string Server { get; set; }

        public string Sponsor { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Latency of the server, e.g. "12 ms".
        /// </summary>
        public string Latency { get; set; }

        public string IP { get; set; }

        public string ISP { get; set; }

        /// <summary>
        /// Local time of the test.
        /// </summary>
        public DateTime TestDateTime { get; set; }

        /// <summary>
        /// Local time of the test when the result was read from the cache, else null.
        /// </summary>
        public DateTime? DateTimeCached { get; set; }
    }
}
