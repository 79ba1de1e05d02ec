namespace GalleRex.Code
{
    /// <summary>
    /// Adapter that carries the default route: its NetworkInterfaceType name ("Ethernet",
    /// "Wireless80211", ...) and description; both null when no adapter has a gateway.
    /// </summary>
    public class InfoConnectionNetWork
    {
        public string ConnectionNetWorkType { get; set; }
        public string ConnectionNetWorkDescription { get; set; }
    }
}
