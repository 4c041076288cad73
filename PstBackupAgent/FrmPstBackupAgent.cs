using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Pst_Backup_Agent
{
    /// <summary>
    /// Settings window for the agent. BackupFiles also drives a backup run through it without
    /// showing it.
    /// </summary>
    public class FrmPstBackupAgent : Form
    {
        #region Attributes

        // Classes
        private ApplicationSettings _localSettings = new ApplicationSettings(ApplicationSettings.SourceSettings.Local);
        /// <summary>
        /// Both sets are read once, when the form is created. All policy locks and overrides below
        /// use these copies.
        /// </summary>
        private ApplicationSettings _gpoSettings = new ApplicationSettings(ApplicationSettings.SourceSettings.GPO);
        private Utilities logger = new Utilities();

        // Variables
        private Regex _subnetRegExp = new Regex(@"^[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}/[0-9]{1,2}$");


        #endregion

        #region Constructor

        public FrmPstBackupAgent()
        {
            InitializeComponent();

            // Change the title bar to display the version
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.Text = "Pst Backup 2013 - v" + version.ToString();

            // Register the add-in in Outlook's registry to pass the whitelist (in order not to be disabled)
            RegisterAddInInOutlookWhiteList();

            // Intialize logger variables
            logger.IsLogActivated = _localSettings.EventLogActivated;
            // The logger takes the local values before Load merges in the policy. Policy event-log
            // settings therefore don't reach it here.
            logger.LogSeverity = _localSettings.EventLogSeverity;

            // Initialize weeklyCMB content
            List<DateTime> weeklyDates = GetWeekDays(DateTime.Today);

            // Items follow the culture's week order. A combo index therefore equals
            // ScheduleWeeklyDay and an index into GetWeekDays.
            foreach (DateTime weekDay in weeklyDates)
            {
                cmbBxWeekly.Items.Add(DateTimeFormatInfo.CurrentInfo.GetDayName(weekDay.DayOfWeek));
            }

        }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs the Load handler directly so the file list and the policy-merged settings are
        /// current without the window being shown.
        /// </summary>
        public void BackupFiles()
        {
            // Update the PstBackupAgent UI with the default settings
            FrmPstBackupAgent_Load(null, null);

            // Sort the PST files into those to back up and those to leave
            List<Utilities.RegistryEntry> pstFilesToBackup = new List<Utilities.RegistryEntry>();
            List<Utilities.RegistryEntry> pstFilesToNotBackup = new List<Utilities.RegistryEntry>();

            foreach (Utilities.RegistryEntry regEntry in chkLstBxPstFilesToSave.Items)
            {
                logger.LogEvent(30000, "Inspecting " + regEntry.SourcePath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

                // If the file was checked for backup
                if (regEntry.ToBackup && PstNeedtoBeSaved(regEntry.LastSuccessfulBackup))
                {
                    // Either the file's own destination or the common one is enough.
                    if (!String.IsNullOrEmpty(regEntry.DestinationPath) || !String.IsNullOrEmpty(_localSettings.FilesAndFoldersDestinationPath))
                    {
                        logger.LogEvent(30000, regEntry.SourcePath + " is enlisted for a backup.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
                        pstFilesToBackup.Add(regEntry);
                    }
                    else
                    {
                        logger.LogEvent(10000, regEntry.SourcePath + " will be ignored because no Destination Folder have been specified.", 2, EventLogEntryType.Warning, "Application", "Pst Backup 2013");
                        pstFilesToNotBackup.Add(regEntry);
                    }
                }
                else
                {
                    logger.LogEvent(30000, regEntry.SourcePath + " is not enlisted for a backup.", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
                    pstFilesToNotBackup.Add(regEntry);
                }
            }

            // Call Backup from FrmBackup
            FrmBackup frmBackup = new FrmBackup();

            // An empty path leaves the backup window without a logo. Any text other than the two
            // built-in names is opened as an image file. A failure is logged and the logo stays
            // unset.
            if (!String.IsNullOrEmpty(_localSettings.BackupAgentLogoPath))
            {
                logger.LogEvent(30000, "LogoPath is : " + _localSettings.BackupAgentLogoPath, 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

                try
                {
                    if (_localSettings.BackupAgentLogoPath.ToLower() == "dorviria group")
                    {
                        frmBackup.Logo = Properties.Resources.Logo_Dorviria_Group_128x62;
                    }
                    else if (_localSettings.BackupAgentLogoPath.ToLower() != "default logo")
                    {
                        Bitmap image = new Bitmap(_localSettings.BackupAgentLogoPath);
                        frmBackup.Logo = image;
                    }
                    else
                    {
                        frmBackup.Logo = Properties.Resources.Pst_Backup_2013_128X128;
                    }
                }
                catch (Exception exc)
                {
                    logger.LogEvent(30000, exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
                }
            }


            // Backup receives both lists every time. The progress window only appears when
            // something is to be saved.
            frmBackup.Backup(pstFilesToBackup, pstFilesToNotBackup, _localSettings);

            // Display the progress window if at least one file is to be saved.
            if (pstFilesToBackup.Count > 0)
            {
                frmBackup.ShowDialog();
            }

        }

        #endregion

        #region Private methods

        private bool PstNeedtoBeSaved(DateTime lastSuccessfulBackup)
        {
            // A result of 0 or less means the due date is now or past. For example, due yesterday
            // gives -1, so the file is saved.
            int compareTo = GetNewBackupDate(lastSuccessfulBackup).CompareTo(DateTime.Now);

            logger.LogEvent(30000, "Pst need to be save (" + lastSuccessfulBackup.ToString() + "): " + compareTo.ToString(), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

            return compareTo <= 0;
        }

        private DateTime GetNewBackupDate(DateTime lastSuccessfulBackup)
        {
            // An unknown policy keeps the current time. That time is earlier than the DateTime.Now
            // taken afterwards in PstNeedtoBeSaved, so the file counts as due.
            DateTime newBackupDate = DateTime.Now;

            switch (_localSettings.SchedulePolicy.ToLower())
            {
                case "every":
                    newBackupDate = GetBackupDateEvery(lastSuccessfulBackup);
                    break;
                case "weekly":
                    newBackupDate = GetBackupDateWeekly(lastSuccessfulBackup);
                    break;
                case "monthly":
                    newBackupDate = GetBackupDateMonthly(lastSuccessfulBackup);
                    break;
            }

            logger.LogEvent(30000, "Get new backup date for " + lastSuccessfulBackup.ToString() + " : " + newBackupDate.ToString(), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

            return newBackupDate;
        }

        private DateTime GetBackupDateEvery(DateTime lastsuccessfulBackup)
        {
            // An unknown unit or a failure returns the current time, which counts as due. Weeks
            // are days times 7: 3 weeks adds 21 days. AddMonths clamps the day, so 31 January plus
            // one month gives 28 or 29 February.
            DateTime backupDateEvery = DateTime.Now;

            try
            {
                switch (_localSettings.ScheduleEveryUnit.ToLower())
                {
                    case "days":
                        logger.LogEvent(30000, "Backup Policy is 'Every x Days'", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
                        backupDateEvery = lastsuccessfulBackup.AddDays(_localSettings.ScheduleEveryInterval);
                        break;
                    case "weeks":
                        logger.LogEvent(30000, "Backup Policy is 'Every x Weeks'", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
                        backupDateEvery = lastsuccessfulBackup.AddDays(_localSettings.ScheduleEveryInterval * 7);
                        break;
                    case "months":
                        logger.LogEvent(30000, "Backup Policy is 'Every x Months'", 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");
                        backupDateEvery = lastsuccessfulBackup.AddMonths(_localSettings.ScheduleEveryInterval);
                        break;
                }
            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

            return backupDateEvery;
        }

        private DateTime GetBackupDateWeekly(DateTime lastsuccessfulBackup)
        {
            DateTime backupDateWeekly = DateTime.Now;

            try
            {
                logger.LogEvent(30000, "Backup Policy is 'Weekly' on " + _localSettings.ScheduleWeeklyDay.ToString(), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

                // Steps from the first day of the week holding the last backup to the week after,
                // then picks the configured day. With a Monday-first culture, a Wednesday backup
                // and day 6 give the Sunday of the next week, 11 days later. The time of day of
                // the last backup is kept.
                List<DateTime> lastWeekDays = GetWeekDays(lastsuccessfulBackup);
                List<DateTime> nextWeekDays = GetWeekDays(lastWeekDays[0].AddDays(7));

                backupDateWeekly = nextWeekDays[_localSettings.ScheduleWeeklyDay];

            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

            return backupDateWeekly;
        }

        private DateTime GetBackupDateMonthly(DateTime lastsuccessfulBackup)
        {
            DateTime backupDateMonthly = DateTime.Now;

            try
            {
                logger.LogEvent(30000, "Backup Policy is 'Monthly' on " + _localSettings.ScheduleMonthlyDay.ToString(), 0, EventLogEntryType.Information, "Application", "Pst Backup 2013");

                // Search for the next date for the last backup
                DateTime nextBackupDate = new DateTime(lastsuccessfulBackup.Year, lastsuccessfulBackup.Month, 1).AddMonths(1);

                if (DateTime.DaysInMonth(nextBackupDate.Year, nextBackupDate.Month) < _localSettings.ScheduleMonthlyDay)
                {
                    backupDateMonthly = new DateTime(nextBackupDate.Year, nextBackupDate.Month, DateTime.DaysInMonth(nextBackupDate.Year, nextBackupDate.Month));
                }
                else
                {
                    backupDateMonthly = new DateTime(nextBackupDate.Year, nextBackupDate.Month, _localSettings.ScheduleMonthlyDay);
                }

            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

            return backupDateMonthly;
        }

        private void SetDefaultSettings()
        {
            // Initialize UI with default value
            rdBtnEvery.Checked = true;
            // These indices match the designer items: cmbBxEvery 0 is days and cmbBxEventLog 1 is
            // information. Index 6 of cmbBxWeekly needs the seven days added in the constructor,
            // which runs before Load.
            cmbBxEvery.SelectedIndex = 0;
            nupEvery.Value = 7;
            cmbBxWeekly.SelectedIndex = 6;
            cmbBxEventLog.SelectedIndex = 1;
        }

        private void LoadSettingsFromRegistry()
        {
            // Cleared first because both Load and BackupFiles refill it. Entries without a source
            // path are left out.
            chkLstBxPstFilesToSave.Items.Clear();
            List<Utilities.RegistryEntry> pstRegs = Utilities.GetPstRegistryEntries();
            foreach (Utilities.RegistryEntry regEntry in pstRegs)
            {
                if (!String.IsNullOrEmpty(regEntry.SourcePath))
                {
                    chkLstBxPstFilesToSave.Items.Add(regEntry, regEntry.ToBackup);
                }
            }
        }

        /// <summary>
        /// Each section has its own try, so a failure in one still leaves the other sections filled
        /// in.
        /// </summary>
        private void SetUI()
        {
            // Files and folders
            try
            {
                txtBxCommonDestination.Text = _localSettings.FilesAndFoldersDestinationPath;
                chkBxCompress.Checked = _localSettings.FilesAndFoldersCompressFiles;
                chkBxSaveNewPST.Checked = !String.IsNullOrEmpty(_localSettings.FilesAndFoldersDestinationPath);
            }
            catch (Exception)
            {
                // Do nothing.
            }

            // Schedule
            try
            {
                switch (_localSettings.SchedulePolicy.ToLower())
                {
                    case "every":
                        rdBtnEvery.Checked = true;
                        SetScheduleUI("rdBtnEvery");
                        // The spinner throws for values outside 1–365. ReadInt keeps the stored
                        // interval in that same range.
                        nupEvery.Value = _localSettings.ScheduleEveryInterval;

                        switch (_localSettings.ScheduleEveryUnit.ToLower())
                        {
                            case "days":
                                cmbBxEvery.SelectedIndex = 0;
                                break;
                            case "weeks":
                                cmbBxEvery.SelectedIndex = 1;
                                break;
                            case "months":
                                cmbBxEvery.SelectedIndex = 2;
                                break;
                            default:
                                // An unknown unit leaves nothing selected. ValidateScheduleTab
                                // then rejects the tab, so Apply stays disabled.
                                cmbBxEvery.SelectedIndex = -1;
                                break;
                        }
                        break;
                    case "weekly":
                        rdBtnWeekly.Checked = true;
                        cmbBxWeekly.SelectedIndex = _localSettings.ScheduleWeeklyDay;
                        SetScheduleUI("rdBtnWeekly");
                        break;
                    case "monthly":
                        rdBtnMonthly.Checked = true;
                        nupMonthly.Value = _localSettings.ScheduleMonthlyDay;
                        SetScheduleUI("rdBtnMonthly");
                        break;
                }
            }
            catch (Exception)
            {
                // Do nothing
            }

            // EventLog
            try
            {
                // A severity set by policy forces the event-log box checked, whatever the local
                // flag says.
                chkBxEventLog.Checked = _localSettings.EventLogActivated || _gpoSettings.IsEventLogSeverityDefine;

                switch (_localSettings.EventLogSeverity.ToLower())
                {
                    case "debug":
                        cmbBxEventLog.SelectedIndex = 0;
                        break;
                    case "information":
                        cmbBxEventLog.SelectedIndex = 1;
                        break;
                    case "warning":
                        cmbBxEventLog.SelectedIndex = 2;
                        break;
                    case "error":
                        cmbBxEventLog.SelectedIndex = 3;
                        break;
                    default:
                        // An unknown severity is shown as Error.
                        cmbBxEventLog.SelectedIndex = 3;
                        break;

                }
            }
            catch (Exception)
            {
                // Do nothing.
            }

            // Reporting tab
            try
            {
                chkBxReporting.Checked = !String.IsNullOrEmpty(_localSettings.ReportingServer);
                txtBxReportingServerName.Text = _localSettings.ReportingServer;
            }
            catch (Exception)
            {
                // Do nothing.
            }

            // General
            try
            {
                // The text "Default Logo" names no file. It falls through to SetDefaultLogo, which
                // restyles it.
                chkBxDisplayLogo.Checked = !String.IsNullOrEmpty(_localSettings.BackupAgentLogoPath);

                if (chkBxDisplayLogo.Checked)
                {
                    if (String.IsNullOrEmpty(_localSettings.BackupAgentLogoPath))
                    {
                        SetDefaultLogo();
                    }
                    else
                    {
                        txtBxLogoLocation.Text = _localSettings.BackupAgentLogoPath;

                        try
                        {
                            if (_localSettings.BackupAgentLogoPath.ToLower() == "dorviria group")
                            {
                                pctBxLogo.Image = Properties.Resources.Logo_Dorviria_Group_128x62;
                            }
                            else
                            {
                                System.IO.FileInfo file = new System.IO.FileInfo(txtBxLogoLocation.Text);
                                if (file.Exists)
                                {
                                    // if the file is valid, open it
                                    Bitmap bitmap = new Bitmap(txtBxLogoLocation.Text);
                                    pctBxLogo.Image = bitmap;
                                }
                                else
                                {
                                    // if the file was not found, display default logo
                                    SetDefaultLogo();
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // If the file is not a valid picture, set the default logo
                            SetDefaultLogo();
                        }
                    }
                }
                else
                {
                    txtBxLogoLocation.Text = String.Empty;

                }

                chkBxDontBackupOverWan.Checked = _localSettings.BackupAgentDontBackupThroughtWan;
                txtBxAdditionalSubnets.Text = _localSettings.BackupAgentAdditionalSubnets;
                txtBxAdditionalSubnets.Enabled = chkBxDontBackupOverWan.Checked;
            }
            catch (Exception)
            {
                // Do nothing.
            }
        }

        private void SetDefaultLogo()
        {
            // Text first, style second: txtBxLogoLocation_TextChanged resets the font to regular
            // black. In the other order the italic gray would be lost.
            txtBxLogoLocation.Text = "Default Logo";
            txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
            txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
            pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
        }

        private void LockUIasRequireByGPO()
        {
            // Files and fodlers
            btnBrowseCommonDestination.Enabled = chkBxSaveNewPST.Checked & !_gpoSettings.IsFilesAndFoldersDestinationPathDefine;
            txtBxCommonDestination.Enabled = chkBxSaveNewPST.Checked & !_gpoSettings.IsFilesAndFoldersDestinationPathDefine;
            chkBxCompress.Enabled = !_gpoSettings.IsFilesAndFoldersCompressFilesDefine;
            chkBxSaveNewPST.Enabled = String.IsNullOrEmpty(_gpoSettings.FilesAndFoldersDestinationPath);

            // Schedule
            Boolean enabled = !_gpoSettings.IsSchedulePolicyDefine;
            rdBtnEvery.Enabled = enabled;
            rdBtnWeekly.Enabled = enabled;
            rdBtnMonthly.Enabled = enabled;
            nupEvery.Enabled = rdBtnEvery.Checked & enabled;
            cmbBxEvery.Enabled = rdBtnEvery.Checked & enabled;
            cmbBxWeekly.Enabled = rdBtnWeekly.Checked & enabled;
            nupMonthly.Enabled = rdBtnMonthly.Checked & enabled;

            // Event Viewer
            chkBxEventLog.Enabled = !_gpoSettings.IsEventLogSeverityDefine;
            cmbBxEventLog.Enabled = chkBxEventLog.Checked & !_gpoSettings.IsEventLogSeverityDefine;

            // Reporting
            chkBxReporting.Enabled = String.IsNullOrEmpty(_gpoSettings.ReportingServer);
            txtBxReportingServerName.Enabled = chkBxReporting.Checked && String.IsNullOrEmpty(_gpoSettings.ReportingServer);

            // General
            chkBxDisplayLogo.Enabled = String.IsNullOrEmpty(_gpoSettings.BackupAgentLogoPath);
            txtBxLogoLocation.Enabled = chkBxDisplayLogo.Checked && String.IsNullOrEmpty(_gpoSettings.BackupAgentLogoPath);
            btnBrowseLogo.Enabled = chkBxDisplayLogo.Checked && String.IsNullOrEmpty(_gpoSettings.BackupAgentLogoPath);
            chkBxDontBackupOverWan.Enabled = !_gpoSettings.IsBackupAgentDontBackupThroughtWanDefine;
            txtBxAdditionalSubnets.Enabled = chkBxDontBackupOverWan.Checked && !_gpoSettings.IsBackupAgentAdditionalSubnetsDefine;
        }

        /// <summary>
        /// The argument must be one of the three radio button names. Any other name changes
        /// nothing.
        /// </summary>
        private void SetScheduleUI(string radioButtonName)
        {
            switch (radioButtonName)
            {
                // Every
                case "rdBtnEvery":
                    nupEvery.Enabled = true;
                    cmbBxEvery.Enabled = true;
                    cmbBxWeekly.Enabled = false;
                    nupMonthly.Enabled = false;
                    break;
                case "rdBtnWeekly":
                    nupEvery.Enabled = false;
                    cmbBxEvery.Enabled = false;
                    cmbBxWeekly.Enabled = true;
                    nupMonthly.Enabled = false;
                    break;
                case "rdBtnMonthly":
                    nupEvery.Enabled = false;
                    cmbBxEvery.Enabled = false;
                    cmbBxWeekly.Enabled = false;
                    nupMonthly.Enabled = true;
                    break;

            }
        }

        private List<DateTime> GetWeekDays(DateTime dayOfWeek)
        {
            List<DateTime> weekDays = new List<DateTime>();
            // With a Monday-first culture and a Sunday date: 0 - 1 = -1, which becomes 6, so the
            // list starts 6 days back on Monday. The result is always seven consecutive days from
            // the culture's first day, with the time of day kept.
            int diff = dayOfWeek.DayOfWeek - System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }
            DateTime firstDayOfWeek = dayOfWeek.AddDays(-diff);
            weekDays.Add(firstDayOfWeek);
            weekDays.AddRange(new DateTime[]{firstDayOfWeek.AddDays(1),
                firstDayOfWeek.AddDays(2),
                firstDayOfWeek.AddDays(3),
                firstDayOfWeek.AddDays(4),
                firstDayOfWeek.AddDays(5),
                firstDayOfWeek.AddDays(6)});

            return weekDays;
        }

        /// <summary>
        /// Only values the policy doesn't define are taken from the UI. Policy values keep what the
        /// override put there, so saving writes the policy value locally.
        /// </summary>
        private void UpdateLocalSettingsWithUI()
        {
            // Check that common destination is not enforced by GPO
            if (!_gpoSettings.IsFilesAndFoldersDestinationPathDefine)
            {
                // Check that default destination is not empty when the check box is not checked
                if (!chkBxSaveNewPST.Checked)
                {
                    // Unchecking the box clears the common destination, so an empty value is
                    // saved.
                    txtBxCommonDestination.Text = String.Empty;
                }

                _localSettings.FilesAndFoldersDestinationPath = Utilities.GetFormattedFolder(txtBxCommonDestination.Text);
            }

            // Check that the compress folder options isn't enforced by GPO
            if (!_gpoSettings.IsFilesAndFoldersCompressFilesDefine)
            {
                _localSettings.FilesAndFoldersCompressFiles = chkBxCompress.Checked;
            }

            // Check that forced schedule policy isn't enforced by GPO
            if (!_gpoSettings.IsSchedulePolicyDefine)
            {
                if (rdBtnEvery.Checked)
                {
                    _localSettings.SchedulePolicy = "Every";
                    _localSettings.ScheduleEveryInterval = Convert.ToInt32(nupEvery.Value);

                    // Indices follow the designer order: days, weeks, months. Nothing selected
                    // falls back to Days.
                    switch (cmbBxEvery.SelectedIndex)
                    {
                        case 0:
                            _localSettings.ScheduleEveryUnit = "Days";
                            break;
                        case 1:
                            _localSettings.ScheduleEveryUnit = "Weeks";
                            break;
                        case 2:
                            _localSettings.ScheduleEveryUnit = "Months";
                            break;
                        default:
                            _localSettings.ScheduleEveryUnit = "Days";
                            break;
                    }
                }
                else if (rdBtnWeekly.Checked)
                {
                    _localSettings.SchedulePolicy = "Weekly";
                    // This is -1 when nothing is selected. ValidateScheduleTab keeps Apply
                    // disabled in that case.
                    _localSettings.ScheduleWeeklyDay = cmbBxWeekly.SelectedIndex;
                }
                else if (rdBtnMonthly.Checked)
                {
                    _localSettings.SchedulePolicy = "Monthly";
                    _localSettings.ScheduleMonthlyDay = Convert.ToInt32(nupMonthly.Value);
                }
            }

            // Check that EventLog options isn't enforced by GPO
            if (!_gpoSettings.IsEventLogSeverityDefine)
            {
                _localSettings.EventLogActivated = chkBxEventLog.Checked;

                // When nothing is selected, the previous severity is kept.
                if (cmbBxEventLog.SelectedIndex != -1)
                {
                    switch (cmbBxEventLog.SelectedIndex)
                    {
                        case 0:
                            _localSettings.EventLogSeverity = "Debug";
                            break;
                        case 1:
                            _localSettings.EventLogSeverity = "Information";
                            break;
                        case 2:
                            _localSettings.EventLogSeverity = "Warning";
                            break;
                        case 3:
                            _localSettings.EventLogSeverity = "Error";
                            break;
                        default:
                            _localSettings.EventLogSeverity = "Error";
                            break;
                    }
                }
            }

            // Check that Reporting options isn't enforces by GPO
            if (String.IsNullOrEmpty(_gpoSettings.ReportingServer))
            {
                if (!chkBxReporting.Checked)
                {
                    txtBxReportingServerName.Text = String.Empty;
                }

                _localSettings.ReportingServer = txtBxReportingServerName.Text;
            }

            // General
            _localSettings.BackupAgentLogoPath = txtBxLogoLocation.Text;

            // Check that BackupAgentDontBackupThroughtWan isn't enforced by GPO
            if (!_gpoSettings.IsBackupAgentDontBackupThroughtWanDefine)
            {
                _localSettings.BackupAgentDontBackupThroughtWan = chkBxDontBackupOverWan.Checked;
            }

            // Check that BackupAgentAdditionalSubnets isn't enforced by GPO
            if (!_gpoSettings.IsBackupAgentAdditionalSubnetsDefine)
            {
                _localSettings.BackupAgentAdditionalSubnets = txtBxAdditionalSubnets.Text;
            }

        }

        /// <summary>
        /// Saves the PST files settings from the listbox
        /// </summary>
        private void SavePSTFilesSettings()
        {
            // Save the settings of every file in the PST files list
            try
            {
                // Write modifications to local registry for checked listbox items
                for (int x = 0; x < chkLstBxPstFilesToSave.Items.Count; x++)
                {
                    Utilities.RegistryEntry regEntryToSave = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.Items[x];
                    // The check state in the list decides ToBackup, not the item's own field.
                    regEntryToSave.ToBackup = chkLstBxPstFilesToSave.CheckedItems.Contains(chkLstBxPstFilesToSave.Items[x]);
                    SavePSTFilesSettingsToRegistry(regEntryToSave);
                }
            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, "Error when saving PstFiles Settings : " + exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

        }

        private void SavePSTFilesSettingsToRegistry(Utilities.RegistryEntry regEntryToSave)
        {
            try
            {
                Registry.SetValue(regEntryToSave.FullRegistryPath, "DestinationPath", Utilities.GetFormattedFolder(regEntryToSave.DestinationPath));
                Registry.SetValue(regEntryToSave.FullRegistryPath, "SourcePath", regEntryToSave.SourcePath);
                // Stored as the string "True" or "False".
                Registry.SetValue(regEntryToSave.FullRegistryPath, "ToBackup", regEntryToSave.ToBackup.ToString());
            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, "Error when writting pst file settings into registry : " + exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

        }

        private void RegisterAddInInOutlookWhiteList()
        {
            try
            {
                // Opened writable because SetValue follows. An absent key is created below.
                RegistryKey regKeyAppRoot = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList", true);

                // If regKeyAppRoot null, then it didn't exists and needs to be created
                if (regKeyAppRoot == null)
                {
                    regKeyAppRoot = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList");
                }

                // Check if the key exists in the list
                object o = regKeyAppRoot.GetValue("Pst Backup 2013");
                // Added only when absent, so an existing entry keeps its value.
                if (o == null)
                {
                    regKeyAppRoot.SetValue("Pst Backup 2013", 1, RegistryValueKind.DWord);
                }

                // Close key after writing
                regKeyAppRoot.Close();
            }
            catch (Exception exc)
            {
                logger.LogEvent(30000, exc.Message, 0, EventLogEntryType.Error, "Application", "Pst Backup 2013");
            }

        }

        /// <summary>
        /// Validates that there is all the needed data to apply any modifications in the UI.
        /// </summary>
        private void ValidateData()
        {
            // && stops at the first failing tab. Later checks, including the subnet box colouring,
            // don't run until the earlier tabs pass.
            btnApply.Enabled = ValidateFilesAndFoldersTab()
                && ValidateScheduleTab()
                    && ValidateEventTab()
                        && ValidateReportTab()
                            && ValidateBackupAgentTab();
        }

        private Boolean ValidateFilesAndFoldersTab()
        {
            Boolean valid = true;

            // Check if at least one file was enlist in the checked box and the destination was not set to at least one
            if (String.IsNullOrEmpty(txtBxCommonDestination.Text))
            {
                foreach (Utilities.RegistryEntry regEntry in chkLstBxPstFilesToSave.Items)
                {
                    if (regEntry.ToBackup && String.IsNullOrEmpty(regEntry.DestinationPath))
                    {
                        valid = false;
                    }
                }
            }

            // Check if the "save new PST" is not set and the destination is not valid
            return valid && (!chkBxSaveNewPST.Checked || !String.IsNullOrEmpty(txtBxCommonDestination.Text));
        }

        private Boolean ValidateScheduleTab()
        {
            // With no radio button checked, the tab is invalid.
            Boolean valid = false;

            if (rdBtnEvery.Checked)
            {
                valid = nupEvery.Value >= 1 && nupEvery.Value <= 365 && cmbBxEvery.SelectedIndex != -1;
            }
            if (rdBtnWeekly.Checked)
            {
                valid = cmbBxWeekly.SelectedIndex != -1;
            }
            if (rdBtnMonthly.Checked)
            {
                valid = nupMonthly.Value >= 1 && nupMonthly.Value <= 31;
            }

            return valid;
        }

        private Boolean ValidateEventTab()
        {
            return !chkBxEventLog.Checked || cmbBxEventLog.SelectedIndex != -1;
        }

        private Boolean ValidateReportTab()
        {
            return !chkBxReporting.Checked || !String.IsNullOrEmpty(txtBxReportingServerName.Text);
        }

        private Boolean ValidateBackupAgentTab()
        {
            bool valid = true;

            if (!String.IsNullOrEmpty(txtBxAdditionalSubnets.Text))
            {
                // Entries are semicolon-separated. Empty entries from doubled or trailing
                // semicolons are dropped.
                string[] subnets = txtBxAdditionalSubnets.Text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string subnet in subnets)
                {
                    if (!_subnetRegExp.IsMatch(subnet)) { valid = false; }
                }
            }

            txtBxAdditionalSubnets.BackColor = valid ? System.Drawing.SystemColors.Window : System.Drawing.Color.OrangeRed;

            // With the logo box checked, some text is required. "Default Logo" counts as text.
            if (chkBxDisplayLogo.Checked && String.IsNullOrEmpty(txtBxLogoLocation.Text))
            {
                return false;
            }

            return valid;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Order matters. Defaults come first, then the PST list, then the policy merge. The save
        /// makes the local key hold the values in force. SetUI then shows the merged values, and
        /// the lock comes last because it reads the check states SetUI set.
        /// </summary>
        private void FrmPstBackupAgent_Load(object sender, EventArgs e)
        {
            // Set UI with default settings
            SetDefaultSettings();

            // Load settings from local registry
            LoadSettingsFromRegistry();

            // Override local settings by GPO settings
            _localSettings.OverrideLocalSettingsWithGPOSettings(_gpoSettings);
            _localSettings.SaveLocalSettings();

            // Set UI with Current settings
            SetUI();

            // Disable the UI according to GPO settings
            LockUIasRequireByGPO();
        }

        private void txtBxLogoLocation_Enter(object sender, EventArgs e)
        {
            txtBxLogoLocation.SelectAll();
        }

        private void chkLstBxPstFilesToSave_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected this access throws, and the catch clears the box.
                Utilities.RegistryEntry regEntry = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.SelectedItem;
                txtBxDestinationPath.Text = regEntry.DestinationPath;
            }
            catch (Exception)
            {
                txtBxDestinationPath.Clear();
            }
        }

        private void rdBtnEvery_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rdBtn = (RadioButton)sender;
            // All three radio buttons share this handler, and the sender's Name picks the
            // controls. It fires for the button being unchecked as well as the one being checked.
            SetScheduleUI(rdBtn.Name);
            ValidateData();
        }

        private void txtBxDestinationPath_Enter(object sender, EventArgs e)
        {
            txtBxDestinationPath.SelectAll();
        }

        private void btnBrowseDestination_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            if (!String.IsNullOrEmpty(txtBxDestinationPath.Text))
            {
                folderBrowserDialog.SelectedPath = Utilities.TranslateDestinationFolder(txtBxDestinationPath.Text);
            }

            try
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    txtBxDestinationPath.Text = folderBrowserDialog.SelectedPath;

                    if (chkLstBxPstFilesToSave.SelectedIndex != -1)
                    {
                        Utilities.RegistryEntry regEntry = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.SelectedItem;
                        regEntry.DestinationPath = txtBxDestinationPath.Text;
                        // The item is put back so its displayed text updates, then its check state
                        // is set again from ToBackup.
                        chkLstBxPstFilesToSave.Items[chkLstBxPstFilesToSave.SelectedIndex] = regEntry;
                        chkLstBxPstFilesToSave.SetItemChecked(chkLstBxPstFilesToSave.SelectedIndex, regEntry.ToBackup);
                    }
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        private void btnBrowseCommonDestination_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            if (!String.IsNullOrEmpty(txtBxCommonDestination.Text))
            {
                folderBrowserDialog.SelectedPath = Utilities.TranslateDestinationFolder(txtBxCommonDestination.Text);
            }

            try
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    txtBxCommonDestination.Text = folderBrowserDialog.SelectedPath;
                }
            }
            catch (Exception)
            {
                // Do nothing
            }
        }

        private void txtBxDestinationPath_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // With no file selected this throws, and the change only triggers validation.
                Utilities.RegistryEntry regEntry = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.SelectedItem;
                regEntry.DestinationPath = txtBxDestinationPath.Text;
                chkLstBxPstFilesToSave.Items[chkLstBxPstFilesToSave.SelectedIndex] = regEntry;
                chkLstBxPstFilesToSave.SetItemChecked(chkLstBxPstFilesToSave.SelectedIndex, regEntry.ToBackup);
            }
            catch (Exception)
            {
                // Do nothing
            }
            ValidateData();
        }

        private void nupEvery_ValueChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void cmbBxEvery_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void cmbBxWeekly_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void nupMonthly_ValueChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void chkBxEventLog_CheckedChanged(object sender, EventArgs e)
        {
            cmbBxEventLog.Enabled = chkBxEventLog.Checked;
            ValidateData();
        }

        private void cmbBxEventLog_SelectedIndexChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void chkBxReporting_CheckedChanged(object sender, EventArgs e)
        {
            txtBxReportingServerName.Enabled = chkBxReporting.Checked;

            if (!chkBxReporting.Checked)
            {
                txtBxReportingServerName.Text = String.Empty;
            }

            ValidateData();
        }

        private void txtBxReportingServerName_TextChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void chkBxDisplayLogo_CheckedChanged(object sender, EventArgs e)
        {
            txtBxLogoLocation.Enabled = chkBxDisplayLogo.Checked;
            btnBrowseLogo.Enabled = chkBxDisplayLogo.Checked;

            if (chkBxDisplayLogo.Checked)
            {
                // A missing file or an empty box switches back to the built-in logo.
                if (String.IsNullOrEmpty(txtBxLogoLocation.Text) || !System.IO.File.Exists(txtBxLogoLocation.Text))
                {
                    txtBxLogoLocation.Text = "Default Logo";
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
                    pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
                }
                else
                {
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.Black;
                }
            }
            else
            {
                pctBxLogo.Image = null;
                txtBxLogoLocation.Text = String.Empty;
            }

            ValidateData();
        }

        private void txtBxLogoLocation_TextChanged(object sender, EventArgs e)
        {
            // Every text change resets this style, including changes made by code. The
            // default-logo paths therefore set italic after the text.
            txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            txtBxLogoLocation.ForeColor = System.Drawing.Color.Black;

            ValidateData();
        }

        private void chkBxDontBackupOverWan_CheckedChanged(object sender, EventArgs e)
        {
            txtBxAdditionalSubnets.Enabled = chkBxDontBackupOverWan.Checked;

            ValidateData();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void txtBxReportingServerName_Click(object sender, EventArgs e)
        {
            txtBxReportingServerName.SelectAll();
        }

        private void txtBxReportingServerName_Enter(object sender, EventArgs e)
        {
            txtBxReportingServerName.SelectAll();
        }

        private void ValidateNupEntry(Object sender, EventArgs e)
        {
            // A spinner whose text was cleared shows its unchanged Value again.
            if (String.IsNullOrEmpty(((Control)sender).Text))
            {
                ((NumericUpDown)sender).Text = ((NumericUpDown)sender).Value.ToString();
                ((NumericUpDown)sender).Refresh();
            }
        }

        private void btnBrowseReport_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();

            if (!String.IsNullOrEmpty(txtBxReportingServerName.Text))
            {
                folderBrowserDialog.SelectedPath = Utilities.TranslateDestinationFolder(txtBxReportingServerName.Text);
            }

            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtBxReportingServerName.Text = folderBrowserDialog.SelectedPath;
            }

            ValidateData();
        }

        private void btnBrowseLogo_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Images|*.png;*.jpeg;*.jpg;*.bmp;*.gif;*.tif";

            if (!String.IsNullOrEmpty(txtBxLogoLocation.Text))
            {
                try
                {
                    // Text without a backslash, such as "Default Logo", gives LastIndexOf -1 and
                    // Substring throws. The dialog then opens without an initial folder.
                    openFileDialog.InitialDirectory = txtBxLogoLocation.Text.Substring(0, txtBxLogoLocation.Text.LastIndexOf('\\'));
                    openFileDialog.FileName = txtBxLogoLocation.Text.Substring(txtBxLogoLocation.Text.LastIndexOf('\\') + 1);
                }
                catch (Exception)
                {
                }
            }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                txtBxLogoLocation.Text = openFileDialog.FileName;

                if (String.IsNullOrEmpty(txtBxLogoLocation.Text))
                {
                    txtBxLogoLocation.Text = "Default Logo";
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
                    pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
                }
                else
                {
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.Black;

                    try
                    {
                        // An unreadable image falls back to the built-in logo.
                        Bitmap image = new Bitmap(txtBxLogoLocation.Text);
                        pctBxLogo.Image = image;
                    }
                    catch (Exception)
                    {
                        txtBxLogoLocation.Text = "Default Logo";
                        txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
                        txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
                        pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
                    }
                }
            }

            ValidateData();
        }

        private void txtBxLogoLocation_Leave(object sender, EventArgs e)
        {
            if (chkBxDisplayLogo.Checked)
            {
                // Same fallback as the Browse button when the typed path is missing or not an
                // image.
                if (String.IsNullOrEmpty(txtBxLogoLocation.Text) || !System.IO.File.Exists(txtBxLogoLocation.Text))
                {
                    txtBxLogoLocation.Text = "Default Logo";
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
                    pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
                }
                else
                {
                    txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
                    txtBxLogoLocation.ForeColor = System.Drawing.Color.Black;

                    try
                    {
                        Bitmap image = new Bitmap(txtBxLogoLocation.Text);
                        pctBxLogo.Image = image;
                    }
                    catch (Exception)
                    {
                        txtBxLogoLocation.Text = "Default Logo";
                        txtBxLogoLocation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, 0);
                        txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
                        pctBxLogo.Image = Properties.Resources.Pst_Backup_2013_128X128;
                    }
                }
            }

            ValidateData();
        }

        /// <summary>
        /// Settings are taken from the UI before being saved. Per-file settings follow, and their
        /// errors are logged, not shown; the form closes either way.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            // Update local settings
            UpdateLocalSettingsWithUI();
            // Save Local settings
            _localSettings.SaveLocalSettings();

            // Save PST files settings
            SavePSTFilesSettings();

            // Close the form
            Close();
        }

        private void txtBxDestinationPath_Leave(object sender, EventArgs e)
        {
            try
            {
                Utilities.RegistryEntry regEntry = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.SelectedItem;
                regEntry.DestinationPath = txtBxDestinationPath.Text;
                chkLstBxPstFilesToSave.Items[chkLstBxPstFilesToSave.SelectedIndex] = regEntry;
                chkLstBxPstFilesToSave.SetItemChecked(chkLstBxPstFilesToSave.SelectedIndex, regEntry.ToBackup);
            }
            catch (Exception)
            {
                // Do nothing
            }

        }

        private void chkBxSaveNewPST_CheckedChanged(object sender, EventArgs e)
        {
            // Policy locks set in Load don't hold here; the box's own state decides.
            txtBxCommonDestination.Enabled = chkBxSaveNewPST.Checked;
            btnBrowseCommonDestination.Enabled = chkBxSaveNewPST.Checked;
            ValidateData();
        }

        private void chkLstBxPstFilesToSave_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                Utilities.RegistryEntry regEntry = (Utilities.RegistryEntry)chkLstBxPstFilesToSave.SelectedItem;
                // ItemCheck fires before the state changes, so NewValue is the coming state. The
                // change is stored on the selected item.
                regEntry.ToBackup = e.NewValue == CheckState.Checked;
                chkLstBxPstFilesToSave.Items[chkLstBxPstFilesToSave.SelectedIndex] = regEntry;

                ValidateData();
            }
            catch (Exception)
            {
            }

        }

        private void txtBxCommonDestination_TextChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void chkLstBxPstFilesToSave_Leave(object sender, EventArgs e)
        {
            ValidateData();
        }

        private void txtBxAdditionalSubnets_TextChanged(object sender, EventArgs e)
        {
            ValidateData();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmPstBackupAgent));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageFilesAndFolders = new System.Windows.Forms.TabPage();
            this.chkBxCompress = new System.Windows.Forms.CheckBox();
            this.txtBxCommonDestination = new System.Windows.Forms.TextBox();
            this.chkBxSaveNewPST = new System.Windows.Forms.CheckBox();
            this.btnBrowseCommonDestination = new System.Windows.Forms.Button();
            this.btnBrowseDestination = new System.Windows.Forms.Button();
            this.txtBxDestinationPath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.chkLstBxPstFilesToSave = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageSchedule = new System.Windows.Forms.TabPage();
            this.grpBxSchedule = new System.Windows.Forms.GroupBox();
            this.cmbBxWeekly = new System.Windows.Forms.ComboBox();
            this.cmbBxEvery = new System.Windows.Forms.ComboBox();
            this.nupMonthly = new System.Windows.Forms.NumericUpDown();
            this.nupEvery = new System.Windows.Forms.NumericUpDown();
            this.rdBtnMonthly = new System.Windows.Forms.RadioButton();
            this.rdBtnWeekly = new System.Windows.Forms.RadioButton();
            this.rdBtnEvery = new System.Windows.Forms.RadioButton();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cmbBxEventLog = new System.Windows.Forms.ComboBox();
            this.chkBxEventLog = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.txtBxReportingServerName = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.chkBxReporting = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.txtBxAdditionalSubnets = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.chkBxDontBackupOverWan = new System.Windows.Forms.CheckBox();
            this.btnBrowseLogo = new System.Windows.Forms.Button();
            this.txtBxLogoLocation = new System.Windows.Forms.TextBox();
            this.chkBxDisplayLogo = new System.Windows.Forms.CheckBox();
            this.pctBxLogo = new System.Windows.Forms.PictureBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnApply = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabPageFilesAndFolders.SuspendLayout();
            this.tabPageSchedule.SuspendLayout();
            this.grpBxSchedule.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupMonthly)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupEvery)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPageFilesAndFolders);
            this.tabControl1.Controls.Add(this.tabPageSchedule);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPageFilesAndFolders
            // 
            resources.ApplyResources(this.tabPageFilesAndFolders, "tabPageFilesAndFolders");
            this.tabPageFilesAndFolders.Controls.Add(this.chkBxCompress);
            this.tabPageFilesAndFolders.Controls.Add(this.txtBxCommonDestination);
            this.tabPageFilesAndFolders.Controls.Add(this.chkBxSaveNewPST);
            this.tabPageFilesAndFolders.Controls.Add(this.btnBrowseCommonDestination);
            this.tabPageFilesAndFolders.Controls.Add(this.btnBrowseDestination);
            this.tabPageFilesAndFolders.Controls.Add(this.txtBxDestinationPath);
            this.tabPageFilesAndFolders.Controls.Add(this.label2);
            this.tabPageFilesAndFolders.Controls.Add(this.chkLstBxPstFilesToSave);
            this.tabPageFilesAndFolders.Controls.Add(this.label1);
            this.tabPageFilesAndFolders.Name = "tabPageFilesAndFolders";
            this.tabPageFilesAndFolders.UseVisualStyleBackColor = true;
            // 
            // chkBxCompress
            // 
            resources.ApplyResources(this.chkBxCompress, "chkBxCompress");
            this.chkBxCompress.Name = "chkBxCompress";
            this.chkBxCompress.UseVisualStyleBackColor = true;
            // 
            // txtBxCommonDestination
            // 
            resources.ApplyResources(this.txtBxCommonDestination, "txtBxCommonDestination");
            this.txtBxCommonDestination.Name = "txtBxCommonDestination";
            this.txtBxCommonDestination.TextChanged += new System.EventHandler(this.txtBxCommonDestination_TextChanged);
            // 
            // chkBxSaveNewPST
            // 
            resources.ApplyResources(this.chkBxSaveNewPST, "chkBxSaveNewPST");
            this.chkBxSaveNewPST.Name = "chkBxSaveNewPST";
            this.chkBxSaveNewPST.UseVisualStyleBackColor = true;
            this.chkBxSaveNewPST.CheckedChanged += new System.EventHandler(this.chkBxSaveNewPST_CheckedChanged);
            // 
            // btnBrowseCommonDestination
            // 
            resources.ApplyResources(this.btnBrowseCommonDestination, "btnBrowseCommonDestination");
            this.btnBrowseCommonDestination.Name = "btnBrowseCommonDestination";
            this.btnBrowseCommonDestination.UseVisualStyleBackColor = true;
            this.btnBrowseCommonDestination.Click += new System.EventHandler(this.btnBrowseCommonDestination_Click);
            // 
            // btnBrowseDestination
            // 
            resources.ApplyResources(this.btnBrowseDestination, "btnBrowseDestination");
            this.btnBrowseDestination.Name = "btnBrowseDestination";
            this.btnBrowseDestination.UseVisualStyleBackColor = true;
            this.btnBrowseDestination.Click += new System.EventHandler(this.btnBrowseDestination_Click);
            // 
            // txtBxDestinationPath
            // 
            resources.ApplyResources(this.txtBxDestinationPath, "txtBxDestinationPath");
            this.txtBxDestinationPath.Name = "txtBxDestinationPath";
            this.txtBxDestinationPath.TextChanged += new System.EventHandler(this.txtBxDestinationPath_TextChanged);
            this.txtBxDestinationPath.Enter += new System.EventHandler(this.txtBxDestinationPath_Enter);
            this.txtBxDestinationPath.Leave += new System.EventHandler(this.txtBxDestinationPath_Leave);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // chkLstBxPstFilesToSave
            // 
            resources.ApplyResources(this.chkLstBxPstFilesToSave, "chkLstBxPstFilesToSave");
            this.chkLstBxPstFilesToSave.FormattingEnabled = true;
            this.chkLstBxPstFilesToSave.Name = "chkLstBxPstFilesToSave";
            this.chkLstBxPstFilesToSave.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chkLstBxPstFilesToSave_ItemCheck);
            this.chkLstBxPstFilesToSave.SelectedIndexChanged += new System.EventHandler(this.chkLstBxPstFilesToSave_SelectedIndexChanged);
            this.chkLstBxPstFilesToSave.Leave += new System.EventHandler(this.chkLstBxPstFilesToSave_Leave);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tabPageSchedule
            // 
            resources.ApplyResources(this.tabPageSchedule, "tabPageSchedule");
            this.tabPageSchedule.Controls.Add(this.grpBxSchedule);
            this.tabPageSchedule.Name = "tabPageSchedule";
            this.tabPageSchedule.UseVisualStyleBackColor = true;
            // 
            // grpBxSchedule
            // 
            resources.ApplyResources(this.grpBxSchedule, "grpBxSchedule");
            this.grpBxSchedule.Controls.Add(this.cmbBxWeekly);
            this.grpBxSchedule.Controls.Add(this.cmbBxEvery);
            this.grpBxSchedule.Controls.Add(this.nupMonthly);
            this.grpBxSchedule.Controls.Add(this.nupEvery);
            this.grpBxSchedule.Controls.Add(this.rdBtnMonthly);
            this.grpBxSchedule.Controls.Add(this.rdBtnWeekly);
            this.grpBxSchedule.Controls.Add(this.rdBtnEvery);
            this.grpBxSchedule.Name = "grpBxSchedule";
            this.grpBxSchedule.TabStop = false;
            // 
            // cmbBxWeekly
            // 
            resources.ApplyResources(this.cmbBxWeekly, "cmbBxWeekly");
            this.cmbBxWeekly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBxWeekly.FormattingEnabled = true;
            this.cmbBxWeekly.Name = "cmbBxWeekly";
            this.cmbBxWeekly.SelectedIndexChanged += new System.EventHandler(this.cmbBxWeekly_SelectedIndexChanged);
            // 
            // cmbBxEvery
            // 
            resources.ApplyResources(this.cmbBxEvery, "cmbBxEvery");
            this.cmbBxEvery.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBxEvery.FormattingEnabled = true;
            this.cmbBxEvery.Items.AddRange(new object[] {
            resources.GetString("cmbBxEvery.Items"),
            resources.GetString("cmbBxEvery.Items1"),
            resources.GetString("cmbBxEvery.Items2")});
            this.cmbBxEvery.Name = "cmbBxEvery";
            this.cmbBxEvery.SelectedIndexChanged += new System.EventHandler(this.cmbBxEvery_SelectedIndexChanged);
            // 
            // nupMonthly
            // 
            resources.ApplyResources(this.nupMonthly, "nupMonthly");
            this.nupMonthly.Maximum = new decimal(new int[] {
            31,
            0,
            0,
            0});
            this.nupMonthly.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nupMonthly.Name = "nupMonthly";
            this.nupMonthly.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nupMonthly.ValueChanged += new System.EventHandler(this.nupMonthly_ValueChanged);
            this.nupMonthly.Leave += new System.EventHandler(this.ValidateNupEntry);
            // 
            // nupEvery
            // 
            resources.ApplyResources(this.nupEvery, "nupEvery");
            this.nupEvery.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
            this.nupEvery.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nupEvery.Name = "nupEvery";
            this.nupEvery.Value = new decimal(new int[] {
            7,
            0,
            0,
            0});
            this.nupEvery.ValueChanged += new System.EventHandler(this.nupEvery_ValueChanged);
            this.nupEvery.Leave += new System.EventHandler(this.ValidateNupEntry);
            // 
            // rdBtnMonthly
            // 
            resources.ApplyResources(this.rdBtnMonthly, "rdBtnMonthly");
            this.rdBtnMonthly.Name = "rdBtnMonthly";
            this.rdBtnMonthly.UseVisualStyleBackColor = true;
            this.rdBtnMonthly.CheckedChanged += new System.EventHandler(this.rdBtnEvery_CheckedChanged);
            // 
            // rdBtnWeekly
            // 
            resources.ApplyResources(this.rdBtnWeekly, "rdBtnWeekly");
            this.rdBtnWeekly.Name = "rdBtnWeekly";
            this.rdBtnWeekly.UseVisualStyleBackColor = true;
            this.rdBtnWeekly.CheckedChanged += new System.EventHandler(this.rdBtnEvery_CheckedChanged);
            // 
            // rdBtnEvery
            // 
            resources.ApplyResources(this.rdBtnEvery, "rdBtnEvery");
            this.rdBtnEvery.Checked = true;
            this.rdBtnEvery.Name = "rdBtnEvery";
            this.rdBtnEvery.TabStop = true;
            this.rdBtnEvery.UseVisualStyleBackColor = true;
            this.rdBtnEvery.CheckedChanged += new System.EventHandler(this.rdBtnEvery_CheckedChanged);
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.cmbBxEventLog);
            this.tabPage1.Controls.Add(this.chkBxEventLog);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // cmbBxEventLog
            // 
            resources.ApplyResources(this.cmbBxEventLog, "cmbBxEventLog");
            this.cmbBxEventLog.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBxEventLog.FormattingEnabled = true;
            this.cmbBxEventLog.Items.AddRange(new object[] {
            resources.GetString("cmbBxEventLog.Items"),
            resources.GetString("cmbBxEventLog.Items1"),
            resources.GetString("cmbBxEventLog.Items2"),
            resources.GetString("cmbBxEventLog.Items3")});
            this.cmbBxEventLog.Name = "cmbBxEventLog";
            this.cmbBxEventLog.SelectedIndexChanged += new System.EventHandler(this.cmbBxEventLog_SelectedIndexChanged);
            // 
            // chkBxEventLog
            // 
            resources.ApplyResources(this.chkBxEventLog, "chkBxEventLog");
            this.chkBxEventLog.Name = "chkBxEventLog";
            this.chkBxEventLog.UseVisualStyleBackColor = true;
            this.chkBxEventLog.CheckedChanged += new System.EventHandler(this.chkBxEventLog_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tabPage2
            // 
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Controls.Add(this.txtBxReportingServerName);
            this.tabPage2.Controls.Add(this.label5);
            this.tabPage2.Controls.Add(this.chkBxReporting);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // txtBxReportingServerName
            // 
            resources.ApplyResources(this.txtBxReportingServerName, "txtBxReportingServerName");
            this.txtBxReportingServerName.Name = "txtBxReportingServerName";
            this.txtBxReportingServerName.Click += new System.EventHandler(this.txtBxReportingServerName_Click);
            this.txtBxReportingServerName.TextChanged += new System.EventHandler(this.txtBxReportingServerName_TextChanged);
            this.txtBxReportingServerName.Enter += new System.EventHandler(this.txtBxReportingServerName_Enter);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // chkBxReporting
            // 
            resources.ApplyResources(this.chkBxReporting, "chkBxReporting");
            this.chkBxReporting.Name = "chkBxReporting";
            this.chkBxReporting.UseVisualStyleBackColor = true;
            this.chkBxReporting.CheckedChanged += new System.EventHandler(this.chkBxReporting_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // tabPage3
            // 
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Controls.Add(this.txtBxAdditionalSubnets);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.chkBxDontBackupOverWan);
            this.tabPage3.Controls.Add(this.btnBrowseLogo);
            this.tabPage3.Controls.Add(this.txtBxLogoLocation);
            this.tabPage3.Controls.Add(this.chkBxDisplayLogo);
            this.tabPage3.Controls.Add(this.pctBxLogo);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // txtBxAdditionalSubnets
            // 
            resources.ApplyResources(this.txtBxAdditionalSubnets, "txtBxAdditionalSubnets");
            this.txtBxAdditionalSubnets.BackColor = System.Drawing.SystemColors.Window;
            this.txtBxAdditionalSubnets.Name = "txtBxAdditionalSubnets";
            this.txtBxAdditionalSubnets.TextChanged += new System.EventHandler(this.txtBxAdditionalSubnets_TextChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // chkBxDontBackupOverWan
            // 
            resources.ApplyResources(this.chkBxDontBackupOverWan, "chkBxDontBackupOverWan");
            this.chkBxDontBackupOverWan.Checked = true;
            this.chkBxDontBackupOverWan.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBxDontBackupOverWan.Name = "chkBxDontBackupOverWan";
            this.chkBxDontBackupOverWan.UseVisualStyleBackColor = true;
            this.chkBxDontBackupOverWan.CheckedChanged += new System.EventHandler(this.chkBxDontBackupOverWan_CheckedChanged);
            // 
            // btnBrowseLogo
            // 
            resources.ApplyResources(this.btnBrowseLogo, "btnBrowseLogo");
            this.btnBrowseLogo.Name = "btnBrowseLogo";
            this.btnBrowseLogo.UseVisualStyleBackColor = true;
            this.btnBrowseLogo.Click += new System.EventHandler(this.btnBrowseLogo_Click);
            // 
            // txtBxLogoLocation
            // 
            resources.ApplyResources(this.txtBxLogoLocation, "txtBxLogoLocation");
            this.txtBxLogoLocation.ForeColor = System.Drawing.Color.DarkGray;
            this.txtBxLogoLocation.Name = "txtBxLogoLocation";
            this.txtBxLogoLocation.TextChanged += new System.EventHandler(this.txtBxLogoLocation_TextChanged);
            this.txtBxLogoLocation.Enter += new System.EventHandler(this.txtBxLogoLocation_Enter);
            this.txtBxLogoLocation.Leave += new System.EventHandler(this.txtBxLogoLocation_Leave);
            // 
            // chkBxDisplayLogo
            // 
            resources.ApplyResources(this.chkBxDisplayLogo, "chkBxDisplayLogo");
            this.chkBxDisplayLogo.Checked = true;
            this.chkBxDisplayLogo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBxDisplayLogo.Name = "chkBxDisplayLogo";
            this.chkBxDisplayLogo.UseVisualStyleBackColor = true;
            this.chkBxDisplayLogo.CheckedChanged += new System.EventHandler(this.chkBxDisplayLogo_CheckedChanged);
            // 
            // pctBxLogo
            // 
            resources.ApplyResources(this.pctBxLogo, "pctBxLogo");
            this.pctBxLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pctBxLogo.Image = global::Pst_Backup_Agent.Properties.Resources.Pst_Backup_2013_128X128;
            this.pctBxLogo.Name = "pctBxLogo";
            this.pctBxLogo.TabStop = false;
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // FrmPstBackupAgent
            // 
            this.AcceptButton = this.btnApply;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPstBackupAgent";
            this.Load += new System.EventHandler(this.FrmPstBackupAgent_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPageFilesAndFolders.ResumeLayout(false);
            this.tabPageFilesAndFolders.PerformLayout();
            this.tabPageSchedule.ResumeLayout(false);
            this.grpBxSchedule.ResumeLayout(false);
            this.grpBxSchedule.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nupMonthly)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nupEvery)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pctBxLogo)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageFilesAndFolders;
        private System.Windows.Forms.TabPage tabPageSchedule;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.TextBox txtBxDestinationPath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckedListBox chkLstBxPstFilesToSave;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox grpBxSchedule;
        private System.Windows.Forms.ComboBox cmbBxWeekly;
        private System.Windows.Forms.ComboBox cmbBxEvery;
        private System.Windows.Forms.NumericUpDown nupMonthly;
        private System.Windows.Forms.NumericUpDown nupEvery;
        private System.Windows.Forms.RadioButton rdBtnMonthly;
        private System.Windows.Forms.RadioButton rdBtnWeekly;
        private System.Windows.Forms.RadioButton rdBtnEvery;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ComboBox cmbBxEventLog;
        private System.Windows.Forms.CheckBox chkBxEventLog;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TextBox txtBxReportingServerName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox chkBxReporting;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnBrowseDestination;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Button btnBrowseLogo;
        private System.Windows.Forms.TextBox txtBxLogoLocation;
        private System.Windows.Forms.CheckBox chkBxDisplayLogo;
        private System.Windows.Forms.PictureBox pctBxLogo;
        private System.Windows.Forms.CheckBox chkBxDontBackupOverWan;
        private System.Windows.Forms.TextBox txtBxCommonDestination;
        private System.Windows.Forms.CheckBox chkBxSaveNewPST;
        private System.Windows.Forms.Button btnBrowseCommonDestination;
        private System.Windows.Forms.CheckBox chkBxCompress;
        private System.Windows.Forms.TextBox txtBxAdditionalSubnets;
        private System.Windows.Forms.Label label6;

    }
}
