using System.Net.NetworkInformation;

namespace GalleRex.Code
{
    /// <summary>
    /// One unicast address of a network adapter: address, subnet mask and how it was assigned.
    /// </summary>
    public class UnicastAddress
    {
        public string IPAddresses { get; set; }
        public string Mask { get; set; }
        public PrefixOrigin PrefixOrigin { get; set; }
    }
}
