/*
 * Tests each export format the way the viewer runs it. xUnit constructs the class once per test,
 * so every test gets a fresh database written by TestEnvironment.CreateTestDatabase and a source
 * model opened for import, and Dispose drops that database. ReadSelection reads all DUTs of the
 * only container, and Track records ExportProgress events. The export model is then initialized on
 * the target folder and writes that selection. The MDF test checks the written file with a small
 * reader: Block parses any block header, and LastRecord and Text follow links from the data groups
 * to channel names and values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using OfficeOpenXml;
using RENDANOR.DbService;
using RENDANOR.LTT.MesDat.ObjectModel;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    /// <summary>
    /// Exports as MesVis runs them: the open database model reads the selected DUTs, the export
    /// model (opened with ModelDirection.Export on the chosen folder) writes them.
    /// </summary>
    [Collection("MesDat")]
    public class ExportTests : IDisposable
    {
        private readonly IDbService db;
        private readonly string dbName;
        private readonly MesDatDbModel source;

        public ExportTests()
        {
            db = TestEnvironment.ConnectDb();
            dbName = TestEnvironment.CreateTestDatabase(db);
            source = new MesDatDbModel(db);
            source.Initialize(dbName, ModelDirection.Import);
        }

        public void Dispose()
        {
            TestEnvironment.DropDatabase(db, dbName);
            db.Dispose();
        }

        private IReadOnlyList<DutContainer> ReadSelection()
        {
            // The selection is read again for every call, so each export gets its own DUT objects:
            // 2 DUTs × 2 measurements × 10 records = 40 values.
            return source.ReadMeasurements(source.TestContainerList.Single());
        }

        /// <summary>
        /// This must be called before ExportData, because only events raised after the handler is
        /// attached are recorded.
        /// </summary>
        private static List<ProgressEventArgs> Track(IMesDatModel model)
        {
            var events = new List<ProgressEventArgs>();
            model.ExportProgress += (s, e) => events.Add(e);
            return events;
        }

        [Fact]
        public void Export_CsvAndExcel_WriteEveryValueWithProgress()
        {
            var dir = TestEnvironment.NewFolder("export");
            using (var csv = new MesDatCsvModel())
            {
                csv.Initialize(dir, ModelDirection.Export);
                var events = Track(csv);
                csv.ExportData(ReadSelection(), dir);
                // The final event reports all 40 values processed out of 40.
                Assert.Equal(40, events.Last().ProcessedItems);
                Assert.Equal(40, events.Last().TotalItems);
            }
            Assert.Equal(4, Directory.GetFiles(dir, "*.csv", SearchOption.AllDirectories).Length);
            // The round trip through a new CSV model opened for import checks that D2's Curr
            // values come back as -1..-10 in record order.
            var back = new MesDatCsvModel();
            back.Initialize(dir, ModelDirection.Import);
            var duts = back.ReadMeasurements(back.TestContainerList.Single());
            Assert.Equal(Enumerable.Range(1, 10).Select(x => (double)-x), duts.Single(x => x.Name == "D2").CurrentQuery.Single(x => x.ID == 2).Values.Select(x => x.MeasVal));

            var excel = new MesDatExcelModel();
            excel.Initialize(dir, ModelDirection.Export);
            var excelEvents = Track(excel);
            excel.ExportData(ReadSelection(), dir);
            Assert.Contains(excelEvents, e => e.ProcessedItems == 40 && e.TotalItems == 40);
            var files = Directory.GetFiles(dir, "*.xlsx", SearchOption.AllDirectories);
            // There is one workbook per DUT, each with one sheet per measurement named "ID-Name".
            // Row 1 is the header, so row 11 holds the tenth record, whose value is 10.
            Assert.Equal(2, files.Length);
            using (var package = new ExcelPackage(new FileInfo(files.Single(x => x.Contains("D1")))))
            {
                var sheet = package.Workbook.Worksheets["1-Volt"];
                Assert.Equal("MeasVal", sheet.Cells[1, 2].Value);
                Assert.Equal(10.0, Convert.ToDouble(sheet.Cells[11, 2].Value));
                Assert.Equal("Cycles", sheet.Cells[1, 13].Value);
                // Column 13 (Cycles) is formatted as a whole number.
                Assert.Equal("0", sheet.Column(13).Style.Numberformat.Format);
                Assert.Equal(2, package.Workbook.Worksheets.Count);
            }
        }

        [Fact]
        public void Export_Database_ZipsTheExportTablesAndDropsThem()
        {
            var dir = TestEnvironment.NewFolder("export");
            var export = new MesDatDbModel(db);
            export.Initialize(dbName, ModelDirection.Export);
            var events = Track(export);
            export.ExportData(ReadSelection(), dir);
            // Database export reports the same 40/40 progress as the file formats.
            Assert.Contains(events, e => e.ProcessedItems == 40 && e.TotalItems == 40);

            // the export tables are dropped again
            db.UseDB(dbName);
            Assert.DoesNotContain(db.GetAllExistingTables(), x => x.StartsWith("export"));

            // The export ends as a single zip in the target folder rather than as loose table
            // files.
            var zip = Assert.Single(Directory.GetFiles(dir, "MesVis_DB_Export_*.zip"));
            using (var zf = new ZipFile(zip))
            {
                var names = zf.Cast<ZipEntry>().Select(x => x.Name).ToList();
                // The server encodes '@' in table file names as "@0040". The six entries match
                // three files per table for the two DUT export tables, as the next test shows for
                // a single table.
                Assert.Equal(6, names.Count);
                Assert.Contains("export@0040P1@0040O1@0040T1@0040D1.MYD", names);
            }
        }

        [Fact]
        public void Export_DatabaseTablesOfDuts_ZipsTheirFiles()
        {
            // database to database: the table files of the chosen DUTs are zipped as they are; a DUT
            // whose name ends in a chosen one's stays out
            var dir = TestEnvironment.NewFolder("export");
            var export = new MesDatDbModel(db);
            export.Initialize(dbName, ModelDirection.Export);
            var other = new TestContainerSpec { ProjectID = "P1", TestOrderID = "O1", DutType = "T1", DutName = "XD2" };
            export.CreateTestContainer(other);
            export.WriteMeasurement(other, TestEnvironment.Record(TestEnvironment.T0, 1, "Volt", 1));
            // This overload exports by project, test order and DUT names instead of a read
            // selection.
            export.ExportData("P1", "O1", new List<string> { "D2" }, dir);
            var zip = Assert.Single(Directory.GetFiles(dir, "*.zip", SearchOption.AllDirectories));
            using (var zf = new ZipFile(zip))
            {
                // Ordinal sorting puts upper-case extensions before "frm". Only D2's files appear,
                // not XD2's.
                Assert.Equal(new[] { "P1@0040O1@0040T1@0040D2.MYD", "P1@0040O1@0040T1@0040D2.MYI", "P1@0040O1@0040T1@0040D2.frm" },
                    zf.Cast<ZipEntry>().Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal));
            }
            // Nothing but the zip is left in the target folder.
            Assert.Empty(Directory.GetDirectories(dir));
        }

        [Fact]
        public void Export_Mdf_WritesOneDataGroupPerMeasurement()
        {
            var dir = TestEnvironment.NewFolder("export");
            var mdf = new MesDatMdfModel();
            mdf.Initialize(dir, ModelDirection.Export);
            var events = Track(mdf);
            mdf.ExportData(ReadSelection(), dir);
            Assert.Contains(events, e => e.ProcessedItems == 40 && e.TotalItems == 40);

            var file = Assert.Single(Directory.GetFiles(dir, "*D1__Data_ExportFrom_*.mf4", SearchOption.AllDirectories));
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                // MDF4 files start with a 16-byte identification block. The header block follows
                // at offset 64.
                Assert.Equal("MDF     4.10    ", Encoding.ASCII.GetString(reader.ReadBytes(16)));
                var hd = Block(reader, 64, "##HD");
                var groups = new List<List<KeyValuePair<string, object>>>();
                // Link 0 of the header points to the first data group, and link 0 of each data
                // group to the next. A zero link ends the chain.
                for (var dg = hd.Links[0]; dg != 0; dg = Block(reader, dg, "##DG").Links[0])
                {
                    groups.Add(LastRecord(reader, Block(reader, dg, "##DG")));
                }
                // per measurement a group of numbers and one of texts: the channels of ColumnsForMdf
                Assert.Equal(4, groups.Count);
                Assert.Equal(new[] { "Time", "Meas ID", "Value", "Limit Min", "Limit Max", "Cycles", "Voltage", "Temperature", "Total Test Time", "Test Station" },
                    groups[0].Select(x => x.Key));
                // The last record is at T0 + 9 s, hence time 9.0. Its value is 10, and its limits
                // 5 and 15 are value ± 5 from TestEnvironment.Record.
                Assert.Equal(new object[] { 9.0, 1.0, 10.0, 5.0, 15.0, 3.0, 12.5, 25.5, 100.0, 1.0 }, groups[0].Select(x => x.Value));
                Assert.Equal(new[] { "Time", "Info", "Unit", "Operation Mode", "DUT Name", "DUT Type" }, groups[1].Select(x => x.Key));
                Assert.Equal(new object[] { 9.0, "Volt", "V", "OM1", "D1", "T1" }, groups[1].Select(x => x.Value));
                // Group 2 is the numeric group of Curr, and its third channel ("Value") holds -10.
                Assert.Equal(-10.0, groups[2][2].Value);
                Assert.Equal("Curr", groups[3][1].Value);
            }
        }

        [Fact]
        public void Export_Cancel_StopsAndResetsTheRequest()
        {
            // The same cancellation rules are checked for the Excel and MDF exporters in turn,
            // each with its own folder.
            foreach (var model in new IMesDatModel[] { new MesDatExcelModel(), new MesDatMdfModel() })
            {
                var dir = TestEnvironment.NewFolder("cancel");
                model.Initialize(dir, ModelDirection.Export);
                int written = 0;
                model.ExportProgress += (s, e) =>
                {
                    // Marquee events and events with zero processed items are not counted. The
                    // stop is requested on the fifth real progress event.
                    if (!e.IsMarquee && e.ProcessedItems > 0 && ++written == 5)
                    {
                        model.RequestStop = true;
                    }
                };
                model.ExportData(ReadSelection(), dir);
                // After a cancel, the exporter clears RequestStop itself, writes fewer than 40
                // values and leaves no partial files behind.
                Assert.False(model.RequestStop);
                Assert.True(written < 40);
                Assert.Empty(Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories));
            }
        }

        /// <summary>
        /// Holds the parsed links and data section of one MDF4 block.
        /// </summary>
        private class MdfBlock
        {
            public long[] Links;
            public byte[] Data;
        }

        /// <summary>
        /// An MDF4 block header is a 4-byte ID, 4 reserved bytes, an 8-byte total length and an
        /// 8-byte link count, followed by the links. The data size is length - 24 - 8 × links. The
        /// ID check fails the test whenever a link leads to the wrong block type.
        /// </summary>
        private static MdfBlock Block(BinaryReader reader, long position, string id)
        {
            reader.BaseStream.Seek(position, SeekOrigin.Begin);
            Assert.Equal(id, Encoding.ASCII.GetString(reader.ReadBytes(4)));
            reader.ReadUInt32();
            var length = reader.ReadUInt64();
            var linkCount = reader.ReadUInt64();
            var links = Enumerable.Range(0, (int)linkCount).Select(x => reader.ReadInt64()).ToArray();
            var data = reader.ReadBytes((int)(length - 24 - linkCount * 8));
            return new MdfBlock { Links = links, Data = data };
        }

        // name and value of each channel in the group's last record (texts as strings, numbers as doubles)
        private static List<KeyValuePair<string, object>> LastRecord(BinaryReader reader, MdfBlock dg)
        {
            // Link 1 of a data group is its channel group and link 2 its data block. In the
            // channel group's data, offset 8 holds the cycle (record) count and offset 24 the
            // record size in bytes.
            var cg = Block(reader, dg.Links[1], "##CG");
            var cycles = BitConverter.ToUInt64(cg.Data, 8);
            var recordBytes = BitConverter.ToUInt32(cg.Data, 24);
            var dt = Block(reader, dg.Links[2], "##DT");
            // The data block must hold exactly cycles × record size bytes. That means the records
            // carry no record ID prefix, and the last one starts at recordBytes × (cycles - 1).
            Assert.Equal(cycles * recordBytes, (ulong)dt.Data.Length);
            var start = (int)(recordBytes * (cycles - 1));
            var channels = new List<KeyValuePair<string, object>>();
            // Channel group link 1 is the first channel. Each channel links to the next through
            // link 0 and to its name through link 2.
            for (var position = cg.Links[1]; position != 0;)
            {
                var cn = Block(reader, position, "##CN");
                // A channel stores its data type at byte 2, its byte offset at 4 and its bit count
                // at 8. Type 7 is a UTF-8 string padded with zeros, and every other type is read
                // as an 8-byte double.
                var offset = start + (int)BitConverter.ToUInt32(cn.Data, 4);
                var bytes = (int)BitConverter.ToUInt32(cn.Data, 8) / 8;
                var value = cn.Data[2] == 7 ? (object)Encoding.UTF8.GetString(dt.Data, offset, bytes).TrimEnd('\0') : BitConverter.ToDouble(dt.Data, offset);
                channels.Add(new KeyValuePair<string, object>(Text(reader, cn.Links[2]), value));
                position = cn.Links[0];
            }
            return channels;
        }

        private static string Text(BinaryReader reader, long position)
        {
            // A text block's data is the zero-terminated text plus padding, so the trailing zeros
            // are trimmed.
            return Encoding.UTF8.GetString(Block(reader, position, "##TX").Data).TrimEnd('\0');
        }
    }
}
