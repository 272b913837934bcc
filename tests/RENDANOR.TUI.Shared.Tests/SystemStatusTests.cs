/*
 * Drives SystemStatus through its Raise methods and the shared events. It covers
 * environment-variable updates and deletes, status changes, error messages and their
 * acknowledgement, the size of the message log and application warnings. xUnit creates a new
 * instance for each test, and the constructor installs a fresh locator, aggregator and status, so
 * every test starts empty.
 */
using System;
using System.Linq;
using Prism.Events;
using RENDANOR.Common;
using RENDANOR.TUI.Events;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Shared.Tests
{
    /// <summary>
    /// SystemStatus as the program drives it: through its Raise methods and the shared events.
    /// (AppSettings cannot be built without WPF, so the message buffer is set directly.)
    /// </summary>
    [Collection(ServiceLocatorCollection.Name)]
    public class SystemStatusTests
    {
        private readonly IEventAggregator events;
        private readonly SystemStatus status;

        public SystemStatusTests()
        {
            // The locator and inline context are in place before SystemStatus is created, and the
            // event tests below publish on this aggregator and expect the status to react.
            TestLocator.Install(out events);
            // Ten entries hold all five messages of the trimming test, so any trimming there comes
            // only from MaxLogMessages.
            status = new SystemStatus { Messages = new ObservableRingBuffer<SystemStatusMessage>(10) };
        }

        /// <summary>
        /// Flattens each variable to Group.Name=Value, for example Station.Temp=25, so a whole list
        /// compares in one assertion.
        /// </summary>
        private string[] Vars() => status.EnvVars.Select(v => $"{v.Group}.{v.Name}={v.Value}").ToArray();

        [Fact]
        public void EnvVarUpdate_AddsThenOverwritesTheSameEntry()
        {
            status.RaiseSystemEnVarUpdate(new EnvVar("Station", "Temp", 20), EnvVarAction.update);
            var first = status.EnvVars.Single();

            status.RaiseSystemEnVarUpdate(new EnvVar("Station", "Temp", 25), EnvVarAction.update);

            // Assert.Same shows that an update for an existing Group and Name changes that entry
            // in place instead of adding a second one.
            Assert.Same(first, status.EnvVars.Single());
            Assert.Equal(new[] { "Station.Temp=25" }, Vars());
        }

        [Fact]
        public void EnvVarDelete_WithEmptyName_ClearsTheGroup_WithEmptyGroup_ClearsAll()
        {
            status.RaiseSystemEnVarUpdate(new EnvVar("A", "x", 1), EnvVarAction.update);
            status.RaiseSystemEnVarUpdate(new EnvVar("A", "y", 2), EnvVarAction.update);
            status.RaiseSystemEnVarUpdate(new EnvVar("B", "z", 3), EnvVarAction.update);

            // An empty Name clears every variable of group A, and the empty group in the next
            // delete clears all groups.
            status.RaiseSystemEnVarUpdate(new EnvVar("A", string.Empty, null), EnvVarAction.delete);
            Assert.Equal(new[] { "B.z=3" }, Vars());

            status.RaiseSystemEnVarUpdate(new EnvVar(string.Empty, string.Empty, null), EnvVarAction.delete);
            Assert.Empty(status.EnvVars);
        }

        [Fact]
        public void StatusChange_IsTakenOver_AndStartupClearsStationVariables()
        {
            status.RaiseSystemEnVarUpdate(new EnvVar("Station", "Id", "S1"), EnvVarAction.update);

            status.RaiseSystemStatusChanged(SystemStatusValue.Running);
            Assert.Equal(SystemStatusValue.Running, status.Status);
            Assert.NotEmpty(status.EnvVars);

            // Running kept the Station Id variable, and Startup is expected to clear it.
            status.RaiseSystemStatusChanged(SystemStatusValue.Startup);
            Assert.Equal(SystemStatusValue.Startup, status.Status);
            Assert.Empty(status.EnvVars);
        }

        [Fact]
        public void ErrorMessage_StaysShownUntilAcknowledged_ButLaterMessagesAreLogged()
        {
            status.RaiseNewSystemStatusMessage("sequence error", SystemMessageType.Error, ownerId: "Test");
            // The info message is logged as a second entry but does not replace the shown error
            // text while the error stays unacknowledged.
            status.RaiseNewSystemStatusMessage("next run", SystemMessageType.Info, ownerId: "Test");

            Assert.True(status.IsNewErrorPresent);
            Assert.Equal("sequence error", status.Message);
            Assert.Equal(2, status.Messages.Count);

            status.AcknowledgeError();

            Assert.False(status.IsNewErrorPresent);
            Assert.Equal(string.Empty, status.Message);
            Assert.Equal(SystemMessageType.Clear, status.MessageType);
        }

        [Fact]
        public void ClearErrorsEvent_ResetsTheErrorFlag()
        {
            status.RaiseNewSystemStatusMessage("sequence error", SystemMessageType.Error, ownerId: "Test");

            // Publishing on the shared aggregator alone clears the flag, with no direct call on
            // the status.
            events.GetEvent<ClearErrorsEvent>().Publish(EventArgs.Empty);

            Assert.False(status.IsNewErrorPresent);
        }

        [Fact]
        public void MaxLogMessages_TrimsTheMessageLogToTheNewestEntries()
        {
            for (int i = 0; i < 5; i++)
                status.RaiseNewSystemStatusMessage("msg" + i, SystemMessageType.Info, ownerId: "Test");

            // Lowering the limit to 2 drops the older entries at once, so of msg0 to msg4 only
            // msg3 and msg4 remain. Zero throws ArgumentException and leaves the limit at 2.
            status.MaxLogMessages = 2;

            Assert.Equal(new[] { "msg3", "msg4" }, status.Messages.Select(m => m.Message).ToArray());
            Assert.Throws<ArgumentException>(() => status.MaxLogMessages = 0);
            Assert.Equal(2, status.MaxLogMessages);
        }

        [Fact]
        public void ApplicationWarning_ClearCommandRemovesOnlyItsWarning()
        {
            events.GetEvent<ApplicationWarningEvent>().Publish(new ApplicationWarningEventArgs { Action = AppWarningAction.Set, AppWarning = new ApplicationWarning { Key = "a", Message = "A" } });
            events.GetEvent<ApplicationWarningEvent>().Publish(new ApplicationWarningEventArgs { Action = AppWarningAction.Set, AppWarning = new ApplicationWarning { Key = "b", Message = "B" } });
            // A second Set with key a replaces that warning's message in its place, so the order
            // stays a, b and the messages read A2, B.
            events.GetEvent<ApplicationWarningEvent>().Publish(new ApplicationWarningEventArgs { Action = AppWarningAction.Set, AppWarning = new ApplicationWarning { Key = "a", Message = "A2" } });

            Assert.Equal(new[] { "A2", "B" }, status.ApplicationWarnings.Select(w => w.Message).ToArray());

            status.RaiseClearApplicationWarning("a");

            Assert.Equal(new[] { "b" }, status.ApplicationWarnings.Select(w => w.Key).ToArray());
        }
    }
}
