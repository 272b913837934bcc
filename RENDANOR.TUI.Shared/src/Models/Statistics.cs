/*
 * Keeps passed, failed, error and other counters for test results and stores them as XML in a
 * file. AddResult sorts each result string into one counter. Every counter write moves LastUpdate,
 * which also moves LastAccess, and raises a change for the computed Total. Save(bool) writes only
 * when there are unsaved changes and the backing file already exists, either on demand or once the
 * last update is more than a minute past the last save. Reset and the finalizer both end in a
 * save, and one static lock guards Load, Save(path) and DeleteFolder across all instances.
 */
using RENDANOR.TUI.Shared.Base;
using RENDANOR.TUI.Shared.Common;
using NLog;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Xml.Serialization;

namespace RENDANOR.TUI.Models
{
  [DefaultProperty("Total")]
  public class Statistics : PropertyChangedBase
  {
    public Statistics()
    {
    }

    public Statistics(FileInfo fileinfo)
    {
      FileInfo = fileinfo;
    }

    /// <summary>
    /// The finalizer writes the counters back only when the backing file is still present, so
    /// counts not yet flushed by Save(bool) are written when the object is collected; it never
    /// creates a file.
    /// </summary>
    ~Statistics()
    {
      if (FileInfo != null && FileInfo.Exists)
      {
        Save(FileInfo.FullName);
      }
    }

    [LocalizedCategory("Statistics", null)]
    [LocalizedDescription("Number of tests with unexpected errors", null, "Error")]
    [LocalizedDisplayName("Errors", null, "Error")]
    public int Error
    {
      get { return error; }
      set
      {
        // Each counter setter follows the same three steps: store and notify, stamp LastUpdate,
        // then raise Total, because Total is computed and has no notification of its own.
        ChangePropertyValue("Error", ref error, ref value);
        LastUpdate = DateTime.Now;
        OnPropertyChanged("Total");
      }
    }

    [LocalizedCategory("Statistics", null)]
    [LocalizedDescription("Number of failed tests since last reset", null, "Failed")]
    [LocalizedDisplayName("Failed", null, "Failed")]
    public int Failed
    {
      get { return failed; }
      set
      {
        ChangePropertyValue("Failed", ref failed, ref value);
        LastUpdate = DateTime.Now;
        OnPropertyChanged("Total");
      }
    }

    /// <summary>
    /// Not serialized; Load and Save(path) set it to the path the counters were read from or
    /// written to.
    /// </summary>
    [XmlIgnore]
    public FileInfo FileInfo { get; set; }

    [ReadOnly(true)]
    [LocalizedCategory("Info", null)]
    [LocalizedDescription("Date/Time of last counter increment", null, "LastUpdate")]
    [LocalizedDisplayName("Last update", null, "LastUpdate")]
    public DateTime LastUpdate
    {
      get { return lastupdate; }
      set
      {
        ChangePropertyValue("LastUpdate", ref lastupdate, ref value);
        // Keeps LastAccess in step with every counter change; LastAccess itself is not serialized.
        LastAccess = value;
      }
    }

    [LocalizedCategory("Statistics", null)]
    [LocalizedDescription("Number of all tests with other status", null, "Other")]
    [LocalizedDisplayName("Other", null, "Other")]
    public int Other
    {
      get { return other; }
      set
      {
        ChangePropertyValue("Other", ref other, ref value);
        LastUpdate = DateTime.Now;
        OnPropertyChanged("Total");
      }
    }

    [LocalizedCategory("Statistics", null)]
    [LocalizedDescription("Number of passed tests since last reset", null, "Passed")]
    [LocalizedDisplayName("Passed", null, "Passed")]
    public int Passed
    {
      get { return passed; }
      set
      {
        ChangePropertyValue("Passed", ref passed, ref value);
        LastUpdate = DateTime.Now;
        OnPropertyChanged("Total");
      }
    }

    [LocalizedCategory("Info", null)]
    [LocalizedDisplayName(null, null, "ProductId")]
    public string ProductId { get; set; }
    public string ProductInfo { get; set; }
    
    [ReadOnly(true)]
    [LocalizedCategory("Info", null)]
    [LocalizedDescription("Date/Time of last reset", null, "Start")]
    [LocalizedDisplayName("Last reset", null, "Start")]
    public DateTime Start
    {
      get { return start; }
      set
      {
        ChangePropertyValue("Start", ref start, ref value);
      }
    }

    [Browsable(false)]
    [LocalizedCategory("Info", null)]
    [LocalizedDescription("Date/Time of last access", null, "LastAccess")]
    [LocalizedDisplayName("Last access", null, "LastAccess")]
    [XmlIgnore]
    public DateTime LastAccess
    {
      get { return lastAccess; }
      set
      {
        ChangePropertyValue("LastAccess", ref lastAccess, ref value);
      }
    }

    [XmlIgnore]
    [LocalizedCategory("Statistics", null)]
    [LocalizedDescription("Total number of logged tests since last reset", null, "Total")]
    [LocalizedDisplayName("Total executions", null, "Total")]
    public int Total
    {
      get
      {
        // Example: 5 passed, 2 failed, 1 error and 0 other give 8. The setter discards any value,
        // and the property is XmlIgnore'd, so it is never stored.
        return passed + failed + error + other;
      }
      set {}
    }

    private static Logger AppLog = LogManager.GetCurrentClassLogger();
    private static readonly object lockStatic = new object();

    /// <summary>
    /// Built once and reused for every Load and Save, because constructing an XmlSerializer each
    /// time is costly.
    /// </summary>
    private static readonly XmlSerializer xmlSerializer = new XmlSerializer(typeof(Statistics));

    /// <summary>
    /// Returns null when the file is missing or when reading or deserializing throws, and logs the
    /// exception only at debug level. FileShare.ReadWrite lets the file be read while another
    /// handle has it open for writing.
    /// </summary>
    public static Statistics Load(string path)
    {
      lock (lockStatic)
      {
        try
        {
          if (!File.Exists(path))
          {
            return null;
          }

          Statistics statistics;
          using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, System.IO.FileShare.ReadWrite))
          using (TextReader textReader = new StreamReader(fs, false))
          {
            statistics = xmlSerializer.Deserialize(textReader) as Statistics;
          }
          // Attaches the source file so that later Save(bool) calls and the finalizer write back
          // to the same path.
          statistics.FileInfo = new FileInfo(path);
          return statistics;
        }
        catch (Exception e)
        {
          AppLog.Debug(e, "Failed to load statistics file '{0}'", path);
          return null;
        }
      }
    }

    public void AddResult(ExecutionResult result)
    {
      // The match ignores case and surrounding spaces, so " passed " and "Done" both count as
      // Passed and any unknown text counts as Other. Each increment goes through the property
      // setter, so it notifies and updates LastUpdate.
      var upperResult = result.Result.Trim().ToUpper();
      switch (upperResult)
      {
        case "PASSED":
        case "DONE":
          ++Passed;
          break;
        case "FAILED":
          ++Failed;
          break;
        case "ERROR":
          ++Error;
          break;
        default:
          ++Other;
          break;
      }
      // Marks unsaved changes; nothing is written here, only by a later Save call.
      isDirty = true;
    }

    private DateTime lastAccess = DateTime.Now;

    /// <summary>
    /// Zeroes all counters, restarts Start and forces a save; that save still does nothing while no
    /// backing file exists.
    /// </summary>
    public void Reset()
    {
      this.Passed = 0;
      this.Failed = 0;
      this.Error = 0;
      this.Other = 0;
      Start = DateTime.Now;
      isDirty = true;

      Save(true);
    }

    public void Save(string path)
    {
      lock (lockStatic)
      {
        // Stamped before the write is attempted; write errors are logged and not rethrown.
        lastSaveTime = DateTime.Now;

        // Replaces the backing file, so later Save(bool) and finalizer writes go to this path; the
        // StreamWriter overwrites any existing content.
        FileInfo = new FileInfo(path);
        try
        {
          using (TextWriter textWriter = new StreamWriter(path, false))
          {
            xmlSerializer.Serialize(textWriter, this);
            textWriter.Flush();
            textWriter.Close();
          }
        }
        catch (Exception e)
        {
          AppLog.Error(e);
        }     
      }
    }

    /// <summary>
    /// Throttled save. Example: with the last save at 0 s and the last update at 90 s, the gap is
    /// 90000 ms, over 60000, so it writes; with the update at 40 s it waits unless flush is true. A
    /// clean object is never written, whatever flush is.
    /// </summary>
    public void Save(bool flush)
    {
      if (FileInfo == null || !FileInfo.Exists)
      {
        return;
      }
      if (isDirty)
      {
        if (lastupdate.Subtract(lastSaveTime).TotalMilliseconds > 60000 | flush)
        {
          isDirty = false;
          Save(FileInfo.FullName);
        }
      }
    }

    #region private properties

    private bool isDirty = false;
    private DateTime lastSaveTime;

    private int passed;
    private int failed;
    private int error;
    private int other;

    private DateTime start;
    private DateTime lastupdate;

    #endregion

    /// <summary>
    /// Deletes only *.stat files directly in the folder, not in subfolders. It keeps going past
    /// files that fail and throws CustomException once at the end if any failed. A missing folder
    /// makes Directory.GetFiles throw before anything is logged.
    /// </summary>
    public static void DeleteFolder(string folder)
    {
      var ok = true;

      lock (lockStatic)
      {
        var files = Directory.GetFiles(folder, "*.stat", SearchOption.TopDirectoryOnly);

        AppLog.Info("Deleting content of statistics folder " + folder);

        foreach (var file in files)
        {
          try
          {
            AppLog.Debug("Deleting statistics file " + file);

            File.Delete(file);
          }
          catch (Exception exception)
          {
            AppLog.Error(exception, "Error deleting statistics file " + file);
            ok = false;
          }
        }
      }

      if (!ok)
      {
        throw new CustomException("Error deleting contents of statistics folder", true);
      }
    }
  }
}
