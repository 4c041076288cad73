/*
 * Tests the settings window by opening it, reading and setting its controls by field name through
 * reflection, and checking the registry under the settings and policy keys. Open shows the window
 * and handles pending messages before any control is read. The tests cover listing the recorded
 * PST files, what Apply saves, when Apply is enabled, Cancel, policy values that override and lock
 * controls, and choosing the logo.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Pst_Backup_Agent;
using Xunit;

namespace PstBackup.Tests
{
    public class SettingsWindowTests : TestBase
    {
        private static FrmPstBackupAgent Open()
        {
            FrmPstBackupAgent form = new FrmPstBackupAgent();
            form.Show();
            // Handles pending window messages, so the controls show the loaded settings before the
            // test reads or changes them.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void OpeningListsTheRecordedPstFilesAndWhitelistsTheAddIn()
        {
            // Removing this subtree first means the value checked at the end was written by the
            // window, not left over from an earlier run.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\Office\15.0\Outlook\Resiliency", false);
            AddPstFile("a", "/mail/a.pst", "/backup");
            AddPstFile("b", "/mail/b.pst", "");
            // Only b is marked not to back up, so only a should appear checked.
            Registry.SetValue(SettingsKey + @"\PST Files\b", "ToBackup", "False");

            using (FrmPstBackupAgent form = Open())
            {
                CheckedListBox list = Get<CheckedListBox>(form, "chkLstBxPstFilesToSave");
                Assert.Equal(2, list.Items.Count);
                for (int i = 0; i < 2; i++)
                {
                    // Each item must be checked exactly when it is a's path, whatever order the
                    // list uses.
                    Assert.Equal(list.Items[i].ToString() == "/mail/a.pst", list.GetItemChecked(i));
                }
            }
            // After the window has run, the add-in name is expected under DoNotDisableAddinList as
            // the number 1.
            Assert.Equal(1, Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList", "Pst Backup 2013", null));
        }

        [Fact]
        public void ApplySavesWhatTheWindowShowsAndChanges()
        {
            string pstKey = AddPstFile("a", "/mail/a.pst", "/backup");
            // These stored values must appear in the window when it opens.
            Registry.SetValue(SettingsKey, "SchedulePolicy", "Monthly");
            Registry.SetValue(SettingsKey, "ScheduleMonthlyDay", 15);
            Registry.SetValue(SettingsKey, "ReportingServer", "reports:42000");

            using (FrmPstBackupAgent form = Open())
            {
                Assert.True(Get<RadioButton>(form, "rdBtnMonthly").Checked);
                Assert.Equal(15, Get<NumericUpDown>(form, "nupMonthly").Value);
                Assert.Equal("reports:42000", Get<TextBox>(form, "txtBxReportingServerName").Text);

                Get<RadioButton>(form, "rdBtnEvery").Checked = true;
                Get<NumericUpDown>(form, "nupEvery").Value = 3;
                // Index 1 of the unit list is expected to be saved as "Weeks".
                Get<ComboBox>(form, "cmbBxEvery").SelectedIndex = 1;
                Get<CheckBox>(form, "chkBxCompress").Checked = true;
                // Selects the only PST item before editing the destination text; the test expects
                // that text to be saved under this item's key.
                Get<CheckedListBox>(form, "chkLstBxPstFilesToSave").SelectedIndex = 0;
                // The trailing backslash is expected to be dropped, so this is saved as
                // D:\elsewhere.
                Get<TextBox>(form, "txtBxDestinationPath").Text = @"D:\elsewhere\";
                Button apply = Get<Button>(form, "btnApply");
                Assert.True(apply.Enabled);
                apply.PerformClick();
            }

            Assert.Equal("Every", Registry.GetValue(SettingsKey, "SchedulePolicy", null));
            // The interval is saved as the number 3, while the check boxes are saved as the
            // strings "True" and "False".
            Assert.Equal(3, Registry.GetValue(SettingsKey, "ScheduleEveryInterval", null));
            Assert.Equal("Weeks", Registry.GetValue(SettingsKey, "ScheduleEveryUnit", null));
            Assert.Equal("True", Registry.GetValue(SettingsKey, "FilesAndFoldersCompressFiles", null));
            Assert.Equal("reports:42000", Registry.GetValue(SettingsKey, "ReportingServer", null));
            Assert.Equal(@"D:\elsewhere", Registry.GetValue(pstKey, "DestinationPath", null));
            Assert.Equal("True", Registry.GetValue(pstKey, "ToBackup", null));
        }

        [Fact]
        public void ApplyIsEnabledOnlyWhileTheInputIsValid()
        {
            AddPstFile("a", "/mail/a.pst", "/backup");
            using (FrmPstBackupAgent form = Open())
            {
                Button apply = Get<Button>(form, "btnApply");
                TextBox subnets = Get<TextBox>(form, "txtBxAdditionalSubnets");

                // With reporting switched on and no server name, Apply is disabled until a name is
                // typed.
                Get<CheckBox>(form, "chkBxReporting").Checked = true;
                Assert.False(apply.Enabled);
                Get<TextBox>(form, "txtBxReportingServerName").Text = "reports:42000";
                Assert.True(apply.Enabled);

                // The second subnet lacks its prefix length, so one bad entry in the
                // semicolon-separated list disables Apply and colours the box OrangeRed.
                subnets.Text = "10.0.0.0/8;192.168.1.0";
                Assert.False(apply.Enabled);
                Assert.Equal(Color.OrangeRed, subnets.BackColor);
                subnets.Text = "10.0.0.0/8;192.168.1.0/24";
                Assert.True(apply.Enabled);

                // Checking this box, with the other inputs left as they are, disables Apply again.
                Get<CheckBox>(form, "chkBxSaveNewPST").Checked = true;
                Assert.False(apply.Enabled);
            }
        }

        [Fact]
        public void CancelClosesWithoutSaving()
        {
            using (FrmPstBackupAgent form = Open())
            {
                Get<CheckBox>(form, "chkBxCompress").Checked = true;
                Get<Button>(form, "btnCancel").PerformClick();
                Assert.False(form.Visible);
            }
            // The stored value is "False" even though the box was checked before Cancel.
            Assert.Equal("False", Registry.GetValue(SettingsKey, "FilesAndFoldersCompressFiles", null));
        }

        [Fact]
        public void APolicyValueWinsAndLocksItsControl()
        {
            // The user setting says Every, but the policy says Weekly on day index 2 and turns
            // compression on with the number 1.
            Registry.SetValue(SettingsKey, "SchedulePolicy", "Every");
            Registry.SetValue(PolicyKey, "SchedulePolicy", "Weekly");
            Registry.SetValue(PolicyKey, "ScheduleWeeklyDay", 2);
            Registry.SetValue(PolicyKey, "FilesAndFoldersCompressFiles", 1);

            using (FrmPstBackupAgent form = Open())
            {
                Assert.True(Get<RadioButton>(form, "rdBtnWeekly").Checked);
                Assert.Equal(2, Get<ComboBox>(form, "cmbBxWeekly").SelectedIndex);
                // Controls set by a policy are disabled, while the event log box, which has no
                // policy value, stays enabled.
                Assert.False(Get<RadioButton>(form, "rdBtnEvery").Enabled);
                Assert.False(Get<ComboBox>(form, "cmbBxWeekly").Enabled);
                Assert.True(Get<CheckBox>(form, "chkBxCompress").Checked);
                Assert.False(Get<CheckBox>(form, "chkBxCompress").Enabled);
                Assert.True(Get<CheckBox>(form, "chkBxEventLog").Enabled);
            }
            // After the window has closed, the policy's schedule is expected to have replaced the
            // user's Every.
            Assert.Equal("Weekly", Registry.GetValue(SettingsKey, "SchedulePolicy", null));
        }

        [Fact]
        public void TheLogoIsThePictureFileNamedInTheSettingsOrTheDefaultOne()
        {
            string logo = Path.Combine(Folder, "logo.png");
            // A 40 by 20 picture is easy to tell apart from the 128 by 128 default logo.
            using (Bitmap bitmap = new Bitmap(40, 20))
            {
                bitmap.Save(logo, System.Drawing.Imaging.ImageFormat.Png);
            }

            using (FrmPstBackupAgent form = Open())
            {
                // With no logo path stored, the logo is shown and the text reads "Default Logo".
                Assert.True(Get<CheckBox>(form, "chkBxDisplayLogo").Checked);
                Assert.Equal("Default Logo", Get<TextBox>(form, "txtBxLogoLocation").Text);
            }

            Registry.SetValue(SettingsKey, "BackupAgentLogoPath", logo);
            using (FrmPstBackupAgent form = Open())
            {
                Assert.Equal(new Size(40, 20), Get<PictureBox>(form, "pctBxLogo").Image.Size);
            }

            // A path to a file that does not exist falls back to the 128 by 128 default picture
            // and its label.
            Registry.SetValue(SettingsKey, "BackupAgentLogoPath", Path.Combine(Folder, "missing.png"));
            using (FrmPstBackupAgent form = Open())
            {
                Assert.Equal(new Size(128, 128), Get<PictureBox>(form, "pctBxLogo").Image.Size);
                Assert.Equal("Default Logo", Get<TextBox>(form, "txtBxLogoLocation").Text);
            }
        }
    }
}
