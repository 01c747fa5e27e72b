using System;
using System.IO;
using AliExpressServer;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace Ali.Tests
{
    /// <summary>
    /// Starts the AliExpress stand-in on 127.0.0.1 at the port the test configuration's
    /// AliGatewayUri names; makes an authorised shop whose order and product stores are
    /// files in a fresh temporary folder.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const string ShopIdentity = "cn1000000001";

        /// <summary>
        /// The port of App.config's AliGatewayUri.
        /// </summary>
        public const int Port = 38611;

        public StandIn()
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

        public AliServer Server { get; private set; }

        public OnlineShop Shop { get; private set; }

        public string Folder { get; private set; }


        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
