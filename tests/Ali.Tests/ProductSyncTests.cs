/*
 * Checks Product.DownloadAll against products seeded on the StandIn's server. A first download,
 * filtered to onSelling and group 5, brings only product 101; a second, unfiltered download brings
 * all three products, with 101 listed once. The details are then read from the local store.
 */
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The shop's products synchronised from the gateway (SelectProduct's download): the chosen states and
    /// group come into the shop's product store with their details and into the product list, once each.
    /// </summary>
    [Collection("stand-in")]
    public class ProductSyncTests
    {
        /// <summary>
        /// Each product gets its own group and status, so the filters can be told apart. Category,
        /// price, detail and image are derived from id and subject.
        /// </summary>
        private static JObject Online(long id, string subject, string status, long groupId)
        {
            return new JObject
            {
                { "productId", id }, { "subject", subject }, { "productStatusType", status }, { "groupId", groupId },
                { "categoryId", 200000345 }, { "detail", "<p>" + subject + "</p>" }, { "imageURLs", "https://img.example/" + id + ".jpg" },
                { "productPrice", 9.5 },
            };
        }

        [Fact]
        public void DownloadAllFillsTheStoreAndTheProductListWithTheChosenProducts()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(101, "Scarf", "onSelling", 5));
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(102, "Hat", "onSelling", 6));
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(103, "Glove", "offline", 5));
                var bll = Product.EnsureInstance(standIn.Shop, false);

                // Only 101 passes both filters: 102 is in group 6, and 103 is offline.
                bll.DownloadAll(true, new[] { ProductOnlineState.onSelling }, new AliProductGroup(5, "winter", null), null);
                Assert.Equal(new long?[] { 101 }, bll.SummaryProducts.Select(p => p.ProductId).ToArray());
                bll.DownloadAll(false, default(ProductOnlineState[]), null, null);

                // Product 101 appears once, even though it was downloaded twice.
                Assert.Equal(new long?[] { 101, 102, 103 }, bll.SummaryProducts.Select(p => p.ProductId).OrderBy(p => p).ToArray());
                var scarf = bll.SummaryProducts.Single(p => p.ProductId == 101);
                Assert.Equal(ProductOnlineState.onSelling, scarf.OnlineState);
                Assert.Equal(ProductOnlineState.offline, bll.SummaryProducts.Single(p => p.ProductId == 103).OnlineState);
                // Details are looked up by the local ID of the list item, not by the platform's
                // ProductId.
                AliProduct detail = bll.GetLocalProductsDetail(new[] { scarf.ID }, ReadProductPropertyWays.None).Single();
                Assert.Equal("<p>Scarf</p>", detail.Detail);
                Assert.Equal(new long[] { 5 }, detail.GroupIds.ToArray());
            }
        }
    }
}
