/*
 * Each test starts ExplorerDriver.exe under mono with a scenario and its arguments, collects the
 * "key=value" output lines into lists per key, and asserts on them. Run also fails the test when
 * the driver does not exit within a minute or exits with a nonzero code, and shows the driver's
 * error output. The submit tests pick a free loopback port and a temp records file so that the
 * driver hosts a SubscriptionService, then read the file back.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ComponentOwl.Tests.SamplesExplorer
{
    // MainForm scans the folder of the running exe, so each scenario runs in ExplorerDriver.exe, built next to the explorer;
    // CodeBase finds it from the test assembly, which the runner may shadow-copy elsewhere
    public class SamplesExplorerTests
    {
        /// <summary>
        /// Climbs three folders up from the test assembly's folder into the driver's net48 Debug
        /// output.
        /// </summary>
        private static readonly string DriverPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new System.Uri(typeof(SamplesExplorerTests).Assembly.CodeBase).LocalPath),
            "..", "..", "..", "ExplorerDriver", "bin", "Debug", "net48", "ExplorerDriver.exe"));

        private static Dictionary<string, List<string>> Run(params string[] args)
        {
            // Only the driver path is quoted; the scenario arguments are joined with single spaces
            // as they are.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + DriverPath + "\" " + string.Join(" ", args));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";

            Dictionary<string, List<string>> seen = new Dictionary<string, List<string>>();
            using (Process process = Process.Start(start))
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                {
                    // Lines are split at the first '=', so values may contain '='. Lines with no
                    // key before '=' are dropped, and a repeated key keeps every value in order,
                    // as the four "groups" lines do.
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        string key = line.Substring(0, equals);
                        if (!seen.ContainsKey(key))
                        {
                            seen[key] = new List<string>();
                        }

                        seen[key].Add(line.Substring(equals + 1));
                    }
                }

                string errors = process.StandardError.ReadToEnd();
                // Waits at most 60 seconds once standard output has closed.
                Assert.True(process.WaitForExit(60000));
                Assert.True(process.ExitCode == 0, errors);
            }

            return seen;
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read and released at once so the
            // driver's service can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            return port;
        }

        [Fact]
        public void StartListsTheComponentsAndShowsTheDefaultSample()
        {
            Dictionary<string, List<string>> seen = Run("start");

            // The components are sorted here, so the order of the combo box does not matter.
            Assert.Equal("Better Split Button,Better Thumbnail Browser", string.Join(",", new SortedSet<string>(seen["components"][0].Split(','))));
            Assert.Equal("Better Split Button", seen["selected"][0]);
            Assert.Equal("True", seen["enabled"][0]);
            Assert.Equal("Basic", seen["samples"][0]);
            Assert.Equal("Click the arrow to open the menu.", seen["status"][0]);
            Assert.Equal("BasicSampleControl", seen["main"][0]);
            Assert.Equal("BetterSplitButton", seen["grid"][0]);
            Assert.Equal(new[] { "", "Group", "", "Group" }, seen["groups"]);
        }

        [Fact]
        public void TheOptionsWindowShowsAgainAfterTheUserClosedIt()
        {
            Dictionary<string, List<string>> seen = Run("options");

            Assert.Equal("True", seen["optionsShown"][0]);
            Assert.Equal("True", seen["optionsClosed"][0]);
            Assert.Equal("True", seen["optionsShownAgain"][0]);
        }

        [Fact]
        public void SubmitWithAnInvalidAddressPostsNothing()
        {
            string records = Path.GetTempFileName();
            int port = FreePort();
            Dictionary<string, List<string>> seen = Run("submit", "http://127.0.0.1:" + port + "/subscriptions", records, port.ToString(), "ann.example.com");

            Assert.Contains("Please enter a valid email address.", seen["message"][0]);
            // The address had no '@' sign; GetTempFileName creates the records file empty, so
            // empty content means nothing was recorded.
            Assert.Equal("", File.ReadAllText(records));
        }

        [Fact]
        public void SubmitRecordsTheSubscriptionAtTheService()
        {
            string records = Path.GetTempFileName();
            int port = FreePort();
            Dictionary<string, List<string>> seen = Run("submit", "http://127.0.0.1:" + port + "/subscriptions", records, port.ToString(), "Ann@Example.com");

            Assert.Contains("You will receive a message from us shortly.", seen["message"][0]);
            // A record holds the address as typed, the word launcher and the component code BSB
            // from the driver's settings, separated by tabs.
            Assert.Equal("Ann@Example.com\tlauncher\tBSB", File.ReadAllText(records).Trim());
        }

        [Fact]
        public void SubmitReportsFailureWhenNoServiceListens()
        {
            // Only two arguments are passed, so no service is started and nothing listens on the
            // chosen port.
            Dictionary<string, List<string>> seen = Run("submit", "http://127.0.0.1:" + FreePort() + "/subscriptions");

            Assert.Contains("Unable to submit.", seen["message"][0]);
        }
    }
}
