using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RENDANOR.LTT.MesDat;
using RENDANOR.LTT.MesDat.ObjectModel;
using NLog;
using System.ComponentModel;
using System.IO;
using System.Data;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Reflection;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using IniParser;
using System.Diagnostics;
using RENDANOR.DbService;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.MesVis.Properties;
using RENDANOR.TUI.Shared.Base;


namespace RENDANOR.LTT.MesVis
{
	public class MesVisController : PropertyChangedBase
	{
		/// <summary>
		/// The display name of the new (SQL) model.
		/// </summary>
		public const string DB_MODEL_TYPE = "MesDatDbModel";

		/// <summary>
		/// The display name of the CSV model.
		/// </summary>
		public const string CSV_MODEL_TYPE = "MesDatCsvModel";

		/// <summary>
		/// The display name of the legacy DB model.
		/// </summary>
		public const string LEGACY_DB_MODEL_TYPE = "MesDatDbLegacyModel";

		/// <summary>
		/// The display name of the Excel model.
		/// </summary>
		public const string EXCEL_MODEL_TYPE = "MesDatExcelModel";

		/// <summary>
		/// The display name of the MDF model.
		/// </summary>
		public const string MDF_MODEL_TYPE = "MesDatMdfModel";

		/// <summary>
		/// Gets or sets a value indicating whether all measurement results are to be averaged over small intervals to reduce the data amount to be displayed.
		/// </summary>
		/// <value><c>true</c> if data reduction is wanted; otherwise, <c>false</c>.</value>
		public bool BuildAverage { get; set; }

		/// <summary>
		/// Gets or sets the data reduction interval (applied if BuildAverage == true).
		/// </summary>
		/// <value>The group time interval in ms.</value>
		public int GroupIntervalInMs { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether automatic data reduction is enabled according to sample rate.
		/// </summary>
		public bool AutoDataReductionEnabled { get; set; }

		/// <summary>
		/// Gets the container list shown in the container selection GUI.
		/// This is a sublist of the full model's ContainerList, because containers with no measurement content are suppressed.
		/// </summary>
		/// <value>The container list.</value>
		public IList<TestContainer> DisplayedTestContainers
		{
			get
			{
				if (Model != null)
				{
					return Model.TestContainerList.Where(x => x.Duts.Any(y => y.Measurements.Count > 0)).ToList();
				}
				else
				{
					return null;
				}
			}
		}

		private IList<TestContainer> selectedTestContainers;

		/// <summary>
		/// The selected (highlighted) container in the container selection GUI.
		/// </summary>
		public IList<TestContainer> SelectedTestContainers
		{
			get {
				return selectedTestContainers;
			}
			set {
				SetProperty(ref selectedTestContainers, value, nameof(SelectedTestContainers));
			}
		}

		/// <summary>
		/// Gets the list of display DUTs, i.e. those that shall be shown in the DUT selector.
		/// </summary>
		/// <value>The displayed DU ts.</value>
		public IReadOnlyList<DutContainer> DisplayedDUTs
		{
			get
			{
				if (selectedTestContainers != null && selectedTestContainers.Count > 0)
				{
					return selectedTestContainers.First().Duts.Where(x => x.Measurements.Count() > 0).ToList();
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the list of DUTs (with meaurements) in the selected T.O.
		/// </summary>
		public IList<DutContainer> SelectedDUTs { get; set; }


		/// <summary>
		/// Gets the full list of measurements that can be displayed. This is the union over all DUTs.
		/// </summary>
		public IList<Measurement> DisplayedMeasurements { get; set; }


		private IList<Measurement> _selectedMeasurements;

		/// <summary>
		/// The selected (highlighted) measurements in the container selection GUI. This can be a subset of the union over
		/// all measurements in all selected DUTs (under SelectedDUTs)
		/// </summary>
		public IList<Measurement> SelectedMeasurements {
			get {
				return _selectedMeasurements;
			}
			set {
				SetProperty(ref _selectedMeasurements, value, nameof(SelectedMeasurements));
				if (this.AutoShowMeasurement)
					this.Show();
			}
		}

		private DateTime fromTime = DateTime.MinValue;

		/// <summary>
		/// Gets or sets the beginning of the time window that defines the x axis for the GRAPH
		/// </summary>
		public DateTime FromTime
		{
			get
			{
				return this.fromTime;
			}
			set
			{
				if (value > DateTime.MinValue)
				{
					this.SetProperty(ref fromTime, value, "FromTime");
				}
			}
		}

		private DateTime toTime = DateTime.MaxValue;
		/// <summary>
		/// Gets or sets the end of the time window that defines the x axis for the GRAPH
		/// </summary>
		public DateTime ToTime
		{
			get
			{
				return toTime;
			}
			set
			{
				if (value < DateTime.MaxValue)
				{
					this.SetProperty(ref toTime, value, "ToTime");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether we are using the default beginning and end of the time window
		/// </summary>
		/// <value><c>true</c> if this is the default time; otherwise, <c>false</c>.</value>
		public bool IsDefaultTime
		{
			get
			{
				return DefaultFromTime == FromTime && DefaultToTime == ToTime;
			}
		}

		/// <summary>
		/// Gets or sets the default beginning of the time window that defines the x axis for the GRAPH
		/// </summary>
		public DateTime DefaultFromTime { get; set; }
		/// <summary>
		/// Gets or sets the default end of the time window that defines the x axis for the GRAPH
		/// </summary>
		public DateTime DefaultToTime { get; set; }

		/// <summary>
		/// Gets the active model.
		/// </summary>
		/// <value>The model.</value>
		public IMesDatModel Model { get; private set; }

		public bool ShowErrorBars { get; set; }

        public bool AutoShowMeasurement { get; set; }

		public bool LimitResults { get; set; }

		public int LimitResultValue { get; set; }

		/// <summary>
		/// Gets the export model.
		/// </summary>
		/// <value>The export model.</value>
		public IMesDatModel ExportModel { get; private set; }

		/// <summary>
		/// Gets the database service.
		/// </summary>
		/// <value>The database service.</value>
		public IDbService DbService { get; private set; }

		/// <summary>
		/// Gets the GUI instance that manages all selections.
		/// </summary>
		/// <value>The form select.</value>
		public FormSelect FormSelect { get; private set; }

		/// <summary>
		/// Gets the GUI instance that manages the chart window
		/// </summary>
		/// <value>The form chart.</value>
		public FormChart FormChart { get; private set; }

		/// <summary>
		/// Gets the GUI instance that manages the data table window
		/// </summary>
		/// <value>The form data table.</value>
		public FormDataTable FormDataTable { get; private set; }

		/// <summary>
		/// Gets the GUI instance that manages the chart legend window
		/// </summary>
		/// <value>The form chart legend.</value>
		public FormChartLegend FormChartLegend { get; private set; }

		private FormMain formMain;

		/// <summary>
		/// Gets or sets the GUI instance that manages the main window
		/// </summary>
		/// <value>The form main.</value>
		public FormMain FormMain
		{
			get
			{
				return formMain;
			}
			set
			{
				formMain = value;
				if (formMain != null)
					formMain.ContainerName = CurrentContainer;
			}
		}

		private string currentContainer;

		/// <summary>
		/// Gets the name of the active container (basically the same as the active database)
		/// </summary>
		/// <value>The name of the current container.</value>
		public string CurrentContainer
		{
			get
			{
				return currentContainer;
			}
			private set
			{
				currentContainer = value;
				if (this.FormMain != null)
				{
					if (this.FormMain.InvokeRequired)
					{
						this.FormMain.Invoke(new Action(() =>
						{
							this.FormMain.ContainerName = currentContainer;
						}));
					}
					else
					{
						this.FormMain.ContainerName = currentContainer;
					}
				}
			}
		}

		/// <summary>
		/// Gets the export folder path (export as CSV files, for MES import/export mode only)
		/// </summary>
		/// <value>The export folder path.</value>
		public string ExportFolderPath { get; private set; }

		// a stopway class to measure code execution time
		private Stopwatch perfWatch = new Stopwatch();

		// the progress dialog shown while loading
		private FormProgress progressDlg;

		/// <summary>
		/// Instantiates a new MesVis controller
		/// </summary>
		public MesVisController()
			: base()
		{
			//make shure we have a global config path
			if (!Directory.Exists(GlobalConfig.ConfigPath))
			{
				GlobalConfig.ConfigPath = Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName, "config");
			}

			//make shure we have a global config instance
			if (GlobalConfig.MainConfig == null)
			{
				GlobalConfig.LoadMainConfig(false);
			}
			
			//instantiate objects
			this.SelectedDUTs = new List<DutContainer>();
			this.DisplayedMeasurements = new BindingList<Measurement>();
			this.SelectedMeasurements = new BindingList<Measurement>();

			//configure logging
			NLog.LogManager.ThrowExceptions = true; // let NLog throw its own errors
			NLog.LogManager.Configuration = new NLog.Config.XmlLoggingConfiguration(GlobalConfig.LogConfigPath);

			//set loggers
			this.AppLog = NLog.LogManager.GetLogger("mesvis.app");
			errLog = NLog.LogManager.GetLogger("mesvis.error");

			DateTime now = DateTime.Now;
			this.FromTime = now;
			this.ToTime = now;

			//create services
			this.DbService = new MySqlDbService();

			//create GUI windows or each part
			this.FormSelect = new FormSelect(this);
			this.FormChart = new FormChart(this);
			this.FormDataTable = new FormDataTable(this);
			this.FormChartLegend = new FormChartLegend(this);

			AppLog.Info("MesVis " + Program.AssemblyVersion + " started");
		}

		/// <summary>
		/// Just connects to the server with given credentials. Returns whether it succeeded.
		/// </summary>
		public bool ConnectToDatabaseServer(string server, string user, string password)
		{
			//try to connect with the given credentials
			try
			{
				this.DbService.Connect(server, user, password);
			}
			catch (Exception ex)
			{
				//give user a clear idea what went wrong
				if (ex.Message.StartsWith("Authentication to host"))
				{
					HandleException(ex, string.Format("unable to connect\ninvalid username '{0}' or password for database server '{1}'", user, server));
				}
				else if (ex.Message.StartsWith("Unable to connect"))
				{
					HandleException(ex, string.Format("unable to connect to database server '{0}'", server));
				}
				//unknown error
				else
				{
					HandleException(ex);
				}
				return false;
			}

			//log base dir and data dir
			AppLog.Info("MySQL base directory is: " + this.DbService.BaseDir);
			AppLog.Info("MySQL data directory is: " + this.DbService.DataDir);

			//read ini file and log data directory
			string ini = Path.Combine(this.DbService.BaseDir, "my.ini");
			if (File.Exists(ini))
			{
				FileIniDataParser iniParser = new FileIniDataParser();
				iniParser.Parser.Configuration.CommentString = "#";
				iniParser.Parser.Configuration.SkipInvalidLines = true;
				iniParser.Parser.Configuration.AllowDuplicateSections = true;
				iniParser.Parser.Configuration.AllowDuplicateKeys = true;
				string dataDirIni = iniParser.ReadFile(ini)["mysqld"]["datadir"];
				AppLog.Info("MySQL data directory (INI) is: " + dataDirIni);
			}
			else
			{
				AppLog.Error("Could not find INI file: " + ini);
			}
			return true;
		}

		/// <summary>
		/// Initialize MesVis controller with a model type, model location (== container name), database credentials. If event handlers are attached then
		/// they are fired during the initialization.
		/// </summary>
		/// <param name="model">Name of model - can be <see cref="DB_MODEL_TYPE"/> or <see cref="CSV_MODEL_TYPE"/>.</param>
		/// <param name="container">Container name.</param>
		/// <param name="dbServer">Server name.</param>
		/// <param name="dbUser">Database user name.</param>
		/// <param name="dbPasswd">Database user password.</param>
		/// <param name="queryTimeout">Query timeout.</param>
		public void Initialize(string model, string container, string dbServer, string dbUser, string dbPasswd, int queryTimeout)
		{
			// try to grant database access - we don't care whether it suceeds or not - we just need
			// some sort of maximum performance when reading large amounts of data from the DB;
			// the administrator password comes from the appSettings key "DbAdminPassword"
			try
			{
				this.DbService.Connect("127.0.0.1", "root", System.Configuration.ConfigurationManager.AppSettings["DbAdminPassword"]);
				this.DbService.ExecuteNonQuery("GRANT ALL PRIVILEGES ON `ldsa`.*TO 'ltt'@'localhost';", 60);
			}
			catch (Exception)
			{
				// nothing to do 
			}
			finally
			{
				this.DbService.Disconnect();
			}

			AppLog.Debug("Initialize controller with parameters (" + model + ", " + container + ", " + dbServer + ", " + dbUser + ", ***)");
			if (!ConnectToDatabaseServer(dbServer, dbUser, dbPasswd))
				return;
			Initialize(model, container, queryTimeout);			
		}

        /// <summary>
        /// Initialize MesVis controller with a model type, model location (== container name), and if a event handler is attached it's fires during initialization
        /// </summary>
        /// <param name="model">name of model - can be <see cref="DB_MODEL_TYPE"/> or <see cref="CSV_MODEL_TYPE"/></param>
        /// <param name="container">container name</param>
        public void Initialize(string model, string container, int queryTimeout)
        {
            if (string.IsNullOrEmpty(model))
                return;

            if (string.IsNullOrEmpty(container))
                return;

            //make shure we can open this container at all!
            if (!this.ContainerExists(model, container))
                return;

            //turn of gui updates for selection reload
            this.FormSelect.BeginUpdate();

            //init time with current time (not zero time) - could swap on very short measurement times
            this.FromTime = DateTime.Now;
            this.ToTime  = DateTime.Now;

            //read models
            MesDatBase.QueryTimeout = queryTimeout;
            try
            {
                //read data in a backgruond thread - and use a progress dlg meanwhile to prvent user interaction while loading
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += InitThread;
                bw.RunWorkerCompleted += InitCompleted;
                bw.RunWorkerAsync(new ControllerInitData() { Model = model, Container = container });

                //the progress form itself is reused between different events (export vs import vs load)
                if (this.progressDlg == null)
                {
                    this.progressDlg = new FormProgress(Resources.TXT_PROGRESS_LOADING);
                }
                
                //show it
                this.progressDlg.ShowDialog();
            }
            finally
            {
                AppLog.Debug("controller initialization completed");

                //clear all graph/table values
                this.FormDataTable.Clear();
                this.FormChart.Clear(false);

				//turn gui updates back on after selection reload
				this.FormSelect.EndUpdate();
            }
        }

		private bool ContainerExists(string model, string container)
		{
			switch (model)
			{
				case DB_MODEL_TYPE:
				case LEGACY_DB_MODEL_TYPE:
					if (!DbService.GetAvailableDataBases(true).Contains(container))
					{
						Settings.Default.LastContainer = "";
						Settings.Default.Save();

						return false;
					}
					break;
				case CSV_MODEL_TYPE:
					if (!Directory.Exists(container))
					{
						Settings.Default.LastContainer = "";
						Settings.Default.Save();

						return false;
					}
					break;
			}
			return true;
		}

		private void InitCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// check whether there are empty DUT containers (not listed in the unreadable tables 
			// but existing but empty nonetheless) and add them to the init summary separately
			DataTable initSummary = this.AddEmptyContainersToInitSummary(this.Model.InitSummary);

			//close progress dlg - controller load completed - this has to be executed
			//on the gui thread
			Action a = new Action(this.CloseProgressDialog);
			if (this.progressDlg.InvokeRequired)
			{
				this.progressDlg.Invoke(a);
			}
			else
			{
				a();
			}

			//show table load error dlg if errors occured - this has to be executed
			//on the gui thread
			Action<DataTable> action = new Action<DataTable>(this.ShowInitSummaryDialog);
			if (initSummary.Rows.Count > 0)
			{
				if (this.FormMain != null && this.FormMain.InvokeRequired)
				{
					this.FormMain.Invoke(action, new object[] { initSummary });
				}
				else
				{
					action(initSummary);
				}
			}

			//pass on any error that occured
			if (e.Error != null)
			{
				throw new Exception("Error during model initialization", e.Error);
			}
		}
		
		private void ShowInitSummaryDialog(DataTable initSummary)
		{
			this.CloseProgressDialog();
			
			//after that we start the broken tables overview
			var f = new FormReadOverview(initSummary, this.DbService);
			f.ShowDialog(this.FormMain);

			// if at least one table was fixed, reinitialize the Models
			if(f.AtLeastOneTableFixed)
			{
				this.Initialize(DB_MODEL_TYPE, this.CurrentContainer, MesDat.MesDatBase.QueryTimeout);
			}
		}

		private void CloseProgressDialog()
		{
			if (this.progressDlg != null)
			{
				this.progressDlg.Close();
				this.progressDlg.Visible = false;
				this.progressDlg = null;
			}
		}

		/// <summary>
		/// Adds the names of empty DUT containers to the initSummary table.
		/// Should be called after model initialization but before the "broken tables" summary dialog
		/// </summary>
		/// <param name="summary">The init summary.</param>
		private DataTable AddEmptyContainersToInitSummary(DataTable summary)
		{
			// iterate over all DUT containers with zero measurements
			// and the that DUT to the result if its not already there
			foreach (DutContainer container in this.Model.TestContainerList.SelectMany(x => x.Duts).ToList())
			{
				if (!summary.AsEnumerable().Any(row =>
					container.ContainerSpec.DutName == row.Field<string>("DUT") &&
					container.ContainerSpec.ProjectID == row.Field<string>("Project ID") &&
					container.ContainerSpec.TestOrderID == row.Field<string>("Test Order ID")) &&
					container.Measurements.Count() == 0)
				{
					DataRow row = summary.NewRow();
					row["Project ID"] = container.ContainerSpec.ProjectID;
					row["Test Order ID"] = container.ContainerSpec.TestOrderID;
					row["DUT"] = container.ContainerSpec.DutName;
					row["Reason"] = "Empty file!";
					summary.Rows.Add(row);
				}
			}

			return summary;
		}

		// init model in a backgroundworker (prevent user interaction while loading!)
		private void InitThread(object sender, DoWorkEventArgs e)
		{
			// get init paramters from e argument object
			ControllerInitData par = (ControllerInitData)e.Argument;
			AppLog.Debug("Initialize model with parameters (" + par.Model + ", " + par.Container + ")");
			AppLog.Debug(string.Format("query timeout is {0} s", MesDatBase.QueryTimeout));

			perfWatch.Restart();
			// set current container name
			this.CurrentContainer = par.Container;
			// set the appropriate model object (SQL, CSV)
			this.CreateModel(par.Model);
			// initalize the chosen model
			this.Model.Initialize(this.CurrentContainer, ModelDirection.Import);
			perfWatch.Stop();

			AppLog.Debug("Model '{0}' initialized with container '{1}': time {2:F} ms",
				par.Model, par.Container, perfWatch.ElapsedMilliseconds);


			// log file stats
			AppLog.Debug(this.Model.TestContainerList.Count + " test containers");
			if (this.Model.TestContainerList.Any(x => x.Duts.Count > 0))
			{
				AppLog.Debug(this.Model.TestContainerList.Select(x => x.Duts.Count).DefaultIfEmpty(0).Max() + " DUT's (max)");
			}
			if (this.Model.TestContainerList.Any(x => x.Duts.Any(y => y.Measurements.Count > 0)))
			{
				AppLog.Debug(this.Model.TestContainerList.Select(x => x.Duts.Select(y => y.Measurements.Count).DefaultIfEmpty(0).Max()).DefaultIfEmpty(0).Max() + " Measurements (max)");
			}
		}

        public void UpdateMeasurements()
        {
			
            //clear
            this.DisplayedMeasurements.Clear();
            this.SelectedMeasurements.Clear();  // DevExpress Grid control will still have the complete data source - we only clear the cache here

            //run over all DUT's
            foreach (DutContainer dut in this.SelectedDUTs)
            {
                //collect all unqiue measurements from all selected DUT's
                foreach (Measurement meas in dut.Measurements)
                {
                    if (!this.DisplayedMeasurements.Any(x => x.ID == meas.ID && x.Name == meas.Name))
                        this.DisplayedMeasurements.Add(meas);
                }
            }
        }

		/// <summary>
		/// Query DB for min/max values of first and last measurement date.
		/// </summary>
		public void QueryFirstAndLastDateOfMeasurement()
		{
			// this method is only callable when exactly one container is selected - no summary over multiple containers
			if (SelectedTestContainers == null || SelectedTestContainers.Count != 1)
			{
				return;
			}

			// query the date of our single container
			Model.GetFirstAndLastDateOfMeasurements(this.SelectedTestContainers.FirstOrDefault().ContainerSpec);

			//update the from/to time
			UpdateFirstAndLastDateOfMeasurement();
		}

		public void UpdateFirstAndLastDateOfMeasurement()
		{
			if (DisplayedDUTs == null)
			{
				return;
			}

			if (DisplayedDUTs.Any(x => x.MinDate != DateTime.MinValue))
			{
				FromTime = (from x in DisplayedDUTs where x.MinDate != DateTime.MinValue select x.MinDate).Min();
				ToTime = (from x in DisplayedDUTs where x.MaxDate != DateTime.MaxValue select x.MaxDate).Max();

				this.DefaultFromTime = this.FromTime;
				this.DefaultToTime = this.ToTime;
			}
		}

		public void ClearDisplayData()
		{
			this.SelectedTestContainers = null;

			if (this.SelectedDUTs != null)
			{
				this.SelectedDUTs.Clear();
			}

			this.DisplayedMeasurements.Clear();

			if (this.SelectedMeasurements != null)
			{
				this.SelectedMeasurements.Clear();
			}
		}

		public void Show()
		{
			// null check
			if (this.SelectedTestContainers == null)
			{
				return;
			}

			// only a single test order can be displayed, and at least one measurement must be selected
			if (this.SelectedTestContainers.Count != 1)
			{
				return;
			}

			if (this.SelectedMeasurements == null)
			{
				return;
			}

			if (this.SelectedMeasurements.Count == 0)
			{
				return;
			}

			// everything worked so far - display single traces just for the specified DUTs
			DataAggregationOptions options = new DataAggregationOptions();
			if (BuildAverage)
			{
				options.EnableAveraging(GroupIntervalInMs, ShowErrorBars);
			}
			options.MaxSamples = LimitResults ? LimitResultValue : 0;
			if (this.FormChart.DrawChart(this.SelectedTestContainers.FirstOrDefault(), SelectedDUTs, SelectedMeasurements, FromTime, ToTime, options, !IsDefaultTime))
			{
				//now show chart data in table
				SetWaitCursor("ShowTableData", true);
				Stopwatch perfWatch = new Stopwatch();
				perfWatch.Start();
				this.FormDataTable.ShowTableData(FormChart.CurrentData);
				perfWatch.Stop();
				SetWaitCursor("ShowTableData", false);

				AppLog.Debug("Show data in table: {0:F} ms", perfWatch.ElapsedMilliseconds);
			}

			this.FormSelect.SetFocusOnMeasurements();
		}

		public void SetFocus()
		{
			FormMain.Focus();
		}

		public void SetWaitCursor(string caller, bool flag)
		{
			if (flag)
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.UseWaitCursor = true;
            }
			else
			{
				Application.UseWaitCursor = false;
				System.Windows.Forms.Cursor.Current = Cursors.Arrow;
			}
		}

		public void SaveImage()
		{
			this.FormChart.SaveImage();
		}

        /// <summary>
        /// Links a selected folder to the local database folder. 
        /// This simplifies use, because the automatized database imports can copy files to that folder and they can be used immediately
        /// </summary>
		public bool LinkDatabaseFolder()
		{
			//get a valid database folder
			string path = ShowFolderBrowser();
			if (path == null)
			{
				return false;
			}

			//check if all files are present in the folder
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			FileInfo[] files = dirInfo.GetFiles();
			if (!files.Any(x => x.Extension.Equals(".frm", StringComparison.InvariantCultureIgnoreCase))) //nmake shure schema is present
			{
				MessageBox.Show("Not all required files (*.frm|*.myd|*.myi) found in folder, please select a different directory!"
						, "Warning"
						, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
				return false;
			}
			if (!files.Any(x => x.Extension.Equals(".myi", StringComparison.InvariantCultureIgnoreCase))) //nmake shure index data are present
			{
				MessageBox.Show("Not all required files (*.frm|*.myd|*.myi) found in folder, please select a different directory!"
						, "Warning"
						, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
				return false;
			}
			if (!files.Any(x => x.Extension.Equals(".myd", StringComparison.InvariantCultureIgnoreCase))) //nmake shure table data are present
			{
				MessageBox.Show("Not all required files (*.frm|*.myd|*.myi) found in folder, please select a different directory!"
						, "Warning"
						, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
				return false;
			}

			// check if the target directory is linked to a network directory
			DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
			if (drive.DriveType.Equals(DriveType.Network))
			{
				MessageBox.Show("Path is linking to a network direcotry, please select a different directory!", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return false;
			}

			// link it!
			SetWaitCursor("LinkDatabaseFolder", true);
			try
			{
				string dbName = DataSourceHandler.CreateSymlink(path, DbService);

				this.Initialize(DB_MODEL_TYPE, dbName, MesDatBase.QueryTimeout);
			}
			catch (Win32Exception ex)
			{
				SetWaitCursor("LinkDatabaseFolder", false);
				if (HandleMissingPrivilegeError(ex))
					return false;
				else
					throw ex;
			}
			SetWaitCursor("LinkDatabaseFolder", false);

			return true;
		}

		public bool SwitchDbDataDir()
		{
			//get a valid database folder
			string path = ShowFolderBrowser();
			if (path == null)
			{
				return false;
			}

			//check for available LttMeas* folders
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			if (!dirInfo.GetDirectories().Any(x => x.Name.StartsWith("LttMeas")))
			{
				MessageBox.Show("The selected location does not contain any valid LTT measurement database. A valid database location contains one or more \"LttMeas*\" folders." +
					"\nPlease select a different directory!"
						, "Warning"
						, MessageBoxButtons.OK
						, MessageBoxIcon.Warning);
				return false;
			}
			
			// switch data dir!
			SetWaitCursor("SwitchDbDataDir", true);
			try
			{
				string dbName = DataSourceHandler.SwitchDataDir(path, DbService);

				this.Initialize(DB_MODEL_TYPE, dbName, MesDatBase.QueryTimeout);
			}
			catch (Win32Exception ex)
			{
				SetWaitCursor("SwitchDbDataDir", false);
				if (HandleMissingPrivilegeError(ex))
					return false;
				else
					throw ex;
			}
			SetWaitCursor("SwitchDbDataDir", false);

			return true;
		}

		public bool ResetDbDataDir()
		{
			// reset data dir!
			SetWaitCursor("ResetDefaultLocation", true);
			try
			{
				string dbName = DataSourceHandler.ResetToDefaultLocation(DbService);

				this.Initialize(DB_MODEL_TYPE, dbName, MesDatBase.QueryTimeout);
			}
			catch (Win32Exception ex)
			{
				SetWaitCursor("ResetDefaultLocation", false);
				if (HandleMissingPrivilegeError(ex))
					return false;
				else
					throw ex;
			}
			SetWaitCursor("ResetDefaultLocation", false);

			return true;
		}

		private bool HandleMissingPrivilegeError(Win32Exception ex)
		{
			// support user who wants to re-execute the program with admin privileges
			if (ex.NativeErrorCode.Equals(1223))
			{
				SetWaitCursor("SetLocalFolder", false);
				MessageBox.Show("Operation cancelled! This operation requires admin privileges!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}

			return false;
		}

		private string ShowFolderBrowser()
		{
			CommonOpenFileDialog dlg = new CommonOpenFileDialog();
			dlg.Title = "Select a directory";
			dlg.InitialDirectory = Environment.SpecialFolder.MyComputer.ToString();
			dlg.IsFolderPicker = true;

			if (dlg.ShowDialog() != CommonFileDialogResult.Ok)
			{
				return null;
			}

			return dlg.FileName;
		}

		
		private void CreateModel(string modeltype)
		{
			switch (modeltype)
			{
				case DB_MODEL_TYPE:
					Model = new MesDatDbModel(DbService);
					break;
				case LEGACY_DB_MODEL_TYPE:
					Model = new MesDatDbLegacyModel(DbService);
					break;
				case CSV_MODEL_TYPE:
					Model = new MesDatCsvModel();
					break;
				default:
					Model = new MesDatDbModel(DbService);
					break;
			}
		}
		
		public void DoExport(string modeltype)
		{
			if (SelectedTestContainers == null)
			{
				MessageBox.Show(Resources.ERROR_NO_TEST_ORDER, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			//display folder browser and select a folder
			ExportFolderPath = null;
			FolderBrowserDialog folderBrowserDlg = new FolderBrowserDialog();
			folderBrowserDlg.Description = "Select export directory ...";
			folderBrowserDlg.ShowNewFolderButton = false;
			folderBrowserDlg.SelectedPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

			if (folderBrowserDlg.ShowDialog() == DialogResult.OK)
			{
				ExportFolderPath = folderBrowserDlg.SelectedPath;
			}

			if (ExportFolderPath != null)
			{
				switch (modeltype)
				{
					case DB_MODEL_TYPE:
						// Export as MES database
						this.ExportModel = new MesDatDbModel(this.DbService);

						if (this.Model is MesDatDbModel)
						{
							this.ExportModel.Initialize(this.Model.Location, ModelDirection.Export);
						}
						else
						{
							string containerName = this.FormMain.GetDatabaseContainer(false);
							if (string.IsNullOrEmpty(containerName))
							{
								return;
							}
							this.ExportModel.Initialize(containerName, ModelDirection.Export);
						}
						break;
					case EXCEL_MODEL_TYPE:
						// Export as Excel sheet
						this.ExportModel = new MesDatExcelModel();
						this.ExportModel.Initialize(this.ExportFolderPath, ModelDirection.Export);
						break;
					case MDF_MODEL_TYPE:
						// Export as MDF
						this.ExportModel = new MesDatMdfModel();
						this.ExportModel.Initialize(this.ExportFolderPath, ModelDirection.Export);
						break;
					case CSV_MODEL_TYPE:
						// Export as CSV
						this.ExportModel = new MesDatCsvModel();
						this.ExportModel.Initialize(this.ExportFolderPath, ModelDirection.Export);
						break;
					default:
						return;
				}

				this.FormSelect.LockButtons();
				this.FormMain.LockButtons();
				try
				{
					var f = new FormExportProgress(this);
					f.ShowDialog(this.FormMain);
				}
				finally
				{
					this.FormSelect.LockButtons();
					this.FormMain.LockButtons();
				}
			}
		}

        public void DoImport(string file)
        {
            if (!File.Exists(file))
                return;

            //UI decision: Import will use the LttMeas_Import location
            // - we first check which DB is in the imports and use that folder to extract and then read the content
            // - i we get an error, we can show an error and delete that folder
            if (this.Model != null && !(this.Model is MesDatDbModel))
                throw new ApplicationException("Import only supported when DB mode is active");

            //we dont use more than one ZIP file:
            //Imports are done one after the other
            //we cant return to the previous version - but thats ok
            string importFolder = null;

            //create and open ZIP File, check for complete set of files: For each DB: myd, myi, frm file
            List<string> myd = new List<string>();
            List<string> myi = new List<string>();
            List<string> frm = new List<string>();
            ZipFile zf = null;
            try
            {
                zf = new ZipFile(File.OpenRead(file));
                
                foreach (ZipEntry e in zf)
                {
                    //we only support DB table's 
                    string entryName = e.Name;
                    if (entryName.EndsWith(".myd", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        myd.Add(entryName);
                    }
                    else if (entryName.EndsWith(".myi", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        myi.Add(entryName);
                    }
                    else if (entryName.EndsWith(".frm", true, System.Globalization.CultureInfo.InvariantCulture))
                    {
                        frm.Add(entryName);
                    }
                    else
                    {
                        continue;
                    }

                    //extract the file into our import folder
                    // - its ok to store it in the tmp folder - we delete the files
                    // soon after the move operation
                    string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(entryName));
                    byte[] buffer = new byte[4096];  // 4K is optimum
                    Stream zipStream = zf.GetInputStream(e);
                    using (FileStream outputStream = File.Create(path))
                    {
                        StreamUtils.Copy(zipStream, outputStream, buffer);
                    }
                }

                //check for valid set
                if ((myd.Count + myi.Count + frm.Count) % 3 != 0)
                {
                    throw new ApplicationException("Incomplete import data");
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.Equals("Cannot find central directory"))
                {
                    throw new ApplicationException("Invalid ZIP file");
                }
                //rethrow
                throw;
            }
            finally
            {
                //close zip stream and delete it
                if (zf != null)
                {
                    zf.IsStreamOwner = true;
                    zf.Close();       
                }
            }
            
            //create or get a valid import folder
            // this is somewhere in our data dir!
            string dataDir = "";
            try
            {
                //check if we already have a LttImports Folder - NOTE: named DB DB !!!
                dataDir = (DbService.ExecuteScalar("SELECT @@global.datadir", 60) as string);
                importFolder = dataDir + "LttMeas_Imports";
                if (!Directory.Exists(importFolder))
                {
                    //create a DB named LttMeas_Imports - the data dir sets the database
                    //location
                    DbService.ExecuteNonQuery("CREATE DATABASE LttMeas_Imports", 60);
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error determining import location."
                    + "\ndata dir=" + dataDir
                    + "\nimport dir=" + importFolder + "\n", ex);
            }

            //now move all extracted files into our import folder
            for (int i = 0; i < myd.Count; i++)
            {
                string mydFile = myd[i];
                string myiFile = myi[i];
                string frmFile = frm[i];

                //table can only be imported once - source files are deleted after the first import
                string source = Path.Combine(Path.GetTempPath(), Path.GetFileName(mydFile));
                string target = Path.Combine(importFolder, Path.GetFileName(mydFile));
                if (File.Exists(target))
                {
                    //delete the source file
                    File.Delete(source);
                    file = Path.Combine(Path.GetTempPath(), Path.GetFileName(myiFile));
                    File.Delete(file);
                    file = Path.Combine(Path.GetTempPath(), Path.GetFileName(frmFile));
                    File.Delete(file);
                    //show exception
                    throw new ApplicationException("Data not imported because it already exists");
                }
                File.Move(source, target);

                source = Path.Combine(Path.GetTempPath(), Path.GetFileName(myiFile));
                target = Path.Combine(importFolder, Path.GetFileName(myiFile));
                File.Move(source, target);

                source = Path.Combine(Path.GetTempPath(), Path.GetFileName(frmFile));
                target = Path.Combine(importFolder, Path.GetFileName(frmFile));
                File.Move(source, target);
            }

            //read new container!
            this.Initialize(MesVisController.DB_MODEL_TYPE, "LttMeas_Imports", MesDatBase.QueryTimeout);
        }
		
        #region Error handling
        public NLog.Logger AppLog { get; private set; }

        private static NLog.Logger errLog;

        public void HandleException(Exception ex)
        {
            if (ex is ApplicationException)
            {
                MessageBox.Show(ex.Message, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (ex.Message.ToLower().Contains("timeout"))
            {
                MessageBox.Show(Resources.ERROR_TIMEOUT, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
			else if (ex is OutOfMemoryException)
			{
				MessageBox.Show(Resources.ERROR_OUT_OF_MEMORY, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			else
            {
                MessageBox.Show(Resources.ERROR_SORRY, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            errLog.Error(ex);
        }

        public void HandleException(MesDatException ex)
        {
            MessageBox.Show(ex.Message, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            errLog.Error(ex);
        }

        public void HandleException(Exception ex, string message)
        {
            MessageBox.Show(message, AboutBox.AssemblyTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            errLog.Error(ex);
        }
		#endregion

		private struct ControllerInitData
		{
			public string Model;
			public string Container;
		}
	}
}
