using GalleRex.Code;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace GalleRex
{
    /// <summary>
    /// Network adapters, proxy and the real-time clock checked against an NTP server.
    /// </summary>
    public static partial class ClientMachineInfo
    {
        /// <summary>
        /// Adapter carrying the IPv4 default route (first adapter up, not loopback or tunnel, with
        /// a gateway). Never null; its texts stay null when no such adapter exists.
        /// </summary>
        public static InfoConnectionNetWork GetInfoNetWork()
        {
            var info = new InfoConnectionNetWork();
            try
            {
                var adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(a =>
                    a.OperationalStatus == OperationalStatus.Up
                    && a.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && a.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                    && a.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork && !g.Address.Equals(IPAddress.Any)));
                if (adapter != null)
                {
                    info.ConnectionNetWorkType = adapter.NetworkInterfaceType.ToString();
                    info.ConnectionNetWorkDescription = adapter.Description;
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return info;
        }

        /// <summary>
        /// IP configuration of every adapter that is up, loopback excepted.
        /// </summary>
        public static List<AdapterConfiguration> GetListAdapterConfiguration()
        {
            var list = new List<AdapterConfiguration>();
            try
            {
                foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    var properties = adapter.GetIPProperties();
                    list.Add(new AdapterConfiguration
                    {
                        Name = adapter.Name,
                        Description = adapter.Description,
                        Type = adapter.NetworkInterfaceType.ToString(),
                        Speed = adapter.Speed,
                        Mac = string.Join("-", adapter.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))),
                        DnsSuffix = properties.DnsSuffix,
                        ListUnicastAddress = properties.UnicastAddresses.Select(a => new UnicastAddress
                        {
                            IPAddresses = a.Address.ToString(),
                            Mask = a.Address.AddressFamily == AddressFamily.InterNetwork ? Convert.ToString(a.IPv4Mask) : "/" + a.PrefixLength,
                            PrefixOrigin = a.PrefixOrigin
                        }).ToList(),
                        ListIpAddress = properties.GatewayAddresses.Select(a => a.Address).ToList(),
                        ListDnsAddresses = properties.DnsAddresses,
                        IsDynamicDnsEnabled = properties.IsDynamicDnsEnabled,
                        ListDhcpServerAddresses = properties.DhcpServerAddresses
                    });
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// Proxy of the user's Internet Settings: the fixed proxy server (with its bypass list)
        /// and/or the automatic configuration script; "Direct connection" when neither is set.
        /// </summary>
        public static string GetProxy()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
                {
                    var parts = new List<string>();
                    if (key != null && Convert.ToInt32(key.GetValue("ProxyEnable", 0)) == 1)
                    {
                        parts.Add("ProxyServer: " + key.GetValue("ProxyServer"));
                        if (key.GetValue("ProxyOverride") != null)
                            parts.Add("ProxyOverride: " + key.GetValue("ProxyOverride"));
                    }
                    if (key?.GetValue("AutoConfigURL") != null)
                        parts.Add("AutoConfigURL: " + key.GetValue("AutoConfigURL"));
                    return parts.Count > 0 ? string.Join("; ", parts) : "Direct connection";
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// System clock against the first server of the NTPServers setting that answers an SNTP
        /// query; PRE_MAXDIFFREALCLOCKTIME is the allowed difference in minutes. When no server
        /// answers, NTPServerDateTime stays DateTime.MinValue and the difference 0.
        /// </summary>
        public static InfoRealTimeClock GetInfoRealTimeClock()
        {
            var info = new InfoRealTimeClock { Name = "Real Time Clock", SystemDateTime = DateTime.Now };
            try
            {
                info.PRE_MAXDIFFREALCLOCKTIME = Convert.ToDouble(Properties.Resources.ResourceManager.GetString(EnKeyResource.PRE_MAXDIFFREALCLOCKTIME.ToString()), CultureInfo.InvariantCulture);
                string servers = AppConfigManager.NTPServers ?? string.Empty;
                foreach (var server in servers.Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    try
                    {
                        info.NTPServerDateTime = _getNetworkTime(server);
                        info.SystemDateTime = DateTime.Now;
                        info.DifferenceInMinute = Math.Round(Math.Abs((info.NTPServerDateTime - info.SystemDateTime).TotalMinutes), 2);
                        break;
                    }
                    catch (Exception ex)
                    {
                        App.log.Error("NTP server " + server + " did not answer", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex);
            }
            return info;
        }

        /// <summary>
        /// SNTP client request (48-byte packet, version 3, mode 3) to an entry "host" or "host:port"
        /// (UDP port 123 when none is given); the transmit timestamp (bytes 40-47, seconds since
        /// 1900 and fraction, big-endian) as local time.
        /// </summary>
        private static DateTime _getNetworkTime(string server)
        {
            var packet = new byte[48];
            packet[0] = 0x1B;
            var hostPort = server.Split(':');
            var address = Dns.GetHostAddresses(hostPort[0]).First();
            using (var socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.ReceiveTimeout = 3000;
                socket.SendTimeout = 3000;
                socket.Connect(new IPEndPoint(address, hostPort.Length > 1 ? int.Parse(hostPort[1], CultureInfo.InvariantCulture) : 123));
                socket.Send(packet);
                if (socket.Receive(packet) < 48)
                    throw new InvalidOperationException("Short NTP answer from " + server);
            }
            ulong seconds = (ulong)packet[40] << 24 | (ulong)packet[41] << 16 | (ulong)packet[42] << 8 | packet[43];
            ulong fraction = (ulong)packet[44] << 24 | (ulong)packet[45] << 16 | (ulong)packet[46] << 8 | packet[47];
            ulong milliseconds = seconds * 1000 + fraction * 1000 / 0x100000000UL;
            return new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds).ToLocalTime();
        }
    }
}
