/*
 * Reads the command-line switches into a deployment action and a silent flag, checks the registry
 * for an Outlook 2013 install path, and only then hands both values to the setup form to run the
 * deployment. If Outlook is not found, a message box reports it unless silent mode was chosen.
 * Registry errors are reported the same way. Parsing comes first because the silent flag controls
 * whether the check may show message boxes.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Setup_Pst_Backup_2013
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Arguments Args = GetArguments(args);

            if (IsOutlook2013Installed(Args.IsSilent))
            {
                // Both calls must run before any form is created. Otherwise
                // SetCompatibleTextRenderingDefault throws.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                frmSetup frmSetup = new frmSetup(Args.DeploymentAction, Args.IsSilent);
                frmSetup.PerformeDeployment();
            }
            else if (!Args.IsSilent)   
            {
                MessageBox.Show("Can't find Outlook 2013 on this computer.");
            }
        }

        /// <summary>
        /// Check command line arguments
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <returns>Installation parameters</returns>
        private static Arguments GetArguments(string[] args)
        {
            // With no arguments the defaults apply: install, with messages shown.
            Arguments Args = new Arguments();
            Args.DeploymentAction = frmSetup.Actions.Install;
            Args.IsSilent = false;

            // Arguments are applied in order, so the last action switch wins. For example,
            // "/action=uninstall install" ends as Install.
            foreach (string arg in args)
            {
                // Lowercasing makes matching case-insensitive, so "/Action=Install" from the help
                // text matches "/action=install".
                string thisArg = arg.ToLower();

                switch (thisArg)
                {
                    case "/action=install":
                    case "-action=install":
                    case "action=install":
                    case "install":
                        Args.DeploymentAction = frmSetup.Actions.Install;
                        break;
                    case "/action=uninstall":
                    case "-action=uninstall":
                    case "action=uninstall":
                        Args.DeploymentAction = frmSetup.Actions.Uninstall;
                        break;
                    case "/s":
                    case "-s":
                    case "s":
                    case "/silent":
                    case "-silent":
                    case "silent":
                        Args.IsSilent = true;
                        break;
                    // Unrecognised arguments are ignored. After the help text is shown, parsing
                    // simply moves on to the next argument.
                    default:
                        if ((thisArg == "/?") || (thisArg == "-?") || (thisArg == "?"))
                            MessageBox.Show("Allow to Install or Uninstall 'Pst Backup 2013'" + "\r\n" +
                                            " - /Action=Install : to install the software" + "\r\n" +
                                            " - /Action=Uninstall : to uninstall the software" + "\r\n" +
                                            " - /s : to performe a silent installation/uninstallation");
                        break;

                }
            }

            return Args;
        }

        /// <summary>
        /// Holds the parsed result. As a struct, it is returned to Main by value.
        /// </summary>
        private struct Arguments
        {
            internal frmSetup.Actions DeploymentAction { get; set; }
            internal Boolean IsSilent { get; set; }
        }

        /// <summary>
        /// Get 'Outlook 2013' registry keys in 32bits and 64bits Windows OS
        /// </summary>
        /// <param name="silent">True for silent mode, false to show messages</param>
        /// <returns>True if Outlook 2013 is install, else return false</returns>
        private static Boolean IsOutlook2013Installed(Boolean silent)
        {
            try
            {
                // The plain path is read first; on a 64-bit OS a 32-bit process is redirected
                // there to Wow6432Node anyway, so the second path covers a 64-bit process finding
                // a 32-bit install.
                // The keys are closed on every path, including the early returns and an exception.
                using (RegistryKey outlookRegistry = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Office\\15.0\\Outlook\\InstallRoot", false))
                using (RegistryKey outlookRegistryWow6432Node = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\15.0\\Outlook\\InstallRoot", false))
                {
                    // The Wow6432Node key is only consulted when the plain key is missing. If the
                    // plain key exists but its Path value is missing or empty, the result is
                    // false.
                    if (outlookRegistry != null)
                    {
                        // A Path value that is not a string makes this cast throw
                        // InvalidCastException, which the catch below handles.
                        String outlookPath = (String)outlookRegistry.GetValue("Path");
                        if (!String.IsNullOrEmpty(outlookPath))
                            return true;
                    }
                    else if (outlookRegistryWow6432Node != null)
                    {
                        String outlookPath = (String)outlookRegistryWow6432Node.GetValue("Path");
                        if (!String.IsNullOrEmpty(outlookPath))
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as denied registry access, ends up as a false result, so
                // Main treats it as Outlook not being installed.
                if (!silent)
                    MessageBox.Show(ex.Message);
            }

            // Reached when neither key yields a non-empty Path, or after an exception.
            return false;
        }
    }
}
