using System;
using JSON.GTA.Entity;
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
                var order = SampleData.Order(8301, DateTime.Now.AddDays(-1), "buyer1", "US", 501, 12.5, 1);
                order["logisticsOrders"] = new JArray
                {
                    new JObject { { "logistics_order_id", 7001 }, { "logistics_status", "wait_warehouse_receive_goods" }, { "international_logistics_type", "Cainiao Standard" }, { "international_logistics_num", "LP00123" }, { "channel_code", "CAINIAO_STANDARD" } },
                    new JObject { { "logistics_order_id", 7002 }, { "international_logistics_type", "Cainiao Standard" }, { "channel_code", "CAINIAO_STANDARD" } },
                };
                standIn.Server.AddOrder(StandIn.ShopIdentity, order);
                var bll = LogisticsBLL.CreateInstance();

                var done = bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "8301-1", LogisticsInnerNo = "7001", LogisticsServiceId = 5 });
                Assert.True(done.IsSuccess);
                Assert.Equal("LP00123", done.TrackingNo);
                Assert.Equal("CAINIAO_STANDARD", done.ChnanelCode);
                Assert.Equal(8301, done.TradeOrderId);
                Assert.Equal(5, done.LogisticsServiceId);

                // no tracking number yet: not done, the package keeps its own
                var waiting = bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "8301-2", LogisticsInnerNo = "7002" });
                Assert.False(waiting.IsSuccess);
                Assert.Null(waiting.TrackingNo);
                Assert.NotEmpty(waiting.ErrorMessage);

                // unknown logistics order, and a package never submitted
                Assert.False(bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "x", LogisticsInnerNo = "9999" }).IsSuccess);
                int calls = standIn.Server.Calls.Count;
                Assert.False(bll.Refresh(new LogisticsQureyInfo { Shop = standIn.Shop, PackageId = "y" }).IsSuccess);
                Assert.Equal(calls, standIn.Server.Calls.Count);
            }
        }
    }
}
