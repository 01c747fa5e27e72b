/*
 * Runs OrderBLL and ShopBLL against two local HTTP servers started for each test: a DHGateServer
 * seeded with one seller, its authorization code, an access token and orders 7001 and 7002, and a
 * GtaApiServer with one account. The constructor writes both servers' addresses into the program's
 * .config. Each test body runs as a static method through ProgramHost, so it reaches the servers
 * only through those settings. Afterwards the tests read the DHGate server's stored orders to see
 * what the program sent.
 */
using Data.Tests;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Linq;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.SqliteDAL;
using JSON.GTA.Entity;
using JSON.GTA.IUserInterface;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DHGate.Tests
{
    /// <summary>
    /// Orders downloaded from the DHGate stand-in (stubs/DHGateServer) into the shop's order
    /// database, and a delivery saved back, through OrderBLL as the orders page runs them.
    /// </summary>
    public class DownloadDeliveryTests : IDisposable
    {
        private readonly DHGateServer.DHGateServer _dhgate;
        private readonly GtaApiServer.ApiServer _api;
        private readonly int _apiPort = FreePort();

        public DownloadDeliveryTests()
        {
            // Each test instance gets its own servers on fresh ports, and Dispose stops them after
            // the test.
            _dhgate = new DHGateServer.DHGateServer(FreePort());
            _dhgate.AddSeller("dhseller", "code-1");
            _dhgate.AddAccessToken("dhseller", "token-1");
            _dhgate.AddOrder("dhseller", Order(7001, "103001", "Ann"));
            _dhgate.AddOrder("dhseller", Order(7002, "111111", "Bob"));
            _dhgate.Start();
            _api = new GtaApiServer.ApiServer(_apiPort);
            _api.RegisterAccount("seller01", "pass-01");
            _api.Start();
            SetAppSettings(_dhgate.RouterUri, _dhgate.AuthorizationUri, string.Format("http://127.0.0.1:{0}/", _apiPort));
        }

        public void Dispose()
        {
            _dhgate.Dispose();
            _api.Dispose();
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port; the listener is
            // stopped at once so the server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The program domain reads the test program's .config afresh: the router and the program's server go there.
        /// </summary>
        static void SetAppSettings(string routerUri, string authorizationUri, string apiUri)
        {
            // The .config sits next to the assembly holding ProgramHost; each key is removed and
            // then added again, so after any number of runs it appears once, with the latest
            // value.
            string file = typeof(ProgramHost).Assembly.Location + ".config";
            var config = XDocument.Load(file);
            var settings = config.Root.Element("appSettings");
            foreach (var pair in new[] { Tuple.Create("DHGateRouterUri", routerUri), Tuple.Create("DHGateAuthorizationUri", authorizationUri), Tuple.Create("ApiUri", apiUri) })
            {
                settings.Elements("add").Where(e => (string)e.Attribute("key") == pair.Item1).Remove();
                settings.Add(new XElement("add", new XAttribute("key", pair.Item1), new XAttribute("value", pair.Item2)));
            }
            config.Save(file);
        }

        /// <summary>
        /// Builds one order in the JSON shape the DHGate server hands out: a contact whose first
        /// name differs per order, and one product of two mugs whose item code is ten times the
        /// order number.
        /// </summary>
        static JObject Order(long orderNo, string status, string firstName)
        {
            return new JObject
            {
                ["orderNo"] = orderNo, ["orderId"] = "K" + orderNo, ["buyerId"] = "buyer" + orderNo, ["orderTotalPrice"] = 25.5,
                ["orderStatus"] = status, ["shippingCost"] = 3, ["shippingType"] = "EMS", ["orderRemark"] = "gift",
                ["startedDate"] = "2026-12-01 10:00:00", ["payDate"] = "2026-12-01 10:05:00", ["deliveryDeadline"] = "2026-12-08 10:05:00",
                ["orderContact"] = new JObject { ["firstName"] = firstName, ["lastName"] = "Lee", ["addressLine1"] = "1 Main St", ["city"] = "Austin", ["state"] = "TX", ["country"] = "United States", ["postalcode"] = "73301", ["telephone"] = "555-0100", ["email"] = "a@example.com" },
                ["products"] = new JArray(new JObject { ["rfxproductid"] = "P" + orderNo, ["itemcode"] = orderNo * 10, ["productname"] = "mug", ["quantity"] = 2, ["lots"] = 1, ["measureid"] = "3349", ["packingquantity"] = 1, ["supplierprice"] = 11, ["grossweight"] = 0.4, ["shippingtype"] = "EMS", ["skuCode"] = "MUG-1" }),
            };
        }

        /// <summary>
        /// Messages the BLL shows, kept instead of shown (WPF doesn't run here)
        /// </summary>
        class Messages : MarshalByRefObject, IMessage
        {
            /// <summary>
            /// Derives from MarshalByRefObject so the instance can be reached from the domain
            /// ProgramHost runs in; every confirmation answers true and the dialog window returns
            /// its default button, so BLL steps that ask the user go ahead.
            /// </summary>
            public void ShowMessage(string message) { }
            public void ShowMessage(Exception ex) { }
            public void ShowErrorMessage(string message) { }
            public void ShowMessage(string title, string message) { }
            public void ShowDialogMessage(string message) { }
            public void ShowDialogMessage(string title, string message) { }
            public bool Confirm(string title, string message) { return true; }
            public bool Confirm(string message) { return true; }
            public bool ConfirmYesNo(string title, string message) { return true; }
            public bool ConfirmYesNo(string message) { return true; }
            public bool? ConfirmYesNoCancel(string title, string message) { return true; }
            public bool? ConfirmYesNoCancel(string message) { return true; }
            public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton) { return defaultButton; }
        }

        /// <summary>
        /// Downloads with only TheSellerShippedReady in the status list, which brings in order 7001
        /// but not 7002.
        /// </summary>
        static OrderBLL DownloadOrders(out OnlineShop shop)
        {
            return DownloadOrders(out shop, new[] { DHOrderStatus.TheSellerShippedReady });
        }

        static OrderBLL DownloadOrders(out OnlineShop shop, DHOrderStatus[] statuses)
        {
            // Puts the silent Messages into UserInterfaceFactory's private static _message field
            // through reflection, so the BLL's messages and confirmations go there.
            typeof(UserInterfaceFactory).GetField("_message", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new Messages());
            shop = TestShop.Create();
            var bll = OrderBLL.CreateInstance(shop);
            bll.EndInitialize(bll.BeginInitialize());
            bll.RefreshCountrys();
            // The date window covers the seeded orders' start and pay times; a null status list,
            // as DeliverClosedOrder passes, is expected to bring in order 7002 as well.
            bll.Download(new DateTime(2026, 11, 25), new DateTime(2026, 12, 5), statuses);
            return bll;
        }

        [Fact]
        public void AShopIsBoundByItsAuthorizationCodeAndSignsInAgainByItsRefreshToken()
        {
            ProgramHost.Run(Bind);
        }

        static void Bind()
        {
            // Binds with the seller's authorization code, which the DHGate server maps to
            // dhseller; Login must then sign the shop in again and replace its access token.
            var shop = ShopBLL.Bind("code-1");
            Assert.Equal("dhseller", shop.ShopIdentity);
            string firstToken = shop.AccessToken;
            // the code is spent: binding again with it is refused
            Assert.ThrowsAny<Exception>(() => ShopBLL.Bind("code-1"));
            Assert.True(ShopBLL.Login(shop));
            Assert.NotEqual(firstToken, shop.AccessToken);
        }

        [Fact]
        public void OrdersAwaitingShipmentAreDownloadedIntoTheShopDatabase()
        {
            ProgramHost.Run(Download);
        }

        static void Download()
        {
            OnlineShop shop;
            DownloadOrders(out shop);
            // Only order 7001 matches the default status filter, so the shop database holds one
            // invoice with one order; the contact's country United States is expected as the code
            // US, from the country list RefreshCountrys loaded.
            var invoice = Assert.Single(new OrderDAL((ONLINE_SHOP)shop).GetInvoices());
            var order = Assert.Single(invoice.ContainOrders);
            Assert.Equal(7001, order.OrderId);
            Assert.Equal(DHOrderStatus.TheSellerShippedReady, order.Status);
            Assert.Equal("Ann", invoice.Receiver.FirstName);
            Assert.Equal("US", invoice.Receiver.Country);
            var product = Assert.Single(order.ContainProducts);
            Assert.Equal("mug", product.ProductName);
            Assert.Equal(2, product.Quantity);
        }

        /// <summary>
        /// The member's DHGate module licence, which only a test sets (the stand-in's Admin service)
        /// </summary>
        void License()
        {
            // Posts JSON to the GtaApiServer's Admin SetLicense endpoint for seller01, marking the
            // DHgate module as existing with a value of 30; the delivery tests call it before
            // their ProgramHost run.
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(string.Format("http://127.0.0.1:{0}/api/Admin/SetLicense", _apiPort),
                    Newtonsoft.Json.JsonConvert.SerializeObject(new { account = "seller01", module = (int)Modules.DHgate, licenseResult = (int)ModuleLicenseResult.Exist, licenseValue = 30 }));
            }
        }

        [Fact]
        public void ADeliveryThePlatformRefusesLeavesThePackageInError()
        {
            License();
            ProgramHost.Run(DeliverClosedOrder);
            // The refused delivery leaves order 7002's status on the server as it was seeded.
            Assert.Equal("111111", (string)_dhgate.GetOrder("dhseller", 7002)["orderStatus"]);
        }

        static void DeliverClosedOrder()
        {
            OnlineShop shop;
            var bll = DownloadOrders(out shop, null);
            // Signs seller01 in to the GtaApiServer with the MD5 hash of its password, the account
            // License set up.
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = "seller01", Password = StringUtility.StringToMD5Hash("pass-01"), Version = "1.0" });
            var invoice = bll.Datas.Single(i => i.ContainOrders.Any(o => o.OrderId == 7002));
            var package = invoice.ContainPackages.Single();
            bll.SetPackageTrackingNumber(invoice, package, "LX000000001CN");
            bll.SetPackageShippingType(invoice, package, "EMS");
            // The DHGate server refuses this delivery, so the package must end in Error carrying
            // the server's message, and the invoice must not become SendOff.
            bll.Delivery(new[] { package });
            Assert.Equal(DHShippingStatus.Error, package.ShippingStatus);
            Assert.Contains("不能发货", package.ErrorMessage);
            Assert.NotEqual(DHOrderLocalStatus.SendOff, invoice.LocalStatus);
        }

        [Fact]
        public void ADeliveryIsSavedOnTheServerWithItsTrackingNumber()
        {
            License();
            ProgramHost.Run(Deliver);
            // After delivery the server's order 7001 holds a new status and a delivery entry with
            // the tracking number and shipping type Deliver set.
            var order = _dhgate.GetOrder("dhseller", 7001);
            Assert.Equal("101009", (string)order["orderStatus"]);
            Assert.Equal("LX123456789CN", (string)order["orderDeliveryList"][0]["deliveryNo"]);
            Assert.Equal("EMS", (string)order["orderDeliveryList"][0]["shippingType"]);
        }

        [Fact]
        public void AnOnlineLogisticsOrderIsPlacedOnAChannelAndItsLabelFetched()
        {
            ProgramHost.Run(PlaceOnlineOrder);
        }

        static void PlaceOnlineOrder()
        {
            var bll = OrderBLL.CreateInstance(TestShop.Create());
            // The first channel the DHGate server lists must be DHLink-Standard, and its ChannelId
            // goes into the order.
            var channel = bll.GetDHChannel().First();
            Assert.Equal("DHLink-Standard", channel.Name);

            var data = new { order_no = "88001", channelId = channel.ChannelId, product = new[] { new { quantity = 2, en_name = "mug", cn_name = "杯子", product_price = 11.0 } } };
            // CreadOrdert sends the order as a JSON string; the response's data object echoes
            // order_no as refnumb and carries the trackno used for the label below.
            var placed = bll.CreadOrdert(Newtonsoft.Json.JsonConvert.SerializeObject(data)).Value<JObject>("data");
            Assert.Equal("88001", (string)placed["refnumb"]);
            // the same order number is refused a second time
            Assert.ThrowsAny<Exception>(() => bll.CreadOrdert(Newtonsoft.Json.JsonConvert.SerializeObject(data)));

            // Asks for labels of a package that carries only the tracking number; the single
            // returned URL must serve a file starting with %PDF.
            var urls = bll.GetOnlinePrintLabels(null, new System.Collections.Generic.List<DHPackage> { new DHPackage { TrackingNumber = (string)placed["trackno"] } });
            var url = Assert.Single(urls);
            using (var client = new WebClient())
                Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(client.DownloadData(url)));
        }

        static void Deliver()
        {
            OnlineShop shop;
            var bll = DownloadOrders(out shop);
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = "seller01", Password = StringUtility.StringToMD5Hash("pass-01"), Version = "1.0" });
            var invoice = bll.Datas.Single();
            var package = invoice.ContainPackages.Single();
            bll.SetPackageTrackingNumber(invoice, package, "LX123456789CN");
            bll.SetPackageShippingType(invoice, package, "EMS");
            bll.Delivery(new[] { package });
            // Reads the invoice back through a new OrderDAL, so the Shipped status must have been
            // saved to the shop database, not only set on the object.
            Assert.Equal(DHShippingStatus.Shipped, new OrderDAL((ONLINE_SHOP)shop).GetInvoices().Single().ShippingStatus);
        }
    }
}
