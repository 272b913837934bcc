/*
 * Exercises the Statistics model: counting execution verdicts, saving to and loading from .stat
 * files, throttled saving, resetting and deleting a folder's stat files. Each file test works in
 * its own TempFolder, which is deleted on dispose, so the tests share no files.
 */
using System;
using System.IO;
using RENDANOR.TUI.Models;
using RENDANOR.TUI.Shared.Common;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    public class StatisticsTests
    {
        private static ExecutionResult Result(string verdict) => new ExecutionResult { Result = verdict };

        [Fact]
        public void AddResult_CountsVerdictsIgnoringCaseAndSpaces()
        {
            var stat = new Statistics();
            // There are six verdicts. " passed " and "Done" count as passed despite the spaces and
            // case, "FAILED" and "Error" take one counter each, and "Terminated" and the empty
            // string fall into Other, so Total is 2+1+1+2 = 6.
            foreach (var verdict in new[] { " passed ", "Done", "FAILED", "Error", "Terminated", "" })
                stat.AddResult(Result(verdict));

            Assert.Equal(2, stat.Passed);
            Assert.Equal(1, stat.Failed);
            Assert.Equal(1, stat.Error);
            Assert.Equal(2, stat.Other);
            Assert.Equal(6, stat.Total);
        }

        [Fact]
        public void StatFile_SaveAndLoad_KeepsCountersAndBindsTheFile()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("product.stat");
                var stat = new Statistics { ProductId = "4711" };
                stat.AddResult(Result("PASSED"));
                stat.AddResult(Result("FAILED"));
                stat.Save(path);

                var loaded = Statistics.Load(path);

                Assert.Equal("4711", loaded.ProductId);
                Assert.Equal(1, loaded.Passed);
                Assert.Equal(1, loaded.Failed);
                Assert.Equal(2, loaded.Total);
                // Load binds the instance to the file it came from, so FileInfo gives back the
                // exact path that was saved to.
                Assert.Equal(path, loaded.FileInfo.FullName);
            }
        }

        [Fact]
        public void Load_MissingOrBrokenFile_GivesNull()
        {
            using (var dir = new TempFolder())
            {
                // The XML is cut off, and Load is expected to return null for it just as for a
                // file that does not exist, without throwing.
                File.WriteAllText(dir.File("broken.stat"), "<Statistics><Passed>x");

                Assert.Null(Statistics.Load(dir.File("missing.stat")));
                Assert.Null(Statistics.Load(dir.File("broken.stat")));
            }
        }

        [Fact]
        public void SaveThrottled_WritesOnlyWhenFlushedOrAMinuteAfterTheLastSave()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("total.stat");
                var stat = new Statistics();
                // Saving with a path binds the file, and the later Save(bool) calls write to that
                // bound file.
                stat.Save(path);

                stat.AddResult(Result("PASSED"));
                // This save comes within a minute of the previous one, so nothing is written and
                // the file still shows zero passes until Save(true) forces the write.
                stat.Save(false);
                Assert.Equal(0, Statistics.Load(path).Passed);

                stat.Save(true);
                Assert.Equal(1, Statistics.Load(path).Passed);
            }
        }

        [Fact]
        public void Reset_ZeroesCountersAndWritesAtOnce()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("total.stat");
                var stat = new Statistics();
                stat.AddResult(Result("ERROR"));
                stat.Save(path);

                // No Save follows, so Reset itself must write the zeroed counters and a Start of
                // about now to the bound file.
                stat.Reset();

                var loaded = Statistics.Load(path);
                Assert.Equal(0, loaded.Total);
                Assert.True(loaded.Start > DateTime.Now.AddMinutes(-1));
            }
        }

        [Fact]
        public void DeleteFolder_RemovesOnlyStatFiles()
        {
            using (var dir = new TempFolder())
            {
                new Statistics().Save(dir.File("a.stat"));
                new Statistics().Save(dir.File("b.stat"));
                File.WriteAllText(dir.File("keep.txt"), "x");

                Statistics.DeleteFolder(dir.Path);

                Assert.Equal(new[] { dir.File("keep.txt") }, Directory.GetFiles(dir.Path));
            }
        }
    }
}
