/*
 * Covers the TestProject file round trip and copying. SaveAs writes a project, and Load reads it
 * back with its globals, stations and product ids. Save writes only when the project is bound to a
 * file, missing or broken files load as null, and Copy gives an independent project. Sample builds
 * the same small project for each test.
 */
using System.IO;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    public class TestProjectTests
    {
        private static TestProject Sample()
        {
            // One entry in each collection, so the round trip can check each one with
            // Assert.Single.
            var prj = new TestProject { Label = "Line 3", Id = "P-42", TsSequenceFile = "seq/main.seq" };
            prj.TemporaryGlobals.Add(new PropertyDefinition { Name = "GUI.Project.Mode", Type = ValueType.Numeric, Value = "2" });
            prj.StationConfig.Add(new TestStation { Id = "ST1", Label = "Station 1" });
            prj.DisplayProductIds.Add("4711");
            return prj;
        }

        [Fact]
        public void SaveAsThenLoad_RestoresTheProjectAndBindsItsFile()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("line3.tprj");
                var prj = Sample();

                Assert.True(prj.SaveAs(path));
                var loaded = TestProject.Load(path);

                Assert.Equal("Line 3", loaded.Label);
                Assert.Equal("P-42", loaded.Id);
                // Sample never sets Guid, yet the loaded value must equal the original's, so the
                // existing Guid is written and read back.
                Assert.Equal(prj.Guid, loaded.Guid);
                Assert.Equal("seq/main.seq", loaded.TsSequenceFile);
                var global = Assert.Single(loaded.TemporaryGlobals);
                Assert.Equal(("GUI.Project.Mode", ValueType.Numeric, "2"), (global.Name, global.Type, global.Value));
                var station = Assert.Single(loaded.StationConfig);
                Assert.Equal(("ST1", "Station 1"), (station.Id, station.Label));
                Assert.Equal(new[] { "4711" }, loaded.DisplayProductIds);
                Assert.Equal(path, loaded.FileInfo.FullName);
            }
        }

        [Fact]
        public void Save_WritesBackToTheLoadedFile_AndNeedsOne()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("p.tprj");
                // A project that was never saved or loaded has no file, so Save returns false.
                Assert.False(Sample().Save());

                Sample().SaveAs(path);
                var loaded = TestProject.Load(path);
                loaded.Label = "renamed";
                // Save writes to the path the project was loaded from, which the reload with the
                // new label confirms.
                Assert.True(loaded.Save());

                Assert.Equal("renamed", TestProject.Load(path).Label);
            }
        }

        [Fact]
        public void Load_MissingOrBrokenFile_GivesNull()
        {
            using (var dir = new TempFolder())
            {
                File.WriteAllText(dir.File("broken.tprj"), "<TestProject><Label>");

                Assert.Null(TestProject.Load(dir.File("missing.tprj")));
                Assert.Null(TestProject.Load(dir.File("broken.tprj")));
            }
        }

        [Fact]
        public void Copy_IsDeep()
        {
            var prj = Sample();

            var copy = prj.Copy();
            // Changing a global in the copy and clearing its stations leaves the original
            // untouched, so both lists and their items are copied rather than shared.
            copy.TemporaryGlobals[0].Value = "3";
            copy.StationConfig.Clear();

            Assert.Equal("2", prj.TemporaryGlobals[0].Value);
            Assert.Single(prj.StationConfig);
            Assert.Equal(prj.Label, copy.Label);
        }
    }
}
