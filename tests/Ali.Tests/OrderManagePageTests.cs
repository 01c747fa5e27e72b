using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The older order page (017 OrderManage) through its view model's search panel.
    /// </summary>
    public class OrderManagePageTests
    {
        /// <summary>
        /// Every order built here has no shop and the same WAIT_SELLER_SEND_GOODS state. Any
        /// difference under the state filter therefore comes only from the dispute flag set
        /// afterwards.
        /// </summary>
        private static AliOrder Order(long id, DateTime placed)
        {
            return new AliOrder(null) { OrderID = id, OrderState = AliOrderState.WAIT_SELLER_SEND_GOODS, OrderBeginDate = placed };
        }

        [Fact]
        public void SearchFiltersByStateOrderNumberAndDateAndKeepsTheLastFilterOnABadDate()
        {
            // The disputed order keeps the shared wait-to-ship state and differs only in
            // IssueStatus.
            var disputed = Order(1001, new DateTime(2026, 12, 1));
            disputed.IssueStatus = IssueStatus.IN_ISSUE;
            var plain = Order(1002, new DateTime(2026, 12, 10));
            var merged = Order(2000, new DateTime(2026, 12, 12));
            merged.MergeFlag = true;
            // The merged order's own number, 2000, is never searched for. It can match the keyword
            // only through child order 3001 or 3002.
            merged.ChildOrders = new[] { Order(3001, merged.OrderBeginDate), Order(3002, merged.OrderBeginDate) };

            var search = new OrderManageViewModel.SearchInfo();
            // Before any Search call, a fresh SearchInfo lets every order through.
            Assert.True(search.Filter(disputed) && search.Filter(plain) && search.Filter(merged));

            // "in dispute" also takes an order whose dispute flag is set, whatever its state
            search.OrderStatus = AliOrderState.IN_ISSUE;
            Assert.True(search.Search());
            Assert.True(search.Filter(disputed));
            // The plain order has the same state as the disputed one and no dispute flag, so the
            // "in dispute" state excludes it.
            Assert.False(search.Filter(plain));

            // order numbers: exact, a merged order through its child orders
            search.OrderStatus = AliOrderState.All;
            // Single throws unless the option list holds exactly one order-number option.
            search.SelectedOption = search.SearchOptionList.OfType<OrderManageViewModel.SearchInfo.OrderIdSearchOption>().Single();
            // The two numbers are split by a full-width semicolon. 3002 matches the merged order
            // through its child, and 1002 matches the plain order. No number matches 1001, so the
            // disputed order is left out.
            search.Keyword = "3002；1002";
            Assert.True(search.Search());
            Assert.True(search.Filter(merged));
            Assert.True(search.Filter(plain));
            Assert.False(search.Filter(disputed));

            // placed from the 11th on
            search.DateType = AliOrderDateType.OrderDate;
            // The order-number keyword still applies, so only its two matches are tested against
            // the date. The merged order is placed after the begin date and passes; the plain
            // order is placed before it and fails.
            search.BeginDate = "2026-12-11";
            Assert.True(search.Search());
            Assert.True(search.Filter(merged));
            Assert.False(search.Filter(plain));

            // a date that is no date is refused; the filter in force stays
            search.BeginDate = "the 11th";
            // Error is filled as soon as the bad text is assigned, before Search runs.
            Assert.NotEmpty(search.Error);
            Assert.False(search.Search());
            // The plain order stays out because the earlier accepted begin date is still in force.
            Assert.False(search.Filter(plain));
            search.Reset();
            // Reset drops every criterion, so orders excluded by state, number or date all pass
            // again.
            Assert.True(search.Filter(plain) && search.Filter(disputed));
        }
    }

    /// <summary>
    /// The older order page's jobs through 021 against the stand-in's store: archiving (021
    /// OrderArchiveBLL: the warning asks only while a shop holds orders to archive, the archive run,
    /// "取消归档" putting an order back) and the distributor's logistics written to packages (021 Order).
    /// </summary>
    [Collection("stand-in")]
    public class OrderManageJobTests
    {
        [Fact]
        public void ArchiveRunEmptiesTheShopsArchivableOrdersAndUnarchivingPutsAnOrderBack()
        {
            using (var standIn = new StandIn())
            {
                // The tick remainder gives an id between the base and the base plus 99999, so
                // repeated runs rarely reuse the same order number. For example, ticks ending in
                // 12345 give 8400012345.
                var orderId = 8400000000L + DateTime.Now.Ticks % 100000;
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(orderId, new DateTime(2025, 5, 6), "finished buyer", "FR", 504, 8.0, 1));
                var order = JSON.GTA.Ali.API.OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, orderId);
                // The order is marked finished in its local state before it is stored. The test
                // relies on a finished local order for the shop to be listed as holding orders to
                // archive.
                order.LocalState = AliOrderLocalState.Finish;
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                Assert.True(dal.AddOrder(standIn.Shop, order));
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
                // The account carries empty mark and logistics-way collections, and the StandIn
                // shop is passed as the account's only shop.
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new System.Collections.Generic.List<JSON.GTA.API.Contract.ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new JSON.GTA.API.Contract.MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberAliLogisticsWay>(new JSON.GTA.API.Contract.MemberAliLogisticsWay[0]) }, null, new[] { standIn.Shop });
                try
                {
                    var archive = JSON.GTA.Ali.BLL.OrderArchiveBLL.Current;
                    // Before the run, the shop is listed because it holds the finished order.
                    Assert.Contains(standIn.Shop, archive.GetArchiveShops(new[] { standIn.Shop }));

                    archive.OrderArchive(new[] { standIn.Shop }, DateTime.Now, null);
                    // Once its orders are archived, the same shop is no longer listed.
                    Assert.Empty(archive.GetArchiveShops(new[] { standIn.Shop }));
                    int total;
                    // The query asks for page 1 with 10 rows per page and looks up this order's id
                    // only. Single asserts that exactly one archived row comes back.
                    var found = archive.QueryArchiveOrders(new AliOrderArchiveSeach { OrderIds = new[] { orderId } }, 1, 10, out total).Single();
                    // The year passed matches the year the order was placed.
                    var archived = archive.GetOrderByOrderId(2025, found);

                    archive.OrderInsert(new[] { archived });
                    Assert.False(archived.IsArchive);
                    // A cut-off date far in the past makes sure the restored order is not filtered
                    // out of the live list by age. The order must appear there exactly once.
                    Assert.Single(dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], new DateTime(2000, 1, 1)).Where(o => o.OrderID == orderId));
                    // The order is now out of the archive, so the same query that found it before
                    // returns nothing.
                    Assert.Empty(archive.QueryArchiveOrders(new AliOrderArchiveSeach { OrderIds = new[] { orderId } }, 1, 10, out total));
                }
                finally
                {
                    // The account is cleared even when an assertion fails, so later tests do not
                    // see it.
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }

        [Fact]
        public void DistributorsShippedLogisticsIsWrittenToItsPackageAndAnUnpaidOneIsNot()
        {
            // "更新分销物流": the records the distribution system returns for an order's packages
            using (var standIn = new StandIn())
            {
                // The id is built the same way as in the archive test, but from a different base.
                var orderId = 8500000000L + DateTime.Now.Ticks % 100000;
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(orderId, DateTime.Now.AddDays(-2), "drp buyer", "US", 505, 9.0, 1));
                var dal = JSON.GTA.Ali.DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
                var online = JSON.GTA.Ali.API.OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, orderId);
                // The package code is what a distributor record's OrderNumber must equal for that
                // record to reach this package.
                online.OrderPacketInfoList = new[] { new OrderPacketInfo(online) { PackageCode = "DRP-" + orderId } };
                Assert.True(dal.AddOrder(standIn.Shop, online));
                JSON.GTA.DAL.DB.Maintainer.UserDBCreateOrUpgrade();
                new JSON.GTA.DAL.DB.AliCommon().CreateOrUpgrade();
                JSON.GTA.AppContext.SetAccount(new JSON.GTA.API.Contract.MemberInfo(1, "seller", "password", new System.Collections.Generic.List<JSON.GTA.API.Contract.ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberMark>(new JSON.GTA.API.Contract.MemberMark[0]), AliLogisticsWays = new System.Collections.ObjectModel.ReadOnlyCollection<JSON.GTA.API.Contract.MemberAliLogisticsWay>(new JSON.GTA.API.Contract.MemberAliLogisticsWay[0]) }, null, new[] { standIn.Shop });
                try
                {
                    // read queries the local store afresh on every call. A check made through it
                    // sees what was saved, not the object already in memory.
                    Func<AliOrder> read = () => dal.GetOrderList(standIn.Shop, new JSON.GTA.API.Contract.MemberMark[0], new JSON.GTA.API.Contract.MemberAliLogisticsWay[0], new DateTime(2000, 1, 1)).Single(o => o.OrderID == orderId);
                    var order = read();
                    var packet = order.OrderPacketInfoList.Single();
                    // the settings store the order BLL reads its options from
                    new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
                    var bll = JSON.GTA.Ali.BLL.Order.EnsureInstance(standIn.Shop);

                    // A record for the package that is still unpaid. Its tracking number must not
                    // reach the package.
                    var unpaid = new JSON.GTA.Entity.DRPLogisics { OrderNumber = packet.PackageCode, DeliveryStatus = JSON.GTA.Entity.DeliveryStatu.NotPayment, TrackingNumber = "DRP-0" };
                    // With only the unpaid record, no order is reported as updated. The last
                    // argument is a message callback that the test ignores.
                    Assert.Empty(bll.UpdateDRPPacket(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<AliOrder, JSON.GTA.Entity.DRPLogisics[]>> { new System.Collections.Generic.KeyValuePair<AliOrder, JSON.GTA.Entity.DRPLogisics[]>(order, new[] { unpaid }) }, null, m => { }));

                    var shipped = new JSON.GTA.Entity.DRPLogisics { OrderNumber = packet.PackageCode, DeliveryStatus = JSON.GTA.Entity.DeliveryStatu.Shipped, TrackingNumber = "DRP-1", LogisticsName = "yanwen" };
                    // The batch holds the unpaid record first and the shipped record second, both
                    // for the same package.
                    var updated = bll.UpdateDRPPacket(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<AliOrder, JSON.GTA.Entity.DRPLogisics[]>> { new System.Collections.Generic.KeyValuePair<AliOrder, JSON.GTA.Entity.DRPLogisics[]>(order, new[] { unpaid, shipped }) }, null, m => { });
                    Assert.Same(order, updated.Single());
                    // The package object held in memory gets the shipped record's tracking number,
                    // not the unpaid record's.
                    Assert.Equal("DRP-1", packet.TrackingNumber);
                    // The tracking number from the shipped record is also saved in the store, as
                    // the fresh read shows.
                    Assert.Equal("DRP-1", read().OrderPacketInfoList.Single().TrackingNumber);
                }
                finally
                {
                    JSON.GTA.AppContext.SetAccount(null, null, null);
                }
            }
        }
    }
}
