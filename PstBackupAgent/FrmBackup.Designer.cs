namespace Pst_Backup_Agent
{
	partial class FrmBackup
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (FrmBackup));
			this.lblDescription = new System.Windows.Forms.Label ();
			this.prgBarOverallProgress = new System.Windows.Forms.ProgressBar ();
			this.label2 = new System.Windows.Forms.Label ();
			this.lblSaving = new System.Windows.Forms.Label ();
			this.prgBarCurrentFile = new System.Windows.Forms.ProgressBar ();
			this.pctBxLogo = new System.Windows.Forms.PictureBox ();
			this.chkLstFilesToBackup = new System.Windows.Forms.CheckedListBox ();
			this.btnCancel = new System.Windows.Forms.Button ();
			this.chkBxShutdownOnceFinished = new System.Windows.Forms.CheckBox ();
			((System.ComponentModel.ISupportInitialize)(this.pctBxLogo)).BeginInit ();
			this.SuspendLayout ();
			//
			// lblDescription
			//
			resources.ApplyResources (this.lblDescription, "lblDescription");
			this.lblDescription.Name = "lblDescription";
			//
			// prgBarOverallProgress
			//
			resources.ApplyResources (this.prgBarOverallProgress, "prgBarOverallProgress");
			this.prgBarOverallProgress.Name = "prgBarOverallProgress";
			//
			// label2
			//
			resources.ApplyResources (this.label2, "label2");
			this.label2.Name = "label2";
			//
			// lblSaving
			//
			resources.ApplyResources (this.lblSaving, "lblSaving");
			this.lblSaving.Name = "lblSaving";
			//
			// prgBarCurrentFile
			//
			resources.ApplyResources (this.prgBarCurrentFile, "prgBarCurrentFile");
			this.prgBarCurrentFile.Name = "prgBarCurrentFile";
			//
			// pctBxLogo
			//
			resources.ApplyResources (this.pctBxLogo, "pctBxLogo");
			this.pctBxLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pctBxLogo.Name = "pctBxLogo";
			this.pctBxLogo.TabStop = false;
			//
			// chkLstFilesToBackup
			//
			resources.ApplyResources (this.chkLstFilesToBackup, "chkLstFilesToBackup");
			this.chkLstFilesToBackup.FormattingEnabled = true;
			this.chkLstFilesToBackup.Name = "chkLstFilesToBackup";
			//
			// btnCancel
			//
			resources.ApplyResources (this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler (this.btnCancel_Click);
			//
			// chkBxShutdownOnceFinished
			//
			resources.ApplyResources (this.chkBxShutdownOnceFinished, "chkBxShutdownOnceFinished");
			this.chkBxShutdownOnceFinished.Name = "chkBxShutdownOnceFinished";
			this.chkBxShutdownOnceFinished.UseVisualStyleBackColor = true;
			//
			// FrmBackup
			//
			resources.ApplyResources (this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add (this.chkBxShutdownOnceFinished);
			this.Controls.Add (this.btnCancel);
			this.Controls.Add (this.chkLstFilesToBackup);
			this.Controls.Add (this.prgBarCurrentFile);
			this.Controls.Add (this.lblSaving);
			this.Controls.Add (this.label2);
			this.Controls.Add (this.prgBarOverallProgress);
			this.Controls.Add (this.lblDescription);
			this.Controls.Add (this.pctBxLogo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "FrmBackup";
			((System.ComponentModel.ISupportInitialize)(this.pctBxLogo)).EndInit ();
			this.ResumeLayout (false);
			this.PerformLayout ();
		}

		private System.Windows.Forms.PictureBox pctBxLogo;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.ProgressBar prgBarOverallProgress;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblSaving;
		private System.Windows.Forms.ProgressBar prgBarCurrentFile;
		private System.Windows.Forms.CheckedListBox chkLstFilesToBackup;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.CheckBox chkBxShutdownOnceFinished;
	}
}
