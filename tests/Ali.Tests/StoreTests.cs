/*
 * Follows one order from the gateway into the shop's local order store. The order is placed on the
 * local server, and OrderQmApi finds it in a time-window listing. OrderQmApi then fetches its
 * detail by id. The test wraps all its products in one packet and saves it through the DAL from
 * DALFactory. It reads the order back by date and checks that buyer, products, packet quantities
 * and local state survive.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The layers the order jobs rest on: the signed gateway client against the stand-in, and the
    /// shop's order store.
    /// </summary>
    [Collection("stand-in")]
    public class StoreTests
    {
        [Fact]
        public void OrderListedAndDetailedByTheGatewayIsStoredAndReadBack()
        {
            using (var standIn = new StandIn())
            {
                // The creation time is two days back. The listing window runs from one day before
                // that to now, so the order falls inside it.
                var created = DateTime.Now.AddDays(-2);
                // Two lines: product 501 at 12.5 times 2 and product 502 at 3.0 times 1, for an
                // order amount of 28.0.
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8001, created, "buyer1", "US", 501, 12.5, 2, 502, 3.0, 1));

                int pages;
                // Asks for page 1. The total page count comes back through the out parameter.
                var listed = OrderQmApi.Current.GetOrderList(standIn.Shop, created.AddDays(-1), DateTime.Now, AliOrderState.WAIT_SELLER_SEND_GOODS, out pages, 1);
                Assert.Equal(1, pages);
                Assert.Equal(8001, listed.Single().OrderID);

                AliOrder order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8001);
                Assert.Equal("US", order.CountryCode);
                Assert.Equal(2, order.OrderProducts.Length);
                // Exact equality works here because 12.5 * 2 + 3.0 is exact in binary floating
                // point.
                Assert.Equal(28.0, order.OrderAmount);
                order.LocalState = AliOrderLocalState.WaitSend;
                var packet = new OrderPacketInfo(order) { PackageCode = "8001401" };
                // Every product goes into the packet with its full quantity, so the packet holds 2
                // + 1 = 3 units, which is the sum checked after reloading.
                packet.PacketOrderProductList = order.OrderProducts.Select(p => new PacketOrderProduct(standIn.Shop, packet, p, p.Quantity)).ToArray();
                order.OrderPacketInfoList = new[] { packet };

                IMSOrderDAL dal = DALFactory.EnsureInstance.CreateMSOrderDAL();
                Assert.True(dal.AddOrder(standIn.Shop, order));
                Assert.True(dal.Exist(standIn.Shop, 8001));

                // Empty mark and logistics-way filters are passed, and the search starts 30 days
                // back. That range includes an order created two days ago.
                var loaded = dal.GetOrderList(standIn.Shop, new MemberMark[0], new MemberAliLogisticsWay[0], DateTime.Now.AddDays(-30)).Single();
                Assert.Equal(8001, loaded.OrderID);
                Assert.Equal("buyer1", loaded.BuyerInfo.LoginId);
                Assert.Equal(2, loaded.OrderProducts.Length);
                Assert.Equal(3, loaded.OrderPacketInfoList.Single().PacketOrderProductList.Sum(p => p.Quantity));
                Assert.Equal(AliOrderLocalState.WaitSend, loaded.LocalState);
            }
        }

    }
}
