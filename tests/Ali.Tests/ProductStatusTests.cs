using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// Taking products offline from the product list (Product.OfflineAeProducts): the chosen one goes
    /// offline on AliExpress and in the list, the other stays on sale; an id the server doesn't know
    /// changes nothing.
    /// </summary>
    [Collection("stand-in")]
    public class ProductStatusTests
    {
        [Fact]
        public void AProductTakenOfflineIsOfflineOnlineAndInTheList()
        {
            using (var standIn = new StandIn())
            {
                var scarf = JObject.Parse("{productId:601,subject:'Scarf',productStatusType:'onSelling',categoryId:11}");
                var bll = standIn.DownloadProducts(scarf, JObject.Parse("{productId:602,subject:'Hat',productStatusType:'onSelling',categoryId:11}"));

                bll.OfflineAeProducts(new long[] { 601 });
                Assert.ThrowsAny<JSON.GTA.Exceptions.ApiException>(() => bll.OfflineAeProducts(new long[] { 602, 699 }));

                Assert.Equal("offline", (string)scarf["productStatusType"]);
                Assert.Equal(new[] { "601 offline", "602 onSelling" },
                    bll.SummaryProducts.OrderBy(p => p.ProductId).Select(p => p.ProductId + " " + p.OnlineState).ToArray());
            }
        }
    }
}
