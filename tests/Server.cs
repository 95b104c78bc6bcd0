using System;
using System.Net;
using System.Net.Sockets;

namespace MetroNote.Tests
{
    /// <summary>The note server replacement on a free loopback port, with one account.</summary>
    public sealed class Server : IDisposable
    {
        public const string Email = "me@example.com";
        public const string Password = "secret";
        public const string OtherEmail = "you@example.com";
        public readonly string Address;
        private readonly NoteServer.Server server;

        public Server(int pageLength = 100)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + port + "/";
            server = new NoteServer.Server(Address, pageLength, new[] { Email + ":" + Password, OtherEmail + ":" + Password });
            server.Start();
        }

        public System.IO.TextWriter Log
        {
            set { server.Log = value; }
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }
}
