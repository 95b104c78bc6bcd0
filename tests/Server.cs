/*
 * Two local HTTP servers for the sync tests, each on its own loopback port from FreeAddress.
 * Server runs NoteServer.Server with three accounts, each given as "email:password".
 * ScriptedServer answers each method and path with a reply the test supplies. Both stop when
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace MetroNote.Tests
{
    /// <summary>The note server replacement on a free loopback port, with three accounts.</summary>
    public sealed class Server : IDisposable
    {
        public const string Email = "me@example.com";
        public const string Password = "secret";
        public const string OtherEmail = "you@example.com";
        public const string PlusEmail = "me+notes@example.com";
        public const string AmpersandPassword = "p&ss=1+2";
        public readonly string Address = FreeAddress();
        private readonly NoteServer.Server server;

        /// <summary>
        /// pageLength is passed on to NoteServer.Server. SyncTests sets it to 1 so that the index
        /// spreads over several pages.
        /// </summary>
        public Server(int pageLength = 100)
        {
            server = new NoteServer.Server(Address, pageLength, new[] { Email + ":" + Password, OtherEmail + ":" + Password, PlusEmail + ":" + AmpersandPassword });
            server.Start();
        }

        internal static string FreeAddress()
        {
            // Port 0 lets the system pick a free loopback port. The probe is stopped at once and
            // only the number is kept, inside an address ending in a slash, which HttpListener
            // prefixes need.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Logs Email in, as another client of the service, and returns the query that its calls carry.</summary>
        public string Auth(HttpClient http)
        {
            // The login body is the base64 of a form holding Email and Password, and the reply
            // body is the token, read by blocking on Result.
            string token = http.PostAsync("api/login", new StringContent(Convert.ToBase64String(Encoding.UTF8.GetBytes(
                "email=" + Email + "&password=" + Password)))).Result.Content.ReadAsStringAsync().Result;
            // For a token T the result is ?auth=T&email= followed by Email, ready to append to an
            // api2 path.
            return "?auth=" + token + "&email=" + Email;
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

    /// <summary>A server on a free loopback port that gives each "METHOD /path" the reply the test sets, and 404 to the rest.</summary>
    public sealed class ScriptedServer : IDisposable
    {
        public readonly string Address = Server.FreeAddress();
        private readonly HttpListener listener = new HttpListener();

        public ScriptedServer(Dictionary<string, (int Status, string Body)> replies)
        {
            listener.Prefixes.Add(Address);
            listener.Start();
            // Requests are served one at a time on a pool thread until Dispose closes the
            // listener.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        // Once the listener is closed, GetContext throws and the return ends the
                        // loop.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    (int Status, string Body) reply;
                    // AbsolutePath leaves out the query string, so a call carrying auth parameters
                    // still matches a key such as "POST /api2/data".
                    if (!replies.TryGetValue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath, out reply))
                        reply = (404, "");
                    byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
                    context.Response.StatusCode = reply.Status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
