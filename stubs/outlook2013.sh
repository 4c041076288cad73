#!/bin/sh
# Stand-in for Outlook 2013 and the product's Outlook add-in, which are not in this source.
# Outlook's presence is its registry key; the add-in records the PST files in the registry and
# starts the agent with -save. This script does those three things and nothing else.
#   outlook2013.sh install                          mark Outlook 2013 as installed (HKLM)
#   outlook2013.sh addpst SOURCE DEST [LASTBACKUP]  record a PST file, ticked for backup
#   outlook2013.sh save                             start the agent's backup run (-save)
set -e
here=$(cd "$(dirname "$0")" && pwd)
case "$1" in
install)
    csharp -e 'Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Office\15.0\Outlook\InstallRoot", "Path", @"C:\Program Files\Microsoft Office\Office15\");' ;;
addpst)
    PST_SOURCE="$2" PST_DEST="$3" PST_LAST="${4:-}" PST_KEY=$(printf '%s' "$2" | md5sum | cut -c1-8) \
    csharp -e 'var e = (System.Func<string, string>)System.Environment.GetEnvironmentVariable;
var k = @"HKEY_CURRENT_USER\Software\PST Backup 2013\PST Files\" + e("PST_KEY");
Microsoft.Win32.Registry.SetValue(k, "SourcePath", e("PST_SOURCE"));
Microsoft.Win32.Registry.SetValue(k, "DestinationPath", e("PST_DEST"));
Microsoft.Win32.Registry.SetValue(k, "ToBackup", "True");
if (e("PST_LAST") != "") Microsoft.Win32.Registry.SetValue(k, "LastSuccessfulBackup", e("PST_LAST"));' ;;
save)
    mono "$here/../PstBackupAgent/bin/Debug/net48/Pst Backup Agent.exe" -save ;;
*)
    sed -n '2,8p' "$0"; exit 1 ;;
esac
