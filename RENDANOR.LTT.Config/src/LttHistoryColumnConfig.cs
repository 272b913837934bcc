/*
 * Holds the XML-serialised layout of history output: an ordered list of columns, each tied to a
 * HistoryColumnID, a list of category labels tied to HistoryInfoCategory, and separator and
 * size-limit attributes. After loading, CheckValid rejects duplicate column names or category
 * labels. Update fills in what a loaded config lacks: it seeds categories, inserts the category
 * column after the information column and appends labels for enum members with no entry. The
 * lookup methods resolve an ID to the first matching entry and return -1 or null when there is
 * none, and CreateDefaultConfiguration rebuilds both lists from built-in defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace RENDANOR.LTT.Config
{
    public class LttHistoryColumnConfig
    {
        /// <summary>
        /// XmlSerializer runs this before reading a file, so absent separator and size_limit
        /// attributes keep ";" and 1048576. Both lists start empty rather than null, which the
        /// Count and Any checks below rely on.
        /// </summary>
        public LttHistoryColumnConfig()
        {
            Separator = ";";
            FileSizeLimit = 1024 * 1024;
            ColumnDefinitions = new List<HistoryColumnDefinition>();
            CategoryDefinitions = new List<HistoryCategoryDefinition>();
        }

        [XmlElement(ElementName = "HistoryColumn")]
        public List<HistoryColumnDefinition> ColumnDefinitions { get; set; }
                
        [XmlElement(ElementName = "Category")]
        public List<HistoryCategoryDefinition> CategoryDefinitions { get; set; }

        /// <summary>
        /// Because of DefaultValue, XmlSerializer leaves the attribute out when it equals ";", and
        /// the constructor supplies it again on read; size_limit below works the same way with
        /// 1048576.
        /// </summary>
        [XmlAttribute("separator")]
        [DefaultValue(";")]
        public string Separator { get; set; }

        [XmlAttribute("size_limit")]
        [DefaultValue(1024*1024)]
        public int FileSizeLimit { get; set; }

        /// <summary>
        /// Built-in label for each known category; Update looks up missing enum members here and
        /// CreateDefaultCategoryDefinitions copies every value. These same instances are placed
        /// into CategoryDefinitions, so editing an added entry also changes this table for this
        /// instance.
        /// </summary>
        [XmlIgnoreAttribute]
        private Dictionary<HistoryInfoCategory, HistoryCategoryDefinition> DefaultCategoryDefinitions = new Dictionary<HistoryInfoCategory, HistoryCategoryDefinition>()
        {
            { 
                HistoryInfoCategory.UNDEFINED , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.UNDEFINED,
                    Value = "Undefined"
                } 
            },
            { 
                HistoryInfoCategory.TEST_RESULT , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.TEST_RESULT,
                    Value = "Test result"
                } 
            },

            { 
                HistoryInfoCategory.STATION_START , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.STATION_START,
                    Value = "Station start"
                } 
            },
            { 
                HistoryInfoCategory.STATION_STOP , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.STATION_STOP,
                    Value = "Station stop"
                } 
            },
            { 
                HistoryInfoCategory.SYS_INFO , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.SYS_INFO,
                    Value = "SYS info"
                } 
            },
            { 
                HistoryInfoCategory.TCC_INFO , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.TCC_INFO,
                    Value = "TCC info"
                } 
            },
            { 
                HistoryInfoCategory.LTT_INFO , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.LTT_INFO,
                    Value = "LTT info"
                } 
            },
            { 
                HistoryInfoCategory.DUT_INFO , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.DUT_INFO,
                    Value = "DUT info"
                } 
            },
            { 
                HistoryInfoCategory.DEBUG_INFO , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.DEBUG_INFO,
                    Value = "Debug info"
                } 
            },
            { 
                HistoryInfoCategory.ERROR , 
                new HistoryCategoryDefinition()
                {
                    ID = HistoryInfoCategory.ERROR,
                    Value = "Error"
                } 
            }
        };

        /// <summary>
        /// Columns are compared by ColumnName and categories by Value only, so two entries with the
        /// same ID but different names pass, and the ID lookups below then see just the first.
        /// Example: columns named Date, Info, Date throw "duplicate history columns: Date", with
        /// every duplicated name joined by commas.
        /// </summary>
        public void CheckValid() 
        {
            // check duplicate columns in config

            List<string> duplicateColumns = ColumnDefinitions
                .GroupBy(x => x.ColumnName)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            if (duplicateColumns.Count > 0)
            {
                throw new Exception("duplicate history columns: " + string.Join(",", duplicateColumns));
            }

            // check duplicate categories in config

            List<string> duplicateCategoryColumns = CategoryDefinitions
                .GroupBy(x => x.Value)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            if (duplicateCategoryColumns.Count > 0)
            {
                throw new Exception("duplicate category columns: " + string.Join(",", duplicateCategoryColumns));
            }
        }

        /// <summary>
        /// Returns true when any step below changed the lists and false when the config was already
        /// complete. The seeding step runs first, so for a file with no categories the later loop
        /// finds every default label present and adds nothing more.
        /// </summary>
        public bool Update(Version fileVersion, Version currentVersion)
        {
            bool fileUpdated = true;
            bool result = false;

            // An empty list means the file had no Category elements, and the full default set
            // replaces it.
            if (CategoryDefinitions.Count == 0)
            {
                CreateDefaultCategoryDefinitions();
                result |= fileUpdated;
            }

            // The category column is inserted only when an INFORMATION column exists; otherwise it
            // stays absent and result is unchanged. Example: columns Date, Time, Info at positions
            // 0, 1, 2 put Category at 3 and shift every later column one place right.
            if (!ColumnDefinitions.Any(x => x.ID == HistoryColumnID.INFO_CAT))
            {
                int index = GetIndex(HistoryColumnID.INFORMATION);
                if (index >= 0)
                {
                    ColumnDefinitions.Insert(index + 1, 
                        new HistoryColumnDefinition()
                        {
                            ID = HistoryColumnID.INFO_CAT,
                            ColumnName = "Category",
                            Alignment = HistoryColumnAlignment.LEFT,
                        });
                    result |= fileUpdated;
                }
            }

            // test if new categories was added to enum
            foreach (var catId in Enum.GetValues(typeof(HistoryInfoCategory)))
            {
                // Each HistoryInfoCategory member with no label gets the built-in one appended at
                // the end, leaving existing labels and their order untouched. A member with no
                // entry in DefaultCategoryDefinitions would make this dictionary lookup throw
                // KeyNotFoundException.
                if (GetCategoryName((HistoryInfoCategory)catId) == null)
                {
                    var newCat = DefaultCategoryDefinitions[(HistoryInfoCategory)catId];
                    CategoryDefinitions.Add(newCat);
                    result |= fileUpdated;
                }
            }

            return result;
        }

        /// <summary>
        /// Gives the position of the first column with this ID in list order, or -1 when there is
        /// none; Update uses it to place the category column. The Any check keeps FirstOrDefault's
        /// 0 from being read as a match at the front.
        /// </summary>
        public int GetIndex(HistoryColumnID ID)
        {
            if (!ColumnDefinitions.Any(x => x.ID == ID))
            {
                return -1;
            }

            return ColumnDefinitions
                .Where(x => x.ID == ID)
                .Select(x => ColumnDefinitions.IndexOf(x))
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the header text of the first column with this ID, or null when the config has no
        /// such column; the indexer below forwards here.
        /// </summary>
        public string GetName(HistoryColumnID ID)
        {
            if (!ColumnDefinitions.Any(x => x.ID == ID))
            {
                return null;
            }
            return ColumnDefinitions
                .Where(x => x.ID == ID)
                .Select(x => x.ColumnName)
                .FirstOrDefault();
        }

        /// <summary>
        /// Looks up by ID, not by Value, and returns the first label when several share an ID. Null
        /// means the category has no entry, which Update treats as missing.
        /// </summary>
        public string GetCategoryName(HistoryInfoCategory catID)
        {
            if (!CategoryDefinitions.Any(x => x.ID == catID))
            {
                return null;
            }
            return CategoryDefinitions
                .Where(x => x.ID == catID)
                .Select(x => x.Value)
                .FirstOrDefault();
        }

        /// <summary>
        /// Returns the whole definition, so callers can read alignment along with the name; null
        /// when absent.
        /// </summary>
        public HistoryColumnDefinition GetColumn(HistoryColumnID ID)
        {
            if (!ColumnDefinitions.Any(x => x.ID == ID))
            {
                return null;
            }
            return ColumnDefinitions
                .Where(x => x.ID == ID)
                .FirstOrDefault();
        }

        /// <summary>
        /// Read-only shorthand: config[HistoryColumnID.DATE] gives the same result as GetName.
        /// </summary>
        public string this[HistoryColumnID ID]
        {
            get {
                return GetName(ID);
            }
        }

        /// <summary>
        /// Overwrites any loaded lists: categories are reset from the built-in table and columns
        /// are rebuilt as a fixed sequence of 26 entries. List order is column order, as GetIndex
        /// reports it, and Category sits right after Info, the spot Update inserts it into. Only
        /// those two set LEFT; the rest keep HistoryColumnDefinition's own default alignment.
        /// </summary>
        public void CreateDefaultConfiguration()
        {
            CreateDefaultCategoryDefinitions();

            ColumnDefinitions.Clear();

            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.DATE,
                ColumnName = "Date"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.TIME,
                ColumnName = "Time"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.INFORMATION,
                ColumnName = "Info",
                Alignment = HistoryColumnAlignment.LEFT
            });

            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.INFO_CAT,
                ColumnName = "Category",
                Alignment = HistoryColumnAlignment.LEFT
            });

            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.MEAS_ID,
                ColumnName = "Meas ID"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.MEASUREMENT_VALUE,
                ColumnName = "Value"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.MEASUREMENT_UNIT,
                ColumnName = "Unit",
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.LIMIT_MIN,
                ColumnName = "Limit Min"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.LIMIT_MAX,
                ColumnName = "Limit Max"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.ERROR_COUNTER,
                ColumnName = "Error Counter"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.OPERATION_MODE,
                ColumnName = "Operation Mode"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.STATUS,
                ColumnName = "Status"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.TEST_CYCLES,
                ColumnName = "Cycles"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.TCC,
                ColumnName = "TCC Value"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.DUT_VOLTAGE,
                ColumnName = "Voltage"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.CHAMBER_TEMPERATURE,
                ColumnName = "Temperature"
            });

            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.STEP_TIME,
                ColumnName = "Step Time"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.TOTAL_TEST_TIME,
                ColumnName = "Total Test Time"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.ELECTRICAL_TEST_TIME,
                ColumnName = "Electrical Test Time"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.TEST_STATION,
                ColumnName = "Test Station"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.DUT_NAME,
                ColumnName = "DUT Name"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.DUT_TYPE,
                ColumnName = "DUT Type"
            });

             ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.CABLE_ID,
                ColumnName = "Cable ID"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.CHAMBER_ID,
                ColumnName = "Chamber ID"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.VIBRATION_AXIS,
                ColumnName = "Vibration Axis"
            });
            ColumnDefinitions.Add(new HistoryColumnDefinition()
            {
                ID = HistoryColumnID.COMMENT,
                ColumnName = "Comment"
            });

            
        }

        /// <summary>
        /// Clears first, so the result holds exactly the built-in set with nothing left from a
        /// loaded file; the entries are the dictionary's own instances.
        /// </summary>
        public void CreateDefaultCategoryDefinitions()
        {
            CategoryDefinitions.Clear();
            foreach(var item in DefaultCategoryDefinitions)
            {
                CategoryDefinitions.Add(item.Value);
            }
        }

        // Mapping Helpers
        public static String[] GetAvailableColumnIds()
        {
            // Enum.GetNames yields every member name sorted by underlying value, whatever columns
            // this config holds.
            return Enum.GetNames(typeof(HistoryColumnID));
        }

        public static string[] GetAvailableCategories()
        {
            // Lists all category names, whether or not the loaded file has labels for them.
            return Enum.GetNames(typeof(HistoryInfoCategory));
        }

        /// <summary>
        /// Fixed subset of 16 column IDs in this order; it includes DATE but not TIME, INFO_CAT or
        /// STATUS.
        /// </summary>
        [XmlIgnore]
        public static HistoryColumnID[] ColumnsForMdf = new HistoryColumnID[] {
            HistoryColumnID.DATE,
            HistoryColumnID.INFORMATION,
            HistoryColumnID.MEAS_ID,
            HistoryColumnID.MEASUREMENT_VALUE,
            HistoryColumnID.MEASUREMENT_UNIT,
            HistoryColumnID.LIMIT_MIN,
            HistoryColumnID.LIMIT_MAX,
            HistoryColumnID.ERROR_COUNTER,
            HistoryColumnID.OPERATION_MODE,
            HistoryColumnID.TEST_CYCLES,
            HistoryColumnID.DUT_VOLTAGE,
            HistoryColumnID.CHAMBER_TEMPERATURE,
            HistoryColumnID.TOTAL_TEST_TIME,
            HistoryColumnID.TEST_STATION,
            HistoryColumnID.DUT_NAME,
            HistoryColumnID.DUT_TYPE
        };
    }
}
