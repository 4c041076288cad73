/*
 * Tests the reporting of backup runs. Each run sends its report to the server named by the
 * ReportingServer value, which is a free loopback port here. A report that cannot be sent waits in
 * a staging folder under local application data. The first test checks that a report left there
 * while no server listened is sent, together with a new one, once a server runs. The second test
 * checks how that folder is cut down when it grows too large.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;
using Pst_Backup_Agent;
using ReportingServerStandIn;
using Xunit;

namespace PstBackup.Tests
{
    public class ReportingTests : TestBase
    {
        /// <summary>
        /// Same path that TestBase deletes before each test, so every count of staged files starts
        /// at zero.
        /// </summary>
        private static readonly string Staging = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pst Backup 2013", "Messages");

        /// <summary>
        /// Binds to port 0 so the system picks an unused port, reads that number back, then
        /// releases the port for the test to use.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 200 times with 100 ms pauses, about 20 seconds in all.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            // The final check makes a timeout fail the test instead of letting it go on quietly.
            Assert.True(condition());
        }

        private static string[] Files(string folder)
        {
            // The staging and received folders may not exist yet, and an empty array counts as
            // zero files there.
            return Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
        }

        /// <summary>
        /// A run with no file due still reports the files it left alone.
        /// </summary>
        private static void RunReporting(string source)
        {
            using (FrmBackup form = new FrmBackup())
            {
                // The first list is empty and the second holds only the given source, read with
                // local settings.
                form.Backup(new List<Utilities.RegistryEntry>(), new List<Utilities.RegistryEntry> { new Utilities.RegistryEntry(source) }, new ApplicationSettings(ApplicationSettings.SourceSettings.Local));
                // The copy thread is read by reflection and joined, so the run has finished before
                // the form is disposed and before any assertion.
                Get<Thread>(form, "copyThread").Join();
            }
        }

        [Fact]
        public void TheReportsReachTheServerWithThoseLeftWhileItWasDown()
        {
            int port = FreePort();
            string received = Path.Combine(Folder, "received");
            Registry.SetValue(SettingsKey, "ReportingServer", "127.0.0.1:" + port);
            string first = NewFile("first.pst", 1234);

            RunReporting(first);
            // Nothing listens on the port yet, so the report has to stay staged.
            WaitFor(() => Files(Staging).Length == 1);
            // The pause followed by a second count shows the staged report is neither dropped nor
            // sent while no server runs.
            Thread.Sleep(2000);
            Assert.Single(Files(Staging));

            // A background thread does not keep the test process alive; the server is given the
            // port and the folder it writes reports into.
            Thread server = new Thread(() => ReportingServer.Main(new[] { port.ToString(), received }));
            server.IsBackground = true;
            server.Start();
            // Gives the server time to start listening before the second run reports.
            Thread.Sleep(500);
            // second.pst is never created on disk, yet the test still expects a Success report for
            // it.
            RunReporting(Path.Combine(Folder, "second.pst"));

            // Two received files and an empty staging folder mean the report left earlier was sent
            // along with the new one.
            WaitFor(() => Files(received).Length == 2 && Files(Staging).Length == 0);
            string[] reports = Files(received).Select(File.ReadAllText).ToArray();
            // The first report is found by its path and by the 1234 bytes that NewFile wrote.
            Assert.Contains(reports, report => report.Contains("<LocalPath>" + first + "</LocalPath>") && report.Contains("<Size>1234</Size>"));
            Assert.Contains(reports, report => report.Contains("<LocalPath>" + Path.Combine(Folder, "second.pst") + "</LocalPath>") && report.Contains("<Result>Success</Result>"));
        }

        [Fact]
        public void TheStagingFolderIsHalvedPastTenMegabytesOldestFirst()
        {
            // Nothing listens on this port, so the new report stays staged next to the old files.
            Registry.SetValue(SettingsKey, "ReportingServer", "127.0.0.1:" + FreePort());
            Directory.CreateDirectory(Staging);
            for (int i = 0; i < 4; i++)
            {
                // Four 3 MiB files make 12 MiB, which is past ten megabytes; the pause spaces
                // their write times so old0 is the oldest and old3 the newest.
                File.WriteAllText(Path.Combine(Staging, "old" + i + ".xml"), new string('x', 3 * 1024 * 1024));
                Thread.Sleep(50);
            }

            RunReporting(Path.Combine(Folder, "mail.pst"));

            // Halving the four old files keeps old2 and old3, and the report from this run makes
            // three.
            WaitFor(() => Files(Staging).Length == 3);
            string[] left = Files(Staging).Select(Path.GetFileName).ToArray();
            Assert.Contains("old2.xml", left);
            Assert.Contains("old3.xml", left);
            Assert.DoesNotContain("old0.xml", left);
        }
    }
}
