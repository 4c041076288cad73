using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Pst_Backup_Agent
{
	/// <summary>
	/// Counts down before shutting the computer down, once the backup is finished. The user can
	/// cancel.
	/// </summary>
	public partial class FrmShutdownComputer : Form
	{
		private Utilities logger;
		private int secondsLeft = 30;

		internal FrmShutdownComputer (Utilities logger)
		{
			InitializeComponent ();
			this.logger = logger;
			// The label is set before the first tick, so the dialog opens showing 30 seconds. The
			// timer only fires one second later.
			UpdateCountdown ();
			tmrCountdown.Start ();
		}

		private void UpdateCountdown ()
		{
			lblMessage.Text = "The backup is finished. The computer will shut down in " + secondsLeft.ToString () + " seconds.";
		}

		private void tmrCountdown_Tick (object sender, EventArgs e)
		{
			// The count is decremented before it is checked. With secondsLeft at 1, the first tick
			// runs the shutdown and the label never shows 0.
			secondsLeft--;
			if (secondsLeft <= 0)
			{
				ShutdownComputer ();
			}
			else
			{
				UpdateCountdown ();
			}
		}

		private void btnCancel_Click (object sender, EventArgs e)
		{
			tmrCountdown.Stop ();
			logger.LogEvent (12, "User has cancelled the shutdown of the computer.", 1, EventLogEntryType.Information, "Application", "Pst Backup 2013");
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		/// <summary>
		/// Runs the system's shutdown command.
		/// </summary>
		private void ShutdownComputer ()
		{
			// Stopping first keeps later ticks from dropping below zero and starting the command
			// again.
			tmrCountdown.Stop ();
			logger.LogEvent (13, "Shutting down the computer.", 1, EventLogEntryType.Information, "Application", "Pst Backup 2013");
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo ("shutdown.exe", "/s /t 0");
				startInfo.UseShellExecute = false;
				startInfo.CreateNoWindow = true;
				Process.Start (startInfo);
			}
			catch (Exception ex)
			{
				logger.LogEvent (20017, "Unable to shut down the computer. " + ex.Message, 3, EventLogEntryType.Error, "Application", "Pst Backup 2013");
			}
			// This is set even when the command fails to start, so the dialog always closes with
			// OK once the countdown ends.
			DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
}
