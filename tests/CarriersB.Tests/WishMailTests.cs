/*
 * Runs WishMail end to end against a local WishPostServer. The test starts the server on a free
 * port, runs Submit inside ProgramHost with both WishMailServiceUri and ApiUri pointing at it, and
 * then reads back the order XML the server recorded. Submit saves an account whose first field is
 * the token the server was built with, checks the factory's carrier, and sends one order without a
 * channel and one with. It then fetches that order's label through the factory. Order builds the
 * order here instead of using Program.Order, with an order number in the seventh argument and a
 * product link set.
 */
using System.Linq;
using CarrierServers;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.WishMail;
using JSON.GTA.LogisticsFactory;
using Xunit;

using Capture.Tests;

namespace CarriersB.Tests
{
    /// <summary>
    /// WishMail (094) against the WishPost stand-in (its address from appSettings WishMailServiceUri):
    /// the factory's carrier, an order submitted as the create-order window submits it, and its label
    /// fetched as PDF through the factory.
    /// </summary>
    [Collection("program")]
    public class WishMailTests
    {
        [Fact]
        public void AnOrderIsSubmittedAndItsLabelFetched()
        {
            using (var server = new WishPostServer("tok-5"))
            {
                server.Start(StandInServer.FreePort());
                // After Submit come setting names and their values, so both addresses resolve to
                // this one server.
                ProgramHost.Run(Submit, "WishMailServiceUri", server.Address, "ApiUri", server.Address);
                // The lookup only succeeds if the server recorded the submitted order under
                // WP70001CN, the number Submit also asserts.
                var sent = server.Orders["WP70001CN"];
                // "9-0" is the Otype value chosen in Submit, so the channel reaches the request
                // unchanged.
                Assert.Equal("9-0", (string)sent.Element("otype"));
                Assert.Equal("Ceramic cup", (string)sent.Element("content"));
                // user_desc is the SKU and the quantity: CUP-01 with quantity 2 gives "CUP-01*2".
                Assert.Equal("CUP-01*2", (string)sent.Element("user_desc"));
                // The sender fields come from the SendAddressInfo passed to Submit, not from the
                // shop.
                Assert.Equal("Hangzhou", (string)sent.Element("sender_city"));
            }
        }

        private static void Submit()
        {
            Program.SaveAccount(LogisticsCompany.WishMail, "tok-5", "refresh-5", "帐号一", "true");
            var sender = new SendAddressInfo { SendContact = "Li Lei", SendProvince = "Zhejiang", SendCity = "Hangzhou", SendAddress = "1 Wensan Road", SendMobile = "13800000000" };
            using (var carrier = Factory.CreateLogistics2(LogisticsCompany.WishMail))
            {
                Assert.Equal(LogisticsCompany.WishMail, carrier.Company);
            }

            // no channel chosen: refused before anything is sent
            var refused = new WishMailOrder(Order("W7002"));
            // The order has no Otype set, which is what this refusal checks.
            Assert.False(WishMailLogistics.Submit(refused, sender));
            Assert.Equal("物流渠道不能为空", refused.ErrorMessage);

            var order = new WishMailOrder(Order("W7001")) { Otype = new MyTypes { Name = "DLP平邮", Value = "9-0" } };
            Assert.True(WishMailLogistics.Submit(order, sender), order.ErrorMessage);
            var result = order.Source.NewLogistics;
            Assert.Equal("WP70001CN", result.TrackingNumber);
            // 13.0 is the product's declare value 6.5 times its quantity 2.
            Assert.Equal(13.0, result.DeclareValue);

            // The label is asked for with ShopType.Wish, although the order's shop is an Ali shop.
            var label = Factory.CreateLogistics5(LogisticsCompany.WishMail).GetPdfLabel(new LogisticsPacket("W7001", "W7001", "WP70001CN", null, "shop-7", new PickingList[0]), ShopType.Wish);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(label, 0, 4));
        }

        private static LogisticsOrder2 Order(string number)
        {
            var address = new Addresser2("John Smith", "12 Main Street", "Apt 4", "Springfield", "IL", "US", "62701", "2175550100", "2175550101", "john@example.com", null, null);
            var product = new LogisticsProduct2("P1", number, "Ceramic cup", null, "陶瓷杯", "Ceramic cup", "CUP-01", "Color:White", 2, "piece", 6.5, 6.5, 0.25, null, "http://shop.example/p1", "691200");
            return new LogisticsOrder2(number, address, new LogisticsResult2(null, "Standard Shipping"), new[] { product }, "fragile", number, Program.Shop);
        }
    }
}
