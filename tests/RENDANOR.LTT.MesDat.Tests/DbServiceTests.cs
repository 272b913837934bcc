using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using RENDANOR.DbService;
using Xunit;

namespace RENDANOR.LTT.MesDat.Tests
{
    [Collection("MesDat")]
    public class DbServiceTests
    {
        /// <summary>
        /// A server of its own (tools/mariadb.sh in a temp folder on a free port), stopped and
        /// started again through the service, as MesVis does when it switches the data folder.
        /// </summary>
        [Fact]
        public void OwnServer_IsStoppedAndStartedFromItsServerFolder()
        {
            var dir = TestEnvironment.NewFolder("server");
            var host = TestEnvironment.Setting("DbHost", "RENDANOR_DB_HOST");
            var user = TestEnvironment.Setting("DbUser", "RENDANOR_DB_USER");
            var password = TestEnvironment.Setting("DbPassword", "RENDANOR_DB_PASSWORD");
            var listener = new TcpListener(IPAddress.Parse(host), 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var env = new Dictionary<string, string>
            {
                { MySqlDbService.ServerDirVariable, dir }, { MySqlDbService.PortVariable, port.ToString() },
                { "RENDANOR_DB_HOST", host }, { "RENDANOR_DB_USER", user }, { "RENDANOR_DB_PASSWORD", password },
            };
            TestEnvironment.RunScript("start", env);

            // Without the variable the service finds the server folder beside the data folder.
            var saved = Environment.GetEnvironmentVariable(MySqlDbService.ServerDirVariable);
            Environment.SetEnvironmentVariable(MySqlDbService.ServerDirVariable, null);
            var db = new MySqlDbService();
            try
            {
                db.Connect(host + ":" + port, user, password);
                Assert.Equal(Path.Combine(dir, "data") + "/", db.DataDir);
                Assert.Equal(dir + "/", db.BaseDir);

                db.StopServer();
                Assert.False(db.IsServerRunning());

                db.StartServerAsUser();
                Assert.True(db.IsServerRunning());
                db.Connect(host + ":" + port, user, password);
                Assert.Contains("mysql", db.GetAvailableDataBases(false));
            }
            finally
            {
                Environment.SetEnvironmentVariable(MySqlDbService.ServerDirVariable, saved);
                db.Dispose();
                TestEnvironment.RunScript("stop", env);
                Directory.Delete(dir, true);
            }
        }
    }
}
