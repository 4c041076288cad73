/*
 * Starts the backup agent. With no arguments it shows the backup form as a modal window. When the
 * first argument is "-save", it runs the backup straight away without showing the form.
 */
using System;
using System.Windows.Forms;

namespace Pst_Backup_Agent
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            FrmPstBackupAgent frmBackup = new FrmPstBackupAgent();
            if (args.Length == 0)
            {
                frmBackup.ShowDialog();
            }
            else
            {
                // The argument is matched case-insensitively, and any other first argument exits
                // without doing anything.
                switch (args[0].ToLower())
                {
                    case "-save":
                        frmBackup.BackupFiles();
                        break;
                    default:
                        return;
                }
            }
        }
    }
}
