using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MetroNote.Tests
{
    /// <summary>Runs the device (stubs/Phone) on a phone of its own, with typed commands, as a person would.</summary>
    public sealed class Device : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "metronote-tests", Guid.NewGuid().ToString());

        /// <summary>The note server's address, for the device's network setting; null leaves it unset.</summary>
        public string Network;

        /// <summary>Starts the app, gives it the commands and returns everything the device printed.</summary>
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Phone.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
            };
            start.Environment["XDG_DATA_HOME"] = home;
            start.Environment["PHONE_NETWORK"] = Network ?? "";
            using (Process phone = Process.Start(start))
            {
                phone.StandardInput.Write(string.Join("\n", commands) + "\n");
                phone.StandardInput.Close();
                phone.ErrorDataReceived += (s, e) => { };
                phone.BeginErrorReadLine();
                string output = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                Assert.DoesNotContain("the app stopped", output);
                return output;
            }
        }

        /// <summary>The last screen the device printed.</summary>
        public static string Screen(string output)
        {
            int at = output.LastIndexOf("\n== ");
            return at < 0 ? output : output.Substring(at + 1);
        }

        /// <summary>The settings file that the app keeps in its isolated storage.</summary>
        public string SettingsFile
        {
            get { return Directory.GetFiles(home, "ApplicationSettings.json", SearchOption.AllDirectories).Single(); }
        }

        public void Dispose()
        {
            if (Directory.Exists(home))
                Directory.Delete(home, true);
        }
    }
}
