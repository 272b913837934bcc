/*
 * Holds switches and values for test-plan start-up, overview auto-save, stop handling and daily
 * backup. Three string settings accept only fixed words and throw Exception on anything else. The
 * constructor assigns every default, and sends those three through their validating setters.
 */
using System;

namespace RENDANOR.LTT.Config
{
    public class LttMainConfigFlags
    {
        public bool AutoUpdateTestplan { get; set; }
        public bool AutoLoadTestplan { get; set; }
        public string TestSequenceFile { get; set; }
        public bool AutoStartTestplan { get; set; }
        public bool ShowErrorStatusColors { get; set; }
        public bool AutoSaveOverview { get; set; }
        public int AutoSaveOverviewCoolDownTime { get; set; }
        public bool UseBatchPerGroup { get; set; }
        public bool SpecialMode { get; set; }
        public bool StationRuntimeControlledByTestplan { get; set; }
        public bool DeleteUnusedDutErrors { get; set; }
        public bool AllowDuplicateExternalErrorNumbers { get; set; }

        private string _maxRuntimeStopBehaviour;
        public string MaxRuntimeStopBehaviour 
        {
            get
            {
                return _maxRuntimeStopBehaviour;
            }
            set
            {
                // The comparison is exact and case-sensitive, so "stop" or "TERMINATE" throws.
                // Null also throws, because it equals neither word.
                if (value != "Terminate" && value != "Stop")
                {
                    throw new Exception("The given value of MaxRuntimeStopBehaviour is not 'Stop' or 'Terminate'.");
                }
                _maxRuntimeStopBehaviour = value;
            }
        }

        private string _maxErrorStopBehaviour;
        public string MaxErrorStopBehaviour 
        {
            get
            {
                return _maxErrorStopBehaviour;
            }
            set
            {
                // Same rule as MaxRuntimeStopBehaviour: only the exact strings "Stop" or
                // "Terminate" are accepted.
                if (value != "Terminate" && value != "Stop")
                {
                    throw new Exception("The given value of MaxErrorStopBehaviour is not 'Stop' or 'Terminate'.");
                }
                _maxErrorStopBehaviour = value;
            }
        }

        private string _errCounterUsedForTestStop;
        public string ErrCounterUsedForTestStop 
        {
            get
            {
                return _errCounterUsedForTestStop;
            }
            set
            {
                // Unlike the two stop-behaviour setters, this check ignores case, so "global"
                // passes and is stored as written. A null value fails earlier, with a
                // NullReferenceException from value.Equals, before the Exception below can be
                // thrown.
                if (!value.Equals("Global", StringComparison.InvariantCultureIgnoreCase) && !value.Equals("Temporary", StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new Exception("The given value of ErrCounterUsedForTestStop is not 'Global' or 'Temporary'!");
                }
                _errCounterUsedForTestStop = value;
            }
        }

        public int TestplanErrorCounterReset { get; set; }

        public bool PerformDailyBackup { get; set; }
        public int DailyBackupHour { get; set; }
        public LttMainConfigFlags()
        {
            AutoUpdateTestplan = false;
            AutoLoadTestplan = false;
            TestSequenceFile = string.Empty;
            AutoStartTestplan = false;
            ShowErrorStatusColors = false;
            AutoSaveOverview = false;
            AutoSaveOverviewCoolDownTime = 10;
            UseBatchPerGroup = true;
            SpecialMode = false;
            StationRuntimeControlledByTestplan = false;
            DeleteUnusedDutErrors = false;
            AllowDuplicateExternalErrorNumbers = false;
            // These three defaults go through the validating setters, so a default outside the
            // allowed words would make the constructor itself throw.
            MaxRuntimeStopBehaviour = "Terminate";
            MaxErrorStopBehaviour = "Terminate";
            ErrCounterUsedForTestStop = "Global";
            PerformDailyBackup = false;
            DailyBackupHour = 0;
        }
    }
}
