/*
 * Exercises MSOrderBLL, DeliveryManager, OnlineDeliveryBLL and ReceiptRecordBLL as the order,
 * delivery and handover pages use them. Most tests call SetAccount to create the common tables and
 * sign in a member owning the shop, then call UseMessages to swap the program's message box for
 * Messages. Both are static state, so each finally block clears them again. Orders are fetched
 * from the StandIn server with OrderQmApi and added to the local order store wherever a test reads
 * through that store. The stock delivery test runs without either setup, because DeliveryManager
 * refuses its models during the checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The AliExpress order page (MSOrderManage over MSOrderBLL): its orders loaded from the
    /// order store, the search and the tab counts, and the stock delivery's checks.
    /// </summary>
    [Collection("stand-in")]
    public class MsOrderPageTests
    {
        /// <summary>
        /// The program's message box (the user interface assembly is not loaded in tests): keeps the
        /// messages the BLL shows.
        /// </summary>
        private class Messages : MarshalByRefObject, JSON.GTA.IUserInterface.IMessage
        {
            /// <summary>
            /// Every show variant appends to Shown under a lock on the list, so adds from more than
            /// one thread do not collide. Titles are dropped and only the message text is kept.
            /// </summary>
            public readonly List<string> Shown = new List<string>();
            public void ShowMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowMessage(Exception ex) { lock (Shown) Shown.Add(ex.Message); }
            public void ShowErrorMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowMessage(string title, string message) { lock (Shown) Shown.Add(message); }
            public void ShowDialogMessage(string message) { lock (Shown) Shown.Add(message); }
            public void ShowDialogMessage(string title, string message) { lock (Shown) Shown.Add(message); }
            /// <summary>
            /// Every confirmation answers yes, so a BLL path that asks the user carries on instead
            /// of stopping.
            /// </summary>
            public bool Confirm(string title, string message) { return true; }
            public bool Confirm(string message) { return true; }
            public bool ConfirmYesNo(string title, string message) { return true; }
            public bool ConfirmYesNo(string message) { return true; }
            /// <summary>
            /// The three-way confirmation also answers true, never null (cancel).
            /// </summary>
            public bool? ConfirmYesNoCancel(string title, string message) { return true; }
            public bool? ConfirmYesNoCancel(string message) { return true; }
            /// <summary>
            /// The dialog window always reports defaultButton as the pressed button.
            /// </summary>
            public string ShowDialogWindow(string title, string message, string[] buttons, string defaultButton, string cancelButton) { return defaultButton; }
        }

        /// <summary>
        /// Sets the private static _message field of UserInterfaceFactory by reflection to a new
        /// Messages, so the BLL's messages land in its list. The finally blocks set the field back
        /// to null.
        /// </summary>
        private static void UseMessages()
        {
            typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new Messages());
        }

        /// <summary>
        /// Creates or upgrades the common tables first, then signs in member 1 with no ShopInfo
        /// entries, empty marks and empty logistics ways. The given shop is the only online shop.
        /// </summary>
        private static void SetAccount(JSON.GTA.Entity.OnlineShop shop)
        {
            new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<MemberAliLogisticsWay>(new MemberAliLogisticsWay[0]) }, null, new[] { shop });
        }

        [Fact]
        public void PageLoadsTheShopsOrdersAndCountsItsTabsThroughTheSearch()
        {
            using (var standIn = new StandIn())
            {
                // The ids come from the clock because the order store may hold rows from earlier
                // runs. For example, ticks ending in 12345 give 8400012345 and 8400012346. For the
                // same reason the WaitSend count is only checked as at least 2.
                long first = 8400000000L + DateTime.Now.Ticks % 100000, second = first + 1;
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(first, DateTime.Now.AddDays(-1), "page buyer", "US", 601, 10.0, 1));
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(second, DateTime.Now.AddDays(-1), "page buyer2", "FR", 602, 5.0, 2));
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                foreach (var id in new[] { first, second })
                {
                    // Each order is read back through the gateway client, marked WaitSend locally
                    // and added to the order store, which is what the page loads from.
                    var online = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, id);
                    online.LocalState = AliOrderLocalState.WaitSend;
                    Assert.True(dal.AddOrder(standIn.Shop, online));
                }
                SetAccount(standIn.Shop);
                // the order rules load from the program server, which this test does not start: its message is kept here
                UseMessages();
                try
                {
                    // EndInitialize completes the load that BeginInitialize starts. After it,
                    // IsWaiting is false and Datas holds both orders.
                    var bll = MSOrderBLL.CreateInstance(standIn.Shop);
                    bll.BeginInitialize();
                    bll.EndInitialize();
                    Assert.False(bll.IsWaiting);
                    Assert.Contains(bll.Datas, o => o.OrderID == first);
                    Assert.Contains(bll.Datas, o => o.OrderID == second);
                    // count reads one tab's Count from Categories. It is re-read after each search
                    // or ReCount.
                    Func<CategoryName, int> count = name => bll.Categories.Single(c => c.CategoryName == name).Count;
                    int waiting = count(CategoryName.WaitSend);
                    Assert.True(waiting >= 2);

                    // the order-id search: only the found order passes the list's filter and the counts
                    bll.SearchValue.SelectedOption = bll.SearchValue.SearchOptionList.OfType<MSOrderBLL.SearchInfo.OrderIdSearchOption>().Single();
                    bll.SearchValue.Keyword = first.ToString();
                    Assert.True(bll.SearchValue.Search());
                    Assert.Equal(new[] { first }, bll.ReCount().ToArray());
                    Assert.Equal(1, count(CategoryName.WaitSend));
                    // Filter is the per-order test the list applies. It agrees with ReCount,
                    // passing first and rejecting second.
                    Assert.True(bll.Filter(bll.Datas.Single(o => o.OrderID == first)));
                    Assert.False(bll.Filter(bll.Datas.Single(o => o.OrderID == second)));

                    // the scanner's look-up finds the order by its code whatever the page shows
                    var found = bll.searchOrder.SearchOrderBy(new SearchCondition { OrderFilter = OrderFilter.All, OrderSearch = new SearchContent { Rule = OrderSearchRules.AccuratelySearch, Keyword = second.ToString(), Scope = OrderSearchRules.OrderCode } });
                    Assert.Equal(new[] { second }, found.Select(o => o.OrderID).ToArray());
                    Assert.Empty(bll.searchOrder.SearchOrderBy(new SearchCondition { OrderFilter = OrderFilter.All, OrderSearch = new SearchContent { Rule = OrderSearchRules.AccuratelySearch, Keyword = second.ToString().Substring(1), Scope = OrderSearchRules.OrderCode } }));

                    // another tab hides the order; no search shows both again
                    bll.SelectedCategory = bll.Categories.Single(c => c.CategoryName == CategoryName.SendOff);
                    Assert.False(bll.Filter(bll.Datas.Single(o => o.OrderID == first)));
                    bll.SearchValue.Reset();
                    bll.ReCount();
                    Assert.Equal(waiting, count(CategoryName.WaitSend));
                }
                finally
                {
                    // Clears the message box and the account so static state does not leak into
                    // other tests in the collection.
                    typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void StockDeliveryRefusesUnpaidOrdersAndPackagesWithoutLogistics()
        {
            using (var standIn = new StandIn())
            {
                // DeliveryManager's checks run before anything is submitted: payment first, then
                // the package's logistics (a refused package keeps the first reason).
                Func<bool, bool, SellerDeliveryModel> model = (paid, tracked) =>
                {
                    // A paid order gets id 1001 and a pay time; an unpaid one gets 1002 and none.
                    // A tracked package gets a logistics way and a tracking number; an untracked
                    // one gets neither.
                    var order = new AliOrder(standIn.Shop) { OrderID = paid ? 1001 : 1002, OrderPayTime = paid ? DateTime.Now : (DateTime?)null };
                    var package = new OrderPacketInfo(order) { SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS, PackageCode = "P" + order.OrderID };
                    if (tracked)
                    {
                        package.Logistics = new MemberAliLogisticsWay { ServiceName = "CAINIAO_STANDARD", DisplayName = "Cainiao" };
                        package.TrackingNumber = "LP00098765";
                    }
                    order.OrderPacketInfoList = new[] { package };
                    return new SellerDeliveryModel(order, package);
                };
                // The unpaid model is tracked, so its only failing check is payment. The untracked
                // model is paid, so its only failing check is logistics.
                var unpaid = model(false, true);
                var untracked = model(true, false);
                var ready = model(true, true);
                // With inventory and auto-submit both off, the run consists of the checks. Each
                // model's outcome is left in its Message.
                var manager = DeliveryManager.CreateInstance(MSOrderBLL.CreateInstance(standIn.Shop));
                manager.Delivery(new List<SellerDeliveryModel> { unpaid, untracked, ready }, new DeliveryConfig { Inventory = false, IsAutoSubmit = false }, false);

                Assert.False(string.IsNullOrWhiteSpace(unpaid.Message));
                // The untracked message is exactly what the package's own VeryfyLogistics returns.
                // It differs from the unpaid one, so the two refusals come from different checks.
                Assert.Equal(((OrderPacketInfo)untracked.OrderPacket).VeryfyLogistics(), untracked.Message);
                Assert.NotEqual(unpaid.Message, untracked.Message);
                // The paid, tracked model passes every check and is given no message.
                Assert.True(string.IsNullOrEmpty(ready.Message));
            }
        }

        [Fact]
        public void ArrivalWarningsReadEveryPageOfTheShopsLogisticsOrdersInAWarnedState()
        {
            // MSOrderManage's arrival warning (GetOrderListInfos) reads each shop's online logistics
            // orders through MSOrderBLL.GetLogisticsInfo(shop): only the warned states, all pages.
            using (var standIn = new StandIn())
            {
                // Order 8361 has logistics order 7301 in a state not warned, plus 51 in warned
                // states.
                var order = SampleData.Order(8361, DateTime.Now.AddDays(-1), "warned buyer", "US", 501, 12.5, 1);
                var logistics = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7301 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "lp_number", "LP7301" } },
                };
                // Entry 7400 is freight-intercepted and 7401 to 7450 are waiting for pickup. Each
                // gets an LP number of "LP" plus its id.
                for (int i = 0; i < 51; i++)
                    logistics.Add(new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7400 + i }, { "logistics_status", i == 0 ? "Logistics_FreightIntercept" : "Logistics_WaitingPickup" }, { "lp_number", "LP" + (7400 + i) }, { "channel_code", "CAINIAO_STANDARD" } });
                order["logisticsOrders"] = logistics;
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                SetAccount(standIn.Shop);
                UseMessages();
                try
                {
                    // All 51 warned entries come back and 7301 is left out. The intercepted entry
                    // carries its order id, its LP number and the very shop object passed in.
                    var infos = MSOrderBLL.CreateInstance(standIn.Shop).GetLogisticsInfo(standIn.Shop);
                    Assert.Equal(51, infos.Count);
                    Assert.DoesNotContain(infos, i => i.LpNumber == "LP7301");
                    var intercepted = Assert.Single(infos, i => i.LogisticsStatus == OnlineLogisticsInfoStatus.Logistics_FreightIntercept);
                    Assert.Equal(8361, intercepted.OrderId);
                    Assert.Equal("LP7400", intercepted.LpNumber);
                    Assert.Same(standIn.Shop, intercepted.Shop);
                }
                finally
                {
                    typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void TransferBookingGeneratesTheOnlineDeliveryOfPackagesWithOneLogisticsOrder()
        {
            // MSOrderManage's 调仓预约单: orders without an LP number first get their packages'
            // online-delivery records (MSOrderBLL.GenerateOnlineDelivery) from their logistics
            // orders; a package whose order has several, none of them its own, is left for the
            // user to choose.
            using (var standIn = new StandIn())
            {
                // Order 8371 has one logistics order, 7501. Order 8372 has two, 7502 and 7503, and
                // neither is tied to its package.
                long single = 8371, several = 8372;
                var first = SampleData.Order(single, DateTime.Now.AddDays(-1), "booking buyer", "US", 501, 12.5, 1);
                first["logisticsOrders"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7501 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "international_logistics_num", "TN7501" }, { "lp_number", "LP7501" }, { "channel_code", "CAINIAO_STANDARD" } },
                };
                var second = SampleData.Order(several, DateTime.Now.AddDays(-1), "booking buyer2", "US", 502, 8.0, 1);
                second["logisticsOrders"] = new Newtonsoft.Json.Linq.JArray
                {
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7502 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "international_logistics_num", "TN7502" }, { "lp_number", "LP7502" } },
                    new Newtonsoft.Json.Linq.JObject { { "logistics_order_id", 7503 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "international_logistics_num", "TN7503" }, { "lp_number", "LP7503" } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, first);
                standIn.Server.AddOrder(StandIn.ShopIdentity, second);
                SetAccount(standIn.Shop);
                UseMessages();
                try
                {
                    var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                    // Both orders are fetched online, marked WaitSend and stored. ToArray makes
                    // these adds happen here rather than later.
                    var orders = new[] { single, several }.Select(id =>
                    {
                        var online = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, id);
                        online.LocalState = AliOrderLocalState.WaitSend;
                        Assert.True(dal.AddOrder(standIn.Shop, online));
                        return online;
                    }).ToArray();
                    var bll = MSOrderBLL.CreateInstance(standIn.Shop);
                    // The stored copy is used when GetOrderForLocal finds one; otherwise the
                    // online order stands in.
                    var local = orders.Select(o => bll.GetOrderForLocal(o.OrderID) ?? o).ToArray();
                    foreach (var order in local)
                    {
                        // one package holding the order's products (as the page packs a new order)
                        var package = new OrderPacketInfo(order) { SendGoodsOperator = SendGoodsOperator.SELLER_SEND_GOODS, PackageCode = order.OrderID + "-1", PackageID = order.OrderID * 10 };
                        package.PacketOrderProductList = order.OrderProducts.Select(p => new PacketOrderProduct(standIn.Shop, package, p, p.Quantity)).ToArray();
                        order.OrderPacketInfoList = new[] { package };
                    }

                    // the first package was booked online before (its delivery record names the logistics order, no LP yet)
                    Assert.True(new OnlineDeliveryBLL().Save(standIn.Shop, new AliOnlineDelivery(local[0].OrderPacketInfoList[0].PackageID) { WarehouseOrderId = 7501 }));

                    // A packet appears in the result only if it can be tied to a single logistics
                    // order. 8371's package gets LP7501 and WarehouseOrderId 7501; 8372's, with
                    // two candidates, gets none and keeps a null OnlineDelivery.
                    var generated = bll.GenerateOnlineDelivery(local);

                    var packet = Assert.Single(generated.Keys);
                    Assert.Equal(single, packet.ShipOrder.OrderID);
                    Assert.Equal("LP7501", packet.OnlineDelivery.LPNumber);
                    Assert.Equal(7501, packet.OnlineDelivery.WarehouseOrderId);
                    Assert.Null(local[1].OrderPacketInfoList.Single().OnlineDelivery);
                }
                finally
                {
                    typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }
            [Fact]
        public void FourPXHandoverRefusesAScanWithItsReasonAndListsTheSavedBag()
        {
            // ReceiptCreate's 4PX form: a scanned record the page marked (no LP number) is refused
            // with that reason, a package already in a bag as a repeat; a submitted bag is saved in
            // the FourPXBig store, which ReceiptRecordManage's 4PX list reads.
            using (var standIn = new StandIn())
            {
                SetAccount(standIn.Shop);
                UseMessages();
                try
                {
                    // Creates or upgrades the handover tables that SaveFourPXReceipt writes and
                    // GetFourPXReceipts reads.
                    new JSON.GTA.DAL.DB.FourPXBig().CreateOrUpgrade();
                    var bll = ReceiptRecordBLL.CreateInstance();
                    // A record that carries a Reason is refused with a message built from its
                    // package id and that reason.
                    var marked = new JSON.GTA.Entity.FourPXBig.FourPXPackageRecord { PackagerID = "8381101", CurrentShop = standIn.Shop, Reason = "LP单号为空" };
                    Assert.Equal("包裹“8381101”不能组包：LP单号为空", bll.CheckFourPXPackage(marked, 1, "8381101", id => false));
                    var ready = new JSON.GTA.Entity.FourPXBig.FourPXPackageRecord { PackagerID = "8381201", OrderNumber = "TN8381201", Weight = 0.25, CurrentShop = standIn.Shop, LogisticsMode = new JSON.GTA.Entity.FourPXBig.LogisticsMode("4PX", "7") };
                    // CheckFourPXPackage returns null when the record can be bagged. The predicate
                    // reports whether a package id is already in the bag.
                    Assert.Null(bll.CheckFourPXPackage(ready, 0, "TN8381201", id => false));
                    // The predicate is asked with PackagerID: true for 8381201 turns the ready
                    // record into a repeat, whose message names the scanned number TN8381201.
                    Assert.Equal("运单号“TN8381201”已添加，请勿重复添加。", bll.CheckFourPXPackage(ready, 0, "TN8381201", id => id == "8381201"));

                    // The bag number comes from the clock so that a bag left by an earlier run is
                    // not matched.
                    string bag = "SF" + DateTime.Now.Ticks;
                    var saved = bll.SaveFourPXReceipt(bag, new[] { ready });
                    // The bag is found again by its number with the same Id. Its provider comes
                    // from the LogisticsMode's first value, and its one package keeps the number,
                    // the weight and the shop it was saved with.
                    var listed = Assert.Single(bll.GetFourPXReceipts(), r => r.BagCollectNo == bag);
                    Assert.Equal(saved.Id, listed.Id);
                    Assert.Equal("4PX", listed.LogisticsProviders);
                    var package = Assert.Single(listed.PackageRecords);
                    Assert.Equal("TN8381201", package.OrderNumber);
                    Assert.Equal(0.25, package.Weight);
                    Assert.Equal(standIn.Shop.ShopId, package.CurrentShop.ShopId);
                }
                finally
                {
                    // Clears the message box and the account so static state does not leak into
                    // other tests in the collection.
                    typeof(JSON.GTA.BasicLibrary.UserInterfaceFactory).GetField("_message", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }
}
}
