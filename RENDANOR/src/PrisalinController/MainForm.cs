/*
 * Provides a small Windows Forms window that shows whether Apache and MySQL are installed and
 * running, and lets the user switch each state through a PrisalinController. The constructor
 * builds the controls, and the Load handler creates the controller and paints the current state.
 * Each toggle button reads the controller's State and calls the opposite action. It then repaints
 * with GetState in a finally block, so the indicators match reality even when the action throws.
 * The remaining MySQL buttons pass straight through to the controller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENDANOR.PrisalinController {
    public class MainForm : Form {
        private System.ComponentModel.IContainer components;
        private Button buttonStartApache;
        private Button buttonInstallApache;
        private Button buttonStartMySql;
        private Button buttonInstallMySql;
        private GroupBox grpApache;
        private GroupBox grpMySQL;
        private Button buttonSqlConsole;
        private Button buttonPhpMyAdmin;
        private Label labelApacheInstallStatus;
        private Label labelApacheStatus;
        private Label labelMySqlStatus;
        private Label labelMySqlInstallStatus;
        private Button buttonMySqlErrorLog;
        private Button buttonMySqlDataFolder;

        /// <summary>
        /// This is created in MainForm_Load and not in the constructor, so it stays null until Load
        /// succeeds; every handler below depends on that.
        /// </summary>
        PrisalinController prisalin;

        public MainForm() {
            InitializeComponent();
            this.Load += new EventHandler(this.MainForm_Load);
        }

        private void MainForm_Load(object sender, EventArgs e) {
            try {
                prisalin = new PrisalinController();
                this.GetState();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
                this.Close();
            }
        }

        /// <summary>
        /// Reads State once and maps each of the four flags to an indicator colour and a button
        /// caption. True gives green and the reverse action, for example an installed Apache shows
        /// "Uninstall". False gives gray and "Install" or "Start".
        /// </summary>
        private void GetState() {
            PrisalinController.PrisalinState state = prisalin.State;
            if (state.ApacheIsInstalled) {
                this.labelApacheInstallStatus.BackColor = Color.Green;
                this.buttonInstallApache.Text = "Uninstall"; 
            } else {
                this.labelApacheInstallStatus.BackColor = Color.Gray;
                this.buttonInstallApache.Text = "Install";
            }
            if (state.ApacheIsRunning) {
                this.labelApacheStatus.BackColor = Color.Green;
                this.buttonStartApache.Text = "Stop";
            } else {
                this.labelApacheStatus.BackColor = Color.Gray;
                this.buttonStartApache.Text = "Start";
            }
            if (state.MySqlIsInstalled) {
                this.labelMySqlInstallStatus.BackColor = Color.Green;
                this.buttonInstallMySql.Text = "Uninstall";
            } else {
                this.labelMySqlInstallStatus.BackColor = Color.Gray;
                this.buttonInstallMySql.Text = "Install";
            }
            if (state.MySqlIsRunning) {
                this.labelMySqlStatus.BackColor = Color.Green;
                this.buttonStartMySql.Text = "Stop";
            } else {
                this.labelMySqlStatus.BackColor = Color.Gray;
                this.buttonStartMySql.Text = "Start";
            }
        }

        /// <summary>
        /// The action is chosen from a fresh State read rather than from the button text, so
        /// caption and behaviour cannot drift apart. The catch rethrows unchanged; finally still
        /// refreshes the indicators and restores the cursor.
        /// </summary>
        private void buttonInstallApache_Click(object sender, EventArgs e) {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (prisalin.State.ApacheIsInstalled) {
                    prisalin.UninstallApacheService();
                } else {
                    prisalin.InstallApacheService();
                }

            } catch (Exception) {
                throw;
            } finally {
                this.GetState();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same toggle pattern as the install button, driven by the running flag instead of the
        /// installed flag.
        /// </summary>
        private void buttonStartApache_Click(object sender, EventArgs e) {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (prisalin.State.ApacheIsRunning) {
                    prisalin.StopApacheService();
                } else {
                    prisalin.StartApacheService();
                }
            } catch (Exception) {
                throw;
            } finally {
                this.GetState();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same toggle pattern as the Apache install handler, applied to MySQL.
        /// </summary>
        private void buttonInstallMySql_Click(object sender, EventArgs e) {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (prisalin.State.MySqlIsInstalled) {
                    prisalin.UninstallMySqlService();
                } else {
                    prisalin.InstallMySqlService();
                }

            } catch (Exception) {
                throw;
            } finally {
                this.GetState();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Same toggle pattern as the Apache start handler, applied to MySQL.
        /// </summary>
        private void buttonStartMySql_Click(object sender, EventArgs e) {
            try {
                this.Cursor = Cursors.WaitCursor;
                if (prisalin.State.MySqlIsRunning) {
                    prisalin.StopMySqlService();
                } else {
                    prisalin.StartMySqlService();
                }
            } catch (Exception) {
                throw;
            } finally {
                this.GetState();
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// These forwarding handlers change no shown flag, so they skip the wait cursor and the
        /// GetState refresh.
        /// </summary>
        private void buttonSqlConsole_Click(object sender, EventArgs e) {
            this.prisalin.OpenMySqlConsole();
        }

        private void buttonPhpMyAdmin_Click(object sender, EventArgs e) {
            this.prisalin.OpenPhpMyAdmin();
        }

        private void buttonMySqlDataFolder_Click(object sender, EventArgs e) {
            this.prisalin.OpenMySqlDataFolder();
        }

        private void buttonMySqlErrorLog_Click(object sender, EventArgs e) {
            this.prisalin.OpenMySqlErrorLog();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each 15x15 bordered label sits at x=84 beside the button it reports on: y=23 next to
        /// Install at y=19, and y=52 next to Start at y=48. The initial Gray colour and
        /// "Install"/"Start" captions show the not-installed state until GetState runs.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.buttonStartApache = new System.Windows.Forms.Button();
            this.buttonInstallApache = new System.Windows.Forms.Button();
            this.buttonStartMySql = new System.Windows.Forms.Button();
            this.buttonInstallMySql = new System.Windows.Forms.Button();
            this.grpApache = new System.Windows.Forms.GroupBox();
            this.labelApacheStatus = new System.Windows.Forms.Label();
            this.labelApacheInstallStatus = new System.Windows.Forms.Label();
            this.grpMySQL = new System.Windows.Forms.GroupBox();
            this.buttonMySqlDataFolder = new System.Windows.Forms.Button();
            this.buttonPhpMyAdmin = new System.Windows.Forms.Button();
            this.buttonMySqlErrorLog = new System.Windows.Forms.Button();
            this.labelMySqlStatus = new System.Windows.Forms.Label();
            this.buttonSqlConsole = new System.Windows.Forms.Button();
            this.labelMySqlInstallStatus = new System.Windows.Forms.Label();
            this.grpApache.SuspendLayout();
            this.grpMySQL.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonStartApache
            // 
            this.buttonStartApache.Location = new System.Drawing.Point(6, 48);
            this.buttonStartApache.Name = "buttonStartApache";
            this.buttonStartApache.Size = new System.Drawing.Size(75, 23);
            this.buttonStartApache.TabIndex = 0;
            this.buttonStartApache.Text = "Start";
            this.buttonStartApache.UseVisualStyleBackColor = true;
            this.buttonStartApache.Click += new System.EventHandler(this.buttonStartApache_Click);
            // 
            // buttonInstallApache
            // 
            this.buttonInstallApache.Location = new System.Drawing.Point(6, 19);
            this.buttonInstallApache.Name = "buttonInstallApache";
            this.buttonInstallApache.Size = new System.Drawing.Size(75, 23);
            this.buttonInstallApache.TabIndex = 1;
            this.buttonInstallApache.Text = "Install";
            this.buttonInstallApache.UseVisualStyleBackColor = true;
            this.buttonInstallApache.Click += new System.EventHandler(this.buttonInstallApache_Click);
            // 
            // buttonStartMySql
            // 
            this.buttonStartMySql.Location = new System.Drawing.Point(6, 48);
            this.buttonStartMySql.Name = "buttonStartMySql";
            this.buttonStartMySql.Size = new System.Drawing.Size(75, 23);
            this.buttonStartMySql.TabIndex = 0;
            this.buttonStartMySql.Text = "Start";
            this.buttonStartMySql.UseVisualStyleBackColor = true;
            this.buttonStartMySql.Click += new System.EventHandler(this.buttonStartMySql_Click);
            // 
            // buttonInstallMySql
            // 
            this.buttonInstallMySql.Location = new System.Drawing.Point(6, 19);
            this.buttonInstallMySql.Name = "buttonInstallMySql";
            this.buttonInstallMySql.Size = new System.Drawing.Size(75, 23);
            this.buttonInstallMySql.TabIndex = 1;
            this.buttonInstallMySql.Text = "Install";
            this.buttonInstallMySql.UseVisualStyleBackColor = true;
            this.buttonInstallMySql.Click += new System.EventHandler(this.buttonInstallMySql_Click);
            // 
            // grpApache
            // 
            this.grpApache.Controls.Add(this.labelApacheStatus);
            this.grpApache.Controls.Add(this.labelApacheInstallStatus);
            this.grpApache.Controls.Add(this.buttonStartApache);
            this.grpApache.Controls.Add(this.buttonInstallApache);
            this.grpApache.Location = new System.Drawing.Point(12, 12);
            this.grpApache.Name = "grpApache";
            this.grpApache.Size = new System.Drawing.Size(108, 198);
            this.grpApache.TabIndex = 2;
            this.grpApache.TabStop = false;
            this.grpApache.Text = "Apache";
            // 
            // labelApacheStatus
            // 
            this.labelApacheStatus.BackColor = System.Drawing.Color.Gray;
            this.labelApacheStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelApacheStatus.Location = new System.Drawing.Point(84, 52);
            this.labelApacheStatus.Margin = new System.Windows.Forms.Padding(0);
            this.labelApacheStatus.Name = "labelApacheStatus";
            this.labelApacheStatus.Size = new System.Drawing.Size(15, 15);
            this.labelApacheStatus.TabIndex = 8;
            // 
            // labelApacheInstallStatus
            // 
            this.labelApacheInstallStatus.BackColor = System.Drawing.Color.Gray;
            this.labelApacheInstallStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelApacheInstallStatus.Location = new System.Drawing.Point(84, 23);
            this.labelApacheInstallStatus.Margin = new System.Windows.Forms.Padding(0);
            this.labelApacheInstallStatus.Name = "labelApacheInstallStatus";
            this.labelApacheInstallStatus.Size = new System.Drawing.Size(15, 15);
            this.labelApacheInstallStatus.TabIndex = 7;
            // 
            // grpMySQL
            // 
            this.grpMySQL.Controls.Add(this.buttonMySqlDataFolder);
            this.grpMySQL.Controls.Add(this.buttonPhpMyAdmin);
            this.grpMySQL.Controls.Add(this.buttonMySqlErrorLog);
            this.grpMySQL.Controls.Add(this.labelMySqlStatus);
            this.grpMySQL.Controls.Add(this.buttonSqlConsole);
            this.grpMySQL.Controls.Add(this.buttonStartMySql);
            this.grpMySQL.Controls.Add(this.labelMySqlInstallStatus);
            this.grpMySQL.Controls.Add(this.buttonInstallMySql);
            this.grpMySQL.Location = new System.Drawing.Point(127, 12);
            this.grpMySQL.Name = "grpMySQL";
            this.grpMySQL.Size = new System.Drawing.Size(108, 198);
            this.grpMySQL.TabIndex = 3;
            this.grpMySQL.TabStop = false;
            this.grpMySQL.Text = "MySQL";
            // 
            // buttonMySqlDataFolder
            // 
            this.buttonMySqlDataFolder.Location = new System.Drawing.Point(6, 135);
            this.buttonMySqlDataFolder.Name = "buttonMySqlDataFolder";
            this.buttonMySqlDataFolder.Size = new System.Drawing.Size(75, 23);
            this.buttonMySqlDataFolder.TabIndex = 6;
            this.buttonMySqlDataFolder.Text = "Data Folder";
            this.buttonMySqlDataFolder.UseVisualStyleBackColor = true;
            this.buttonMySqlDataFolder.Click += new System.EventHandler(this.buttonMySqlDataFolder_Click);
            // 
            // buttonPhpMyAdmin
            // 
            this.buttonPhpMyAdmin.Location = new System.Drawing.Point(6, 106);
            this.buttonPhpMyAdmin.Name = "buttonPhpMyAdmin";
            this.buttonPhpMyAdmin.Size = new System.Drawing.Size(75, 23);
            this.buttonPhpMyAdmin.TabIndex = 5;
            this.buttonPhpMyAdmin.Text = "Admin";
            this.buttonPhpMyAdmin.UseVisualStyleBackColor = true;
            this.buttonPhpMyAdmin.Click += new System.EventHandler(this.buttonPhpMyAdmin_Click);
            // 
            // buttonMySqlErrorLog
            // 
            this.buttonMySqlErrorLog.Location = new System.Drawing.Point(6, 164);
            this.buttonMySqlErrorLog.Name = "buttonMySqlErrorLog";
            this.buttonMySqlErrorLog.Size = new System.Drawing.Size(75, 23);
            this.buttonMySqlErrorLog.TabIndex = 5;
            this.buttonMySqlErrorLog.Text = "Error Log";
            this.buttonMySqlErrorLog.UseVisualStyleBackColor = true;
            this.buttonMySqlErrorLog.Click += new System.EventHandler(this.buttonMySqlErrorLog_Click);
            // 
            // labelMySqlStatus
            // 
            this.labelMySqlStatus.BackColor = System.Drawing.Color.Gray;
            this.labelMySqlStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelMySqlStatus.Location = new System.Drawing.Point(84, 52);
            this.labelMySqlStatus.Margin = new System.Windows.Forms.Padding(0);
            this.labelMySqlStatus.Name = "labelMySqlStatus";
            this.labelMySqlStatus.Size = new System.Drawing.Size(15, 15);
            this.labelMySqlStatus.TabIndex = 10;
            // 
            // buttonSqlConsole
            // 
            this.buttonSqlConsole.Location = new System.Drawing.Point(6, 77);
            this.buttonSqlConsole.Name = "buttonSqlConsole";
            this.buttonSqlConsole.Size = new System.Drawing.Size(75, 23);
            this.buttonSqlConsole.TabIndex = 4;
            this.buttonSqlConsole.Text = "Console";
            this.buttonSqlConsole.UseVisualStyleBackColor = true;
            this.buttonSqlConsole.Click += new System.EventHandler(this.buttonSqlConsole_Click);
            // 
            // labelMySqlInstallStatus
            // 
            this.labelMySqlInstallStatus.BackColor = System.Drawing.Color.Gray;
            this.labelMySqlInstallStatus.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelMySqlInstallStatus.Location = new System.Drawing.Point(84, 23);
            this.labelMySqlInstallStatus.Margin = new System.Windows.Forms.Padding(0);
            this.labelMySqlInstallStatus.Name = "labelMySqlInstallStatus";
            this.labelMySqlInstallStatus.Size = new System.Drawing.Size(15, 15);
            this.labelMySqlInstallStatus.TabIndex = 9;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 231);
            this.Controls.Add(this.grpMySQL);
            this.Controls.Add(this.grpApache);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RENDANOR PRISALIN Controller";
            this.grpApache.ResumeLayout(false);
            this.grpMySQL.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
