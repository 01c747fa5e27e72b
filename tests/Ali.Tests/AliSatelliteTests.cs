/*
 * Two checks of Ali satellite jobs. The first seeds StandIn's server with a two-level category
 * tree and saves that tree locally. It then downloads three products and checks that the
 * used-category list holds each category id once, named from the saved tree, or with a fixed name
 * for an id the tree lacks. The second needs no server: it checks how GetCaptureUri turns a pasted
 * address into the one item page to fetch, or into nothing.
 */
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CaptureData;
using JSON.GTA.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The satellite parts' jobs as 017 calls them: the editor's category picker (022 ProductCategoryControl over
    /// 021 Product) and the AliExpress capture of 017 CaptureData (the addresses it takes a product from).
    /// </summary>
    [Collection("stand-in")]
    public class AliSatelliteTests
    {
        [Fact]
        public void TheCategoryPickerOffersTheCategoriesOfTheShopsProductsNamedFromTheStore()
        {
            using (var standIn = new StandIn())
            {
                // This runs before anything is saved, so the local database the later steps write
                // to is in place.
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:10,parentId:0,level:1,isleaf:false,names:{zh:'服装',en:'Apparel'}}"));
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:11,parentId:10,level:2,isleaf:true,names:{zh:'围巾',en:'Scarves'}}"));
                var categories = ProductCategory2BLL.CreateInstance(standIn.Shop);
                // The tree read from the server is saved so that category 11 can be named
                // "Scarves" later; id 99 is never added, so it has no name to find.
                categories.SaveCategoryList(categories.GetCategoryTreeListById());

                // Two products share category 11 and one uses 99, so the used list is expected to
                // hold two entries, not three.
                var bll = standIn.DownloadProducts(JObject.Parse("{productId:701,subject:'Scarf',productStatusType:'onSelling',categoryId:11}"),
                    JObject.Parse("{productId:702,subject:'Shawl',productStatusType:'onSelling',categoryId:11}"),
                    JObject.Parse("{productId:703,subject:'Hat',productStatusType:'onSelling',categoryId:99}"));

                var used = bll.UsedProductCategoryList.OrderBy(c => c.ID).ToArray();
                Assert.Equal(new long[] { 11, 99 }, used.Select(c => c.ID).ToArray());
                Assert.Equal("Scarves", used[0].EnName);
                // An id missing from the saved tree still gets an entry, under this fixed English
                // name.
                Assert.Equal("Unknown category", used[1].EnName);
            }
        }

        [Fact]
        public void ACapturedAddressIsTakenAsOneProductPageInItsItemForm()
        {
            var capture = new CaptureAliExpressData();
            // The task's action does nothing; the task is only handed to GetCaptureUri.
            var task = new GTATask("capture", new System.Action(() => { }));

            // A store-product address with no scheme and ids 123_456 becomes an item page on the
            // same host over http, keeping the name and only the part after the underscore.
            Assert.Equal(new[] { "http://es.aliexpress.com/item/Warm-Scarf/456.html" },
                capture.GetCaptureUri("//es.aliexpress.com/store/product/Warm-Scarf/123_456.html", task, 0).ToArray());
            Assert.Equal(new[] { "https://www.aliexpress.com/item/32611107907.html" },
                capture.GetCaptureUri("https://aliexpress.ru/item/32611107907.html", task, 0).ToArray());
            // A host that is not AliExpress gives an empty sequence rather than an error.
            Assert.Empty(capture.GetCaptureUri("https://www.example.com/item/1.html", task, 0));
        }
    }
}
