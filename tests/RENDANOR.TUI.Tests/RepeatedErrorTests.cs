/*
 * Tests the repeated-error detection of ErrorStatisticsManager, which counts results per product
 * and raises ErrorDetectionAlertEvent when a limit from AppSettings is reached. A limit of zero
 * turns that check off. The settings instance is registered in the locator, and the tests change
 * the limits by editing that same instance.
 */
using System.Collections.Generic;
using Prism.Events;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using Xunit;

using RENDANOR.TUI.Shared.Tests;

namespace RENDANOR.TUI.Tests
{
    /// <summary>
    /// The repeated-error detection the controller starts: the error statistics count the results per
    /// product and publish ErrorDetectionAlertEvent when a limit is reached.
    /// </summary>
    public class RepeatedErrorTests
    {
        private readonly List<ErrorDetectionAlertEventArgs> alerts = new List<ErrorDetectionAlertEventArgs>();
        /// <summary>
        /// Alerts come after three repeats of one code or five errors in the window, and the first
        /// test reaches the second limit without the first.
        /// </summary>
        private readonly AppSettings settings = new AppSettings { MaxRepeatedErrors = 3, MaxErrorsInWindow = 5 };
        private readonly ErrorStatisticsManager statistics = new ErrorStatisticsManager(20, 20);

        public RepeatedErrorTests()
        {
            TestLocator.Install(out var events).Add(settings);
            // The inline context set up by Install delivers this UI-thread subscription before
            // Publish returns, so the assertions can check alerts right away.
            events.GetEvent<ErrorDetectionAlertEvent>().Subscribe(alerts.Add, ThreadOption.UIThread);
        }

        /// <summary>
        /// A null errorCode makes a passed result with no failure step, and any other code makes an
        /// error whose step name contains the code.
        /// </summary>
        private static ExecutionResult Result(string product, string errorCode) => new ExecutionResult
        {
            ProductId = product,
            ErrorCode = errorCode,
            Result = errorCode == null ? "Passed" : "Error",
            FailureStepInfo = errorCode == null ? null : new StepInfo { StepName = "Step " + errorCode }
        };

        [Fact]
        public void OtherCodePassOrProduct_BreaksTheRepetition_ErrorsInWindowStillCount()
        {
            statistics.AddResult(Result("P1", "E1"));
            statistics.AddResult(Result("P1", "E1"));
            statistics.AddResult(Result("P2", "E1"));   // another product keeps its own count
            statistics.AddResult(Result("P1", null));   // a pass ends the repetition
            Assert.Equal(0, statistics.FindStatisticsByProduct("P1").RepeatedErrorCount);
            statistics.AddResult(Result("P1", "E1"));
            statistics.AddResult(Result("P1", "E2"));
            Assert.Empty(alerts);
            // E2 differs from E1, so the repetition restarts at E2 with a count of 1 and no limit
            // is reached.
            Assert.Equal(1, statistics.FindStatisticsByProduct("P1").RepeatedErrorCount);

            statistics.AddResult(Result("P1", "E3"));   // the fifth error of P1 in its window

            // P1's errors are E1, E1, E1, E2 and E3, which makes 5 and meets MaxErrorsInWindow, so
            // exactly one alert reports 5.
            Assert.Equal(5, Assert.Single(alerts).Count);
        }

        [Fact]
        public void LimitZero_TurnsTheCheckOff_AndClearStartsCountingAgain()
        {
            settings.MaxErrorsInWindow = 0;
            statistics.AddResult(Result("P1", "E1"));
            statistics.AddResult(Result("P1", "E1"));
            statistics.Clear();
            statistics.AddResult(Result("P1", "E1"));
            statistics.AddResult(Result("P1", "E1"));
            Assert.Empty(alerts);

            settings.MaxRepeatedErrors = 0;
            for (int i = 0; i < 10; i++)
                statistics.AddResult(Result("P1", "E1"));
            Assert.Empty(alerts);
        }
    }
}
