using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace Pst_Backup_Agent
{
    /// <summary>
    /// The agent's settings, read from the registry. Local settings live under
    /// HKEY_CURRENT_USER\Software\PST Backup 2013, policy (GPO) settings under
    /// HKEY_CURRENT_USER\Software\Policies\PST Backup 2013. Each value is named as its property.
    /// </summary>
    internal class ApplicationSettings
    {
        /// <summary>
        /// Chooses which of the two registry keys an instance reads. Only a Local instance ever
        /// gets a generated ClientID.
        /// </summary>
        internal enum SourceSettings
        {
            Local,
            GPO
        }

        #region fields

        /// <summary>
        /// Path relative to HKEY_CURRENT_USER. SaveLocalSettings writes back to this same key.
        /// </summary>
        private string _registryKey;

        /// <summary>
        /// Names of the values found in the registry key.
        /// </summary>
        private List<string> _definedValues = new List<string>();

        #endregion

        #region constructor

        /// <summary>
        /// Values missing from the registry keep the settings window's starting values.
        /// </summary>
        internal ApplicationSettings(SourceSettings source)
        {
            _registryKey = (source == SourceSettings.GPO) ? @"Software\Policies\PST Backup 2013" : @"Software\PST Backup 2013";

            // OpenSubKey returns null when the key is absent. Every Read... call then returns its
            // default and no value is marked as defined.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(_registryKey);
            ClientID = ReadString(key, "ClientID", String.Empty);
            FilesAndFoldersDestinationPath = ReadString(key, "FilesAndFoldersDestinationPath", String.Empty);
            FilesAndFoldersCompressFiles = ReadBool(key, "FilesAndFoldersCompressFiles", false);
            SchedulePolicy = ReadString(key, "SchedulePolicy", "Every");
            // These ranges match the form's spinners and combo: interval 1–365, weekly day 0–6 (an
            // index into the culture's week), monthly day 1–31.
            ScheduleEveryInterval = ReadInt(key, "ScheduleEveryInterval", 1, 365, 7);
            ScheduleEveryUnit = ReadString(key, "ScheduleEveryUnit", "Days");
            ScheduleWeeklyDay = ReadInt(key, "ScheduleWeeklyDay", 0, 6, 6);
            ScheduleMonthlyDay = ReadInt(key, "ScheduleMonthlyDay", 1, 31, 1);
            EventLogActivated = ReadBool(key, "EventLogActivated", false);
            EventLogSeverity = ReadString(key, "EventLogSeverity", "Information");
            ReportingServer = ReadString(key, "ReportingServer", String.Empty);
            // The policy locks the logo only when it names one.
            BackupAgentLogoPath = ReadString(key, "BackupAgentLogoPath", (source == SourceSettings.Local) ? "Default Logo" : String.Empty);
            BackupAgentDontBackupThroughtWan = ReadBool(key, "BackupAgentDontBackupThroughtWan", true);
            BackupAgentAdditionalSubnets = ReadString(key, "BackupAgentAdditionalSubnets", String.Empty);
            BackupAgentSetExclusiveNTFSPermissions = ReadBool(key, "BackupAgentSetExclusiveNTFSPermissions", false);
            BackupAgentAdditionalNTFSFullcontrol = ReadString(key, "BackupAgentAdditionalNTFSFullcontrol", String.Empty);
            BackupAgentAdditionalNTFSReadWrite = ReadString(key, "BackupAgentAdditionalNTFSReadWrite", String.Empty);
            if (key != null)
            {
                key.Close();
            }

            // The client ID names this computer in the reports: it is made once and kept.
            if (source == SourceSettings.Local && String.IsNullOrEmpty(ClientID))
            {
                ClientID = Guid.NewGuid().ToString();
                Registry.SetValue(@"HKEY_CURRENT_USER\" + _registryKey, "ClientID", ClientID);
            }
        }

        #endregion

        #region properties

        internal string ClientID { get; set; }
        internal string FilesAndFoldersDestinationPath { get; set; }
        internal bool FilesAndFoldersCompressFiles { get; set; }
        internal string SchedulePolicy { get; set; }
        internal int ScheduleEveryInterval { get; set; }
        internal string ScheduleEveryUnit { get; set; }
        internal int ScheduleWeeklyDay { get; set; }
        internal int ScheduleMonthlyDay { get; set; }
        internal bool EventLogActivated { get; set; }
        internal string EventLogSeverity { get; set; }
        internal string ReportingServer { get; set; }
        internal string BackupAgentLogoPath { get; set; }
        internal bool BackupAgentDontBackupThroughtWan { get; set; }
        internal string BackupAgentAdditionalSubnets { get; set; }
        internal bool BackupAgentSetExclusiveNTFSPermissions { get; set; }
        internal string BackupAgentAdditionalNTFSFullcontrol { get; set; }
        internal string BackupAgentAdditionalNTFSReadWrite { get; set; }

        /// <summary>
        /// A flag is true whenever the value exists in the key, even when it holds an empty string.
        /// Only these values can lock a control by presence alone.
        /// </summary>
        internal bool IsFilesAndFoldersDestinationPathDefine { get { return _definedValues.Contains("FilesAndFoldersDestinationPath"); } }
        internal bool IsFilesAndFoldersCompressFilesDefine { get { return _definedValues.Contains("FilesAndFoldersCompressFiles"); } }
        internal bool IsSchedulePolicyDefine { get { return _definedValues.Contains("SchedulePolicy"); } }
        internal bool IsEventLogSeverityDefine { get { return _definedValues.Contains("EventLogSeverity"); } }
        internal bool IsBackupAgentDontBackupThroughtWanDefine { get { return _definedValues.Contains("BackupAgentDontBackupThroughtWan"); } }
        internal bool IsBackupAgentAdditionalSubnetsDefine { get { return _definedValues.Contains("BackupAgentAdditionalSubnets"); } }

        #endregion

        #region methods

        /// <summary>
        /// Every value that the policy defines replaces the local one.
        /// </summary>
        internal void OverrideLocalSettingsWithGPOSettings(ApplicationSettings gpoSettings)
        {
            // Each recorded name must match a property name exactly, because the property is
            // looked up by that name. A value the policy defines replaces the local one even when
            // it is empty.
            foreach (string valueName in gpoSettings._definedValues)
            {
                PropertyInfo property = typeof(ApplicationSettings).GetProperty(valueName, BindingFlags.Instance | BindingFlags.NonPublic);
                property.SetValue(this, property.GetValue(gpoSettings));
            }
        }

        /// <summary>
        /// Writes every value to the registry key these settings were read from.
        /// </summary>
        internal void SaveLocalSettings()
        {
            // CreateSubKey opens the key or makes it when it is absent.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(_registryKey);
            foreach (PropertyInfo property in typeof(ApplicationSettings).GetProperties(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                // The Is...Define flags are read-only: every writable property is a value.
                if (!property.CanWrite)
                {
                    continue;
                }
                object value = property.GetValue(this);
                // Ints are written as DWORD and everything else as a string. Bools therefore
                // become "True"/"False", which ReadBool reads back.
                if (value is int)
                {
                    key.SetValue(property.Name, value, RegistryValueKind.DWord);
                }
                else
                {
                    key.SetValue(property.Name, value.ToString());
                }
            }
            key.Close();
        }

        private object ReadValue(RegistryKey key, string valueName)
        {
            // Only values that exist are recorded. The Is...Define flags and the policy override
            // therefore see exactly what the key holds.
            object value = (key != null) ? key.GetValue(valueName) : null;
            if (value != null)
            {
                _definedValues.Add(valueName);
            }
            return value;
        }

        private string ReadString(RegistryKey key, string valueName, string defaultValue)
        {
            object value = ReadValue(key, valueName);
            return (value != null) ? value.ToString() : defaultValue;
        }

        /// <summary>
        /// Accepts "True"/"False" strings as well as 1/0 DWORDs.
        /// </summary>
        private bool ReadBool(RegistryKey key, string valueName, bool defaultValue)
        {
            object value = ReadValue(key, valueName);
            if (value == null)
            {
                return defaultValue;
            }
            // A DWORD 1 or the string "TRUE" gives true. 0, 2 or "yes" give false.
            return value.ToString() == "1" || value.ToString().ToLower() == "true";
        }

        private int ReadInt(RegistryKey key, string valueName, int minValue, int maxValue, int defaultValue)
        {
            int number;
            object value = ReadValue(key, valueName);
            // A DWORD reads back as a number whose text parses. A string such as "7 days" gives
            // the default. The bounds are then handed to Utilities.GetCorrectIntValue.
            if (value == null || !int.TryParse(value.ToString(), out number))
            {
                return defaultValue;
            }
            return Utilities.GetCorrectIntValue(number, minValue, maxValue, defaultValue);
        }

        #endregion
    }
}
