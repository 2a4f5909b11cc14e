/*
 * Runs the test server on a loopback port, found by binding a listener to port 0 and reading back
 * the port it got, with its data loaded from data.xml beside the test assembly. xunit makes one
 * per test class, and Dispose stops the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Link.EFAM.Core;
using Link.EFAM.Stubs.Server;

namespace Link.EFAM.Tests
{
    /// <summary>
    /// The web service stand-in with the data file beside it, on a free loopback port.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Public so tests can read what the server stored.
        /// </summary>
        public readonly ServerData Data = ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
        public readonly Uri Url;
        private readonly EFAMServer m_server;

        public ServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = new Uri("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/efam/");
            probe.Stop();
            m_server = new EFAMServer(Url.AbsoluteUri, Data);
            m_server.Start();
        }

        public Credential Credential(string userId)
        {
            return new Credential { ServerUrl = Url, UserId = userId };
        }

        public virtual void Dispose()
        {
            m_server.Stop();
        }
    }
}
