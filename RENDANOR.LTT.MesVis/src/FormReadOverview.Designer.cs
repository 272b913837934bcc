namespace RENDANOR.LTT.MesVis
{
    partial class FormReadOverview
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
            this.infoLabel = new System.Windows.Forms.Label();
            this.summaryGrid = new System.Windows.Forms.DataGridView();
            this.buttonPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.closeButton = new System.Windows.Forms.Button();
            this.repairButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).BeginInit();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            this.infoLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Padding = new System.Windows.Forms.Padding(6);
            this.infoLabel.Size = new System.Drawing.Size(600, 30);
            this.infoLabel.Text = "The following DUT tables could not be read or are empty:";
            // 
            // summaryGrid
            // 
            this.summaryGrid.AllowUserToAddRows = false;
            this.summaryGrid.AllowUserToDeleteRows = false;
            this.summaryGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.summaryGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryGrid.Name = "summaryGrid";
            this.summaryGrid.ReadOnly = true;
            this.summaryGrid.RowHeadersVisible = false;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.closeButton);
            this.buttonPanel.Controls.Add(this.repairButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonPanel.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(600, 34);
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(100, 24);
            this.closeButton.Text = "Close";
            // 
            // repairButton
            // 
            this.repairButton.Name = "repairButton";
            this.repairButton.Size = new System.Drawing.Size(100, 24);
            this.repairButton.Text = "Repair tables";
            this.repairButton.Click += new System.EventHandler(this.OnRepair);
            // 
            // FormReadOverview
            // 
            this.AcceptButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(600, 300);
            this.Controls.Add(this.summaryGrid);
            this.Controls.Add(this.infoLabel);
            this.Controls.Add(this.buttonPanel);
            this.MinimizeBox = false;
            this.Name = "FormReadOverview";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load overview";
            ((System.ComponentModel.ISupportInitialize)(this.summaryGrid)).EndInit();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Label infoLabel;
        private System.Windows.Forms.DataGridView summaryGrid;
        private System.Windows.Forms.FlowLayoutPanel buttonPanel;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button repairButton;
    }
}
