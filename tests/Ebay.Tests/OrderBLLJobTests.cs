/*
 * Tests the order download. With the Fixtures listing and order on the server, DownloadOrder fills
 * the shop's store, and BeginInitialize then reads back one invoice holding one order. The
 * assertions check that the address, total, quantity, SKU and currency come through from the order
 * XML.
 */
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The order download job as the order screen runs it (OrderBLL).
    /// </summary>
    public class OrderBLLJobTests
    {
        [Fact]
        public void OrdersAreDownloadedIntoTheShopStoreAndReadBackThroughOrderBLL()
        {
            ProgramHost.Run(DownloadAndReadBack);
        }

        static void DownloadAndReadBack()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                server.AddOrder(Fixtures.Order("ORD-1"));
                var bll = OrderBLL.CreateInstance(shop);
                // The BLL is initialised before the download, and BeginInitialize is called again
                // afterwards to read the result.
                bll.EndInitialize(bll.BeginInitialize());

                // Asks for orders of every status, with the other arguments null or false.
                bll.DownloadOrder(null, null, new[] { EbayOrderStatusCodeType.All }, null, false, null, null, null);

                var invoice = Assert.Single(bll.BeginInitialize());
                var order = Assert.Single(invoice.ContainOrders);
                Assert.Equal("ORD-1", order.OrderID);
                Assert.Equal("Ann Buyer", invoice.Address.Name);
                // 28.0 is the order's Total: 2 × 12.5 plus 3.0 shipping.
                Assert.Equal(28.0, invoice.Total);
                var item = Assert.Single(invoice.Items);
                Assert.Equal(2, item.QuantityPurchased);
                Assert.Equal("MUG-BLUE", item.SKU);
                Assert.Equal(EbayCurrencyCodeType.USD, item.Currency);
            }
        }
    }
}
