/*
 * A view model that keeps pass/fail/error/other counters for test execution results. It keeps two
 * sets of counters: long-lived "eternal" ones and "session" ones, each per product plus a TOTAL
 * across all products. Initialize must run first: it builds the shared static lists and totals,
 * subscribes to test-controller events and applies the configured startup resets. After that, each
 * new execution result updates both sets under one lock and saves them. Per-product statistics are
 * found in memory or loaded from hashed .stat files, and the list is trimmed to the configured
 * product limit. The reset commands and the visibility-filter properties change the same static
 * state.
 */
using RENDANOR.TUI.Modules.Properties;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using RENDANOR.TUI.Shared.Models;
using RENDANOR.TUI.Shared.Services;
using RENDANOR.TUI.Shared.Services.CommandService;
using Prism.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Res = RENDANOR.TUI.Shared.Properties.Resources;

namespace RENDANOR.TUI.Modules
{
    /// <summary>
    /// Exported through MEF as a Prism module. Its collections and totals are static fields, so
    /// every instance reads and writes the same statistics.
    /// </summary>
    [Export]
    [Prism.Mef.Modularity.ModuleExport(typeof(ResultStatisticsViewModel))]
    public class ResultStatisticsViewModel : ModuleBase
    {
        // Constructor
        //-----------------------------------
        public ResultStatisticsViewModel()
        {
            // Setup output elements
            Title = Resources.RESSTAT_TXT_Title;

            // The navigation command is registered with true, while the statistics commands below
            // use false. It opens ResultStatisticsView in the DockingMainRegion, and Initialize
            // also runs it once at startup.
            ICommandRegistry cmd = CmdRegistry;
            cmd.Add(new UiCommand(
                "SHOW_RESULT_STATISTICS",
                Resources.RESSTAT_TXT_Title,
                new DelegateCommand(() => RequestNavigate("DockingMainRegion", "ResultStatisticsView")),
                CommandPosition.DEFAULT), true);
            // Only the navigation command goes into the view menu.
            cmd.AddCommandsToMenu("VIEW_MENU", new[] { "SHOW_RESULT_STATISTICS" });


            // Register Commands
            //-----------------------------------
            ResetSingleCmd = new UiCommand(
                "STATISTICS_RESET_PRODUCT",
                Res.STATS_TXT_ResetCounters,
                new DelegateCommand<Statistics>((stat) => ResetSingleStatistics(stat, StatisticsType.eternal)),
                CommandPosition.DEFAULT);
            // The session and reset-all commands take a Statistics parameter but ignore it,
            // because they always act on whole sets. The single reset above always targets the
            // eternal set.
            ResetSessionCmd = new UiCommand(
              "STATISTICS_RESET_SESSION",
              Res.STATS_TXT_ResetSession,
              new DelegateCommand<Statistics>((stat) => ResetSession()),
              CommandPosition.DEFAULT);
            ResetAllCmd = new UiCommand(
                "STATISTICS_RESET_ALL",
                Res.STATS_TXT_ResetAll,
                new DelegateCommand<Statistics>((stat) => ResetAll()),
                CommandPosition.DEFAULT);
            // Resolver of the "statistics disabled" warning: switches statistics on again.
            EnableStatisticsCmd = new UiCommand("STATISTICS_ENABLE", "Enable Statistics", new DelegateCommand(() => IsStatisticsDisabled = false), CommandPosition.DEFAULT);
          
            // These commands are registered, but only reset-all and reset-session are placed in
            // the data menu below. The single-product reset has to be bound from the view.
            cmd.Add(ResetSingleCmd, false);
            cmd.Add(ResetSessionCmd, false);       
            cmd.Add(ResetAllCmd, false);
            cmd.Add(EnableStatisticsCmd, false);
            cmd.AddCommandsToMenu("DATA_MENU", new[] {"STATISTICS_RESET_ALL", "STATISTICS_RESET_SESSION" });
        }


        // Properties
        //-----------------------------------
        static FixedSizedQueue<StatisticsInfo> statsEternal;
        /// <summary>
        /// These stay null until Initialize creates them, so bindings or setters that touch them
        /// earlier would dereference null.
        /// </summary>
        public ObservableCollection<StatisticsInfo> StatisticsData => statsEternal;

        /// <summary>
        /// Session per-product entries, shown instead of the eternal ones when
        /// IsSessionStatisticsSelected is true.
        /// </summary>
        static FixedSizedQueue<StatisticsInfo> statsSession;
        public ObservableCollection<StatisticsInfo> StatisticsDataSession => statsSession;

        /// <summary>
        /// The TOTAL counters are kept outside the product lists. RemoveObsoleteStatistics and the
        /// list clears therefore never drop them; resets only zero them.
        /// </summary>
        static StatisticsInfo statsTotalEternal;
        public StatisticsInfo StatisticsTotalEternal => statsTotalEternal;

        static StatisticsInfo statsTotalSession;
        public StatisticsInfo StatisticsTotalSession => statsTotalSession;
        /// <summary>
        /// ResetVisibleCmd is not assigned anywhere in this class.
        /// </summary>
        public IUiCommand ResetSingleCmd { get; set; }
        public IUiCommand ResetSessionCmd { get; set; }
        public IUiCommand ResetVisibleCmd { get; set; }
        public IUiCommand ResetAllCmd { get; set; }
        public IUiCommand EnableStatisticsCmd { get; set; }

        /// <summary>
        /// Setting this property also writes Settings.StatisticsDisabled. OnNewExecutionResult
        /// reads that setting, not the backing field, to decide whether to count.
        /// </summary>
        public bool IsStatisticsDisabled
        {
            get => _isStatisticsDisabled;
            set
            {
                _isStatisticsDisabled = value;
                // Persisting here is what actually stops or resumes counting in
                // OnNewExecutionResult.
                Settings.StatisticsDisabled = value;
                if (value == true)
                {
                    // The warning offers the command that enables statistics again.
                    status.RaiseNewApplicationWarning("statdisabled", "Statistics are disabled!", EnableStatisticsCmd, null);
                }
                else
                {
                    // The warning id "statdisabled" must match the one raised above for the clear
                    // to remove it.
                    status.RaiseClearApplicationWarning("statdisabled");
                }
                OnPropertyChanged(nameof(IsStatisticsDisabled));
            }
        }
        private bool _isStatisticsDisabled = false;


        /// <summary>
        /// Persisted to Settings.StatisticsShowSession. The setter dereferences both totals, so it
        /// needs Initialize to have created them.
        /// </summary>
        public bool IsSessionStatisticsSelected
        {
            get => _isSessionStatisticsSelected;
            set
            {
                _isSessionStatisticsSelected = value;
                Settings.StatisticsShowSession = value;
                if (value == true)
                {
                    // Selecting session refreshes the eternal total and its entries; deselecting
                    // refreshes the session ones.
                    StatisticsTotalEternal.RefreshCollection();
                    foreach (var stat in StatisticsData)
                        stat.RefreshCollection();
                }
                else
                {
                    StatisticsTotalSession.RefreshCollection();
                    foreach (var stat in StatisticsDataSession)
                        stat.RefreshCollection();

                }
                OnPropertyChanged(nameof(IsSessionStatisticsSelected));
            }
        }
        private bool _isSessionStatisticsSelected = false;

        // Methods
        //-----------------------------------
        private void OnTestProjectLoaded(object sender, TestProjectLoadedEventArgs e)
        {
            // Check ststatistics startup options for eternal and session statistics
            if (Settings.ResetLongTimeStatistics == StartupEvent.ProjectLoaded)
            {
                // The long-time option takes precedence. The session option is only checked when
                // the long-time one is not ProjectLoaded, and ResetAll already clears session data
                // too.
                AppLog.Info("Resetting all result statistics (options ResetLongTimeStatistics is set to 'ProjectLoaded')");
                ResetAll(showWarning: false);
            }
            else if (Settings.ResetSessionStatistics == StartupEvent.ProjectLoaded)
            {
                AppLog.Info("Resetting session statistics (options ResetSessionStatistics is set to 'ProjectLoaded')");
                ResetSession(showWarning: false);
            }

            // The resets above run even when the project is null; only the preload needs a
            // project.
            if (e.Project == null) return;


            // Preload statistic files
            statsEternal.Clear();
            // Only the first MaxManagedProducts display ids are preloaded. createIfNotFound is
            // false, so ids without a file on disk add no entry; for example, with ids A, B, C and
            // only A.stat present, the list holds just A.
            foreach (var id in e.Project.DisplayProductIds.Take(Settings.MaxManagedProducts))
                GetProductStatistics(id);
        }


        /// <summary>
        /// Runs for each execution result. If statistics are disabled in Settings, nothing is
        /// counted or saved.
        /// </summary>
        private void OnNewExecutionResult(object sender, NewExecutionResultEventArgs e)
        {
            // Statistics are disabled -> do nothing
            if (Settings.StatisticsDisabled) return;

            // Update statistics
            lock (lockObject)
            {
                // The lock keeps an update from interleaving with ResetAll or ResetSession, which
                // clear the same lists and delete their folders under the same lock.
                UpdateProductStatistics(e.Result, StatisticsType.eternal);
                UpdateProductStatistics(e.Result, StatisticsType.session);
            }

            // Notify filter setting changed
            foreach (var stat in statsEternal)
            {
                // The getters read Settings, so every entry gets the persisted filter flags.
                // Entries created for the new result are included.
                stat.ShowPassed = PassedIsChecked;
                stat.ShowFailed = FailedIsChecked;
                stat.ShowError = ErrorIsChecked;
                stat.ShowOther = OtherIsChecked;
            }

            foreach (var stat in statsSession)
            {
                stat.ShowPassed = PassedIsChecked;
                stat.ShowFailed = FailedIsChecked;
                stat.ShowError = ErrorIsChecked;
                stat.ShowOther = OtherIsChecked;
            }
        }

        /// <summary>
        /// A result whose ProductId is null or empty gets no product entry from
        /// GetProductStatistics, so it is counted only in the TOTAL statistics of the given type.
        /// </summary>
        private void UpdateProductStatistics(ExecutionResult result, StatisticsType stattype)
        {
            // Update product specific statistics
            var stat = GetProductStatistics(result.ProductId, createIfNotFound: true, stattype: stattype);
            if (stat != null)
            {
                // ProductInfo is copied once from the first result that carries it and is never
                // overwritten afterwards.
                if (string.IsNullOrEmpty(stat.ProductInfo) && !string.IsNullOrEmpty(result.ProductInfo))
                    stat.ProductInfo = result.ProductInfo;
                stat.AddResult(result);
                // Every result is saved immediately with false. LoadPersistentStatistics saves
                // with true.
                stat.Save(false);
            }

            // Update TOTAL statistics (for all products)
            stat = stattype == StatisticsType.eternal ? statsTotalEternal.Statistics : statsTotalSession.Statistics;
            // The TOTAL for the matching type receives every result, whether or not a product
            // entry exists.
            if (stat != null)
            {
                stat.AddResult(result);
                stat.Save(false);
            }
        }

        /// <summary>
        /// A null statistic, a user without the ConfigDatabase privilege or a declined dialog each
        /// leave the counters unchanged. The last values are logged before they are zeroed.
        /// </summary>
        private void ResetSingleStatistics(Statistics stat, StatisticsType stattype)
        {
            if (stat == null) return;

            // Abort if user has no privileges
            if (!TestController.UserHasPrivilege("ConfigDatabase")) return;

            // Dialog to confirm
            if (DialogService.ShowAskBox(Res.STATS_TXT_ResetCounters,
                string.Format(Res.STATS_TXT_ConfirmReset, stat.ProductId)) == false)
                return;

            // Clear statistics
            AppLog.Info("Statistics for '{0}' are about to be cleared! Last values: Passed={1}, Failed={2}, Error={3}, Other={4}, Total={5}. Type={6}"
                , stat.ProductId, stat.Passed, stat.Failed, stat.Error, stat.Other, stat.Total, stattype);
            // Only the counters of this statistic are reset. The entry stays in the list and its
            // file is not deleted here.
            stat.Reset();

            // Show user confirmation
            status.RaiseNewSystemStatusMessage(string.Format(Res.STATS_TXT_ClearedByUser, stat.ProductId), default(SystemMessageType), "User");
        }


        /// <summary>
        /// With showWarning false (startup or project-load options), the privilege check and
        /// confirmation dialog are skipped.
        /// </summary>
        private void ResetAll(bool showWarning = true)
        {
            if (showWarning == true)
            {
                // Abort if user has no privileges
                if (!TestController.UserHasPrivilege("ConfigDatabase")) return;

                // Dialog to confirm
                if (DialogService.ShowAskBox(Res.STATS_TXT_ResetAll, Res.STATS_TXT_ResetAllWarning) == false) return;
            }

            // The log states the cause: "manual" for the user command, otherwise the configured
            // ResetLongTimeStatistics event name.
            string cause = showWarning ? "manual" : Settings.ResetLongTimeStatistics.ToString();
            string statisticsPath = Settings.StatisticsDataFolder;

            // Clear statistics content of eternal statistics folder
            AppLog.Info($"Clearing all content of statistics folder '{statisticsPath}' ({StatisticsType.eternal}) (event:{cause}");
            // Both sets are cleared in memory and both TOTAL counters zeroed before their folders
            // are deleted.
            lock (lockObject)
            {
                foreach (var stat in statsEternal)
                    stat.Statistics.Reset();
                statsEternal.Clear();
                statsTotalEternal.Statistics.Reset();

                foreach (var stat in statsSession)
                    stat.Statistics.Reset();
                statsSession.Clear();
                statsTotalSession.Statistics.Reset();

                GC.Collect();
                // Deletes the eternal statistics folder; the session folder is a subfolder of it
                // and is deleted separately below.
                Statistics.DeleteFolder(statisticsPath);

                // Clear session statistics folder
                string sessionPath = Path.Combine(Settings.StatisticsDataFolder, SESSION_FOLDER);
                Statistics.DeleteFolder(sessionPath);
            }
            // The totals are zeroed again after the lock is released.
            statsTotalEternal.Statistics.Reset();
            statsTotalSession.Statistics.Reset();

        }

        /// <summary>
        /// Works like ResetAll but only for the session set and its folder; eternal counters and
        /// files are left alone.
        /// </summary>
        private void ResetSession(bool showWarning = true)
        {
            if (showWarning == true)
            {
                // Abort if user has no privileges
                if (!TestController.UserHasPrivilege("ConfigDatabase")) return;

                // Dialog to confirm
                if (DialogService.ShowAskBox(Res.STATS_TXT_ResetSession, Res.STATS_TXT_ResetSessionWarning) == false) return;
            }

            // The session folder is always the "session" subfolder of StatisticsDataFolder,
            // matching EvaluateStatisticsFilename.
            string statisticsPath = Path.Combine(Settings.StatisticsDataFolder, SESSION_FOLDER);
            string cause = showWarning ? "manual" : Settings.ResetSessionStatistics.ToString();

            
            // Clear statistics content of session statistics folder
            AppLog.Info($"Clearing all content of statistics folder '{statisticsPath}' ({StatisticsType.session}) (event:{cause}");
            // Uses the same lock as result updates, so no session result is added while its list
            // and files are being cleared.
            lock (lockObject)
            {
                foreach (var stat in statsSession)
                    stat.Statistics.Reset();
                statsSession.Clear();
                statsTotalSession.Statistics.Reset();

                GC.Collect();
                Statistics.DeleteFolder(statisticsPath);
            }
        }


        private const string SESSION_FOLDER = "session";
        /// <summary>
        /// This id is used as a literal file name instead of a hash. GetProductStatistics never
        /// adds it to a displayed list.
        /// </summary>
        private const string TOTAL_COUNTER_ID = "TOTAL";
        /// <summary>
        /// Static like the collections, so every instance locks on the same object.
        /// </summary>
        private static readonly object lockObject = new object();

        /// <summary>
        /// Supplied by MEF after construction, so warnings and status messages can only be raised
        /// once imports are satisfied.
        /// </summary>
        [Import]
        SystemStatus status;


        /// <summary>
        /// The order matters: lists and totals must exist before events are subscribed and before
        /// the filter and mode setters below touch them.
        /// </summary>
        public override void Initialize()
        {
            // The capacity comes from MaxManagedProducts at startup. RemoveObsoleteStatistics
            // reads the setting again on each access.
            statsEternal = new FixedSizedQueue<StatisticsInfo>(Settings.MaxManagedProducts);
            statsSession = new FixedSizedQueue<StatisticsInfo>(Settings.MaxManagedProducts);

            // Each TOTAL file is created empty if missing, so both totals are never null after
            // this.
            statsTotalEternal = new StatisticsInfo (LoadPersistentStatistics(TOTAL_COUNTER_ID, createIfNotExists: true, stattype: StatisticsType.eternal));
            statsTotalSession = new StatisticsInfo(LoadPersistentStatistics(TOTAL_COUNTER_ID, createIfNotExists: true, stattype: StatisticsType.session));

            // Subscribing before the startup resets means results arriving meanwhile meet the same
            // lock.
            TestController.NewExecutionResult += OnNewExecutionResult;
            TestController.TestProjectLoaded += OnTestProjectLoaded;

            // Executes the navigation command so the statistics view opens at startup.
            CmdRegistry["SHOW_RESULT_STATISTICS"].Command.Execute(null);

            // Check ststatistics startup options for eternal and session statistics
            if (Settings.ResetLongTimeStatistics == StartupEvent.ApplicationStart)
            {
                AppLog.Info("Resetting all result statistics (options ResetLongTimeStatistics is set to 'ApplicationStart')");
                ResetAll(showWarning: false);
            }
            else if (Settings.ResetSessionStatistics == StartupEvent.ApplicationStart)
            {
                AppLog.Info("Resetting session statistics (options ResetSessionStatistics is set to 'ApplicationStart')");
                ResetSession(showWarning: false);
            }

            // Restore last visibility filter
            PassedIsChecked = Settings.StatisticsShowPassed;
            // Assigning each stored filter value back runs its setter, which pushes the flag to
            // every entry and both totals and refreshes them.
            FailedIsChecked = Settings.StatisticsShowFailed;
            ErrorIsChecked = Settings.StatisticsShowError;
            OtherIsChecked = Settings.StatisticsShowOther;
            
            // Raises or clears the "statistics disabled" warning to match the saved setting.
            IsStatisticsDisabled = Settings.StatisticsDisabled;

            IsSessionStatisticsSelected = Settings.StatisticsShowSession;

            base.Initialize();
        }


        /// <summary>
        /// Returns the statistic for id from the list of the given type, or loads it. Null comes
        /// back for an empty id, or when no file exists and createIfNotFound is false.
        /// </summary>
        private Statistics GetProductStatistics(string id, bool createIfNotFound = false, StatisticsType stattype = StatisticsType.eternal)
        {
            if (string.IsNullOrEmpty(id)) return null;

            Statistics stat;
            // The match ignores case and surrounding whitespace, so " Abc" finds an entry for
            // "abc". The file name, by contrast, is hashed from the id exactly as given.
            var stats = stattype == StatisticsType.eternal ? statsEternal : statsSession;
            stat = stats
                   .Where(s => s.Statistics.ProductId.Trim().ToLower() == id.Trim().ToLower())
                   .Select(s => s.Statistics)
                   .FirstOrDefault();
            // On a miss, the statistic is loaded or created, and any id except TOTAL is added with
            // the current filter flags.
            if (stat == null)
            {
                // Not found -> Load from disk or create new empty statistic
                stat = LoadPersistentStatistics(id, createIfNotFound, stattype);
                // Without createIfNotFound, a missing file ends the lookup here and nothing is
                // added to the list.
                if (stat == null && !createIfNotFound) return null;

                // (Don't add total-statistics to the list to be displayed)
                if (!id.Equals(TOTAL_COUNTER_ID))
                    stats.Add(new StatisticsInfo(stat)
                    {
                        ShowPassed = PassedIsChecked,
                        ShowFailed = FailedIsChecked,
                        ShowError = ErrorIsChecked,
                        ShowOther = OtherIsChecked,
                    });
            }

            // Update product statistics
            stat.LastAccess = DateTime.Now;
            // LastAccess is set before trimming, so the requested entry is the newest and
            // survives. With a maximum of 3 and entries A, B, C plus the new D, the oldest one, A,
            // is removed.
            RemoveObsoleteStatistics(stats);
            return stat;
        }

        /// <summary>
        /// Sorts by LastAccess, newest first, and removes everything after the first
        /// MaxManagedProducts entries.
        /// </summary>
        private void RemoveObsoleteStatistics(ObservableCollection<StatisticsInfo> statsource)
        {
            // Enshure we are not exceeding the real maximum amount of managed products
            // (in case the user has changed this option in config file manually to a small value)
            foreach (var stat in statsource
                .OrderByDescending(stat => stat.Statistics.LastAccess)
                .Skip(Settings.MaxManagedProducts)
                .ToList())
            {
                // The ToList above takes a copy first, so removing from statsource inside this
                // loop does not change the sequence being enumerated.
                AppLog.Debug("Removing outdated statistics for product id '{0}' (max {1} products)", stat.Statistics, Settings.MaxManagedProducts);
                statsource.Remove(stat);
            }
        }

        /// <summary>
        /// As a side effect, the target folder is created if it does not exist yet.
        /// </summary>
        private string EvaluateStatisticsFilename(string id, StatisticsType stattype)
        {
            if (string.IsNullOrEmpty(id)) return null;

            // Evaluate (hashed) filename
            string filename = id.Equals(TOTAL_COUNTER_ID) ? TOTAL_COUNTER_ID : Utils.GetMD5Hash(id);
            // An empty id returns null, while an empty hash returns string.Empty.
            if (string.IsNullOrEmpty(filename)) return string.Empty;

            // Eternal files are kept in StatisticsDataFolder and session files in its "session"
            // subfolder. For example, the session TOTAL resolves to <folder>/session/TOTAL.stat.
            string folder = stattype == StatisticsType.eternal ? Settings.StatisticsDataFolder : Path.Combine(Settings.StatisticsDataFolder, SESSION_FOLDER);
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            filename = Path.Combine(folder, filename + ".stat");

            return filename;
        }

        /// <summary>
        /// Loads the statistic file for id. If the file is missing, it returns null unless
        /// createIfNotExists is set, in which case an empty file is written first and then loaded.
        /// </summary>
        private Statistics LoadPersistentStatistics(string id, bool createIfNotExists = false, StatisticsType stattype = StatisticsType.eternal)
        {
            if (string.IsNullOrEmpty(id)) return null;

            var file = new FileInfo(this.EvaluateStatisticsFilename(id, stattype: stattype));
            if (file == null || !file.Exists)
            {
                if (!createIfNotExists) return null;

                // Create empty statistic file
                var emptyStat = new Statistics(file)
                {
                    ProductId = id
                };
                // The empty file is saved so that the Load below has something to read.
                emptyStat.Save(file.FullName);
            }

            // Load statistic file
            try
            {
                // A null result from Load is handled as a corrupt file. An
                // UnauthorizedAccessException is logged and rethrown as a general Exception
                // carrying its message.
                Statistics stat = Statistics.Load(file.FullName);

                // The file is corrupt let's replace it with an empty one
                if (stat == null)
                {
                    // Reset file to avoid further errors
                    string msg = string.Format("Statistic file '{0}' could not be loaded.\nInitializing statistics data for ProductId '{1}'!", file.FullName, id);
                    AppLog.Error(msg);

                    // Create empty file...
                    stat = new Statistics(file)
                    {
                        ProductId = id
                    };
                    // The corrupt file is overwritten with an empty one for the same ProductId, so
                    // its previous counters are lost.
                    stat.Save(file.FullName);
                    // Raises the "StatFileError" warning with a hint text and no resolving
                    // command.
                    status.RaiseNewApplicationWarning("StatFileError", Shared.Properties.Resources.APPWARNING_TXT_StatFileError, null, Shared.Properties.Resources.APPWARNING_TXT_StatFileErrorHint);

                    // Check result
                    if (Statistics.Load(file.FullName) != null)
                        msg = string.Format("Statistic file '{0}' for product id '{1}' was corrupted and had to be replaced by an empty file. Contained data was lost", file.FullName, id);
                    else
                        msg = string.Format("Statistic file '{0}' for product id '{1}' was corrupted and could not be replaced. Please check file permissions!", file.FullName, id);
                    // The message depends on whether the replacement file could be read back: data
                    // lost, or a file-permission problem.
                    AppLog.Error(msg);
                    status.RaiseNewSystemStatusMessage(msg, SystemMessageType.Error, "Result Statistics");
                }

                // Every statistic handed out is saved once, with true, right after loading.
                stat.Save(true);
                return stat;
            }
            catch (UnauthorizedAccessException ex)
            {
                AppLog.Error(ex, "LoadResultStatistics");
                throw new Exception("Error accessing statistics file! \nPlease fix the following problem, otherwise statistic data can't be used:\n\n" + ex.Message);
            }
        }

        private void SaveAllStatistics()
        {
            foreach (var stat in statsEternal.Where(x => x.Statistics.Total > 0))
                stat.Statistics.Save(true);
        }

        // Filter for product rows visibility
        //-----------------------------------
        public bool PassedIsChecked
        {
            // The filter getters read Settings directly, so their values persist between runs. The
            // setters assume Initialize has created both totals.
            get => Settings.StatisticsShowPassed;
            set
            {
                // Each flag change is written to Settings and then pushed to both product lists
                // and both totals, each followed by RefreshCollection.
                Settings.StatisticsShowPassed = value;
                foreach (StatisticsInfo stat in StatisticsData)
                {
                    stat.ShowPassed = value;
                    stat.RefreshCollection();
                }

                foreach (var stat in StatisticsDataSession)
                {
                    stat.ShowPassed = value;
                    stat.RefreshCollection();
                }

                StatisticsTotalEternal.ShowPassed = value;
                StatisticsTotalEternal.RefreshCollection();
                StatisticsTotalSession.ShowPassed = value;
                StatisticsTotalSession.RefreshCollection();
            }
        }

        /// <summary>
        /// Same pattern as PassedIsChecked, for the failed rows.
        /// </summary>
        public bool FailedIsChecked
        {
            get => Settings.StatisticsShowFailed;
            set
            {
                Settings.StatisticsShowFailed = value;
                foreach (StatisticsInfo stat in StatisticsData)
                {
                    stat.ShowFailed = value;
                    stat.RefreshCollection();
                }
                foreach (var stat in StatisticsDataSession)
                {
                    stat.ShowFailed = value;
                    stat.RefreshCollection();
                }

                StatisticsTotalEternal.ShowFailed = value;
                StatisticsTotalEternal.RefreshCollection();
                StatisticsTotalSession.ShowFailed = value;
                StatisticsTotalSession.RefreshCollection();
            }
        }

        /// <summary>
        /// Same pattern as PassedIsChecked, for the error rows.
        /// </summary>
        public bool ErrorIsChecked
        {
            get => Settings.StatisticsShowError;
            set
            {
                Settings.StatisticsShowError = value;
                foreach (StatisticsInfo stat in StatisticsData)
                {
                    stat.ShowError = value;
                    stat.RefreshCollection();
                }
                foreach (var stat in StatisticsDataSession)
                {
                    stat.ShowError = value;
                    stat.RefreshCollection();
                }

                StatisticsTotalEternal.ShowError = value;
                StatisticsTotalEternal.RefreshCollection();
                StatisticsTotalSession.ShowError = value;
                StatisticsTotalSession.RefreshCollection();
            }
        }

        /// <summary>
        /// Same pattern as PassedIsChecked, for the other rows.
        /// </summary>
        public bool OtherIsChecked
        {
            get => Settings.StatisticsShowOther;
            set
            {
                Settings.StatisticsShowOther = value;
                foreach (StatisticsInfo stat in StatisticsData)
                {
                    stat.ShowOther = value;
                    stat.RefreshCollection();
                }
                foreach (var stat in StatisticsDataSession)
                {
                    stat.ShowOther = value;
                    stat.RefreshCollection();
                }

                StatisticsTotalEternal.ShowOther = value;
                StatisticsTotalEternal.RefreshCollection();
                StatisticsTotalSession.ShowOther = value;
                StatisticsTotalSession.RefreshCollection();
            }
        }
    }
}
