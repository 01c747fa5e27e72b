/*
 * Runs the scheduled-task program as a separate mono process against a fresh user database and a
 * local AliServer. Each test instance first wipes the shared Data folder and recreates the user
 * database with one Ali shop row. It then starts the server on a free port and writes both
 * configuration files with that port. Run writes a settings file, waits for the process, and
 * returns the file as the program left it. The tests then check the server's product states or
 * text the program appended. Dispose stops the server and deletes the settings file.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using AliExpressServer;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The scheduled-task console (032) as the task scheduler starts it: JSON.GTA.Ali.Schedules.exe with a
    /// settings file, in the program folder (here the test output folder, with its Data folder and the
    /// program's JSON.GTA.View.exe.config pointing at the AliExpress stand-in).
    /// </summary>
    [Collection("stand-in")]
    public class SchedulesTests : IDisposable
    {
        /// <summary>
        /// This identity is stored on the shop row and used as the server-side shop key, so
        /// products added under it are the ones the program reaches.
        /// </summary>
        private const string Identity = "cn2000000002";
        /// <summary>
        /// ShopId ties the database row to the "Shop:" line of the settings file and names the Data
        /// subfolder where Ali.db is expected. UserId matches the "UserId:" line.
        /// </summary>
        private const long UserId = 3, ShopId = 41;
        /// <summary>
        /// The base directory holds the program, its configuration files and the Data folder. Every
        /// test writes there, so the constructor clears Data each time.
        /// </summary>
        private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        private readonly AliServer _server;
        /// <summary>
        /// The file name is unique for each test instance because of the GUID's 32 hex digits in
        /// "N" format. Dispose deletes it.
        /// </summary>
        private readonly string _settings = Path.Combine(Path.GetTempPath(), "AliSchedule_" + Guid.NewGuid().ToString("N") + ".txt");

        /// <summary>
        /// The current synchronization context is removed only while AppContext's type initializer
        /// runs, and the finally block restores it even if that initializer throws.
        /// RunClassConstructor runs the initializer at most once per domain, so later tests do not
        /// run it again.
        /// </summary>
        static SchedulesTests()
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try { RuntimeHelpers.RunClassConstructor(typeof(JSON.GTA.AppContext).TypeHandle); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        public SchedulesTests()
        {
            // Pooled SQLite connections can keep database files open, and the Data folder cannot
            // be deleted while they do.
            SQLiteConnection.ClearAllPools();
            if (Directory.Exists(Path.Combine(Folder, "Data")))
                Directory.Delete(Path.Combine(Folder, "Data"), true);
            // Recreates the user database in the emptied Data folder before the shop row is added.
            JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
            var user = new LOCAL_USER { USER_ID = UserId };
            var shop = new ONLINE_SHOP { SHOP_ID = ShopId, SHOP_NAME = "scheduled shop", SHOP_IDENTITY = Identity, ShopType = ShopType.Ali };
            var shopDal = new JSON.GTA.DAL.Shop();
            shopDal.Add(user, shop);
            shopDal.Add(user, shop);

            // Binding port 0 lets the system choose a free loopback port. Stopping the listener
            // releases the port so AliServer can bind it.
            int port;
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The secret given here must match AliAppSecret in the configuration written below,
            // since the program signs its gateway calls with that value.
            _server = new AliServer(port, "schedule-secret");
            _server.Start();
            // the program points APP_CONFIG_FILE at JSON.GTA.View.exe.config; Mono ignores that setting at
            // run time and reads the exe's own configuration file, so the same settings stand under both names
            string config = string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>" +
                "<add key=\"DAL\" value=\"JSON.GTA.DAL.dll\" /><add key=\"AliGatewayUri\" value=\"http://127.0.0.1:{0}/openapi/\" />" +
                "<add key=\"AliAppKey\" value=\"12345\" /><add key=\"AliAppSecret\" value=\"schedule-secret\" /></appSettings></configuration>", port);
            // The {0} placeholder takes the server's port. Both files must exist before Run,
            // because the program reads its settings when it starts.
            File.WriteAllText(Path.Combine(Folder, "JSON.GTA.View.exe.config"), config);
            File.WriteAllText(Path.Combine(Folder, "JSON.GTA.Ali.Schedules.exe.config"), config);
        }

        /// <summary>
        /// Runs the program under mono with the quoted program path and settings path as arguments,
        /// and with Folder as its working directory. WaitForExit gets 120000 ms, which is two
        /// minutes; if the program is still running then, the assertion fails. The returned text is
        /// the settings file after the program has run, including anything it wrote into it.
        /// </summary>
        private string Run(string settings)
        {
            File.WriteAllText(_settings, settings);
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", Path.Combine(Folder, "JSON.GTA.Ali.Schedules.exe"), _settings))
            {
                UseShellExecute = false,
                WorkingDirectory = Folder,
            };
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(120000));
            return File.ReadAllText(_settings);
        }

        [Fact]
        public void ScheduledProductsArePutBackOnline()
        {
            _server.AddProduct(Identity, new JObject { { "productId", 11 }, { "subject", "scarf" }, { "productStatusType", "offline" } });
            _server.AddProduct(Identity, new JObject { { "productId", 22 }, { "subject", "hat" }, { "productStatusType", "offline" } });
            _server.AddProduct(Identity, new JObject { { "productId", 33 }, { "subject", "glove" }, { "productStatusType", "offline" } });

            // Three lines: "Shop:41", "Products:11;22;" and "UserId:3". Product 33 is left out so
            // the test can show that unlisted products are not touched.
            string settings = "Shop:" + ShopId + Environment.NewLine + "Products:11;22;" + Environment.NewLine + "UserId:" + UserId;
            // An unchanged file means the program appended no error text.
            Assert.Equal(settings, Run(settings));

            var states = _server.GetShop(Identity).Products.ToDictionary(p => (long)p["productId"], p => (string)p["productStatusType"]);
            Assert.Equal("onSelling", states[11]);
            Assert.Equal("onSelling", states[22]);
            Assert.Equal("offline", states[33]);
            // The program creates the shop's product store under Data/<ShopId>.
            Assert.True(File.Exists(Path.Combine(Folder, "Data", ShopId.ToString(), "Ali.db")));
        }

        [Fact]
        public void AnErrorIsWrittenBackIntoTheSettingsFile()
        {
            // Shop 999 has no row in the user database, so the program fails on this run.
            string settings = "Shop:999" + Environment.NewLine + "Products:11;" + Environment.NewLine + "UserId:" + UserId;

            string after = Run(settings);

            // The original settings stay at the start of the file, and the error text is appended
            // after them. Only the appended part is searched, so the match cannot come from the
            // settings themselves.
            Assert.StartsWith(settings, after);
            Assert.Contains("Excutor.Excute", after.Substring(settings.Length));
        }

        /// <summary>
        /// Stops the server that the constructor started and removes this instance's settings file.
        /// The Data folder and configuration files stay for the next test to overwrite.
        /// </summary>
        public void Dispose()
        {
            _server.Dispose();
            File.Delete(_settings);
        }
    }
}
