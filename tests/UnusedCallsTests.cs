/*
 * Runs the app in this process against a local note server, with data in a fresh temp folder and
 * the network address taken from environment variables. It checks the JSON round trip, then the
 * index and note refresh, then the old-style login. Every network check reads the server's request
 * log. The finally block puts back the context and variables and deletes the folder, even when an
 * assertion fails.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Xunit;

namespace MetroNote.Tests
{
    /// <summary>The calls that nothing in the app uses yet, run in this process against the note server.</summary>
    public class UnusedCallsTests
    {
        [Fact]
        public void NetworkOldWayLoginAndJsonRoundTripRunAsWritten()
        {
            // A new GUID folder per run, so no earlier notes or settings carry over.
            string home = Path.Combine(Path.GetTempPath(), "metronote-tests", Guid.NewGuid().ToString());
            SynchronizationContext previous = SynchronizationContext.Current;
            var log = new StringWriter();
            using (var server = new Server())
            {
                // The Synchronized wrapper makes writes to the shared log thread-safe, while the
                // assertions read the StringWriter underneath.
                server.Log = TextWriter.Synchronized(log);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                Environment.SetEnvironmentVariable("PHONE_NETWORK", server.Address);
                try
                {
                    Dispatcher.Start();
                    new App();
                    PhoneApplicationService.Current.RaiseLaunching();
                    Note note = App.ViewModel.Notes[0];

                    App.ViewModel.TestJsonSerialization(note);
                    Assert.DoesNotContain("Error", App.Status.Message);

                    var network = new Network();
                    network.refreshIndex();
                    // Waits up to ten seconds for queued UI work, so the request has been logged
                    // before it is asserted.
                    Dispatcher.UI.WaitForOperations(TimeSpan.FromSeconds(10));
                    network.refreshNote(note.Key);
                    Dispatcher.UI.WaitForOperations(TimeSpan.FromSeconds(10));
                    // Both refreshes run before any login, so the server is expected to answer
                    // 401.
                    Assert.Contains("GET /api2/index?length=10&auth=YOUR_AUTH_TOKEN&email=user@mail.example 401", log.ToString());
                    Assert.Contains("GET /api2/data/" + note.Key + "?auth=YOUR_AUTH_TOKEN&email=user@mail.example 401", log.ToString());

                    App.Credentials.startLoginOldWay(Server.Email, Server.Password);
                    // Polls for up to 100 × 100 ms, about ten seconds, while the token is still
                    // empty, because the login finishes asynchronously.
                    for (int i = 0; i < 100 && App.Credentials.token == ""; i++)
                        Thread.Sleep(100);
                    Assert.Equal(Server.Email, App.Credentials.Username);
                    // The token must also be stored in the isolated settings, not only held in
                    // memory.
                    Assert.Equal(App.Credentials.token, IsolatedStorageSettings.ApplicationSettings[CredentialsViewModel.SETTING_TOKEN]);
                    Assert.Contains("POST /api/login 200", log.ToString());
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(previous);
                    Environment.SetEnvironmentVariable("PHONE_NETWORK", null);
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                    if (Directory.Exists(home))
                        Directory.Delete(home, true);
                }
            }
        }
    }
}
