namespace NSpeedTest.Models
{
    /// <summary>
    /// Stand-in for NSpeedTest's server model.
    /// </summary>
    public class Server
    {
    }
}
