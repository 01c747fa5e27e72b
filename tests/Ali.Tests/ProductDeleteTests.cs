using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// Deleting from the product list (Product.Delete): a product goes to the recycle bin (kept, marked
    /// deleted, moved to the top of the list) or, deleted for good, leaves the store and the list.
    /// </summary>
    [Collection("stand-in")]
    public class ProductDeleteTests
    {
        [Fact]
        public void AProductGoesToTheRecycleBinOrLeavesTheStoreForGood()
        {
            using (var standIn = new StandIn())
            {
                var bll = standIn.DownloadProducts(JObject.Parse("{productId:401,subject:'Scarf',productStatusType:'onSelling',categoryId:11}"),
                    JObject.Parse("{productId:402,subject:'Hat',productStatusType:'onSelling',categoryId:11}"));
                AliProductItem scarf = bll.SummaryProducts.Single(p => p.ProductId == 401);
                AliProductItem hat = bll.SummaryProducts.Single(p => p.ProductId == 402);

                bll.Delete(new[] { scarf });
                bll.Delete(new[] { hat }, true);

                Assert.Equal(new long?[] { 401 }, bll.SummaryProducts.Select(p => p.ProductId).ToArray());
                Assert.Equal(LocalState.Delete, bll.SummaryProducts[0].LocalState);
                Assert.Equal(LocalState.Delete, bll.GetLocalProductById(scarf.ID).LocalState);
                Assert.Null(bll.GetLocalProductById(hat.ID));
            }
        }
    }
}
