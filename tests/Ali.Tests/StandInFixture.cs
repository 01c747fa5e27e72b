using System;
using System.Configuration;
using System.IO;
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
    /// Starts the AliExpress stand-in on 127.0.0.1 at the port of the test configuration's
    /// AliGatewayUri (the program's setting); makes an authorised shop whose order and product stores are
    /// files in a fresh temporary folder.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string ShopIdentity = "cn1000000001";

        /// <summary>
        /// Read before any web request: Mono reads the configuration anew when the first one loads
        /// system.net, and misses the test's own settings after that.
        /// </summary>
        private static readonly int Port = new Uri(ConfigurationManager.AppSettings["AliGatewayUri"]).Port;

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
