using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Setup_Pst_Backup_2013
{
    /// <summary>
    /// Installs or uninstalls Pst Backup 2013 for the current user: the embedded files go to
    /// LocalApplicationData\Pst Backup 2013 and the add-in is registered with Outlook. Not silent,
    /// the window lists each step and a message box tells the outcome.
    /// </summary>
    public partial class frmSetup : Form
    {
        internal enum Actions
        {
            Install,
            Uninstall
        }

        /// <summary>
        /// The key is under HKEY_CURRENT_USER, so the add-in is registered for this user only.
        /// Uninstall deletes the whole key.
        /// </summary>
        private const string AddinRegistryKey = @"Software\Microsoft\Office\Outlook\Addins\Pst Backup 2013";

        private Actions _action;
        private Boolean _silent;

        internal frmSetup(Actions action, Boolean silent)
        {
            InitializeComponent();
            _action = action;
            _silent = silent;
        }

        private static String InstallFolder
        {
            // Install and Uninstall both build every path from this folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pst Backup 2013"); }
        }

        /// <summary>
        /// Each embedded resource and the file it becomes, relative to the install folder.
        /// </summary>
        private static Dictionary<String, byte[]> GetFiles()
        {
            // Keys must be unique, because Add throws on a duplicate and that ends the deployment
            // before any file is written.
            Dictionary<String, byte[]> files = new Dictionary<String, byte[]>();
            files.Add("Pst Backup Agent.exe", Properties.Resources.Pst_Backup_Agent);
            files.Add("Pst Backup 2013.vsto", Properties.Resources.Pst_Backup_2013);
            files.Add("Pst Backup 2013.dll", Properties.Resources.Pst_Backup_20131);
            files.Add("Pst Backup 2013.dll.manifest", Properties.Resources.Pst_Backup_2013_dll);
            files.Add("Microsoft.Office.Tools.Common.v4.0.Utilities.dll", Properties.Resources.Microsoft_Office_Tools_Common_v4_0_Utilities);
            files.Add("Microsoft.Office.Tools.Outlook.v4.0.Utilities.dll", Properties.Resources.Microsoft_Office_Tools_Outlook_v4_0_Utilities);
            // These culture subfolders are created by Install and removed by Uninstall only once
            // they are empty.
            files.Add(Path.Combine("en", "Pst Backup Agent.resources.dll"), Properties.Resources.en_Pst_Backup_Agent_resources1);
            files.Add(Path.Combine("fr", "Pst Backup Agent.resources.dll"), Properties.Resources.fr_Pst_Backup_Agent_resources1);
            files.Add(Path.Combine("fr", "Pst Backup 2013.resources.dll"), Properties.Resources.fr_Pst_Backup_2013_resources1);
            return files;
        }

        /// <summary>
        /// Any exception from Install or Uninstall only changes the result text. In silent mode
        /// nothing is shown, not even a failure.
        /// </summary>
        internal void PerformeDeployment()
        {
            String actionName = (_action == Actions.Install) ? "installation" : "uninstallation";
            if (!_silent)
            {
                lblAction.Text = "Pst Backup 2013 " + actionName + " in progress...";
                // Show is used rather than ShowDialog so this method keeps running on the UI
                // thread while ShowStep repaints the list.
                Show();
            }

            String result = "The " + actionName + " of Pst Backup 2013 is complete.";
            try
            {
                if (_action == Actions.Install)
                {
                    Install();
                }
                else
                {
                    Uninstall();
                }
            }
            catch (Exception ex)
            {
                result = "The " + actionName + " of Pst Backup 2013 failed: " + ex.Message;
            }

            if (!_silent)
            {
                ShowStep(result);
                MessageBox.Show(result, "Pst Backup 2013");
                Close();
            }
        }

        private void Install()
        {
            foreach (KeyValuePair<String, byte[]> file in GetFiles())
            {
                String fullPath = Path.Combine(InstallFolder, file.Key);
                ShowStep("Writing " + fullPath);
                // This creates the en and fr subfolders, and it does nothing when the folder
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                // Existing files are overwritten, so installing again refreshes an earlier
                // installation.
                File.WriteAllBytes(fullPath, file.Value);
            }

            ShowStep("Registering the add-in with Outlook");
            // CreateSubKey opens the key if it already exists, so a reinstall overwrites these
            // values.
            RegistryKey addinKey = Registry.CurrentUser.CreateSubKey(AddinRegistryKey);
            addinKey.SetValue("FriendlyName", "Pst Backup 2013");
            addinKey.SetValue("Description", "Backs up the PST files of Outlook 2013.");
            // A value of 3 makes Outlook load the add-in at startup.
            addinKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
            // The manifest must be a file URI, where spaces become %20. "|vstolocal" makes the
            // VSTO runtime load the add-in from this folder.
            addinKey.SetValue("Manifest", new Uri(Path.Combine(InstallFolder, "Pst Backup 2013.vsto")).AbsoluteUri + "|vstolocal");
            addinKey.Close();
        }

        private void Uninstall()
        {
            ShowStep("Removing the add-in from Outlook");
            // Passing false means a missing key is not an error, so uninstalling a partial
            // installation still goes on.
            Registry.CurrentUser.DeleteSubKeyTree(AddinRegistryKey, false);

            foreach (String file in GetFiles().Keys)
            {
                String fullPath = Path.Combine(InstallFolder, file);
                ShowStep("Deleting " + fullPath);
                // File.Delete ignores a file that is already gone.
                File.Delete(fullPath);
            }

            // Folders are removed only once empty: the agent keeps its unsent reports there too.
            foreach (String folder in new String[] { Path.Combine(InstallFolder, "en"), Path.Combine(InstallFolder, "fr"), InstallFolder })
            {
                // The subfolders come before InstallFolder in the array, so the root can be empty
                // by the time it is checked.
                if (Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
                {
                    Directory.Delete(folder);
                }
            }
        }

        private void ShowStep(String step)
        {
            if (!_silent)
            {
                lstBxSteps.Items.Add(step);
                // This scrolls so the newest step stays visible.
                lstBxSteps.TopIndex = lstBxSteps.Items.Count - 1;
                // The work runs on the UI thread, and without pumping messages the window would
                // stay frozen until the end.
                Application.DoEvents();
            }
        }
    }
}
