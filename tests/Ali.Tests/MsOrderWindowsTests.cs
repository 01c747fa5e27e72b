/*
 * Tests the handover, forecast and insurance logic that the AliExpress order page's windows call,
 * each test with its own fixtures. The handover tests write a shop's parcels into shops.json and
 * load them into the StandIn server. They then drive ReceiptRecordBLL through commit, save,
 * search, re-query, sub-bag and cancel, so each step depends on the server state the step before
 * it left. The forecast test works on the DAL's store directly and deletes what it saved. The
 * insurance test starts an in-process ApiServer on a free port, seeds rules through its Admin
 * service, loads them into AliInsureConfiguration's static state and resets that state in a
 * finally block.
 */
using System;
using System.IO;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.SubmitRecord;
using JSON.GTA.Exceptions;
using JSON.GTA.Entity.Warehouse;
using OnlineLogisticsService = JSON.GTA.Entity.Warehouse.OnlineLogisticsService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The windows the AliExpress order page (MSOrderManage) opens, through the logic beneath them:
    /// CaiNiao handovers (ReceiptCreate / ReceiptRecordManage over 021 ReceiptRecordBLL), the
    /// forecast records (OrderForecasManager over OrderForecasBLL's store).
    /// </summary>
    [Collection("stand-in")]
    public class MsOrderWindowsTests
    {
        /// <summary>
        /// Builds a fresh parcel number from "LP" and the first 12 of the 32 hex digits of a new
        /// Guid in upper case, 14 characters in all, so runs against the same stores don't share
        /// numbers.
        /// </summary>
        private static string NewLp()
        {
            return "LP" + Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();
        }

        private static void LoadParcels(StandIn standIn, params string[] lps)
        {
            // Every parcel is reported as belonging to the same transfer warehouse, free to bag
            // (can_bag true) and of SELF_SEND handover type; CaiNiaoParcelQuery returns these four
            // fields in this order.
            var parcels = new JArray(lps.Select(lp => new JObject { { "tracking_number", lp }, { "warehouse_code", "TRAN_STORE_30867" }, { "warehouse_name", "义乌中转仓" }, { "can_bag", true }, { "handover_type", "SELF_SEND" } }));
            string file = Path.Combine(standIn.Folder, "shops.json");
            // The file is rewritten on each call and holds only this shop's handoverParcels from
            // that call, before the server's Load reads it.
            File.WriteAllText(file, new JObject { { StandIn.ShopIdentity, new JObject { { "handoverParcels", parcels } } } }.ToString());
            standIn.Server.Load(file);
        }

        [Fact]
        public void HandoverIsCommittedSavedFoundAgainAndItsCancelFreesTheParcels()
        {
            using (var standIn = new StandIn())
            {
                // Both parcels go into one receipt; the second one is later used to find the
                // receipt and to check that it is free to bag again after the cancel.
                string first = NewLp(), second = NewLp();
                LoadParcels(standIn, first, second);
                var bll = ReceiptRecordBLL.CreateInstance();

                // ReceiptCreate reads the transfer warehouse and handover type of each parcel first.
                Assert.Equal(new[] { "TRAN_STORE_30867", "义乌中转仓", "True", "SELF_SEND" }, bll.CaiNiaoParcelQuery(first, standIn.Shop));

                var receipt = new AliReceiptRecord
                {
                    PackageRecords = new[] { first, second }.Select(lp => new PackageRecord { LPLNumber = lp, CurrentShop = standIn.Shop, LanShouWarehouse = CaiNiaoHandoverType.self_send, Weight = 0.25 }).ToArray(),
                    EstimateWeight = 0.5,
                    State = CaiNiaoHandoverBigPackState.committed,
                };
                // The commit result is stored on the receipt before it is saved, so the saved
                // record carries the content code and order id that the later query, sub-bag and
                // cancel calls use.
                receipt.HandoverData = bll.CaiNiaoHandoverCommit(receipt);
                Assert.True(bll.SaveReceiptRecord(receipt));
                Assert.False(string.IsNullOrEmpty(receipt.HandoverData.HandoverContentCode));

                // ReceiptRecordManage lists the member's receipts; its search finds one by a parcel's number.
                var found = bll.GetAliReceiptRecords(1, 20, new ReceiptFilter { SearchValue = second }).Items.Single();
                Assert.Equal(receipt.HandoverData.HandoverContentCode, found.HandoverData.HandoverContentCode);
                Assert.Equal(new[] { first, second }, found.PackageRecords.Select(p => p.LPLNumber));
                // CurrentShopId comes back from the store even though only CurrentShop was set on
                // the saved records; GetPackageRecord then finds the saved parcel while
                // CheckIsSubmitted reports it as not submitted.
                Assert.Equal(standIn.Shop.ShopId, found.PackageRecords[0].CurrentShopId);
                Assert.True(bll.GetPackageRecord(first));
                Assert.False(bll.CheckIsSubmitted(first));
                Assert.Empty(bll.GetAliReceiptRecords(1, 20, new ReceiptFilter { SearchValue = NewLp() }).Items);

                // A bagged parcel can't be bagged again; the refresh reads the big bag's small packs.
                Assert.Equal("False", bll.CaiNiaoParcelQuery(first, standIn.Shop)[2]);
                Assert.Throws<ApiException>(() => bll.CaiNiaoHandoverCommit(receipt));
                // The content query reads the state back from the server by content code, and its
                // small packs come back in the order the parcels were committed.
                var content = bll.CaiNiaoHandoverContentQuery(found.HandoverData.HandoverContentCode, standIn.Shop);
                Assert.Equal(CaiNiaoHandoverBigPackState.committed, content.Status);
                Assert.Equal(new[] { first, second }, content.SamllPacks.Select(p => p.OrderCode));

                // Batch appointments add big bags; the cancel frees the parcels for another handover.
                Assert.True(bll.CainiaoHandoverContentSubbagAdd(found.HandoverData.HandoverContentCode, 2, standIn.Shop, null));
                Assert.Equal(2, bll.CaiNiaoHandoverContentQuery(found.HandoverData.HandoverContentCode, standIn.Shop).SlaveBigbags.Count);
                // The cancel goes by HandoverOrderId, not by content code; after it the content
                // reports canceled and the second parcel's can_bag flag is "True" again.
                Assert.True(bll.CaiNiaoHandoverCancel(found.HandoverData.HandoverOrderId, standIn.Shop));
                Assert.Equal(CaiNiaoHandoverBigPackState.canceled, bll.CaiNiaoHandoverContentQuery(found.HandoverData.HandoverContentCode, standIn.Shop).Status);
                Assert.Equal("True", bll.CaiNiaoParcelQuery(second, standIn.Shop)[2]);

                // The saved record's State is set and written here, separately from the
                // server-side cancel; a search by the first parcel then reads canceled back from
                // the store.
                found.State = CaiNiaoHandoverBigPackState.canceled;
                Assert.True(bll.UpdateReceiptRecord(found));
                Assert.Equal(CaiNiaoHandoverBigPackState.canceled, bll.GetAliReceiptRecords(1, 20, new ReceiptFilter { SearchValue = first }).Items.Single().State);
            }
        }

        [Fact]
        public void ParcelTheWarehouseDoesNotKnowIsRefused()
        {
            using (var standIn = new StandIn())
            {
                // No parcels are loaded for the shop here, so the server doesn't know the parcel
                // number and the commit fails with an ApiException whose message contains "not
                // found".
                var receipt = new AliReceiptRecord { PackageRecords = new[] { new PackageRecord { LPLNumber = NewLp(), CurrentShop = standIn.Shop } } };
                var error = Assert.Throws<ApiException>(() => ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverCommit(receipt));
                Assert.Contains("not found", error.Message);
            }
        }

        [Fact]
        public void ForecastRecordIsKeptPerPackageAndShopAndOldOnesAreCleanedUp()
        {
            // OrderForecasBLL saves a successful forecast (update when the package's record exists)
            // and deletes records older than 30 days when it starts.
            var dal = DALFactory.EnsureInstance.CreateForecasRecordDAL();
            // This test uses the forecast DAL directly, without StandIn; the fresh LP numbers keep
            // its records apart from anything else in the store.
            string packet = NewLp(), old = NewLp();
            var record = new AliForecasRecord { OrderId = "8001,8002", PacketId = packet, ShopId = 7, ForecasStatus = ForecasStatusEnum.NotForecas, ForecasTime = DateTime.Now };
            // Save returns a positive value on success; Exist matches on both the package id and
            // the shop, so the same package is not found under shop 8.
            Assert.True(dal.Save(record) > 0);
            Assert.True(dal.Exist(packet, 7));
            Assert.False(dal.Exist(packet, 8));

            record.ForecasStatus = ForecasStatusEnum.Success;
            record.TargeLogisticsComplanyCode = "YunExpress";
            // Update rewrites the existing record: reading it back by package and shop gives the
            // new status, while OrderId keeps the comma-joined ids saved first.
            Assert.True(dal.Update(record));
            var read = dal.GetByPackCode(packet, 7);
            Assert.Equal(ForecasStatusEnum.Success, read.ForecasStatus);
            Assert.Equal("8001,8002", read.OrderId);

            // This record is dated 40 days back; TimerDelete(-30) removes records older than 30
            // days before now, so this one goes and the record saved just now stays.
            dal.Save(new AliForecasRecord { PacketId = old, ShopId = 7, ForecasTime = DateTime.Now.AddDays(-40) });
            dal.TimerDelete(-30);
            Assert.Null(dal.GetByPackCode(old, 7));
            Assert.NotNull(dal.GetByPackCode(packet, 7));
            // Deleting the remaining record leaves none of this test's rows in the store, as Exist
            // confirms.
            Assert.True(dal.Delete(read));
            Assert.False(dal.Exist(packet, 7));
        }

        /// <summary>
        /// A call of the program server stand-in's Admin service (tests only).
        /// </summary>
        private static void Admin(int port, string method, object args)
        {
            // Posts args as UTF-8 JSON to the Admin method's URL on the local port and requires
            // the reply's Code to be 0, so a refused admin call fails the test at once.
            using (var client = new System.Net.WebClient { Encoding = System.Text.Encoding.UTF8 })
            {
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                var reply = JObject.Parse(client.UploadString(string.Format("http://127.0.0.1:{0}/api/Admin/{1}", port, method), Newtonsoft.Json.JsonConvert.SerializeObject(args)));
                Assert.Equal(0, (int)reply["Code"]);
            }
        }

        /// <summary>
        /// The warehouse submit chain (Warehouse.LogisticsSubmit's check before it submits, the insurance box of
        /// its lists): the insurance rules the program server serves, and a package's own rules (VerifyObject).
        /// </summary>
        [Fact]
        public void InsuranceIsRefusedOutsideTheServedRulesAndAPackageIsCheckedBeforeItIsSubmitted()
        {
            // A free port comes from the API tests' fixture so that the server can listen without
            // a clash; the using disposes the server at the end.
            int port = Api.Tests.ApiServerFixture.FreePort();
            using (var server = new GtaApiServer.ApiServer(port))
            {
                server.Start();
                try
                {
                    // Seeds a single rule: amounts from 0 to 2000, country US, and only the
                    // "Cainiao Standard" line listed under ValueGuarantee.
                    Admin(port, "AddInsureConfigurations", new
                    {
                        configurations = new[]
                        {
                            new { InsureName = "货值保障", NoteText = "丢件赔付", MinAmount = 0, MaxAmount = 2000, Country = new[] { new { CountryCode = "US", ValueGuarantee = new[] { "Cainiao Standard" }, IsTheReverse = new string[0] } } },
                        },
                    });
                    // AliInsureConfiguration loads the rules from this server through a
                    // LogisticsClient; the static checks below read those loaded rules.
                    AliInsureConfiguration.Load(new JSON.GTA.API.Contract.Client.LogisticsClient(string.Format("http://127.0.0.1:{0}/", port), null));
                    var service = new OnlineLogisticsService("CAINIAO_STANDARD", "Cainiao Standard", "", "", "Yiwu", "", false);

                    // logisticssubmit passes the channel's display name, the submit lists the service name
                    Assert.Equal(string.Empty, AliInsureConfiguration.IsInsureError(service.ChannelName, 100, "US", "USD"));
                    Assert.Equal(string.Empty, AliInsureConfiguration.IsInsureError(service.LogisticsServiceName, 2000, "US", "USD"));
                    // 100 and 2000 both pass, so the 2000 maximum is inclusive; 30 is refused with
                    // a message mentioning 45 even though the rule's MinAmount is 0, and 2500 is
                    // refused with a message naming the 2000 limit.
                    Assert.Contains("45", AliInsureConfiguration.IsInsureError(service.ChannelName, 30, "US", "USD"));
                    Assert.Contains("2000", AliInsureConfiguration.IsInsureError(service.ChannelName, 2500, "US", "USD"));
                    // A country the rule doesn't list (BR), a line it doesn't list and a null line
                    // name are all refused as non-empty messages rather than exceptions.
                    Assert.NotEmpty(AliInsureConfiguration.IsInsureError(service.ChannelName, 100, "BR", "USD"));
                    Assert.NotEmpty(AliInsureConfiguration.IsInsureError("Other Line", 100, "US", "USD"));
                    Assert.NotEmpty(AliInsureConfiguration.IsInsureError(null, 100, "US", "USD"));

                    // the package's insurance follows the rules: insurable to the US, insured once the amount reaches the floor
                    var package = new WarehouseOrder(8401, 1, null, "Cainiao Standard", "8401-1", 30, null, "USD", null)
                    {
                        SelectWarehouseService = service,
                        Receiver = new Address { Name = "John", Country = "US" },
                    };
                    // IsCanInsure follows the receiver's country against the loaded rule: true for
                    // US, and false once the receiver is changed to BR.
                    Assert.True(package.IsCanInsure);
                    package.IsInsureConvert();
                    // Before Insurance is set, IsInsureConvert leaves IsInsure false; after 100 is
                    // set, an amount the check above accepts, it turns IsInsure true.
                    Assert.False(package.IsInsure);
                    package.Insurance = 100;
                    package.IsInsureConvert();
                    Assert.True(package.IsInsure);
                    package.Receiver = new Address { Name = "Joao", Country = "BR" };
                    Assert.False(package.IsCanInsure);

                    // VerifyObject: a carrier, declared goods and the shop's addresses are needed; a drop-off needs its domestic
                    // tracking number, a pickup not, but then its pickup address (VerifyAddress fills the configured ones on these errors)
                    Assert.NotEmpty(package.Error);
                    package.WarehouseCarrierService = "CAINIAO_STANDARD";
                    package.DeclareProducts.Add(new DeclareProduct(501, true) { CategoryCnDesc = "玩具", CategoryEnDesc = "toy", ProductNum = 1, ProductDeclareAmount = 5, ProductWeight = 0.2 });
                    // Error is worked out again on each read, so each assert sees the state after
                    // the assignment before it; with a carrier and one declared product set, it
                    // now names the domestic tracking number (国内运单号).
                    Assert.Contains("国内运单号", package.Error);
                    package.PickupType = PickupType.PickUp;
                    Assert.DoesNotContain("国内运单号", package.Error);
                    // Switching to PickUp drops the tracking-number demand but asks for a pickup
                    // address (揽件地址) and a sender address (寄件地址).
                    Assert.Contains("揽件地址", package.Error);
                    Assert.Contains("寄件地址", package.Error);
                    package.WarehouseAddress = new WarehouseAddressInfo
                    {
                        SenderAddreaa = new[] { new Address { AddressId = 11, Name = "Seller" } },
                        PickUpAddress = new[] { new Address { AddressId = 12, Name = "Pickup" } },
                        RefundAddress = new[] { new Address { AddressId = 13, Name = "Refund" } },
                    };
                    // Setting WarehouseAddress with one sender, one pickup and one refund address
                    // clears Error completely.
                    Assert.Equal(string.Empty, package.Error);
                    package.RefundAddress = null;
                    // Clearing only the refund address brings back a refund-address (退件地址) error;
                    // choosing UndeliverableDecision.Abandon removes the need for it.
                    Assert.Contains("退件地址", package.Error);
                    package.IsRefund = UndeliverableDecision.Abandon;
                    Assert.Equal(string.Empty, package.Error);
                }
                finally
                {
                    // Refresh runs even when an assert fails, so rules loaded from this server,
                    // which is disposed next, don't stay in AliInsureConfiguration for later
                    // tests.
                    AliInsureConfiguration.Refresh();
                }
            }
        }
    }
}
