using System;
using System.Linq;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.SqliteDAL;
using JSON.GTA.Entity;
using Xunit;

namespace Ebay.Tests
{
    public class OrderJobTests
    {
        [Fact]
        public void OrdersAreFetchedIntoTheShopStoreAndReadBack()
        {
            ProgramHost.Run(FetchAndReadBack);
        }

        static void FetchAndReadBack()
        {
            var shop = ProgramHost.CreateShop();
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                server.AddOrder(Fixtures.Order("ORD-1"));
                int pages;
                EbayOrder[] orders = new OrderAPI(shop).GetOrderList(null, null, EbayOrderStatusCodeType.All, 1, out pages, null, null, null);
                Assert.Equal(1, pages);
                var dal = new OrderDAL((ONLINE_SHOP)shop);
                foreach (var order in orders)
                    dal.Insert(new EbayInvoice(order));

                var invoice = Assert.Single(dal.GetEbayInvoce());
                var stored = Assert.Single(invoice.ContainOrders);
                Assert.Equal("ORD-1", stored.OrderID);
                Assert.Equal("Ann Buyer", invoice.Address.Name);
                Assert.Equal(28.0, stored.Total);
                var item = Assert.Single(stored.ItemArray);
                Assert.Equal(2, item.QuantityPurchased);
                Assert.Equal("MUG-BLUE", item.SKU);
                Assert.Equal(EbayCurrencyCodeType.USD, item.Currency);
            }
        }
    }
}
