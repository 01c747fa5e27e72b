/*
 * Tests the new-generation LogisticsBLL and QuickOnlineSubmitBLL against logistics orders kept in
 * a StandIn order's "logisticsOrders" array. Refresh finds a package's logistics order by
 * LogisticsInnerNo and succeeds only once that order has a tracking number. SubmitPacket creates a
 * logistics order on the server and writes its id onto the package, so a later Refresh can use it.
 * Print fetches one label per tracking number and merges the labels into one PDF. The server works
 * on the same JObject the test holds, so editing that object after a submission changes what the
 * next call reads.
 */
using System;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json.Linq;
using Xunit;
using LogisticsBLL = JSON.GTA.LogisticsNew.BLL.LogisticsBLL;

namespace Ali.Tests
{
    /// <summary>
    /// The new logistics generation: a package submitted to the platform's online logistics is
    /// refreshed from its logistics order (what MSOrderBLL.RefreshLogistics saves back to the package).
    /// </summary>
    [Collection("stand-in")]
    public class LogisticsNewTests
    {
        [Fact]
        public void RefreshReadsTheTrackingNumberOfThePackagesOnlineLogisticsOrder()
        {
            using (var standIn = new StandIn())
            {
                // Order 8301 has two logistics orders. 7001 has a tracking number and a channel
                // code; 7002 has neither, and no status either.
                var order = SampleData.Order(8301, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1);
                order["logisticsOrders"] = new JArray
                {
                    new JObject { { "logistics_order_id", 7001 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "LP00123" }, { "channel_code", "CAINIAO_STANDARD" } },
                    new JObject { { "logistics_order_id", 7002 }, { "international_logistics_type", "Cainiao Standard" }, { "channel_code", "CAINIAO_STANDARD" } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                var bll = LogisticsBLL.CreateInstance();

                // The trade order id 8301 is that of the order owning 7001. LogisticsServiceId 5
                // is echoed from the query rather than read from the server.
                var done = bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "8301-1", LogisticsInnerNo = "7001", LogisticsServiceId = 5 });
                Assert.True(done.IsSuccess);
                Assert.Equal("LP00123", done.TrackingNo);
                Assert.Equal("CAINIAO_STANDARD", done.ChnanelCode);
                Assert.Equal(8301, done.TradeOrderId);
                Assert.Equal(5, done.LogisticsServiceId);

                // no tracking number yet: not done, the package keeps its own
                var waiting = bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "8301-2", LogisticsInnerNo = "7002" });
                // IsSuccess false, a null TrackingNo and a non-empty ErrorMessage are all the
                // caller has to tell this case apart.
                Assert.False(waiting.IsSuccess);
                Assert.Null(waiting.TrackingNo);
                Assert.NotEmpty(waiting.ErrorMessage);

                // unknown logistics order, and a package never submitted
                Assert.False(bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "x", LogisticsInnerNo = "9999" }).IsSuccess);
                // With no LogisticsInnerNo, Refresh fails without contacting the server, which the
                // unchanged call count proves.
                int calls = standIn.Server.Calls.Count;
                Assert.False(bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "y" }).IsSuccess);
                Assert.Equal(calls, standIn.Server.Calls.Count);
            }
        }

        [Fact]
        public void PackageSubmittedToOnlineLogisticsGetsItsLogisticsOrderAndLaterItsTrackingNumber()
        {
            using (var standIn = new StandIn())
            {
                // Order 8311 starts with no logistics orders, so the one SubmitPacket creates is
                // the only one.
                var order = SampleData.Order(8311, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1);
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                // These are the seller's allowed services. The NOPE service below is not among
                // them and is refused.
                standIn.Server.GetShop(StandIn.ShopIdentity).LogisticsServices.Add(new JObject { { "logistics_service_id", "CAINIAO_STANDARD" }, { "logistics_service_name", "Cainiao Standard" } });
                // This package fills in the service code, the receiver, a sender address and one
                // declared product. The refused cases below remove the service or the goods, one
                // at a time.
                var package = new WarehouseOrder(8311, 1, standIn.Shop, "Cainiao Standard", "8311-1", 12.5, null, "USD", null)
                {
                    WarehouseCarrierService = "CAINIAO_STANDARD",
                    Receiver = new Address { Name = "John", Country = "US", StreetAddress = "1 Main St" },
                    WarehouseAddress = new WarehouseAddressInfo { SenderAddreaa = new[] { new Address { AddressId = 11, Name = "Seller" } } },
                };
                package.DeclareProducts.Add(new DeclareProduct(501, true) { CategoryCnDesc = "玩具", CategoryEnDesc = "toy", ProductNum = 1, ProductDeclareAmount = 5, ProductWeight = 0.2 });

                // On success the new logistics order id is written onto package.WarehouseOrderId
                // and also returned in the result. The two must be equal.
                var submitted = QuickOnlineSubmitBLL.Current.SubmitPacket(package);
                Assert.True(submitted.Success, submitted.ErrorMessage);
                Assert.True(package.WarehouseOrderId > 0);
                Assert.Equal(package.WarehouseOrderId, submitted.WarehouseOrderId);

                // the warehouse has not given a tracking number yet; then it has
                var query = new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "8311-1", LogisticsInnerNo = package.WarehouseOrderId.ToString() };
                Assert.False(LogisticsBLL.CreateInstance().Refresh(query).IsSuccess);
                // Setting the number on the shared order JSON is what lets the next Refresh find
                // it.
                order["logisticsOrders"][0]["international_logistics_num"] = "LP99";
                Assert.Equal("LP99", LogisticsBLL.CreateInstance().Refresh(query).TrackingNo);

                // a service the seller can't ship with, or no declared goods: refused, nothing created
                var refused = new WarehouseOrder(8311, 2, standIn.Shop, "x", "8311-2", 1, null, "USD", null) { WarehouseCarrierService = "NOPE", Receiver = package.Receiver, WarehouseAddress = package.WarehouseAddress };
                refused.DeclareProducts.Add(package.DeclareProducts[0]);
                var result = QuickOnlineSubmitBLL.Current.SubmitPacket(refused);
                Assert.False(result.Success);
                Assert.NotEmpty(result.ErrorMessage);
                refused.WarehouseCarrierService = "CAINIAO_STANDARD";
                refused.DeclareProducts.Clear();
                Assert.False(QuickOnlineSubmitBLL.Current.SubmitPacket(refused).Success);
                // Only the first submission's logistics order exists, so neither refused packet
                // created one on the server.
                Assert.Single((JArray)order["logisticsOrders"]);
            }
        }

        [Fact]
        public void LabelsOfThePackagesAreMergedIntoOnePdfAndAnUnknownNumberIsReportedByPackage()
        {
            using (var standIn = new StandIn())
            {
                // Two labels can be printed, LP1 and LP2. The NOPE number in the request matches
                // no logistics order.
                var order = SampleData.Order(8321, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1);
                order["logisticsOrders"] = new JArray
                {
                    new JObject { { "logistics_order_id", 7101 }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "LP1" } },
                    new JObject { { "logistics_order_id", 7102 }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "LP2" } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                var bll = LogisticsBLL.CreateInstance();
                // The merged file is written into PrintFolder. PrintWaitMessage is a callback that
                // collects the progress messages here.
                bll.PrintFolder = standIn.Folder;
                var messages = new System.Collections.Generic.List<string>();
                bll.PrintWaitMessage = messages.Add;
                try
                {
                    System.Collections.Generic.Dictionary<string, string> failures;
                    // The first and third requests are found and give the two pages. The second
                    // fails, and failures holds one entry keyed by its package id, "8321-9".
                    string file = bll.Print(new[]
                    {
                        new PrintManagerModel { Shop = standIn.Shop, PackageId = "8321-1", PrintNo = "LP1" },
                        new PrintManagerModel { Shop = standIn.Shop, PackageId = "8321-9", PrintNo = "NOPE" },
                        new PrintManagerModel { Shop = standIn.Shop, PackageId = "8321-2", PrintNo = "LP2" },
                    }, out failures);

                    Assert.True(System.IO.File.Exists(file));
                    using (var reader = new iTextSharp.text.pdf.PdfReader(file))
                        Assert.Equal(2, reader.NumberOfPages);
                    Assert.Equal("8321-9", Assert.Single(failures).Key);
                    Assert.NotEmpty(messages);

                    // nothing to print: no file
                    Assert.Null(bll.Print(new[] { new PrintManagerModel { Shop = standIn.Shop, PackageId = "x", PrintNo = "NOPE" } }, out failures));
                }
                finally
                {
                    // The callback holds this test's list, so it is cleared even when an assertion
                    // fails.
                    bll.PrintWaitMessage = null;
                }
            }
        }
    }
}
