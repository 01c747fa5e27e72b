using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AliExpressServer;
using Product = JSON.GTA.Ali.BLL.Product;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace Ali.Tests
{
    /// <summary>
    /// Starts the AliExpress stand-in on a free 127.0.0.1 port, which the test configuration's
    /// AliGatewayUri (the program's setting) is pointed at; makes an authorised shop whose order and product stores are
    /// files in a fresh temporary folder.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string ShopIdentity = "cn1000000001";

        private static readonly int Port = PointGatewayAtFreePort();

        /// <summary>
        /// Picks a free port and writes it as AliGatewayUri into the test's own configuration file
        /// before anything reads the setting (QimenTools reads it once): Mono reads the configuration
        /// anew when the first web request loads system.net, so the file itself must hold it. Mono also
        /// keeps the loaded configuration in its config system (RefreshSection does not drop it).
        /// </summary>
        private static int PointGatewayAtFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove("AliGatewayUri");
            config.AppSettings.Settings.Add("AliGatewayUri", string.Format("http://127.0.0.1:{0}/openapi/", port));
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            var loaded = system == null ? null : system.GetValue(null);
            var cfg = loaded == null ? null : loaded.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic);
            if (cfg != null)
                cfg.SetValue(loaded, null);
            return port;
        }

        public StandIn()
        {
            // AppContext starts a program-long AsyncOperation when first used: not under xunit's
            // context, which would wait for it to end
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                Server = new AliServer(Port);
                Server.Start();

                Folder = Path.Combine(Path.GetTempPath(), "AliTests_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Folder);
                Shop = new OnlineShop(7, ShopType.Ali, ShopIdentity) { Nickname = "test shop", Authrized = true };
                Shop.Databases[DatabaseType.Order] = new DatabaseInfo(Path.Combine(Folder, "Order.db"), string.Empty);
                Shop.Databases[DatabaseType.Product] = new DatabaseInfo(Path.Combine(Folder, "Ali.db"), string.Empty);
                Shop.Setting = new AliShopSetting();
                JSON.GTA.AppContext.CurrentShop = Shop;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        public AliServer Server { get; private set; }

        public OnlineShop Shop { get; private set; }

        public string Folder { get; private set; }

        /// <summary>
        /// The shop's product list after the stand-in was given these products and all of them were downloaded.
        /// </summary>
        public Product DownloadProducts(params JObject[] products)
        {
            foreach (JObject product in products)
                Server.AddProduct(ShopIdentity, product);
            var bll = Product.EnsureInstance(Shop, false);
            bll.DownloadAll(true, default(ProductOnlineState[]), null, null);
            return bll;
        }


        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
