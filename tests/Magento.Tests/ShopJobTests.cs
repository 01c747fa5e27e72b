/*
 * Runs Magento shop jobs against a local MagentoServer that is started for each test on a free
 * loopback port with one API user. Sign-in is called directly. Product and order jobs run through
 * ProgramHost.Run in a new program domain, so only a string argument crosses over: the shop's
 * host:port, plus a product id where needed. The code in that domain signs in, rebuilds the user
 * and shop databases and makes the shop current before it opens a BLL. After the run, the test
 * reads the server's records to see what the program changed.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Utilities;
using Xunit;
using ShopType = JSON.GTA.API.Contract.ShopType;

namespace Magento.Tests
{
    /// <summary>
    /// The shop jobs against the Magento stand-in (stubs/MagentoServer), through the BLL and the
    /// SOAP API the program loads: sign-in, products, and an order held, invoiced and shipped.
    /// </summary>
    public class ShopJobTests : IDisposable
    {
        private readonly MagentoServer.MagentoServer _server;

        public ShopJobTests()
        {
            // Port 0 lets the operating system pick a free port; the probe is stopped so the
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new MagentoServer.MagentoServer(port);
            _server.AddUser("apiuser", "key-1");
            _server.Start();
        }

        public void Dispose()
        {
            // xUnit disposes the test class after each test, which stops the server started for
            // that test.
            _server.Dispose();
        }

        /// <summary>
        /// A shop as the add-shop window makes it: the address's host:port and the API user and key.
        /// </summary>
        private OnlineShop Shop(string apiKey)
        {
            var shop = new OnlineShop(0, ShopType.Magento, new Uri(_server.ShopUri).Authority);
            // The API user and key travel in RefreshToken as a JSON string array, which Login
            // reads.
            shop.RefreshToken = SerializeHelper.Serialize<string[]>(new[] { "apiuser", apiKey }, SerializeType.Json);
            return shop;
        }

        private OnlineShop SignedIn()
        {
            var shop = Shop("key-1");
            Assert.True(JSON.GTA.Magento.BLL.Shop.Login(shop));
            return shop;
        }

        [Fact]
        public void TheApiUserSignsInAndAWrongKeyIsRefused()
        {
            var shop = SignedIn();
            // A successful Login leaves an AccessToken on the shop.
            Assert.False(string.IsNullOrEmpty(shop.AccessToken));
            // A wrong key surfaces as an ApiException that carries the server's fault text.
            var refused = Assert.Throws<ApiException>(() => JSON.GTA.Magento.BLL.Shop.Login(Shop("wrong")));
            Assert.Contains("Access denied", refused.Message);
        }

        [Fact]
        public void AProductIsDownloadedIntoTheShopsStoreAndANewOneIsPublished()
        {
            // The product is created on the server first, and its id is joined to the address with
            // a bar for the program domain.
            int id = _server.AddProduct("MUG-1", "Coffee mug", 9.5, 20);
            ProgramHost.Run(DownloadAndPublish, new Uri(_server.ShopUri).Authority + "|" + id);
            // Read from the server after the program domain is unloaded: the published scarf is
            // there under its SKU, with its name.
            Assert.Equal("Cotton scarf", (string)_server.GetProduct("SC-1").Element(MagentoServer.MagentoServer.M + "name"));
        }

        static void DownloadAndPublish(string argument)
        {
            // Split in the order the test joined the values: address, then product id.
            var parts = argument.Split('|');
            var shop = OpenShop(parts[0]);
            var bll = MgtProductBll.CreateInstance(shop);
            // the BLL loads the shop's local products when it opens
            Assert.True(System.Threading.SpinWait.SpinUntil(() => bll.Items != null, 10000));

            // DownloadSingle takes the server's product id, while GetFullInfo reads the stored
            // copy by its local Id.
            var mug = bll.DownloadSingle(int.Parse(parts[1]));
            var stored = bll.GetFullInfo(mug.Id);
            Assert.Equal("Coffee mug", stored.Subject);
            Assert.Equal(9.5, stored.Price);
            Assert.Equal(int.Parse(parts[1]), stored.ProductId);

            var scarf = new MgtProduct { Sku = "SC-1", Subject = "Cotton scarf", Description = "soft", ShortDescription = "scarf", Price = 12.5, Weight = 0.2, Quantity = 3, Stock = MgtProductStock.InStock };
            // Success shows as a null ErrorMessage, a ProductId from the server and the local
            // status Online.
            bll.Publish(scarf);
            Assert.Null(scarf.ErrorMessage);
            Assert.NotNull(scarf.ProductId);
            Assert.Equal(MgtProductLocalStatus.Online, bll.GetFullInfo(scarf.Id).LocalStatus);
        }

        /// <summary>
        /// The shop signed in and opened as the program opens it: its stores created, made the current shop.
        /// </summary>
        static OnlineShop OpenShop(string shopAddress)
        {
            // Deleting the program's Data folder means the user database is created anew on each
            // run.
            string data = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (System.IO.Directory.Exists(data))
                System.IO.Directory.Delete(data, true);
            JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(11, ShopType.Magento, shopAddress) { Nickname = "mgt" };
            shop.RefreshToken = SerializeHelper.Serialize<string[]>(new[] { "apiuser", "key-1" }, SerializeType.Json);
            Assert.True(JSON.GTA.Magento.BLL.Shop.Login(shop));
            new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade(shop);
            // The account is a member with no shops and no marks, together with the signed-in
            // shop.
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new System.Collections.Generic.List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop });
            // the shop's pages make it the current shop before they open its BLLs
            JSON.GTA.AppContext.CurrentShop = shop;
            return shop;
        }

        [Fact]
        public void AnOrderIsHeldThenInvoicedShippedWithATrackAndRefunded()
        {
            // Two mugs at 9.5 each, so the goods total 19.
            _server.AddOrder("100000042", "Ann", "Lee", new MagentoServer.MagentoServer.OrderLine { Sku = "MUG-1", Name = "Coffee mug", Qty = 2, Price = 9.5 });
            ProgramHost.Run(HoldInvoiceAndShip, new Uri(_server.ShopUri).Authority);
            // After the run, the server's order is closed and holds exactly one track, with the
            // number and carrier code sent.
            Assert.Equal("closed", (string)_server.GetOrder("100000042").Element(MagentoServer.MagentoServer.M + "status"));
            var sent = Assert.Single(_server.GetTracks("100000042"));
            Assert.Equal("1Z999AA10123456784", (string)sent.Element(MagentoServer.MagentoServer.M + "number"));
            Assert.Equal("fedex", (string)sent.Element(MagentoServer.MagentoServer.M + "carrier_code"));
        }

        static void HoldInvoiceAndShip(string shopAddress)
        {
            var shop = OpenShop(shopAddress);
            var bll = MgtOrderBll.CreateInstance(shop);
            // the orders page lists the shop's orders and loads their details in the background
            Assert.True(System.Threading.SpinWait.SpinUntil(() => bll.Items != null && bll.Items.All(o => o.LoadStatus == MgtLoadStatus.Loaded), 10000));
            var order = bll.Items.Single(o => o.IncrementId == "100000042");
            Assert.Equal(MgtOrderStatus.Pending, order.Status);
            Assert.Equal("Ann Lee", order.ShippingName);

            // Hold returns the order with its new status.
            Assert.Equal(MgtOrderStatus.Holded, bll.Hold(order).Status);
            // a held order takes no invoice
            Assert.Throws<ApiException>(() => bll.Invoice("100000042", new MgtOrderItemModify[0], null));
            order = bll.Unhold(order);
            Assert.Equal(MgtOrderStatus.Pending, order.Status);

            // This fills the order's Info, whose Items are used to build the invoice and shipment
            // lines.
            bll.LoadInfo(order, true);
            var items = order.Info.Items;
            // Every item line is invoiced; a non-null return means the invoice was made.
            Assert.NotNull(bll.Invoice(order.IncrementId, items.Select(i => new MgtOrderItemModify(i, MgtOrderItemModifyKind.Invoice)).ToArray(), "paid"));
            // The carrier is chosen from Carrier.Instances by its code value fedex.
            var track = new MgtOrderTrackInfo { CarrierCode = Carrier.Instances.First(c => c.Value == "fedex"), TrackingNumber = "1Z999AA10123456784" };
            Assert.True(bll.Ship(order.IncrementId, items.Select(i => new MgtOrderItemModify(i, MgtOrderItemModifyKind.Ship)).ToArray(), new[] { track }, "sent"));
            // GetSingle fetches the order again; after the invoice and the shipment it is
            // Complete.
            Assert.Equal(MgtOrderStatus.Complete, bll.GetSingle(order).Status);

            // refunded in full, shipping included: the order is closed
            var shipped = bll.GetSingle(order);
            bll.LoadInfo(shipped, true);
            // The 5 passed with the 0 adds to the goods' 2 × 9.5 = 19, giving the TotalRefunded of
            // 24 checked below.
            Assert.NotNull(bll.Refunded(shipped.IncrementId, shipped.Info.Items.Select(i => new MgtOrderItemModify(i, MgtOrderItemModifyKind.Creditmemo)).ToArray(), "returned", 5, 0));
            var closed = bll.GetSingle(shipped);
            Assert.Equal(MgtOrderStatus.Closed, closed.Status);
            Assert.Equal(24, closed.TotalRefunded);
        }
    }
}
