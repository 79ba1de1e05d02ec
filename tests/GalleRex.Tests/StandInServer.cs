/*
 * Copies the seed webapi-data.xml from the test output folder into a fresh temporary directory,
 * applies the caller's edits, saves it there, and only then starts the server on that copy. Each
 * instance therefore has its own data and upload/download folders. Dispose stops the server first
 * and then deletes the directory and everything in it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using GalrolixWebApi;

namespace GalleRex.Tests
{
    /// <summary>
    /// Starts the Web API stand-in on a free 127.0.0.1 port with its own temporary data.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public StandInServer(Action<XDocument> editData = null)
        {
            WorkDir = Directory.CreateTempSubdirectory("galrolix-webapi-").FullName;
            var data = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "webapi-data.xml"));
            // Edits must happen before the save, because the server reads only the saved copy.
            editData?.Invoke(data);
            var dataFile = Path.Combine(WorkDir, "webapi-data.xml");
            data.Save(dataFile);
            // Binding to port 0 lets the OS pick a free port. The probe is stopped before the
            // server binds that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new GalrolixWebApiServer(Port, dataFile, WorkDir);
            Server.Start();
        }

        public int Port { get; }
        public string WorkDir { get; }
        public GalrolixWebApiServer Server { get; }
        public string Url(string path) => "http://127.0.0.1:" + Port + "/" + path;

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(WorkDir, true);
        }
    }
}
