namespace Pst_Backup_Agent
{
	partial class FrmShutdownComputer
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent ()
		{
			this.components = new System.ComponentModel.Container ();
			this.lblMessage = new System.Windows.Forms.Label ();
			this.btnCancel = new System.Windows.Forms.Button ();
			this.tmrCountdown = new System.Windows.Forms.Timer (this.components);
			this.SuspendLayout ();
			//
			// lblMessage
			//
			this.lblMessage.Location = new System.Drawing.Point (12, 12);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size (356, 48);
			//
			// btnCancel
			//
			this.btnCancel.Location = new System.Drawing.Point (293, 70);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size (75, 24);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler (this.btnCancel_Click);
			//
			// tmrCountdown
			//
			this.tmrCountdown.Interval = 1000;
			this.tmrCountdown.Tick += new System.EventHandler (this.tmrCountdown_Tick);
			//
			// FrmShutdownComputer
			//
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size (380, 106);
			this.Controls.Add (this.btnCancel);
			this.Controls.Add (this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmShutdownComputer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Pst Backup 2013";
			this.TopMost = true;
			this.ResumeLayout (false);
		}

		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer tmrCountdown;
	}
}
