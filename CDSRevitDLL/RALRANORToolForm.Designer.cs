namespace CDSRevitDLL
{
    partial class RALRANORToolForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RALRANORToolForm));
            this.toolCDSWin = new System.Windows.Forms.ToolStrip();
            this.toolButtesportaCDS = new System.Windows.Forms.ToolStripButton();
            this.ToolExportCDJ = new System.Windows.Forms.ToolStripButton();
            this.toolCDSWin.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolCDSWin
            // 
            this.toolCDSWin.ImageScalingSize = new System.Drawing.Size(28, 28);
            this.toolCDSWin.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolButtesportaCDS,
            this.ToolExportCDJ});
            this.toolCDSWin.Location = new System.Drawing.Point(0, 0);
            this.toolCDSWin.Name = "toolCDSWin";
            this.toolCDSWin.Size = new System.Drawing.Size(343, 71);
            this.toolCDSWin.TabIndex = 0;
            this.toolCDSWin.Text = "toolStrip1";
            this.toolCDSWin.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolCDSWin_ItemClicked);
            // 
            // toolButtesportaCDS
            // 
            this.toolButtesportaCDS.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolButtesportaCDS.Image = ((System.Drawing.Image)(resources.GetObject("toolButtesportaCDS.Image")));
            this.toolButtesportaCDS.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolButtesportaCDS.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolButtesportaCDS.Name = "toolButtesportaCDS";
            this.toolButtesportaCDS.Size = new System.Drawing.Size(66, 66);
            this.toolButtesportaCDS.Text = "toolStripButton1";
            this.toolButtesportaCDS.ToolTipText = "Esporta struttura in CDSWin";
            this.toolButtesportaCDS.Click += new System.EventHandler(this.toolButtesportaCDS_Click);
            // 
            // ToolExportCDJ
            // 
            this.ToolExportCDJ.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.ToolExportCDJ.Image = ((System.Drawing.Image)(resources.GetObject("ToolExportCDJ.Image")));
            this.ToolExportCDJ.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ToolExportCDJ.Name = "ToolExportCDJ";
            this.ToolExportCDJ.Size = new System.Drawing.Size(34, 66);
            this.ToolExportCDJ.Text = "toolStripButton1";
            this.ToolExportCDJ.ToolTipText = "Esporta Nodo in CDJ";
            this.ToolExportCDJ.Click += new System.EventHandler(this.ToolExportCDJ_Click);
            // 
            // RALRANORToolForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(343, 63);
            this.Controls.Add(this.toolCDSWin);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximumSize = new System.Drawing.Size(365, 126);
            this.MinimumSize = new System.Drawing.Size(365, 108);
            this.Name = "RALRANORToolForm";
            this.Text = "Tool CDSWin";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RALRANORToolForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RALRANORToolForm_FormClosed);
            this.Load += new System.EventHandler(this.RALRANORToolForm_Load);
            this.toolCDSWin.ResumeLayout(false);
            this.toolCDSWin.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolCDSWin;
        private System.Windows.Forms.ToolStripButton toolButtesportaCDS;
        private System.Windows.Forms.ToolStripButton ToolExportCDJ;
    }
}
