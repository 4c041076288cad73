/*
 * Shared helpers for the backup agent. They read the per-user PST entries from the current user's
 * registry hive and write event log messages, filtered by a configurable minimum severity. They
 * also normalise and translate destination paths, and create destination folders with explicit
 * NTFS rules through SIDHelper. Another group decides whether a destination counts as a WAN link.
 * It pings the destination host, finds the local IPv4 address and mask on that route, and compares
 * the subnets, first against the local one and then against extra CIDR ranges. Most helpers catch
 * their own exceptions and return a fallback: an empty string, null, an empty list or true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Pst_Backup_Agent
{
    public class Utilities
    {
        #region registry

        /// <summary>
        /// One PST file entry as stored under a registry subkey, with its source file, backup
        /// destination, backup flag and last successful backup time.
        /// </summary>
        internal struct RegistryEntry
        {
            #region fields

            private string _fullRegistryPath;
            private string _sourcePath;
            private string _destinationPath;
            private bool _toBackup;
            private DateTime _lastSuccessfulBackup;

            #endregion

            #region constructors
            /// <summary>
            /// Defaults: backup is enabled and the last backup time is the default DateTime, so a
            /// value that is never read from the registry still leaves a usable entry.
            /// </summary>
            internal RegistryEntry(string sourcePath)
            {
                _fullRegistryPath = string.Empty;
                _sourcePath = sourcePath;
                _destinationPath = string.Empty;
                _toBackup = true;
                _lastSuccessfulBackup = new DateTime();
            } 
            #endregion

            #region properties

            internal string
    FullRegistryPath
            {
                get { return this._fullRegistryPath; }
                set { this._fullRegistryPath = value; }
            }



            internal string
                SourcePath
            {
                get { return this._sourcePath; }
                set { this._sourcePath = value; }
            }

            internal string
                DestinationPath
            {
                get { return this._destinationPath; }
                set { this._destinationPath = value; }
            }

            internal bool
                ToBackup
            {
                get { return this._toBackup; }
                set { this._toBackup = value; }
            }

            internal DateTime
                LastSuccessfulBackup
            {
                get { return this._lastSuccessfulBackup; }
                set { this._lastSuccessfulBackup = value; }
            } 
            #endregion

            /// <summary>
            /// Returns the source path, so an entry shows as its source path wherever it is
            /// converted to a string.
            /// </summary>
            public override string ToString()
            {
                return SourcePath;
            }
        }

        /// <summary>
        /// Relative to HKEY_CURRENT_USER; PST entries live under its "PST Files" subkey, one subkey
        /// per file, and the trailing backslash lets subkey names be appended directly.
        /// </summary>
        private static string _settingsBaseRegistryKey = @"Software\PST Backup 2013\";

        #endregion

        #region logging

        /// <summary>
        /// Logging state is per instance, unlike the static helpers, so each caller passes its own
        /// Utilities object as the logger.
        /// </summary>
        private string _logSeverity = string.Empty;
        private int _logSeverityRank;
        private bool _isLogActivated;

        /// <summary>
        /// Setting the name also recomputes the numeric threshold, so the threshold should be
        /// changed only through this property; a null value throws when it is lowercased.
        /// </summary>
        internal string LogSeverity
        {
            get { return this._logSeverity; }
            set { this._logSeverity = value;
            LogSeverityRank = GetLogSeverityRankFromString(_logSeverity);
            }
        }

        /// <summary>
        /// Threshold compared against each message's severity in LogEvent; it starts at 0, so every
        /// message passes until LogSeverity is set.
        /// </summary>
        private int LogSeverityRank
        {
            get { return this._logSeverityRank; }
            set { this._logSeverityRank = value; }
        }

        internal bool IsLogActivated
        {
            get { return this._isLogActivated; }
            set { this._isLogActivated = value; }
        }

        /// <summary>
        /// Write to windows event log if log settings activated and minimum log severity is reached
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="message"></param>
        /// <param name="messageSeverity"></param>
        /// <param name="eventType"></param>
        /// <param name="logName"></param>
        /// <param name="sourceName"></param>
        internal void LogEvent(int eventID, string message, int messageSeverity, EventLogEntryType eventType = EventLogEntryType.Information, string logName = "Application", string sourceName = "Pst Backup 2013")
        {
            try
            {
                // Example: with LogSeverity "warning" the rank is 2, so a message with severity 1
                // is dropped and one with severity 3 is written.
                if (IsLogActivated && messageSeverity >= LogSeverityRank)
                {
                    // The "." machine name targets the local computer. Any failure to open or
                    // write the log is swallowed below, so logging never breaks the caller.
                    using (EventLog log = new EventLog(logName, ".", sourceName))
                    {
                        log.WriteEntry(message, eventType, eventID);
                    }
                }
            }
            catch (Exception) { }
        } 
        #endregion

        #region registry methods

        /// <summary>
        /// Get all PST entries from registry
        /// </summary>
        /// <returns></returns>
        internal static List<RegistryEntry> GetPstRegistryEntries()
        {
            // The list is returned even when the settings key cannot be read, so callers get an
            // empty list rather than an exception.
            List<RegistryEntry> _listRegistryEntries = new List<RegistryEntry>();

            try
            {
                // If the key does not exist OpenSubKey returns null, and the next line throws into
                // the outer catch, leaving the list empty.
                RegistryKey settingsKey = Registry.CurrentUser.OpenSubKey(_settingsBaseRegistryKey + @"PST Files");
                string[] subKeyNames = settingsKey.GetSubKeyNames();
                RegistryKey settingsSubKey;
                foreach (var subKeyName in subKeyNames)
                {
                    // A subkey that cannot be opened is skipped, and the remaining subkeys are
                    // still read.
                    try
                    {
                        settingsSubKey = settingsKey.OpenSubKey(subKeyName);
                        _listRegistryEntries.Add(GetPstRegistryEntry(settingsSubKey));
                        settingsSubKey.Close();
                    }
                    catch (Exception) { }
                }
                settingsKey.Close();
            }
            catch (Exception) { }

            return _listRegistryEntries;
        }

        /// <summary>
        /// Get RegistryEntry from registry subkey
        /// </summary>
        /// <param name="subKey"></param>
        /// <returns></returns>
        private static RegistryEntry GetPstRegistryEntry(RegistryKey subKey)
        {
            // Starts from the constructor defaults, so fields after a failed read keep them.
            RegistryEntry _registryEntry = new RegistryEntry(String.Empty);
            try
            {
                _registryEntry.FullRegistryPath = subKey.Name;
                // Values are read in order, and a missing value throws at that point. Example: if
                // DestinationPath is absent, SourcePath is set, DestinationPath stays empty,
                // ToBackup stays true and the entry is still returned.
                _registryEntry.SourcePath = subKey.GetValue("SourcePath").ToString();
                _registryEntry.DestinationPath = subKey.GetValue("DestinationPath").ToString();
                // Case-insensitive comparison: "True" and "TRUE" both enable backup, and anything
                // else disables it.
                _registryEntry.ToBackup = subKey.GetValue("ToBackup").ToString().ToLower() == "true";
                // Parsed with the current culture's date format, so the stored string must match
                // it or the previous default is kept.
                _registryEntry.LastSuccessfulBackup = Convert.ToDateTime(subKey.GetValue("LastSuccessfulBackup").ToString());
            }
            catch (Exception) { }
            return _registryEntry;
        }

        #endregion

        #region Misc Methods

        /// <summary>
        /// Return formatted value from registry
        /// </summary>
        /// <param name="candidateValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        internal static int GetCorrectIntValue(int candidateValue, int minValue, int maxValue, int defaultValue)
        {
            // Bounds are inclusive. Example: (0, 1, 10, 5) returns the default 5, while (10, 1,
            // 10, 5) returns 10.
            if (candidateValue < minValue || candidateValue > maxValue)
            {
                return defaultValue;
            }

            return candidateValue;
        }

        #endregion

        #region files methods

        /// <summary>
        /// Translate destination path : replace keywords by corresponging variable
        /// </summary>
        /// <param name="pathToTranslate"></param>
        /// <returns></returns>
        internal static string TranslateDestinationFolder(string pathToTranslate)
        {
            // Lowercasing the whole path makes the keyword match case-insensitive, but the
            // returned path is lowercased as well. Only the inserted logon keeps its case, so
            // "\\Srv\Backup\%WindowsLogin%" for user "User1" becomes "\\srv\backup\User1".
            pathToTranslate = pathToTranslate.ToLower();
            pathToTranslate = pathToTranslate.Replace("%windowslogin%", GetWindowsLogon());
            return pathToTranslate;
        }

        /// <summary>
        /// Return filename from a full path
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        internal static string GetFilenameFromFullPath(string fullpath)
        {
            // Stays empty when the file does not exist or the path is invalid, so an empty result
            // means "no such file".
            string _filename = string.Empty;
            try
            {
                FileInfo sourceFileInfo = new FileInfo(fullpath);
                if (sourceFileInfo.Exists)
                {
                    _filename = sourceFileInfo.Name;
                }
            }
            catch (Exception) { }
            return _filename;
        }

        /// <summary>
        /// Delete file with no exception
        /// </summary>
        /// <param name="fullPath"></param>
        internal static void DeleteFile(string fullPath)
        {
            try
            {
                // Errors such as a locked or missing file are ignored, so callers cannot tell
                // whether the delete succeeded.
                File.Delete(fullPath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Delete folder with no exception
        /// </summary>
        /// <param name="fullPath"></param>
        internal static void DeleteFolder(string fullPath)
        {
            try
            {
                // Deletes recursively, including all contents; failures are ignored.
                Directory.Delete(fullPath, true);
            }
            catch (Exception) { }
        }

        #endregion

        #region system methods

        internal static string GetWindowsLogon()
        {
            return Environment.UserName;
        }

        internal static string GetComputerName()
        {
            string _computerName = string.Empty;
            try
            {
                // Falls back to an empty string if the name cannot be read.
                _computerName = Environment.MachineName;
            }
            catch (Exception) { }
            return _computerName;
        }

        #endregion

        #region network methods

        /// <summary>
        /// Check if destination path is on a WAN link
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="additionalSubnets"></param>
        /// <returns></returns>
        public static bool IsWanLink(string destination, string additionalSubnets)
        {
            // A destination counts as LAN only if the route to it is IPv4 and the remote host is
            // in the local subnet or one of the extra CIDR ranges. Every other outcome, including
            // any exception, falls through to return true.
            try
            {
                // Init ping
                Ping pingSender = new Ping();

                // Get remote host name
                string remotehost = GetHostName(destination);

                // Send ping request
                PingReply reply;
                using (pingSender)
                {
                    // Local drive paths resolve to "LocalHost", so they are pinged too; a timeout
                    // or unreachable host gives a non-success status and therefore true.
                    reply = pingSender.Send(remotehost, 3000); // 3s timeout
                }

                if (reply.Status == IPStatus.Success)
                {
                    // Get remote address
                    IPAddress remoteAddress = reply.Address;

                    // Check for IPv4
                    if (remoteAddress.AddressFamily != AddressFamily.InterNetwork)
                    {
                        return true;
                    }

                    // Get local address of the route to remote address
                    IPAddress _localAddress = GetLocalAddress(remoteAddress);

                    // GetLocalAddress may return null; that throws here and ends in the catch,
                    // which also returns true.
                    if (_localAddress.AddressFamily != AddressFamily.InterNetwork)
                    {
                        return true;
                    }

                    // Get local address subnet mask
                    IPAddress subnet = GetSubnetMask(_localAddress);

                    // A null mask, when the local address is on no interface, likewise throws here
                    // and leads to true.
                    if (subnet.AddressFamily != AddressFamily.InterNetwork)
                    {
                        return true;
                    }

                    if (IsInSameSubnet(_localAddress, remoteAddress, subnet))
                    {
                        return false;
                    }

                    foreach(var additionalSubnet in additionalSubnets.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (IsInSameSubnet(_localAddress, additionalSubnet))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception) { }

            // Reached on ping failure, on no subnet match, or after any exception.
            return true;
        }

        /// <summary>
        /// Extract host name from UNC path or drive letter
        /// </summary>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static string GetHostName(string destination)
        {
            // Default when the destination is a drive letter path or matches neither UNC pattern.
            string host = "LocalHost";
            try
            {
                // Destination is a local drive
                Regex driveRegex = new Regex(@"^[A-Za-z]{1}:\\", RegexOptions.IgnoreCase);
                // Example: "D:\Backup" matches and goes straight to the "LocalHost" result.
                if (!driveRegex.IsMatch(destination))
                {
                    // Destination is a UNC path, starting with a host IP address
                    Regex ipAddressRegex = new Regex(@"^\\\\[0-9]+\.[0-9]+\.[0-9]+\.[0-9]+\\", RegexOptions.IgnoreCase);
                    // The IP pattern checks only the shape of the digits and dots, not that each
                    // octet is 255 or below, and it is tried before the host-name pattern.
                    if (ipAddressRegex.IsMatch(destination))
                    {
                        string IPAddress = ipAddressRegex.Match(destination).Captures[0].ToString();
                        return IPAddress.Substring(2, IPAddress.LastIndexOf('\\') - 2); // Extract IP Address
                    }
                    else
                    {
                        // Destination is a UNC path, starting with a host name
                        Regex hostNameRegex = new Regex(@"^\\\\[A-Za-z0-9\.\-]+\\", RegexOptions.IgnoreCase);
                        // Host names may contain letters, digits, dots and hyphens, so both short
                        // names and fully qualified names match.
                        if (hostNameRegex.IsMatch(destination))
                        {
                            string FQDN = hostNameRegex.Match(destination).Captures[0].ToString();
                            // Example: "\\files.corp.local\pst\" gives "files.corp.local".
                            return FQDN.Substring(2, FQDN.LastIndexOf('\\') - 2); // Extract FQDN
                        }
                    }
                }
            }
            catch (Exception) { }

            return host;
        }

        public static string GetFormattedFolder(string folder)
        {
            // Only one trailing backslash is removed after trimming. Example: " D:\Backup\ "
            // becomes "D:\Backup", while "D:\" becomes "D:".
            folder = folder.Trim();
            if (folder.EndsWith(@"\"))
            {
                folder = folder.Substring(0, folder.Length - 1);
            }
            return folder;
        }

        #endregion

        #region IP Net Methods

        /// <summary>
        /// Find the local Ipv4 Address used to reach a host IPv4 Address
        /// </summary>
        /// <param name="remoteAddress"></param>
        /// <returns></returns>
        public static IPAddress GetLocalAddress(IPAddress remoteAddress)
        {
            IPAddress localAddress = null;
            // Unlike most helpers this one throws for bad input instead of returning a fallback.
            if (remoteAddress == null || remoteAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException("'remoteAddress' must be an IPV4 address.");
            }

            try
            {
                // Setup specialized UDPClient, UDP is quite unique since you don't necessarily need 
                // to be bound in order to send to a remote host, it will rebind everytime you send
                // if it has to.

                UdpClient _mySocket = new UdpClient(remoteAddress.ToString(), 1); // Port not relevant

                // Extract bound client endpoint
                IPEndPoint _endPoint = (IPEndPoint)_mySocket.Client.LocalEndPoint;

                // Get IP address from client endpoint
                localAddress = _endPoint.Address;
                _mySocket.Close();
                // The endpoint chosen for the route is normally of the same family as the remote
                // address; this check makes a non-IPv4 result come back as null. Any socket
                // failure also leaves null.
                if (localAddress.AddressFamily != AddressFamily.InterNetwork)
                {
                    return null;
                }
            }
            catch (Exception) { }

            return localAddress;
        }

        /// <summary>
        /// Gets IPv4 subnet mask of computer from local IPv4 address
        /// </summary>
        /// <param name="localAddress"></param>
        /// <returns></returns>
        public static IPAddress GetSubnetMask(IPAddress localAddress)
        {
            // Throws for null or non-IPv4 input; a lookup that finds nothing returns null instead.
            if (localAddress == null || localAddress.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException("'localAddress' must be an IPV4 address.");
            }

            try
            {
                // Browse all interfaces
                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // Get IP properties for each interface
                    IPInterfaceProperties IPProperties = networkInterface.GetIPProperties();

                    foreach (UnicastIPAddressInformation unicastAddress in IPProperties.UnicastAddresses)
                    {
                        // Find the unicast information for the connexion address
                        if (unicastAddress.Address.Equals(localAddress))
                        {
                            // Return the IPv4 subnet mask associated 
                            return unicastAddress.IPv4Mask;
                        }
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Checks if two IPv4 addresses are in same subnet
        /// </summary>
        /// <param name="localAddress"></param>
        /// <param name="remoteAddress"></param>
        /// <param name="subnetMask"></param>
        /// <returns></returns>
        public static bool IsInSameSubnet(IPAddress localAddress, IPAddress remoteAddress, IPAddress subnetMask)
        {
            // Both addresses are masked with the same mask, and GetSubnetAddress throws if either
            // address or the mask is null or not IPv4.
            IPAddress _localSubnet = GetSubnetAddress(localAddress, subnetMask);
            IPAddress _remoteSubnet = GetSubnetAddress(remoteAddress, subnetMask);

            return _localSubnet.Equals(_remoteSubnet);
        }

        /// <summary>
        /// Check if local IPv4 local address is in remote IPv4 subnet in CIDR notation (i.e. 192.168.0.0/24)
        /// </summary>
        /// <param name="localAddress"></param>
        /// <param name="CIDRsubnet"></param>
        /// <returns></returns>
        public static bool IsInSameSubnet(IPAddress localAddress, string CIDRsubnet)
        {
            // Extract remote subnet Ip address and subnet mask from CIDR notation
            IPAddress remoteAddress = GetIPAddressFromCIDRSubnet(CIDRsubnet);
            // Either part can be null when the CIDR string is malformed, and the comparison below
            // then throws ArgumentException.
            IPAddress subnetMask = GetSubnetMaskFromCIDRSubnet(CIDRsubnet);

            return IsInSameSubnet(localAddress, remoteAddress, subnetMask);
        }

        /// <summary>
        /// Get an IPv4 addres from an IPv4 subnet CIDR notation
        /// </summary>
        /// <param name="CIDRSubnet"></param>
        /// <returns></returns>
        public static IPAddress GetIPAddressFromCIDRSubnet(string CIDRSubnet)
        {
            // Without a slash there is no prefix length, and null is returned.
            if (CIDRSubnet.Contains("/"))
            {
                // Get parts
                string subnetIP = CIDRSubnet.Substring(0, CIDRSubnet.IndexOf('/'));

                // Convert each byte from string in byte
                string[] parts = subnetIP.Split(new char[] { '.' });
                if (parts.Length == 4)
                {
                    byte[] result = new byte[parts.Length];

                    for (int i = 0; i < parts.Length; i++)
                    {
                        // Any part that is not 0 to 255 makes the whole result null.
                        if (!Byte.TryParse(parts[i], out result[i]))
                            return null;
                    }

                    return new IPAddress(result);
                }
            }
            return null;
        }

        /// <summary>
        /// Get an IPv4 subnet mask from CIDR notation
        /// </summary>
        /// <param name="CIDRSubnet"></param>
        /// <returns></returns>
        public static IPAddress GetSubnetMaskFromCIDRSubnet(string CIDRSubnet)
        {
            if (CIDRSubnet.Contains("/"))
            {
                // Extract bits numbers
                int bitsNumber = 0;
                // The text after the slash must be an integer, or null is returned.
                if (!int.TryParse(CIDRSubnet.Substring(CIDRSubnet.IndexOf('/') + 1), out bitsNumber))
                    return null;

                // Compute subnet mask
                byte[] result = new byte[4];
                int i = 0;
                // Each full 8 bits fills one byte with 255. Example: /20 gives 255.255 with 4 bits
                // left, and the switch sets the third byte to 240, giving 255.255.240.0.
                while (bitsNumber >= 8) // While mask is bigger than 8
                {
                    result[i] = 255; // Full is 255
                    bitsNumber = bitsNumber - 8;
                    i++;
                }
                // Leftover bits set the top bits of the next byte. A prefix above 32 runs past the
                // four bytes and throws IndexOutOfRangeException, and a prefix of 0 or less leaves
                // 0.0.0.0.
                if (bitsNumber > 0)
                {
                    switch (bitsNumber)
                    {
                        case 1:
                            result[i] = 128;
                            break;
                        case 2:
                            result[i] = 192;
                            break;
                        case 3:
                            result[i] = 224;
                            break;
                        case 4:
                            result[i] = 240;
                            break;
                        case 5:
                            result[i] = 248;
                            break;
                        case 6:
                            result[i] = 252;
                            break;
                        case 7:
                            result[i] = 254;
                            break;
                    }
                }

                return new IPAddress(result);
            }
            return null;
        }

        /// <summary>
        /// Returns an IPv4 subnet address from an IPv4 address and its subnet mask
        /// </summary>
        /// <param name="ipv4Address"></param>
        /// <param name="subnetMask"></param>
        /// <returns></returns>
        public static IPAddress GetSubnetAddress(IPAddress ipv4Address, IPAddress subnetMask)
        {
            // Both inputs must be non-null IPv4 addresses; otherwise an ArgumentException is
            // thrown to the caller rather than returning null.
            if (ipv4Address == null || subnetMask == null || ipv4Address.AddressFamily != AddressFamily.InterNetwork || subnetMask.AddressFamily != AddressFamily.InterNetwork)
            {
                throw new ArgumentException("'ipv4Address' and 'subnetMask' must be both IPV4 address");
            }

            try
            {
                byte[] localBytes = ipv4Address.GetAddressBytes();
                byte[] subnetBytes = subnetMask.GetAddressBytes();

                if (localBytes.Length == subnetBytes.Length)
                {
                    byte[] computedBytes = new byte[subnetBytes.Length];
                    for (int i = 0; i < subnetBytes.Length; i++)
                    {
                        // And operation between IP address and its subnet mask
                        computedBytes[i] = (byte)(localBytes[i] & subnetBytes[i]);
                    }
                    return new IPAddress(computedBytes);
                }
            }
            catch (Exception) { }

            return null;
        }

        #endregion

        #region Security Methods
        private int GetLogSeverityRankFromString(string logSeverity)
        {
            // The comparison ignores case. Ranks run from 0 (debug) to 3 (error), and an unknown
            // name maps to 0, so every message is logged.
            switch (logSeverity.ToLower())
            {
                case "debug": return 0;
                case "information": return 1;
                case "warning": return 2;
                case "error": return 3;
                default: return 0;
            }

        }

        internal static void CreateFolderWithNTFSPermissions(string folderFullPath, bool setExclusiveNTFSPermissions, string additionalFullControl, string additionalReadWrite, Utilities logger)
        {
            // Errors while creating the folder or applying its ACL are not caught here and reach
            // the caller; only per-user rule failures are logged and skipped.
            DirectoryInfo dInfo = new DirectoryInfo(folderFullPath);

            // Create Parent folder if not exists
            if (!dInfo.Parent.Exists)
                dInfo.Parent.Create();
            
            // Create folder
            dInfo.Create();

            // Set exclusive NTFS permissions
            if (setExclusiveNTFSPermissions)
            {
                // Get folder access control
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // Set explicit permissions only
                dSecurity.SetAccessRuleProtection(true, false);

                // Give read/write access to user
                SIDHelper.AddReadWriteAccess(dSecurity, Environment.UserName);

                // Give full control access to system
                SecurityIdentifier systemID = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                // Rules are only added to the in-memory security object here; nothing changes on
                // disk until SetAccessControl is called at the end. Before this, inheritance was
                // switched off and inherited rules discarded, so the folder gets only the rules
                // added in this block.
                SIDHelper.AddAccessRule(dSecurity, SIDHelper.GetFullControlAccessRule(systemID));

                // Give read/write access to users
                if (!string.IsNullOrEmpty(additionalReadWrite))
                {
                    // The list is semicolon-separated, and empty items are dropped.
                    try
                    {
                        foreach (var user in additionalReadWrite.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            try
                            {
                                // One account that cannot be resolved or added does not stop the
                                // others; its failure is logged as event 20015 with severity 3.
                                SIDHelper.AddReadWriteAccess(dSecurity, user);
                            }
                            catch (Exception ex)
                            {
                                // Severity 3 is the error rank, so this is written whenever
                                // logging is activated.
                                logger.LogEvent(20015, "Unable to set Read/Write permissions to destination folder. " + ex.Message, 3, EventLogEntryType.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogEvent(20015, "Unable to set Read/Write permissions to destination folder. " + ex.Message, 3, EventLogEntryType.Error);
                    }
                }

                // Give full control access to users
                if (!string.IsNullOrEmpty(additionalFullControl))
                {
                    try
                    {
                        // Same handling as the read/write list, but failures are logged as event
                        // 20016.
                        foreach (var user in additionalFullControl.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            try
                            {
                                // Each account is handled on its own, so a bad entry only skips
                                // that account.
                                SIDHelper.AddFullControlAccess(dSecurity, user);
                            }
                            catch (Exception ex)
                            {
                                logger.LogEvent(20016, "Unable to set Full Control permissions to destination folder. " + ex.Message, 3, EventLogEntryType.Error);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogEvent(20016, "Unable to set Full Control permissions to destination folder. " + ex.Message, 3, EventLogEntryType.Error);
                    }
                }

                // Affect modified security to folder
                dInfo.SetAccessControl(dSecurity);
            }
        }
        #endregion

        internal static string GetTempFolder()
        {
            string _retVal = string.Empty;
            try
            {
                // Local application data is the first choice, and the Temp environment variable is
                // used only if that lookup throws.
                _retVal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            catch (Exception) 
            {
                _retVal = Environment.GetEnvironmentVariable("Temp");
            }
            // Appends "\PstBackup\" plus the first 8 hex characters of a new GUID, for example
            // "...\PstBackup\3f2a9c1b\", so each call gets a separate folder; the trailing
            // backslash lets callers append file names directly.
            _retVal = _retVal + @"\PstBackup\" + Guid.NewGuid().ToString().Substring(0, 8) + @"\";
            if (!Directory.Exists(_retVal))
            {
                // CreateDirectory also creates the PstBackup parent if needed, and errors here are
                // not caught.
                Directory.CreateDirectory(_retVal);
            }
            return _retVal;
        }
    }
}
