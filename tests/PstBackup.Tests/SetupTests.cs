/*
 * Tests the setup program. One test installs the add-in and then uninstalls it through
 * frmSetup.PerformeDeployment and checks the files and registry entries it leaves or removes. The
 * other test calls Program's non-public GetArguments and IsOutlook2013Installed through
 * reflection. It checks how command-line arguments are read and which Office registry values count
 * as an installed Outlook.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Setup_Pst_Backup_2013;
using Xunit;

namespace PstBackup.Tests
{
    public class SetupTests : TestBase
    {
        private const string AddinKey = @"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\Pst Backup 2013";

        [Fact]
        public void InstallWritesTheFilesAndRegistersTheAddInAndUninstallRemovesThem()
        {
            string installFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pst Backup 2013");

            new frmSetup(frmSetup.Actions.Install, true).PerformeDeployment();

            // The installed executable must match the agent assembly the tests loaded byte for
            // byte.
            Assert.Equal(File.ReadAllBytes(typeof(Pst_Backup_Agent.FrmBackup).Assembly.Location), File.ReadAllBytes(Path.Combine(installFolder, "Pst Backup Agent.exe")));
            Assert.True(File.Exists(Path.Combine(installFolder, "fr", "Pst Backup 2013.resources.dll")));
            Assert.Equal(3, Registry.GetValue(AddinKey, "LoadBehavior", null));
            // The manifest value is the file URI of the .vsto file with "|vstolocal" appended.
            Assert.Equal(new Uri(Path.Combine(installFolder, "Pst Backup 2013.vsto")).AbsoluteUri + "|vstolocal", Registry.GetValue(AddinKey, "Manifest", null));

            new frmSetup(frmSetup.Actions.Uninstall, true).PerformeDeployment();

            Assert.False(Directory.Exists(installFolder));
            // OpenSubKey returns null once the key is gone.
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\Pst Backup 2013"));
        }

        [Fact]
        public void TheArgumentsAndTheOutlookCheckDecideWhatRuns()
        {
            Type program = typeof(frmSetup).Assembly.GetType("Setup_Pst_Backup_2013.Program");
            // Reads the non-public DeploymentAction and IsSilent properties of the parsed result
            // and joins them with a space, for example "Uninstall True".
            Func<string[], string> parse = args =>
            {
                object arguments = Call(program, "GetArguments", new object[] { args });
                return arguments.GetType().GetProperty("DeploymentAction", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(arguments)
                    + " " + arguments.GetType().GetProperty("IsSilent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(arguments);
            };
            // With no arguments the action is Install and the run is not silent.
            Assert.Equal("Install False", parse(new string[0]));
            Assert.Equal("Uninstall True", parse(new[] { "/ACTION=Uninstall", "/S" }));
            // The test expects "install" to override the earlier "-action=uninstall" and "silent"
            // to set silent mode.
            Assert.Equal("Install True", parse(new[] { "-action=uninstall", "install", "silent" }));

            // Removing both the native and the Wow6432Node Office keys makes the first check start
            // from false.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office\15.0", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node", false);
            Assert.False((bool)Call(program, "IsOutlook2013Installed", true));
            // A Path value under Wow6432Node alone is enough to make the check true.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\Office\15.0\Outlook\InstallRoot", "Path", @"C:\Office15\");
            Assert.True((bool)Call(program, "IsOutlook2013Installed", true));
            // An empty Path under the native key turns the result back to false, even though the
            // Wow6432Node value is still set.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\15.0\Outlook\InstallRoot", "Path", "");
            Assert.False((bool)Call(program, "IsOutlook2013Installed", true));
        }
    }
}
