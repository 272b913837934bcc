namespace RENDANOR.LTT.MesVis
{
    partial class FormMain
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
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.connectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openDatabaseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openLegacyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openCsvMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.exportDatabaseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportExcelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportMdfMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportCsvMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataFolderMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.linkFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.switchFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.showMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveImageMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.legendMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataTableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.rightSplitContainer = new System.Windows.Forms.SplitContainer();
            this.chartSplitContainer = new System.Windows.Forms.SplitContainer();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).BeginInit();
            this.mainSplitContainer.Panel2.SuspendLayout();
            this.mainSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).BeginInit();
            this.rightSplitContainer.Panel1.SuspendLayout();
            this.rightSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chartSplitContainer)).BeginInit();
            this.chartSplitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu, this.exportMenu, this.dataFolderMenu, this.viewMenu, this.helpMenu});
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Text = "menuStrip";
            // 
            // fileMenu
            // 
            this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectMenuItem, this.openDatabaseMenuItem, this.openLegacyMenuItem, this.openCsvMenuItem, this.importMenuItem, this.exitMenuItem});
            this.fileMenu.Name = "fileMenu";
            this.fileMenu.Text = "&File";
            // 
            // connectMenuItem
            // 
            this.connectMenuItem.Name = "connectMenuItem";
            this.connectMenuItem.Text = "&Connect to database server";
            this.connectMenuItem.Click += new System.EventHandler(this.OnConnect);
            // 
            // openDatabaseMenuItem
            // 
            this.openDatabaseMenuItem.Name = "openDatabaseMenuItem";
            this.openDatabaseMenuItem.Text = "Open &database container ...";
            this.openDatabaseMenuItem.Click += new System.EventHandler(this.OnOpenDatabase);
            // 
            // openLegacyMenuItem
            // 
            this.openLegacyMenuItem.Name = "openLegacyMenuItem";
            this.openLegacyMenuItem.Text = "Open &legacy database ...";
            this.openLegacyMenuItem.Click += new System.EventHandler(this.OnOpenLegacyDatabase);
            // 
            // openCsvMenuItem
            // 
            this.openCsvMenuItem.Name = "openCsvMenuItem";
            this.openCsvMenuItem.Text = "Open CSV &folder ...";
            this.openCsvMenuItem.Click += new System.EventHandler(this.OnOpenCsvFolder);
            // 
            // importMenuItem
            // 
            this.importMenuItem.Name = "importMenuItem";
            this.importMenuItem.Text = "&Import ZIP ...";
            this.importMenuItem.Click += new System.EventHandler(this.OnImport);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += new System.EventHandler(this.OnExit);
            // 
            // exportMenu
            // 
            this.exportMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportDatabaseMenuItem, this.exportExcelMenuItem, this.exportMdfMenuItem, this.exportCsvMenuItem});
            this.exportMenu.Name = "exportMenu";
            this.exportMenu.Text = "&Export";
            // 
            // exportDatabaseMenuItem
            // 
            this.exportDatabaseMenuItem.Name = "exportDatabaseMenuItem";
            this.exportDatabaseMenuItem.Text = "As &database ...";
            this.exportDatabaseMenuItem.Click += new System.EventHandler(this.OnExportDatabase);
            // 
            // exportExcelMenuItem
            // 
            this.exportExcelMenuItem.Name = "exportExcelMenuItem";
            this.exportExcelMenuItem.Text = "As &Excel ...";
            this.exportExcelMenuItem.Click += new System.EventHandler(this.OnExportExcel);
            // 
            // exportMdfMenuItem
            // 
            this.exportMdfMenuItem.Name = "exportMdfMenuItem";
            this.exportMdfMenuItem.Text = "As &MDF ...";
            this.exportMdfMenuItem.Click += new System.EventHandler(this.OnExportMdf);
            // 
            // exportCsvMenuItem
            // 
            this.exportCsvMenuItem.Name = "exportCsvMenuItem";
            this.exportCsvMenuItem.Text = "As &CSV ...";
            this.exportCsvMenuItem.Click += new System.EventHandler(this.OnExportCsv);
            // 
            // dataFolderMenu
            // 
            this.dataFolderMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linkFolderMenuItem, this.switchFolderMenuItem, this.resetFolderMenuItem});
            this.dataFolderMenu.Name = "dataFolderMenu";
            this.dataFolderMenu.Text = "&Data folder";
            // 
            // linkFolderMenuItem
            // 
            this.linkFolderMenuItem.Name = "linkFolderMenuItem";
            this.linkFolderMenuItem.Text = "&Link database folder ...";
            this.linkFolderMenuItem.Click += new System.EventHandler(this.OnLinkDatabaseFolder);
            // 
            // switchFolderMenuItem
            // 
            this.switchFolderMenuItem.Name = "switchFolderMenuItem";
            this.switchFolderMenuItem.Text = "&Switch data folder ...";
            this.switchFolderMenuItem.Click += new System.EventHandler(this.OnSwitchDataFolder);
            // 
            // resetFolderMenuItem
            // 
            this.resetFolderMenuItem.Name = "resetFolderMenuItem";
            this.resetFolderMenuItem.Text = "&Reset data folder";
            this.resetFolderMenuItem.Click += new System.EventHandler(this.OnResetDataFolder);
            // 
            // viewMenu
            // 
            this.viewMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showMenuItem, this.saveImageMenuItem, this.legendMenuItem, this.dataTableMenuItem});
            this.viewMenu.Name = "viewMenu";
            this.viewMenu.Text = "&View";
            // 
            // showMenuItem
            // 
            this.showMenuItem.Name = "showMenuItem";
            this.showMenuItem.Text = "&Show";
            this.showMenuItem.ShortcutKeyDisplayString = "F5";
            this.showMenuItem.Click += new System.EventHandler(this.OnShow);
            // 
            // saveImageMenuItem
            // 
            this.saveImageMenuItem.Name = "saveImageMenuItem";
            this.saveImageMenuItem.Text = "Save chart &image ...";
            this.saveImageMenuItem.Click += new System.EventHandler(this.OnSaveImage);
            // 
            // legendMenuItem
            // 
            this.legendMenuItem.Name = "legendMenuItem";
            this.legendMenuItem.Text = "&Legend";
            this.legendMenuItem.Checked = true;
            this.legendMenuItem.CheckOnClick = true;
            this.legendMenuItem.Click += new System.EventHandler(this.OnToggleLegend);
            // 
            // dataTableMenuItem
            // 
            this.dataTableMenuItem.Name = "dataTableMenuItem";
            this.dataTableMenuItem.Text = "&Data table";
            this.dataTableMenuItem.Checked = true;
            this.dataTableMenuItem.CheckOnClick = true;
            this.dataTableMenuItem.Click += new System.EventHandler(this.OnToggleDataTable);
            // 
            // helpMenu
            // 
            this.helpMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutMenuItem});
            this.helpMenu.Name = "helpMenu";
            this.helpMenu.Text = "&Help";
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.Text = "&About";
            this.aboutMenuItem.Click += new System.EventHandler(this.OnAbout);
            // 
            // mainSplitContainer
            // 
            this.mainSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.mainSplitContainer.Name = "mainSplitContainer";
            this.mainSplitContainer.Panel2.Controls.Add(this.rightSplitContainer);
            this.mainSplitContainer.Size = new System.Drawing.Size(1200, 776);
            this.mainSplitContainer.SplitterDistance = 380;
            // 
            // rightSplitContainer
            // 
            this.rightSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightSplitContainer.Name = "rightSplitContainer";
            this.rightSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.rightSplitContainer.Panel1.Controls.Add(this.chartSplitContainer);
            this.rightSplitContainer.Size = new System.Drawing.Size(816, 776);
            this.rightSplitContainer.SplitterDistance = 520;
            // 
            // chartSplitContainer
            // 
            this.chartSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartSplitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.chartSplitContainer.Name = "chartSplitContainer";
            this.chartSplitContainer.Size = new System.Drawing.Size(816, 520);
            this.chartSplitContainer.SplitterDistance = 600;
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.mainSplitContainer);
            this.Controls.Add(this.menuStrip);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MesVis";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.mainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainSplitContainer)).EndInit();
            this.mainSplitContainer.ResumeLayout(false);
            this.rightSplitContainer.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).EndInit();
            this.rightSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.chartSplitContainer)).EndInit();
            this.chartSplitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileMenu;
        private System.Windows.Forms.ToolStripMenuItem connectMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openDatabaseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openLegacyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openCsvMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMenu;
        private System.Windows.Forms.ToolStripMenuItem exportDatabaseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportExcelMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportMdfMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportCsvMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataFolderMenu;
        private System.Windows.Forms.ToolStripMenuItem linkFolderMenuItem;
        private System.Windows.Forms.ToolStripMenuItem switchFolderMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetFolderMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewMenu;
        private System.Windows.Forms.ToolStripMenuItem showMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveImageMenuItem;
        private System.Windows.Forms.ToolStripMenuItem legendMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dataTableMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenu;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.SplitContainer mainSplitContainer;
        private System.Windows.Forms.SplitContainer rightSplitContainer;
        private System.Windows.Forms.SplitContainer chartSplitContainer;
    }
}
