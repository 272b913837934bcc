/*
 * Sends numbered user messages through the host and checks where their data ends up. Station-wide
 * variables go to SystemStatus.EnvVars, UUT variables and sub-progress go to the socket's
 * ExecutionInfo, and station info sets the station ID, name and panel. The constructor creates the
 * ExecutionInfo for execution 5 with GetExecution, so the UUT messages have a socket to land on.
 */
using System.Linq;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.TUI.Models;
using Xunit;

namespace RENDANOR.TUI.Modules.Tests
{
    /// <summary>
    /// 004 UIUserMessageParser: the sequence's user messages become system and UUT variables and station info.
    /// </summary>
    public class UIUserMessageParserTests : System.IDisposable
    {
        /// <summary>
        /// These are the message codes sent through Send(int, ...), which casts them to
        /// UIMessageCodes.
        /// </summary>
        private const int SysClearValues = 10300, SysSetStrValue = 10310, SysSetNumValue = 10320;
        private const int UutStationInfo = 11010, UutSetStrValue = 11310, UutSubProgress = 11400;

        private readonly ModuleHost host = new ModuleHost(typeof(UIUserMessageParser));
        private readonly Execution exec = new Execution { Id = 5 };
        private readonly ExecutionInfo info;

        public UIUserMessageParserTests()
        {
            host.Start<UIUserMessageParser>();
            info = host.Controller.GetExecution(exec.Id, 1);
        }

        public void Dispose() => host.Dispose();

        private string[] StationVars() => host.Status.EnvVars.Select(v => $"{v.Group}.{v.Name}={v.Value}").ToArray();

        [Fact]
        public void SystemValues_AreSetPerGroup_AndAGroupIsCleared()
        {
            // The text has the form "[Group]Name|Value". The numeric message takes its value from
            // the number instead.
            host.Send(SysSetStrValue, exec, "[Station]Line|L1");
            host.Send(SysSetNumValue, exec, "[Station]Temp", 21.5);
            host.Send(SysSetStrValue, exec, "[Shift]Name|Early");
            // Text without "|" adds no variable, as the three entries asserted next show.
            host.Send(SysSetStrValue, exec, "no separator");

            Assert.Equal(new[] { "Station.Line=L1", "Station.Temp=21.5", "Shift.Name=Early" }, StationVars());

            host.Send(SysClearValues, exec, "Station");
            Assert.Equal(new[] { "Shift.Name=Early" }, StationVars());

            // "_ALL_" clears every group.
            host.Send(SysClearValues, exec, "_ALL_");
            Assert.Empty(host.Status.EnvVars);
        }

        [Fact]
        public void UutValues_GoIntoTheSocketsVariables_AndSubProgressIsHandled()
        {
            // Only the first "|" splits name from value, so the value keeps "A|B".
            host.Send(UutSetStrValue, exec, "[UutInfo]Variant|A|B");
            // The sub-progress value is taken from the numeric data, 40.
            host.Send(UutSubProgress, exec, "step\r\n2", 40);

            var v = info.EnvVars.Single();
            Assert.Equal(new object[] { "UutInfo", "Variant", "A|B" }, new[] { v.Group, v.Name, v.Value });
            Assert.Equal(40, info.SubProgressValue);
        }

        [Fact]
        public void StationInfo_ShowsTheConfiguredLabel_AndTakesThePanelWhenConfigured()
        {
            host.Controller.Project = new TestProject();
            host.Controller.Project.StationConfig.Add(new TestStation { Id = "ST1", Label = "Station one" });
            host.Controller.PanelIdSource = PanelIdSource.StationInfoMessage;

            // " ST1 " is trimmed and its label is looked up in the project's StationConfig. With
            // StationInfoMessage as the source, the number 3 becomes the panel number.
            host.Send(UutStationInfo, exec, " ST1 ", 3);
            Assert.Equal(new object[] { "ST1", "Station one", 3 }, new object[] { info.StationId, info.StationName, info.PanelNr });

            host.Controller.PanelIdSource = PanelIdSource.SocketNumber;
            // ST9 is not configured, so its name falls back to the ID. With SocketNumber as the
            // source, the panel stays 3.
            host.Send(UutStationInfo, exec, "ST9", 4);
            Assert.Equal(new object[] { "ST9", "ST9", 3 }, new object[] { info.StationId, info.StationName, info.PanelNr });
        }
    }
}
