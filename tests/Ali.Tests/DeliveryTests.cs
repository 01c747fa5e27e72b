/*
 * Drives LogisticsQmApi's shipment declaration and OrderQmApi's order reads against the StandIn
 * server, using orders seeded with SampleData.Order and then fetched back through the gateway
 * client. SendInfo builds the single-package, send-everything payload that both tests submit, so
 * only the service name and tracking number vary. The second test separates three outcomes: a
 * refused shipment returns a failed response, an unknown order throws ApiException, and an
 * unauthorised shop throws UnauthorizedException before any call reaches the server.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// Declaring shipment of an order with a tracking number (what DeliveryManager submits per
    /// package), and the gateway client's refusals.
    /// </summary>
    [Collection("stand-in")]
    public class DeliveryTests
    {
        /// <summary>
        /// The package code is the order id with "01" appended, so 8101 gives "810101". OrderSubs
        /// holds one sub-order, index 1, sent whole.
        /// </summary>
        private static OrderPacketSendInfo SendInfo(AliOrder order, string serviceName, string trackingNumber)
        {
            return new OrderPacketSendInfo(order, 1, order.OrderID + "01")
            {
                LogisticsServiceName = serviceName,
                LogisticsTracking = trackingNumber,
                OrderSubs = new List<OrderSubList> { new OrderSubList { OrderSubIndex = 1, SendType = SendType.All } },
            };
        }

        [Fact]
        public void DeliveryWithTrackingNumberIsDeclaredAndTheOrderWaitsForTheBuyer()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8101, DateTime.Now.AddDays(-1), "buyer2", "FR", 601, 9.9, 1));
                AliOrder order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8101);

                SellershipmentResponse result = LogisticsQmApi.Current.AliexpressLogisticsOrderShipment(standIn.Shop, SendInfo(order, "CAINIAO_STANDARD", "LP00112233CN"));

                // ErrorMessage is passed as the assertion message so a refusal reports the
                // gateway's reason.
                Assert.True(result.Success, result.ErrorMessage);
                // The server records the delivery with the submitted number. Reading the order
                // again shows it has moved to waiting for the buyer to accept the goods.
                Assert.Equal("LP00112233CN", (string)standIn.Server.GetShop(StandIn.ShopIdentity).Deliveries[0]["logisticsNo"]);
                Assert.Equal(AliOrderState.WAIT_BUYER_ACCEPT_GOODS, OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8101).OrderState);
            }
        }

        [Fact]
        public void RefusedDeliveriesComeBackAsFailuresAndUnauthorisedShopsAreStoppedBeforeTheGateway()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddOrder(StandIn.ShopIdentity, SampleData.Order(8102, DateTime.Now.AddDays(-1), "buyer3", "DE", 602, 5.0, 1));
                AliOrder order = OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 8102);

                // no tracking number: the gateway's refusal is the answer, not an exception
                SellershipmentResponse result = LogisticsQmApi.Current.AliexpressLogisticsOrderShipment(standIn.Shop, SendInfo(order, "CAINIAO_STANDARD", ""));
                // A failed response carries a non-blank message, and the server records no
                // delivery for it.
                Assert.False(result.Success);
                Assert.False(string.IsNullOrWhiteSpace(result.ErrorMessage));
                Assert.Empty(standIn.Server.GetShop(StandIn.ShopIdentity).Deliveries);

                // an order the gateway doesn't know
                Assert.Throws<ApiException>(() => OrderQmApi.Current.GetOrderByOrderId(standIn.Shop, 9999));

                // The call count is taken before the shop is marked unauthorised. An unchanged
                // count afterwards proves the check happens in the client, before any request is
                // sent.
                int calls = standIn.Server.Calls.Count;
                standIn.Shop.Authrized = false;
                int pages;
                Assert.Throws<UnauthorizedException>(() => OrderQmApi.Current.GetOrderList(standIn.Shop, DateTime.Now.AddDays(-3), DateTime.Now, AliOrderState.All, out pages, 1));
                Assert.Equal(calls, standIn.Server.Calls.Count);
            }
        }
    }
}
