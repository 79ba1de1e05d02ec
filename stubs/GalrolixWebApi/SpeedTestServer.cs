using System.Net;

namespace GalrolixWebApi
{
    /// <summary>
    /// The speed-test server for the NSpeedTest client stand-in (routes under /speedtest/).
    /// </summary>
    internal static class SpeedTestServer
    {
        internal static bool TryHandle(HttpListenerContext context, GalrolixWebApiServer server)
        {
            return false;
        }
    }
}
