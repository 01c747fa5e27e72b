using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using JSON.GTA.Wish.Entity;
using Xunit;


namespace Wish.Tests
{
    /// <summary>
    /// Starts the Wish stand-in on 127.0.0.1 at a free port with one merchant, and points the
    /// program's Wish addresses (WishUrl, WishUrlV3) at it; stops it after the tests.
    /// </summary>
    public sealed class WishServerFixture : IDisposable
    {
        public const string MerchantId = "merchant-01";

        public WishServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new WishServer.WishServer(port);
            Server.AddMerchant(MerchantId, "code-01");
            Server.Start();
            SetSetting("WishUrl", Server.BaseUri);
            SetSetting("WishUrlV3", Server.BaseUri);
        }

        public WishServer.WishServer Server { get; private set; }

        /// <summary>
        /// A Wish account of the program bound to the stand-in's merchant (in the program domain:
        /// the token comes in as its "token" value)
        /// </summary>
        public static WishShop NewShop()
        {
            return new WishShop { ShopSeqID = 1, ShopName = "wish-01", ShopMerchantId = MerchantId, ShopToken = ProgramHost.Arg("token"), IsEnable = true };
        }

        /// <summary>
        /// Runs the action in the program domain with a fresh token of the merchant
        /// </summary>
        public void Run(CrossAppDomainDelegate action)
        {
            ProgramHost.Run(action, "token", Server.IssueToken(MerchantId));
        }

        /// <summary>
        /// Writes the appSettings key into the test's own configuration file and reloads it (Mono
        /// keeps the loaded configuration, so that copy is dropped too).
        /// </summary>
        private static void SetSetting(string key, string value)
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

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    [CollectionDefinition("WishServer")]
    public class WishServerCollection : ICollectionFixture<WishServerFixture>
    {
    }
}
