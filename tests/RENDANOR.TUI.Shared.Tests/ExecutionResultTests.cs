/*
 * Saves an ExecutionResult to a temporary folder and loads it back, checking that the fields
 * survive the round trip. Loading a file that does not exist gives null. AddReport trims paths and
 * skips duplicates and blank entries.
 */
using System;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    public class ExecutionResultTests
    {
        [Fact]
        public void SaveThenLoad_KeepsTheResult_AndTakesTheFileAsReport()
        {
            using (var dir = new TempFolder())
            {
                var path = dir.File("result.xml");
                // TsStart is stored in the sortable "s" format and read back as the ExecStart
                // date.
                var result = new ExecutionResult
                {
                    Result = "Failed", SerialNr = "SN1", ProductId = "4711", PanelId = "2", ErrorCode = "-17",
                    TsStart = new DateTime(2024, 5, 6, 7, 8, 9).ToString("s"),
                    FailureStepInfo = new StepInfo { StepName = "Measure", StepId = "ID#1" },
                };

                Assert.True(result.Save(path));
                var loaded = ExecutionResult.Load(path);

                Assert.Equal(result.Id, loaded.Id);
                Assert.Equal(("Failed", "SN1", "4711", "2", "-17"), (loaded.Result, loaded.SerialNr, loaded.ProductId, loaded.PanelId, loaded.ErrorCode));
                Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), loaded.ExecStart);
                Assert.Equal("Measure", loaded.FailureStepInfo.StepName);
                // The loaded result lists the file it was read from as its only report.
                Assert.Equal(new[] { path }, loaded.ReportFiles);
                Assert.True(loaded.HasReportFile);
            }
        }

        [Fact]
        public void Load_MissingFile_GivesNull()
        {
            using (var dir = new TempFolder())
            {
                Assert.Null(ExecutionResult.Load(dir.File("missing.xml")));
            }
        }

        [Fact]
        public void AddReport_TrimsAndSkipsDuplicatesAndEmptyPaths()
        {
            var result = new ExecutionResult();

            result.AddReport(" report.html ");
            // After " report.html " is trimmed, this second add is a duplicate. The
            // whitespace-only path that follows is skipped.
            result.AddReport("report.html");
            result.AddReport("  ");

            Assert.Equal(new[] { "report.html" }, result.ReportFiles);
            Assert.True(result.HasReportFile);
        }
    }
}
