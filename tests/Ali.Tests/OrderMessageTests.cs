/*
 * Tests the data behind a package's label print. Two orders are built in memory, each with one
 * package holding all of its lines, and passed to DataBuilder.GetPrintDatas with the
 * package-address-with-SKU type. The test then reads the returned data set's Package and Product
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Print;
using JSON.GTA.Utilities;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The order windows MessageOrderInfo opens (017: InputLogistics' label print, EditOrderProduct),
    /// through the logic beneath them.
    /// </summary>
    [Collection("stand-in")]
    public class OrderMessageTests
    {
        /// <summary>
        /// The lines parameter is not used. Callers assign OrderProducts afterwards, because each
        /// line needs its order when it is built.
        /// </summary>
        private static AliOrder NewOrder(StandIn standIn, long orderId, params AliOrderProduct[] lines)
        {
            var order = new AliOrder(standIn.Shop) { OrderID = orderId, CurrencyCode = "USD", ContactName = "Buyer " + orderId, CountryCode = "US" };
            return order;
        }

        private static AliOrderProduct Line(StandIn standIn, AliOrder order, long productId, string storeCode, int quantity)
        {
            // Unit price is 2.5 and the line total is 2.5 times the quantity, so a quantity of 2
            // gives 5.0.
            return new AliOrderProduct(standIn.Shop, order, 2.5, 2.5 * quantity, quantity, null) { ProductID = productId, StoreCode = storeCode, ProductName = "P" + productId };
        }

        private static void Pack(StandIn standIn, AliOrder order, string packageCode)
        {
            var packet = new OrderPacketInfo(order) { PackageCode = packageCode };
            // Pack reads order.OrderProducts, so it must run after the lines are assigned. It puts
            // every line into the single package at its full quantity.
            packet.PacketOrderProductList = order.OrderProducts.Select(p => new PacketOrderProduct(standIn.Shop, packet, p, p.Quantity)).ToArray();
            order.OrderPacketInfoList = new[] { packet };
        }

        [Fact]
        public void PrintDataGivesOneLabelRowPerPackageWithItsProductsAndSkuText()
        {
            // InputLogistics prints a package's label through Print.Print -> Helper.BuildData ->
            // DataBuilder with the type its report template names.
            using (var standIn = new StandIn())
            {
                var first = NewOrder(standIn, 9101);
                first.OrderProducts = new[] { Line(standIn, first, 501, "SKU-A", 2), Line(standIn, first, 502, "SKU-B", 1) };
                Pack(standIn, first, "9101401");
                var second = NewOrder(standIn, 9102);
                second.OrderProducts = new[] { Line(standIn, second, 501, "SKU-A", 3) };
                Pack(standIn, second, "9102401");

                var labels = DataBuilder.GetPrintDatas(new[] { first, second }, OrderPrintDataType.PackageAddressWithSku, null);
                var packages = labels.Tables["Package"].Rows.Cast<System.Data.DataRow>().ToArray();
                // One Package row per package, in the order the orders were passed.
                Assert.Equal(new[] { "9101401", "9102401" }, packages.Select(r => (string)r["PackageCode"]));
                // Each line appears as its store code, "X" and its quantity, with lines joined by
                // a space. For example, SKU-A with quantity 2 gives "SKU-AX2".
                Assert.Equal("SKU-AX2 SKU-BX1", packages[0]["Sku"]);
                // Product rows carry their package's code. The first package has two lines, so it
                // gets two rows.
                Assert.Equal(2, labels.Tables["Product"].Select("PackageCode = '9101401'").Length);

            }
        }
    }
}
