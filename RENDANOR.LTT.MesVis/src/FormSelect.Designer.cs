namespace RENDANOR.LTT.MesVis
{
    partial class FormSelect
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
            System.Windows.Forms.Label filterLabel;
            System.Windows.Forms.Panel panelMeasFilter;
            System.Windows.Forms.TabPage page1;
            System.Windows.Forms.Panel panelTimespan;
            System.Windows.Forms.TabPage page2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSelect));
            this.filterText = new System.Windows.Forms.TextBox();
            this.deselectButton = new System.Windows.Forms.Button();
            this.outerSplitContainer = new System.Windows.Forms.SplitContainer();
            this.innerSplitContainer = new System.Windows.Forms.SplitContainer();
            this.testContainerListBox = new System.Windows.Forms.ListBox();
            this.testOrderLabel = new System.Windows.Forms.Label();
            this.dutsListBox = new System.Windows.Forms.ListBox();
            this.dutLabel = new System.Windows.Forms.Label();
            this.measGrid = new System.Windows.Forms.DataGridView();
            this.measurementsLabel = new System.Windows.Forms.Label();
            this.autoShowCheckBox = new System.Windows.Forms.CheckBox();
            this.timespanLabel = new System.Windows.Forms.Label();
            this.fromTimeText = new System.Windows.Forms.DateTimePicker();
            this.toTimeText = new System.Windows.Forms.DateTimePicker();
            this.showButton = new System.Windows.Forms.Button();
            this.panelOptions = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.limitResultTextBox = new System.Windows.Forms.TextBox();
            this.limitResultCheckBox = new System.Windows.Forms.CheckBox();
            this.averageCheckBox = new System.Windows.Forms.CheckBox();
            this.timeUnitAverageCombo = new System.Windows.Forms.ComboBox();
            this.timeSpanAverageText = new System.Windows.Forms.TextBox();
            this.mainTab = new System.Windows.Forms.TabControl();
            filterLabel = new System.Windows.Forms.Label();
            panelMeasFilter = new System.Windows.Forms.Panel();
            page1 = new System.Windows.Forms.TabPage();
            panelTimespan = new System.Windows.Forms.Panel();
            page2 = new System.Windows.Forms.TabPage();
            panelMeasFilter.SuspendLayout();
            page1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outerSplitContainer)).BeginInit();
            this.outerSplitContainer.Panel1.SuspendLayout();
            this.outerSplitContainer.Panel2.SuspendLayout();
            this.outerSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.innerSplitContainer)).BeginInit();
            this.innerSplitContainer.Panel1.SuspendLayout();
            this.innerSplitContainer.Panel2.SuspendLayout();
            this.innerSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.measGrid)).BeginInit();
            panelTimespan.SuspendLayout();
            page2.SuspendLayout();
            this.panelOptions.SuspendLayout();
            this.mainTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // filterLabel
            // 
            filterLabel.AutoSize = true;
            filterLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            filterLabel.Location = new System.Drawing.Point(0, 0);
            filterLabel.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
            filterLabel.Name = "filterLabel";
            filterLabel.Size = new System.Drawing.Size(40, 15);
            filterLabel.TabIndex = 27;
            filterLabel.Text = "Filter";
            // 
            // panelMeasFilter
            // 
            panelMeasFilter.Controls.Add(this.filterText);
            panelMeasFilter.Controls.Add(this.deselectButton);
            panelMeasFilter.Controls.Add(filterLabel);
            panelMeasFilter.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelMeasFilter.Location = new System.Drawing.Point(0, 358);
            panelMeasFilter.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            panelMeasFilter.Name = "panelMeasFilter";
            panelMeasFilter.Size = new System.Drawing.Size(348, 50);
            panelMeasFilter.TabIndex = 35;
            // 
            // filterText
            // 
            this.filterText.Location = new System.Drawing.Point(3, 22);
            this.filterText.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.filterText.Name = "filterText";
            this.filterText.Size = new System.Drawing.Size(270, 19);
            this.filterText.TabIndex = 201;
            this.filterText.TextChanged += new System.EventHandler(this.OnFilerTextChanged);
            // 
            // deselectButton
            // 
            this.deselectButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.deselectButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.deselectButton.Location = new System.Drawing.Point(277, 0);
            this.deselectButton.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.deselectButton.Name = "deselectButton";
            this.deselectButton.Size = new System.Drawing.Size(71, 50);
            this.deselectButton.TabIndex = 201;
            this.deselectButton.Text = "Deselect";
            this.deselectButton.UseVisualStyleBackColor = true;
            this.deselectButton.Click += new System.EventHandler(this.OnDeselect);
            // 
            // page1
            // 
            page1.Controls.Add(this.outerSplitContainer);
            page1.Controls.Add(panelTimespan);
            page1.Location = new System.Drawing.Point(4, 22);
            page1.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            page1.Name = "page1";
            page1.Padding = new System.Windows.Forms.Padding(9, 7, 9, 7);
            page1.Size = new System.Drawing.Size(366, 796);
            page1.TabIndex = 0;
            page1.Text = "Selection";
            page1.UseVisualStyleBackColor = true;
            // 
            // outerSplitContainer
            // 
            this.outerSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outerSplitContainer.Location = new System.Drawing.Point(9, 7);
            this.outerSplitContainer.Name = "outerSplitContainer";
            this.outerSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // outerSplitContainer.Panel1
            // 
            this.outerSplitContainer.Panel1.Controls.Add(this.innerSplitContainer);
            // 
            // outerSplitContainer.Panel2
            // 
            this.outerSplitContainer.Panel2.Controls.Add(this.measGrid);
            this.outerSplitContainer.Panel2.Controls.Add(panelMeasFilter);
            this.outerSplitContainer.Panel2.Controls.Add(this.measurementsLabel);
            this.outerSplitContainer.Size = new System.Drawing.Size(348, 712);
            this.outerSplitContainer.SplitterDistance = 300;
            this.outerSplitContainer.TabIndex = 404;
            // 
            // innerSplitContainer
            // 
            this.innerSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.innerSplitContainer.Location = new System.Drawing.Point(0, 0);
            this.innerSplitContainer.Name = "innerSplitContainer";
            this.innerSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // innerSplitContainer.Panel1
            // 
            this.innerSplitContainer.Panel1.Controls.Add(this.testContainerListBox);
            this.innerSplitContainer.Panel1.Controls.Add(this.testOrderLabel);
            // 
            // innerSplitContainer.Panel2
            // 
            this.innerSplitContainer.Panel2.Controls.Add(this.dutsListBox);
            this.innerSplitContainer.Panel2.Controls.Add(this.dutLabel);
            this.innerSplitContainer.Size = new System.Drawing.Size(348, 300);
            this.innerSplitContainer.SplitterDistance = 150;
            this.innerSplitContainer.TabIndex = 405;
            // 
            // testContainerListBox
            // 
            this.testContainerListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.testContainerListBox.FormattingEnabled = true;
            this.testContainerListBox.Location = new System.Drawing.Point(0, 15);
            this.testContainerListBox.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.testContainerListBox.Name = "testContainerListBox";
            this.testContainerListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.testContainerListBox.Size = new System.Drawing.Size(348, 135);
            this.testContainerListBox.TabIndex = 1;
            // 
            // testOrderLabel
            // 
            this.testOrderLabel.AutoSize = true;
            this.testOrderLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.testOrderLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.testOrderLabel.Location = new System.Drawing.Point(0, 0);
            this.testOrderLabel.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
            this.testOrderLabel.Name = "testOrderLabel";
            this.testOrderLabel.Size = new System.Drawing.Size(74, 15);
            this.testOrderLabel.TabIndex = 0;
            this.testOrderLabel.Text = "Test Order";
            // 
            // dutsListBox
            // 
            this.dutsListBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dutsListBox.FormattingEnabled = true;
            this.dutsListBox.Location = new System.Drawing.Point(0, 15);
            this.dutsListBox.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.dutsListBox.Name = "dutsListBox";
            this.dutsListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.dutsListBox.Size = new System.Drawing.Size(348, 131);
            this.dutsListBox.TabIndex = 2;
            // 
            // dutLabel
            // 
            this.dutLabel.AutoSize = true;
            this.dutLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dutLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dutLabel.Location = new System.Drawing.Point(0, 0);
            this.dutLabel.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
            this.dutLabel.Name = "dutLabel";
            this.dutLabel.Size = new System.Drawing.Size(35, 15);
            this.dutLabel.TabIndex = 0;
            this.dutLabel.Text = "DUT";
            // 
            // measGrid
            // 
            this.measGrid.AllowUserToAddRows = false;
            this.measGrid.AllowUserToDeleteRows = false;
            this.measGrid.AllowUserToResizeRows = false;
            this.measGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.measGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.measGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.measGrid.Location = new System.Drawing.Point(0, 15);
            this.measGrid.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.measGrid.MinimumSize = new System.Drawing.Size(0, 100);
            this.measGrid.Name = "measGrid";
            this.measGrid.ReadOnly = true;
            this.measGrid.RowHeadersVisible = false;
            this.measGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.measGrid.Size = new System.Drawing.Size(348, 343);
            this.measGrid.TabIndex = 3;
            // 
            // measurementsLabel
            // 
            this.measurementsLabel.AutoSize = true;
            this.measurementsLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.measurementsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.measurementsLabel.Location = new System.Drawing.Point(0, 0);
            this.measurementsLabel.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
            this.measurementsLabel.Name = "measurementsLabel";
            this.measurementsLabel.Size = new System.Drawing.Size(102, 15);
            this.measurementsLabel.TabIndex = 0;
            this.measurementsLabel.Text = "Measurements";
            // 
            // panelTimespan
            // 
            panelTimespan.Controls.Add(this.autoShowCheckBox);
            panelTimespan.Controls.Add(this.timespanLabel);
            panelTimespan.Controls.Add(this.fromTimeText);
            panelTimespan.Controls.Add(this.toTimeText);
            panelTimespan.Controls.Add(this.showButton);
            panelTimespan.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelTimespan.Location = new System.Drawing.Point(9, 719);
            panelTimespan.Margin = new System.Windows.Forms.Padding(12, 9, 12, 9);
            panelTimespan.Name = "panelTimespan";
            panelTimespan.Size = new System.Drawing.Size(348, 70);
            panelTimespan.TabIndex = 403;
            // 
            // autoShowCheckBox
            // 
            this.autoShowCheckBox.AutoSize = true;
            this.autoShowCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.autoShowCheckBox.Location = new System.Drawing.Point(158, 43);
            this.autoShowCheckBox.Margin = new System.Windows.Forms.Padding(6);
            this.autoShowCheckBox.Name = "autoShowCheckBox";
            this.autoShowCheckBox.Size = new System.Drawing.Size(93, 19);
            this.autoShowCheckBox.TabIndex = 101;
            this.autoShowCheckBox.Text = "Auto Show";
            this.autoShowCheckBox.UseVisualStyleBackColor = true;
            this.autoShowCheckBox.CheckedChanged += new System.EventHandler(this.autoShowCheckBox_CheckedChanged);
            // 
            // timespanLabel
            // 
            this.timespanLabel.AutoSize = true;
            this.timespanLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.timespanLabel.Location = new System.Drawing.Point(0, 0);
            this.timespanLabel.Margin = new System.Windows.Forms.Padding(9, 0, 9, 0);
            this.timespanLabel.Name = "timespanLabel";
            this.timespanLabel.Size = new System.Drawing.Size(70, 15);
            this.timespanLabel.TabIndex = 17;
            this.timespanLabel.Text = "Timespan";
            // 
            // fromTimeText
            // 
            this.fromTimeText.CustomFormat = "dd.MM.yy - HH:mm:ss";
            this.fromTimeText.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.fromTimeText.Location = new System.Drawing.Point(3, 18);
            this.fromTimeText.Name = "fromTimeText";
            this.fromTimeText.Size = new System.Drawing.Size(132, 19);
            this.fromTimeText.TabIndex = 4;
            // 
            // toTimeText
            // 
            this.toTimeText.CustomFormat = "dd.MM.yy - HH:mm:ss";
            this.toTimeText.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.toTimeText.Location = new System.Drawing.Point(141, 18);
            this.toTimeText.Name = "toTimeText";
            this.toTimeText.Size = new System.Drawing.Size(132, 19);
            this.toTimeText.TabIndex = 5;
            // 
            // showButton
            // 
            this.showButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.showButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.showButton.Location = new System.Drawing.Point(277, 0);
            this.showButton.Margin = new System.Windows.Forms.Padding(12, 9, 12, 9);
            this.showButton.Name = "showButton";
            this.showButton.Size = new System.Drawing.Size(71, 70);
            this.showButton.TabIndex = 100;
            this.showButton.Text = " Show (F5)";
            this.showButton.UseVisualStyleBackColor = true;
            this.showButton.Click += new System.EventHandler(this.OnShowData);
            // 
            // page2
            // 
            page2.Controls.Add(this.panelOptions);
            page2.Location = new System.Drawing.Point(4, 22);
            page2.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            page2.Name = "page2";
            page2.Padding = new System.Windows.Forms.Padding(9, 7, 9, 7);
            page2.Size = new System.Drawing.Size(366, 796);
            page2.TabIndex = 1;
            page2.Text = "Options";
            page2.UseVisualStyleBackColor = true;
            // 
            // panelOptions
            // 
            this.panelOptions.Controls.Add(this.label1);
            this.panelOptions.Controls.Add(this.limitResultTextBox);
            this.panelOptions.Controls.Add(this.limitResultCheckBox);
            this.panelOptions.Controls.Add(this.averageCheckBox);
            this.panelOptions.Controls.Add(this.timeUnitAverageCombo);
            this.panelOptions.Controls.Add(this.timeSpanAverageText);
            this.panelOptions.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelOptions.Location = new System.Drawing.Point(9, 7);
            this.panelOptions.Margin = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.panelOptions.Name = "panelOptions";
            this.panelOptions.Size = new System.Drawing.Size(348, 179);
            this.panelOptions.TabIndex = 19;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(180, 137);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 15);
            this.label1.TabIndex = 24;
            this.label1.Text = "results";
            // 
            // limitResultTextBox
            // 
            this.limitResultTextBox.Location = new System.Drawing.Point(128, 136);
            this.limitResultTextBox.Margin = new System.Windows.Forms.Padding(6);
            this.limitResultTextBox.Name = "limitResultTextBox";
            this.limitResultTextBox.Size = new System.Drawing.Size(43, 19);
            this.limitResultTextBox.TabIndex = 23;
            this.limitResultTextBox.Text = "1000";
            this.limitResultTextBox.TextChanged += new System.EventHandler(this.limitResultTextBox_TextChanged);
            // 
            // limitResultCheckBox
            // 
            this.limitResultCheckBox.AutoSize = true;
            this.limitResultCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.limitResultCheckBox.Location = new System.Drawing.Point(10, 136);
            this.limitResultCheckBox.Margin = new System.Windows.Forms.Padding(6);
            this.limitResultCheckBox.Name = "limitResultCheckBox";
            this.limitResultCheckBox.Size = new System.Drawing.Size(118, 19);
            this.limitResultCheckBox.TabIndex = 22;
            this.limitResultCheckBox.Text = "Show only last";
            this.limitResultCheckBox.UseVisualStyleBackColor = true;
            this.limitResultCheckBox.CheckedChanged += new System.EventHandler(this.limitResultCheckBox_CheckedChanged);
            // 
            // averageCheckBox
            // 
            this.averageCheckBox.AutoSize = true;
            this.averageCheckBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
            this.averageCheckBox.Location = new System.Drawing.Point(10, 10);
            this.averageCheckBox.Margin = new System.Windows.Forms.Padding(6);
            this.averageCheckBox.Name = "averageCheckBox";
            this.averageCheckBox.Size = new System.Drawing.Size(77, 19);
            this.averageCheckBox.TabIndex = 20;
            this.averageCheckBox.Text = "Average";
            this.averageCheckBox.UseVisualStyleBackColor = true;
            this.averageCheckBox.CheckedChanged += new System.EventHandler(this.AverageCheckBox_CheckedChanged);
            // 
            // timeUnitAverageCombo
            // 
            this.timeUnitAverageCombo.Enabled = false;
            this.timeUnitAverageCombo.FormattingEnabled = true;
            this.timeUnitAverageCombo.Location = new System.Drawing.Point(92, 41);
            this.timeUnitAverageCombo.Margin = new System.Windows.Forms.Padding(6);
            this.timeUnitAverageCombo.Name = "timeUnitAverageCombo";
            this.timeUnitAverageCombo.Size = new System.Drawing.Size(70, 21);
            this.timeUnitAverageCombo.TabIndex = 17;
            this.timeUnitAverageCombo.SelectedIndexChanged += new System.EventHandler(this.OnTimeUnitChanged);
            // 
            // timeSpanAverageText
            // 
            this.timeSpanAverageText.Enabled = false;
            this.timeSpanAverageText.Location = new System.Drawing.Point(10, 41);
            this.timeSpanAverageText.Margin = new System.Windows.Forms.Padding(6);
            this.timeSpanAverageText.Name = "timeSpanAverageText";
            this.timeSpanAverageText.Size = new System.Drawing.Size(70, 19);
            this.timeSpanAverageText.TabIndex = 16;
            this.timeSpanAverageText.TextChanged += new System.EventHandler(this.timeSpanAverageText_TextChanged);
            this.timeSpanAverageText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.timeSpanAverageText_KeyPress);
            // 
            // mainTab
            // 
            this.mainTab.Controls.Add(page1);
            this.mainTab.Controls.Add(page2);
            this.mainTab.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTab.Location = new System.Drawing.Point(0, 0);
            this.mainTab.Margin = new System.Windows.Forms.Padding(9, 7, 9, 7);
            this.mainTab.Name = "mainTab";
            this.mainTab.SelectedIndex = 0;
            this.mainTab.Size = new System.Drawing.Size(374, 822);
            this.mainTab.TabIndex = 35;
            // 
            // FormSelect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 822);
            this.Controls.Add(this.mainTab);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(12, 9, 12, 9);
            this.MinimumSize = new System.Drawing.Size(380, 39);
            this.Name = "FormSelect";
            this.Text = "Selections";
            panelMeasFilter.ResumeLayout(false);
            panelMeasFilter.PerformLayout();
            page1.ResumeLayout(false);
            this.outerSplitContainer.Panel1.ResumeLayout(false);
            this.outerSplitContainer.Panel2.ResumeLayout(false);
            this.outerSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.outerSplitContainer)).EndInit();
            this.outerSplitContainer.ResumeLayout(false);
            this.innerSplitContainer.Panel1.ResumeLayout(false);
            this.innerSplitContainer.Panel1.PerformLayout();
            this.innerSplitContainer.Panel2.ResumeLayout(false);
            this.innerSplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.innerSplitContainer)).EndInit();
            this.innerSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.measGrid)).EndInit();
            panelTimespan.ResumeLayout(false);
            panelTimespan.PerformLayout();
            page2.ResumeLayout(false);
            this.panelOptions.ResumeLayout(false);
            this.panelOptions.PerformLayout();
            this.mainTab.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl mainTab;
        private System.Windows.Forms.ListBox testContainerListBox;
        private System.Windows.Forms.ListBox dutsListBox;
        private System.Windows.Forms.DataGridView measGrid;
        private System.Windows.Forms.TextBox filterText;
        private System.Windows.Forms.Label timespanLabel;
        private System.Windows.Forms.DateTimePicker fromTimeText;
        private System.Windows.Forms.DateTimePicker toTimeText;
        private System.Windows.Forms.Button showButton;
        private System.Windows.Forms.Button deselectButton;
        private System.Windows.Forms.ComboBox timeUnitAverageCombo;
        private System.Windows.Forms.TextBox timeSpanAverageText;
        private System.Windows.Forms.Panel panelOptions;
        private System.Windows.Forms.CheckBox averageCheckBox;
        private System.Windows.Forms.Label testOrderLabel;
        private System.Windows.Forms.Label dutLabel;
        private System.Windows.Forms.Label measurementsLabel;
        private System.Windows.Forms.SplitContainer outerSplitContainer;
        private System.Windows.Forms.SplitContainer innerSplitContainer;
        private System.Windows.Forms.CheckBox limitResultCheckBox;
        private System.Windows.Forms.TextBox limitResultTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox autoShowCheckBox;
    }
}
