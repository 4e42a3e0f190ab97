namespace Torrovik.Keyboard.Programmer
{
    partial class ControlUpgrade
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
            this.labelNewFirmware = new System.Windows.Forms.Label();
            this.buttonUpgrade = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panelUpgradeNow = new System.Windows.Forms.Panel();
            this.panelUpgradeProgress = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelStage = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelUpgradeNow.SuspendLayout();
            this.panelUpgradeProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelNewFirmware
            // 
            this.labelNewFirmware.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelNewFirmware.Location = new System.Drawing.Point(3, 0);
            this.labelNewFirmware.Name = "labelNewFirmware";
            this.labelNewFirmware.Size = new System.Drawing.Size(300, 26);
            this.labelNewFirmware.TabIndex = 1;
            this.labelNewFirmware.Text = "A newer version of firmware is available for your keyboard.";
            // 
            // buttonUpgrade
            // 
            this.buttonUpgrade.Location = new System.Drawing.Point(6, 29);
            this.buttonUpgrade.Name = "buttonUpgrade";
            this.buttonUpgrade.Size = new System.Drawing.Size(94, 23);
            this.buttonUpgrade.TabIndex = 0;
            this.buttonUpgrade.Text = "Upgrade Now";
            this.buttonUpgrade.UseVisualStyleBackColor = true;
            this.buttonUpgrade.Click += new System.EventHandler(this.buttonUpgrade_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.panelUpgradeNow, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panelUpgradeProgress, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(312, 402);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // panelUpgradeNow
            // 
            this.panelUpgradeNow.Controls.Add(this.labelNewFirmware);
            this.panelUpgradeNow.Controls.Add(this.buttonUpgrade);
            this.panelUpgradeNow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUpgradeNow.Location = new System.Drawing.Point(3, 3);
            this.panelUpgradeNow.Name = "panelUpgradeNow";
            this.panelUpgradeNow.Size = new System.Drawing.Size(306, 85);
            this.panelUpgradeNow.TabIndex = 0;
            // 
            // panelUpgradeProgress
            // 
            this.panelUpgradeProgress.Controls.Add(this.labelStage);
            this.panelUpgradeProgress.Controls.Add(this.progressBar1);
            this.panelUpgradeProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUpgradeProgress.Location = new System.Drawing.Point(3, 94);
            this.panelUpgradeProgress.Name = "panelUpgradeProgress";
            this.panelUpgradeProgress.Size = new System.Drawing.Size(306, 305);
            this.panelUpgradeProgress.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar1.Location = new System.Drawing.Point(3, 27);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(300, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // labelStage
            // 
            this.labelStage.AutoSize = true;
            this.labelStage.Location = new System.Drawing.Point(3, 8);
            this.labelStage.Name = "labelStage";
            this.labelStage.Size = new System.Drawing.Size(51, 13);
            this.labelStage.TabIndex = 1;
            this.labelStage.Text = "Erasing...";
            // 
            // ControlUpgrade
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ControlUpgrade";
            this.Size = new System.Drawing.Size(312, 402);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelUpgradeNow.ResumeLayout(false);
            this.panelUpgradeProgress.ResumeLayout(false);
            this.panelUpgradeProgress.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelNewFirmware;
        private System.Windows.Forms.Button buttonUpgrade;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panelUpgradeNow;
        private System.Windows.Forms.Panel panelUpgradeProgress;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labelStage;
    }
}
