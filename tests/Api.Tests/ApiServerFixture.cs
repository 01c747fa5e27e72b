using System;
using System.Configuration;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GtaApiServer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Api.Tests
{
    /// <summary>
    /// Starts the stand-in server on 127.0.0.1 at a free port, with one registered account, and
    /// points the program's ApiUri setting at it; stops it after the tests.
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        public const string Account = "seller01";
        public const string Password = "pass-01";

        private readonly ApiServer _server;

        public ApiServerFixture()
        {
            Port = FreePort();
            _server = new ApiServer(Port);
            _server.RegisterAccount(Account, Password);
            _server.Start();
            SetApiUri(Uri);
        }

        public int Port { get; private set; }

        public string Uri
        {
            get { return string.Format("http://127.0.0.1:{0}/", Port); }
        }

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on now.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Writes the appSettings key the program reads (WebUtility.GetApiUri) into the test's own
        /// configuration file and reloads it.
        /// </summary>
        public static void SetApiUri(string uri)
        {
            SetSetting("ApiUri", uri);
        }

        /// <summary>
        /// Writes an appSettings key into the test's own configuration file (which program domains
        /// read too) and reloads it. Mono keeps the loaded configuration in its config system
        /// (RefreshSection does not drop it), so that copy is dropped too.
        /// </summary>
        public static void SetSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
        }

        /// <summary>
        /// A call of the stand-in's Admin service, which only tests make (notices, licences).
        /// </summary>
        public void Admin(string method, object args)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var reply = JObject.Parse(client.UploadString(Uri + "api/Admin/" + method, JsonConvert.SerializeObject(args)));
                if ((int)reply["Code"] != 0)
                    throw new InvalidOperationException((string)reply["Message"]);
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
