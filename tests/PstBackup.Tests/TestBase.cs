/*
 * Gives every test class a clean start. xUnit builds a new instance for each test, so the
 * constructor runs before every test. It removes the settings and policy keys and the staged
 * messages, resets a static flag of FrmBackup and creates a temporary folder that Dispose deletes.
 * Test parallelization is switched off for the assembly because all tests share these registry
 * keys and folders. The helpers record PST files, write files with repeatable content, and read
 * fields or call methods by name through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PstBackup.Tests
{
    /// <summary>
    /// Each test starts with no settings, no PST files, no staged messages and its own folder.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected const string SettingsKey = @"HKEY_CURRENT_USER\Software\PST Backup 2013";
        protected const string PolicyKey = @"HKEY_CURRENT_USER\Software\Policies\PST Backup 2013";
        /// <summary>
        /// A new GUID for each instance gives each test its own folder.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "pstbackup-test-" + Guid.NewGuid().ToString("N"));

        protected TestBase()
        {
            // Windows that an earlier run left undisposed are finalized now, not during this test's run.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Passing false means no exception is thrown when the key is already missing.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\PST Backup 2013", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Policies\PST Backup 2013", false);
            Directory.CreateDirectory(Folder);
            string staging = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pst Backup 2013", "Messages");
            if (Directory.Exists(staging))
            {
                Directory.Delete(staging, true);
            }
            // cancelRequired is static, so a cancel set during one test would otherwise carry into
            // the next.
            typeof(Pst_Backup_Agent.FrmBackup).GetField("cancelRequired", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Records a PST file as the Outlook add-in does.
        /// </summary>
        protected static string AddPstFile(string name, string source, string destination, string lastBackup = null)
        {
            // Each file gets its own subkey under PST Files; the full key path is returned so
            // tests can read back what the window saved.
            string key = SettingsKey + @"\PST Files\" + name;
            Registry.SetValue(key, "SourcePath", source);
            Registry.SetValue(key, "DestinationPath", destination);
            Registry.SetValue(key, "ToBackup", "True");
            // LastSuccessfulBackup is left absent unless a value is given.
            if (lastBackup != null)
            {
                Registry.SetValue(key, "LastSuccessfulBackup", lastBackup);
            }
            return key;
        }

        protected string NewFile(string name, int size)
        {
            string path = Path.Combine(Folder, name);
            byte[] data = new byte[size];
            // Seeding with the size gives the same bytes for the same size on every run.
            new Random(size).NextBytes(data);
            File.WriteAllBytes(path, data);
            return path;
        }

        protected static T Get<T>(object target, string name)
        {
            // Passing a Type reads a static field; any other object reads an instance field,
            // public or not, e.g. the form's copyThread.
            Type type = target as Type ?? target.GetType();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
            // If no field has that name, GetField returns null and the call fails with a
            // NullReferenceException.
            return (T)type.GetField(name, flags).GetValue(target is Type ? null : target);
        }

        protected static object Call(object target, string name, params object[] args)
        {
            // Looks the method up the same way Get looks up fields; a lone string[] argument must
            // be wrapped, as SetupTests does, or covariance would spread it over the parameters.
            Type type = target as Type ?? target.GetType();
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
            return type.GetMethod(name, flags).Invoke(target is Type ? null : target, args);
        }
    }
}
