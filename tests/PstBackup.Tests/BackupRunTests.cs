using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Pst_Backup_Agent;
using Xunit;

namespace PstBackup.Tests
{
    public class BackupRunTests : TestBase
    {
        private static void RunSave()
        {
            // This runs the agent's entry point with the -save argument, the same path as a
            // command-line start.
            Call(typeof(FrmBackup).Assembly.GetType("Pst_Backup_Agent.Program"), "Main", new object[] { new[] { "-save" } });
        }

        [Fact]
        public void SaveCopiesTheDueFilesAndStampsTheRegistry()
        {
            // The size is 3,145,733 bytes, not a whole number of mebibytes, so a copy that drops a
            // trailing partial block fails the comparison.
            string due = NewFile("mail.pst", 3 * 1024 * 1024 + 5);
            string notDue = NewFile("recent.pst", 10);
            string noDestination = NewFile("nodest.pst", 10);
            // "%WindowsLogin%" must be replaced, so the copy is expected under
            // dest\<Environment.UserName>.
            string dueKey = AddPstFile("due", due, Path.Combine(Folder, "dest", "%WindowsLogin%"));
            // A backup made one day ago is expected not to be due.
            AddPstFile("notdue", notDue, Path.Combine(Folder, "dest"), DateTime.Now.AddDays(-1).ToString());
            // A file with an empty destination must be skipped without stopping the others.
            AddPstFile("nodest", noDestination, "");

            RunSave();

            string copy = Path.Combine(Folder, "dest", Environment.UserName, "mail.pst");
            Assert.Equal(File.ReadAllBytes(due), File.ReadAllBytes(copy));
            // Only the copy may remain in that folder, with no temporary or leftover file.
            Assert.Equal(new[] { copy }, Directory.GetFiles(Path.GetDirectoryName(copy)));
            Assert.False(File.Exists(Path.Combine(Folder, "dest", "recent.pst")));
            DateTime stamp = Convert.ToDateTime(Registry.GetValue(dueKey, "LastSuccessfulBackup", null));
            // The stamp is written by the run, and one minute allows for a slow copy.
            Assert.True((DateTime.Now - stamp).TotalMinutes < 1);
        }

        [Fact]
        public void CompressWritesAGzipOfTheFile()
        {
            string source = NewFile("mail.pst", 2 * 1024 * 1024);
            AddPstFile("a", source, Path.Combine(Folder, "dest"));
            Registry.SetValue(SettingsKey, "FilesAndFoldersCompressFiles", "True");

            RunSave();

            // The compressed copy keeps the original name with ".gz" appended.
            using (GZipStream gzip = new GZipStream(File.OpenRead(Path.Combine(Folder, "dest", "mail.pst.gz")), CompressionMode.Decompress))
            using (MemoryStream content = new MemoryStream())
            {
                gzip.CopyTo(content);
                Assert.Equal(File.ReadAllBytes(source), content.ToArray());
            }
        }

        [Theory]
        [InlineData("Every", "Days", -8, true)]
        [InlineData("Every", "Days", -6, false)]
        [InlineData("Every", "Weeks", -15, true)]
        [InlineData("Every", "Weeks", -12, false)]
        [InlineData("Every", "Months", -63, true)]
        [InlineData("Every", "Months", -20, false)]
        [InlineData("Weekly", "", -14, true)]
        [InlineData("Weekly", "", 0, false)]
        [InlineData("Monthly", "", -62, true)]
        [InlineData("Monthly", "", 0, false)]
        public void TheScheduleDecidesWhichFilesAreDue(string policy, string unit, int lastBackupDaysAgo, bool due)
        {
            Registry.SetValue(SettingsKey, "SchedulePolicy", policy);
            // The interval is 7 for Days and 2 otherwise, so the limits are 7 days, 2 weeks (14
            // days) and 2 months. That makes 8 days, 15 days and 63 days due, while 6, 12 and 20
            // days are not.
            Registry.SetValue(SettingsKey, "ScheduleEveryInterval", unit == "Days" ? 7 : 2);
            Registry.SetValue(SettingsKey, "ScheduleEveryUnit", unit);
            Registry.SetValue(SettingsKey, "ScheduleWeeklyDay", 0);
            Registry.SetValue(SettingsKey, "ScheduleMonthlyDay", 1);

            using (FrmPstBackupAgent form = new FrmPstBackupAgent())
            {
                // This checks the decision directly with a last-backup time, without copying
                // anything.
                Assert.Equal(due, (bool)Call(form, "PstNeedtoBeSaved", DateTime.Now.AddDays(lastBackupDaysAgo)));
            }
        }

        [Fact]
        public void AFailedFileKeepsItsRowAndTheNextFileTicksItsOwn()
        {
            string good = NewFile("good.pst", 1024);
            List<Utilities.RegistryEntry> files = new List<Utilities.RegistryEntry>();
            // The missing source comes first, so the test shows that its failure does not stop the
            // later file.
            foreach (string source in new[] { Path.Combine(Folder, "missing.pst"), good })
            {
                Utilities.RegistryEntry entry = new Utilities.RegistryEntry(source);
                entry.DestinationPath = Path.Combine(Folder, "dest");
                files.Add(entry);
            }

            using (FrmBackup form = new FrmBackup())
            {
                form.Backup(files, new List<Utilities.RegistryEntry>(), new ApplicationSettings(ApplicationSettings.SourceSettings.Local));
                form.ShowDialog();
                // The copy runs on its own thread, so it is joined before the rows are read.
                Get<Thread>(form, "copyThread").Join();
                CheckedListBox rows = Get<CheckedListBox>(form, "chkLstFilesToBackup");
                Assert.False(rows.GetItemChecked(0));
                Assert.True(rows.GetItemChecked(1));
                Assert.StartsWith(good + " : ", rows.Items[1].ToString());
                // The failed row still shows the default DateTime, since its backup never
                // succeeded.
                Assert.EndsWith(new DateTime().ToShortDateString(), rows.Items[0].ToString());
            }
            Assert.True(File.Exists(Path.Combine(Folder, "dest", "good.pst")));
        }

        [Fact]
        public void CancelDuringACopyLeavesNoTemporaryFile()
        {
            string source = Path.Combine(Folder, "big.pst");
            using (FileStream big = File.Create(source))
            {
                // SetLength gives 64 MiB without writing data, which is large enough that the copy
                // is still running when Cancel is clicked.
                big.SetLength(64L * 1024 * 1024);
            }
            string destination = Path.Combine(Folder, "dest");
            Utilities.RegistryEntry entry = new Utilities.RegistryEntry(source);
            entry.DestinationPath = destination;

            // Cancel is clicked once the partial .tmp file is in the destination folder.
            bool clickedOnTmpFile = false;
            using (FrmBackup form = new FrmBackup())
            {
                // A forms timer ticks on the UI thread, so PerformClick there acts like a user
                // click. It polls every 10 ms.
                System.Windows.Forms.Timer wait = new System.Windows.Forms.Timer { Interval = 10 };
                // After 20 seconds it clicks anyway so the dialog cannot hang, and the
                // clickedOnTmpFile assertion then fails.
                DateTime deadline = DateTime.Now.AddSeconds(20);
                wait.Tick += (sender, e) =>
                {
                    clickedOnTmpFile = Directory.Exists(destination) && Directory.GetFiles(destination, "*.tmp").Length > 0;
                    if (clickedOnTmpFile || DateTime.Now > deadline)
                    {
                        wait.Stop();
                        Get<Button>(form, "btnCancel").PerformClick();
                    }
                };
                // Polling starts only once the dialog is shown, because ShowDialog blocks until it
                // closes.
                form.Shown += (sender, e) => wait.Start();
                form.Backup(new List<Utilities.RegistryEntry> { entry }, new List<Utilities.RegistryEntry>(), new ApplicationSettings(ApplicationSettings.SourceSettings.Local));
                form.ShowDialog();
                Get<Thread>(form, "copyThread").Join();
                wait.Dispose();
            }
            Assert.True(clickedOnTmpFile);
            // Cancel must remove the partial .tmp file and leave no finished file.
            Assert.Empty(Directory.GetFiles(destination));
        }

        [Fact]
        public void TheWanPolicyComparesSubnets()
        {
            Assert.Equal(IPAddress.Parse("255.255.240.0"), Utilities.GetSubnetMaskFromCIDRSubnet("10.1.0.0/20"));
            Assert.Equal(IPAddress.Parse("255.255.255.255"), Utilities.GetSubnetMaskFromCIDRSubnet("10.1.0.0/32"));
            // An address with only three octets must give null.
            Assert.Null(Utilities.GetIPAddressFromCIDRSubnet("10.1.0/20"));
            Assert.True(Utilities.IsInSameSubnet(IPAddress.Parse("10.1.15.7"), "10.1.0.0/20"));
            Assert.False(Utilities.IsInSameSubnet(IPAddress.Parse("10.1.16.7"), "10.1.0.0/20"));
            Assert.Equal("192.168.4.2", Utilities.GetHostName(@"\\192.168.4.2\backups\pst"));
            Assert.Equal("files.example.org", Utilities.GetHostName(@"\\files.example.org\backups"));
            // A path with no server part maps to "LocalHost".
            Assert.Equal("LocalHost", Utilities.GetHostName(@"D:\backups"));
            Assert.False(Utilities.IsWanLink(@"\\127.0.0.1\backups", ""));
        }

        [Fact]
        public void TheEventLogGetsOnlyMessagesAtOrAboveTheSeverity()
        {
            string eventLog = Path.Combine(Folder, "eventlog");
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // Mono's local event log stores each entry as a file under this folder, so entries can
            // be counted. The previous value is restored afterwards.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + eventLog);
            try
            {
                Utilities logger = new Utilities();
                logger.LogSeverity = "Warning";
                // This is logged before activation, so it must not appear even as an error.
                logger.LogEvent(1, "not activated", 3);
                logger.IsLogActivated = true;
                // Severity 1 is below Warning and is dropped, while 2 and 3 pass, which leaves two
                // entries.
                logger.LogEvent(2, "information", 1);
                logger.LogEvent(3, "warning", 2, EventLogEntryType.Warning);
                logger.LogEvent(4, "error", 3, EventLogEntryType.Error);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
            }
            string[] entries = Directory.GetFiles(Path.Combine(eventLog, "Application")).Select(File.ReadAllText).ToArray();
            Assert.Equal(2, entries.Length);
            Assert.Contains(entries, entry => entry.Contains("warning"));
            Assert.Contains(entries, entry => entry.Contains("error"));
        }

        [Fact]
        public void TheShutdownDialogRunsTheCommandAtItsEndAndNotWhenCancelled()
        {
            string record = Path.Combine(Folder, "shutdown.log");
            // The record file named by SHUTDOWN_LOG shows whether the command ran and with which
            // arguments.
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", record);
            System.Reflection.FieldInfo secondsLeft = typeof(FrmShutdownComputer).GetField("secondsLeft", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            using (FrmShutdownComputer cancelled = new FrmShutdownComputer(new Utilities()))
            {
                // This is set after the constructor has started the timer, but before ShowDialog
                // lets any tick run.
                secondsLeft.SetValue(cancelled, 2);
                cancelled.Shown += (sender, e) => Get<Button>(cancelled, "btnCancel").PerformClick();
                Assert.Equal(DialogResult.Cancel, cancelled.ShowDialog());
            }
            // The test waits past the two seconds the cancelled countdown would have taken, so a
            // late shutdown would still leave a record.
            Thread.Sleep(2500);
            Assert.False(File.Exists(record));

            using (FrmShutdownComputer counted = new FrmShutdownComputer(new Utilities()))
            {
                // With one second left, the first tick runs the command and the dialog closes with
                // OK.
                secondsLeft.SetValue(counted, 1);
                Assert.Equal(DialogResult.OK, counted.ShowDialog());
            }
            // The process starts asynchronously, so the test polls for up to 5 seconds (50 × 100
            // ms).
            for (int i = 0; i < 50 && !File.Exists(record); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("/s /t 0", File.ReadAllText(record).Trim());
        }
    }
}
