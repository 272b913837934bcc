/*
 * Holds the data recording settings: which outputs get written, which schema sets how often a
 * record is taken, how numbers and milliseconds are formatted, and how MDF output is buffered,
 * split and merged. RecordingType is a single-choice setting, and Update turns it into the
 * RecordingOutputType flags. Callers read the outputs through HasOutputTypeSet, the interval
 * through Parameter, and the measurements in Limits through ContainsMeasurement.
 */
using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.Config
{
    public class LttDataRecordingConfig
    {

        /// <summary>
        /// Values are bit flags so outputs can be combined, e.g. DB | CSV is 3. OFF is 0, so
        /// testing for OFF with HasOutputTypeSet is always true.
        /// </summary>
        [Flags]
        public enum RecordingOutputTypeEnum
        {
            OFF = 0,
            DB = 1,
            CSV = 2,
            MDF = 4
        }

        /// <summary>
        /// Single-choice form of the output selection. Update maps CSV and DB one to one and ALL to
        /// DB | CSV; it never produces MDF.
        /// </summary>
        public enum RecordingTypeEnum
        {
            OFF,
            DB,
            CSV,
            ALL
        }

        public enum RecordingSchemaEnum
        {
            ALL,
            BY_TIME,
            BY_CYCLE,
            BY_TCC
        }

        public enum MdfSplitModeEnum
        {
            None,
            ByDay,
            BySize,
            ByHour
        }

        public LttDataRecordingConfig()
        {
            RecordingType = RecordingTypeEnum.OFF;
            RecordingOutputType = RecordingOutputTypeEnum.OFF;
            RecordingSchema = RecordingSchemaEnum.ALL;
            DecimalSeparator = ".";
            MillisecondsSeparator = ",";

            MdfBuffer = 250;
            MdfSplitMode = MdfSplitModeEnum.None;
            // The unit of this value depends on how the MDF writer reads it together with
            // MdfSplitMode; nothing in this class uses it.
            MdfSplitParam = 10240;
            MdfAutoMergeDaily = false;

            MdfMergeMonitorData = false;
            MdfMergeMonitorDataPath = "Monitor\\Monitor";
        }


        /// <summary>
        /// XmlType makes each list entry serialize as "Measurement" and not as the nested class
        /// name.
        /// </summary>
        [System.Xml.Serialization.XmlType("Measurement")]
        public class RecordedMeasurement
        {
            [System.Xml.Serialization.XmlAttribute]
            public int ID { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            public string Name { get; set; }

            [System.Xml.Serialization.XmlAttribute]
            public string DutType { get; set; }

            public RecordedMeasurement()
            {}
        }

        public HashSet<int> Limits { get; set;}
        public List<RecordedMeasurement> Measurements { get; set; }

        /// <summary>
        /// Derived from RecordingSchema and the three interval properties, so XmlIgnore keeps it
        /// out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int Parameter
        {
            get
            {
                // Example: with BY_CYCLE and RecordCycles = 5 this returns 5; with ALL, or any
                // value outside the enum, it returns 0 whatever the other properties hold.
                switch (RecordingSchema)
                {
                    case RecordingSchemaEnum.BY_TIME: return RecordInvervall;
                    case RecordingSchemaEnum.BY_CYCLE: return RecordCycles;
                    case RecordingSchemaEnum.BY_TCC: return RecordTCC;
                    case RecordingSchemaEnum.ALL:
                    default: return 0;
                }
            }
        }

        public int RecordCycles { get; set; }
        public RecordingSchemaEnum RecordingSchema { get; set;  }
        public RecordingTypeEnum RecordingType { get; set; }
        public RecordingOutputTypeEnum RecordingOutputType { get; set; }
        public int RecordInvervall { get; set; }
        public int RecordTCC { get; set; }
        public bool OncePerCycle { get; set; }
        public bool AlwaysRecordLimitFails { get; set; }
        public string DecimalSeparator { get; set; }
        public string MillisecondsSeparator { get; set; }
        public int MdfBuffer { get; set; }

        public MdfSplitModeEnum MdfSplitMode { get; set; }
        public int MdfSplitParam { get; set; }

        public bool MdfAutoMergeDaily { get; set; }
        public bool MdfMergeMonitorData { get; set; }
        public string MdfMergeMonitorDataPath { get; set; }

        /// <summary>
        /// A null or empty Limits set gives false rather than throwing; otherwise this is a hash
        /// lookup on the measurement id.
        /// </summary>
        public bool ContainsMeasurement(int id)
        {
            if ((Limits == null) || (Limits.Count <= 0))
                return false;

            return Limits.Contains(id);
        }

        /// <summary>
        /// True only if every bit of flag is set. Example: with DB | CSV (3), asking for CSV (2)
        /// gives 3 &amp; 2 = 2, so true; asking for DB | MDF (5) gives 3 &amp; 5 = 1, which is not
        /// 5, so false.
        /// </summary>
        public bool HasOutputTypeSet(RecordingOutputTypeEnum flag)
        {
            return ((RecordingOutputType & flag) == flag);
        }

        /// <summary>
        /// Does nothing when RecordingType is OFF or any output flag is already set, so explicit
        /// output flags take precedence over RecordingType. Otherwise it maps RecordingType to
        /// flags and resets RecordingType to OFF, so a second call does nothing.
        /// </summary>
        public void Update()
        {
            if ((RecordingType == RecordingTypeEnum.OFF) || (RecordingOutputType != RecordingOutputTypeEnum.OFF))
                return;

            if (RecordingType == RecordingTypeEnum.CSV)
            {
                RecordingOutputType = RecordingOutputTypeEnum.CSV;
            }
            else if (RecordingType == RecordingTypeEnum.DB)
            {
                RecordingOutputType = RecordingOutputTypeEnum.DB;
            }
            else if (RecordingType == RecordingTypeEnum.ALL)
            {
                RecordingOutputType = RecordingOutputTypeEnum.DB | RecordingOutputTypeEnum.CSV;
            }

            // Clearing RecordingType here makes RecordingOutputType the only active setting after
            // the mapping.
            RecordingType = RecordingTypeEnum.OFF;
        }
    }
}
