// Stand-in for the NTP servers of the app's NTPServers setting: answers SNTP client requests over UDP
// on the loopback addresses, on the port number of the HTTP side, with the current UTC time.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GalrolixWebApi
{
    /// <summary>
    /// The SNTP server: each request of 48 bytes or more gets a 48-byte reply in server mode whose
    /// receive and transmit timestamps (seconds since 1900 and fraction, big-endian) are the UTC time.
    /// </summary>
    internal sealed class SntpServer : IDisposable
    {
        private static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly List<UdpClient> _clients = new List<UdpClient>();
        private readonly int _port;

        internal SntpServer(int port)
        {
            _port = port;
        }

        internal void Start()
        {
            _clients.Add(new UdpClient(new IPEndPoint(IPAddress.Loopback, _port)));
            if (Socket.OSSupportsIPv6)
            {
                _clients.Add(new UdpClient(new IPEndPoint(IPAddress.IPv6Loopback, _port)));
            }
            foreach (var client in _clients)
            {
                new Thread(() => Listen(client)) { IsBackground = true }.Start();
            }
        }

        public void Dispose()
        {
            _clients.ForEach(a => a.Close());
        }

        private static void Listen(UdpClient client)
        {
            while (true)
            {
                try
                {
                    IPEndPoint remote = null;
                    var request = client.Receive(ref remote);
                    if (request.Length >= 48)
                    {
                        client.Send(Reply(request), 48, remote);
                    }
                }
                catch (SocketException ex) when (ex.SocketErrorCode == SocketError.ConnectionReset)
                {
                    // A client that went away before its reply: Windows reports it on the next receive.
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private static byte[] Reply(byte[] request)
        {
            var reply = new byte[48];
            reply[0] = (byte)((request[0] & 0x38) | 4); // no leap warning, the client's version, mode 4 (server)
            reply[1] = 1;                                  // stratum 1: its own clock
            Array.Copy(request, 40, reply, 24, 8);         // originate: the client's transmit timestamp
            var ticks = (DateTime.UtcNow - Epoch1900).Ticks;
            BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(32), (uint)(ticks / TimeSpan.TicksPerSecond));
            BinaryPrimitives.WriteUInt32BigEndian(reply.AsSpan(36), (uint)((ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond));
            Array.Copy(reply, 32, reply, 40, 8);           // transmit: the same time
            return reply;
        }
    }
}
