using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using GtaApiServer;
using JSON.GTA.View;
using Xunit;

namespace Start.Tests
{
    /// <summary>
    /// The login's account check (BasicLogin, the login dialog's account and password way) against
    /// the API server's stand-in, started on 127.0.0.1 at a free port; run in the program's domain
    /// (ProgramHost), as the program runs it.
    /// </summary>
    public class LoginTests : IDisposable
    {
        private const string Account = "seller01";
        private const string Password = "pass-01";

        private readonly ApiServer _server;

        public LoginTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new ApiServer(port);
            _server.RegisterAccount(Account, Password);
            _server.Start();
            SetApiUri(string.Format("http://127.0.0.1:{0}/", port));
        }

        [Fact]
        public void TheAccountIsAcceptedAndAWrongPasswordRefused()
        {
            ProgramHost.Run(SignIn);
        }

        private static void SignIn()
        {
            var member = new BasicLogin { AccountName = Account, Password = Password }.Login();
            Assert.Equal(Account, member.Account, true);

            Assert.ThrowsAny<Exception>(() => new BasicLogin { AccountName = Account, Password = "wrong" }.Login());
        }

        /// <summary>
        /// Writes the ApiUri setting (WebUtility.GetApiUri) into the test's configuration file and
        /// drops the copy Mono keeps loaded.
        /// </summary>
        private static void SetApiUri(string uri)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("ApiUri");
            config.AppSettings.Settings.Add("ApiUri", uri);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
