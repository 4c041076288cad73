namespace Setup_Pst_Backup_2013
{
    partial class frmSetup
    {
        private System.ComponentModel.IContainer components = null;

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
            this.lblAction = new System.Windows.Forms.Label();
            this.lstBxSteps = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lblAction
            // 
            this.lblAction.Location = new System.Drawing.Point(12, 12);
            this.lblAction.Name = "lblAction";
            this.lblAction.Size = new System.Drawing.Size(560, 20);
            // 
            // lstBxSteps
            // 
            this.lstBxSteps.HorizontalScrollbar = true;
            this.lstBxSteps.Location = new System.Drawing.Point(12, 38);
            this.lstBxSteps.Name = "lstBxSteps";
            this.lstBxSteps.Size = new System.Drawing.Size(560, 212);
            // 
            // frmSetup
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 262);
            this.Controls.Add(this.lstBxSteps);
            this.Controls.Add(this.lblAction);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Setup Pst Backup 2013";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblAction;
        private System.Windows.Forms.ListBox lstBxSteps;
    }
}
