/*
 * Holds one file's backup details as plain settable properties; the constructor defaults every
 * property except File to empty paths, false flags, zero sizes and UTC timestamps.
 */
using System;
using RegistryEntry = Pst_Backup_Agent.Utilities.RegistryEntry;

namespace Pst_Backup_Agent
{
    class FileMessage
    {
        internal FileMessage()
        {
            LocalPath = String.Empty;
            RemotePath = String.Empty;
            Backup = false;
            ScheduledForBackup = false;
            // Result starts as "Ping", not empty.
            Result = "Ping";
            Size = 0L;
            CompressedSize = 0L;
            Compressed = false;
            // Both times are read at construction, so an untouched message shows a near-zero span.
            StartTime = DateTime.Now.ToUniversalTime();
            EndTime = DateTime.Now.ToUniversalTime();
        }

        #region Properties

        /// <summary>
        /// File gets no default, so it stays null until assigned.
        /// </summary>
        internal RegistryEntry File { get; set; }
        internal string LocalPath { get; set; }
        internal string RemotePath { get; set; }
        internal bool Backup { get; set; }
        internal bool ScheduledForBackup { get; set; }
        internal string Result { get; set; }
        internal long Size { get; set; }
        internal long CompressedSize { get; set; }
        internal bool Compressed { get; set; }
        internal DateTime StartTime { get; set; }
        internal DateTime EndTime { get; set; }

        #endregion
    }
}
