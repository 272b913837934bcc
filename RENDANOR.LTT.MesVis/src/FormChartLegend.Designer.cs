namespace RENDANOR.LTT.MesVis
{
    partial class FormChartLegend
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.seriesListView = new System.Windows.Forms.ListView();
            this.nameColumn = new System.Windows.Forms.ColumnHeader();
            this.panelOptions = new System.Windows.Forms.FlowLayoutPanel();
            this.limitsCheckBox = new System.Windows.Forms.CheckBox();
            this.voltageCheckBox = new System.Windows.Forms.CheckBox();
            this.temperatureCheckBox = new System.Windows.Forms.CheckBox();
            this.markersCheckBox = new System.Windows.Forms.CheckBox();
            this.panelOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // seriesListView
            // 
            this.seriesListView.CheckBoxes = true;
            this.seriesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { this.nameColumn });
            this.seriesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.seriesListView.FullRowSelect = true;
            this.seriesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.seriesListView.Name = "seriesListView";
            this.seriesListView.TabIndex = 0;
            this.seriesListView.UseCompatibleStateImageBehavior = false;
            this.seriesListView.View = System.Windows.Forms.View.Details;
            // 
            // nameColumn
            // 
            this.nameColumn.Text = "Series";
            this.nameColumn.Width = 400;
            // 
            // panelOptions
            // 
            this.panelOptions.AutoSize = true;
            this.panelOptions.Controls.Add(this.limitsCheckBox);
            this.panelOptions.Controls.Add(this.voltageCheckBox);
            this.panelOptions.Controls.Add(this.temperatureCheckBox);
            this.panelOptions.Controls.Add(this.markersCheckBox);
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelOptions.Name = "panelOptions";
            this.panelOptions.TabIndex = 1;
            // 
            // limitsCheckBox
            // 
            this.limitsCheckBox.AutoSize = true;
            this.limitsCheckBox.Name = "limitsCheckBox";
            this.limitsCheckBox.TabIndex = 0;
            this.limitsCheckBox.Text = "Limits";
            this.limitsCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            // 
            // voltageCheckBox
            // 
            this.voltageCheckBox.AutoSize = true;
            this.voltageCheckBox.Name = "voltageCheckBox";
            this.voltageCheckBox.TabIndex = 1;
            this.voltageCheckBox.Text = "Voltage";
            this.voltageCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            // 
            // temperatureCheckBox
            // 
            this.temperatureCheckBox.AutoSize = true;
            this.temperatureCheckBox.Name = "temperatureCheckBox";
            this.temperatureCheckBox.TabIndex = 2;
            this.temperatureCheckBox.Text = "Temperature";
            this.temperatureCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            // 
            // markersCheckBox
            // 
            this.markersCheckBox.AutoSize = true;
            this.markersCheckBox.Name = "markersCheckBox";
            this.markersCheckBox.TabIndex = 3;
            this.markersCheckBox.Text = "Point markers";
            this.markersCheckBox.CheckedChanged += new System.EventHandler(this.OnOptionChanged);
            // 
            // FormChartLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 400);
            this.Controls.Add(this.seriesListView);
            this.Controls.Add(this.panelOptions);
            this.Name = "FormChartLegend";
            this.Text = "Legend";
            this.panelOptions.ResumeLayout(false);
            this.panelOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView seriesListView;
        private System.Windows.Forms.ColumnHeader nameColumn;
        private System.Windows.Forms.FlowLayoutPanel panelOptions;
        private System.Windows.Forms.CheckBox limitsCheckBox;
        private System.Windows.Forms.CheckBox voltageCheckBox;
        private System.Windows.Forms.CheckBox temperatureCheckBox;
        private System.Windows.Forms.CheckBox markersCheckBox;
    }
}
