/*
 * Merges two invoices whose orders share a receiver into one through OrderBLL and splits them
 * back, checking both the BLL's Datas and what OrderDAL reads from the shop database after each
 * step.
 */
using Data.Tests;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.DHGate.SqliteDAL;
using JSON.GTA.Entity;
using Xunit;

namespace DHGate.Tests
{
    public class InvoiceJobTests
    {
        /// <summary>
        /// Builds an order ready to ship with one product of quantity two, so each invoice's
        /// package starts with two items.
        /// </summary>
        static DHOrder Order(long id, string firstName)
        {
            var order = new DHOrder(id, "K" + id) { Status = DHOrderStatus.TheSellerShippedReady, ShippingType = "EMS", TotalPrice = 10 };
            order.Receiver.FirstName = firstName;
            order.Receiver.Country = "US";
            order.ContainProducts = new ReadOnlyCollection<DHOrderProduct>(new[] { new DHOrderProduct(order) { ProductId = id * 10, Quantity = 2, ProductName = "mug" } });
            return order;
        }

        [Fact]
        public void AnInvoiceIsMergedAndSplitBack()
        {
            ProgramHost.Run(MergeAndSplit);
        }

        static void MergeAndSplit()
        {
            var shop = TestShop.Create();
            var dal = new OrderDAL((ONLINE_SHOP)shop);
            dal.Insert(new DHInvoice(Order(1001, "Ann")));
            dal.Insert(new DHInvoice(Order(1002, "Ann")));
            var bll = OrderBLL.CreateInstance(shop);
            bll.EndInitialize(bll.BeginInitialize());

            // Merging leaves one invoice holding orders 1001 and 1002 in that order and one
            // package of 2 + 2 = 4 products, waiting to be sent.
            bll.MergerSelect(bll.Datas.ToArray());
            Assert.Single(bll.Datas);
            var merged = Assert.Single(dal.GetInvoices());
            Assert.Equal(new long[] { 1001, 1002 }, merged.ContainOrders.Select(o => o.OrderId));
            var package = Assert.Single(merged.ContainPackages);
            Assert.Equal(4, package.ContainProductNumber);
            Assert.Equal(DHOrderLocalStatus.WaitSend, merged.LocalStatus);

            // Splitting gives two invoices again, each with its own package, in the database and
            // in Datas.
            bll.Split(bll.Datas.ToArray());
            var split = dal.GetInvoices();
            Assert.Equal(2, split.Length);
            Assert.All(split, i => Assert.Single(i.ContainPackages));
            Assert.Equal("Ann", split[0].Receiver.FirstName);
            Assert.Equal(2, bll.Datas.Count);
        }
    }
}
