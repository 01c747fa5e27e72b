/*
 * Checks how ProductCategory2BLL reads categories and attributes, against a StandIn server that
 * AddCategories seeds with one first-level category holding two leaves and one empty first-level
 * category. Each test seeds the server first and builds the BLL after that. It reads through the
 * BLL, then clears or changes the server's data, so a second read shows whether the answer came
 * from the local store or from the server. Order matters: later reads only survive an emptied
 * server because an earlier read filled the store.
 */
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The post categories and their attributes (021 ProductCategory2BLL over Ali.API's ProductCategoryQmApi
    /// and Ali.DAL's category stores), as the category selector and the product editor call them.
    /// </summary>
    [Collection("stand-in")]
    public class CategoryTests
    {
        /// <summary>
        /// Categories 11 and 12 are leaves under 10. Category 20 is a level-1 non-leaf with no
        /// children, and the Assert.Single on the tree passes only because 20 is left out.
        /// </summary>
        private static void AddCategories(StandIn standIn)
        {
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:10,parentId:0,level:1,isleaf:false,names:{zh:'服装',en:'Apparel'}}"));
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:11,parentId:10,level:2,isleaf:true,names:{zh:'围巾',en:'Scarves'}}"));
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:12,parentId:10,level:2,isleaf:true,names:{zh:'帽子',en:'Hats'}}"));
            // a first-level category with nothing under it is not kept
            standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:20,parentId:0,level:1,isleaf:false,names:{zh:'空',en:'Empty'}}"));
        }

        [Fact]
        public void ShopCategoriesAreDownloadedIntoTheStoreOnceAndReadBackAsATree()
        {
            using (var standIn = new StandIn())
            {
                AddCategories(standIn);
                var bll = ProductCategory2BLL.CreateInstance(standIn.Shop);

                // With LanguageSwitcher.ALL, DisplayName comes out as the zh name while EnName
                // keeps the en one. Children keep the server's order (11, then 12), and a leaf's
                // ChildCategories is null rather than empty.
                var tree = bll.GetLocalShopCategoryList(LanguageSwitcher.ALL);
                var apparel = Assert.Single(tree);
                Assert.Equal("服装", apparel.DisplayName);
                Assert.Equal(new[] { "Scarves", "Hats" }, apparel.ChildCategories.Select(c => c.EnName));
                Assert.Null(apparel.ChildCategories[0].ChildCategories);

                // kept: read from the store while the server has none
                standIn.Server.GetShop(StandIn.ShopIdentity).Categories.Clear();
                // If the first read had not written the store, this tree would be empty and Single
                // would throw.
                Assert.Equal(2, bll.GetLocalShopCategoryList(LanguageSwitcher.ALL).Single().ChildCategories.Length);
                // a keyword finds the leaves it names, with their parents
                Assert.Equal("Hats", bll.GetLocalCategoryKeyWordList(LanguageSwitcher.EN, "hat", CategoryType.ShopCategory).Single().ChildCategories.Single().EnName);
            }
        }

        [Fact]
        public void PlatformCategoriesAreSavedAndTheirPathFound()
        {
            using (var standIn = new StandIn())
            {
                // SaveCategoryList writes into the database schema that this call creates or
                // upgrades, so it must run first.
                new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
                AddCategories(standIn);
                var bll = ProductCategory2BLL.CreateInstance(standIn.Shop);

                // The tree read from the platform is saved before any of the path and id look-ups
                // below run.
                bll.SaveCategoryList(bll.GetCategoryTreeListById());

                // For 12 the path starts at its first-level ancestor 10, which holds exactly one
                // child, 12. GetInitialCategoryID returns that same root id.
                var path = bll.GetCategoryPaths(12);
                Assert.Equal(10, path.ID);
                Assert.Equal(12, path.ChildCategories.Single().ID);
                Assert.Equal(10, bll.GetInitialCategoryID(12));
                // An unknown id is not dropped: 99 comes back in its requested position as an
                // entry named Unknown category, so the output always has one entry per requested
                // id.
                Assert.Equal(new long[] { 11, 99 }, bll.GetLocalLeafCategoryListByIds(new long[] { 11, 99 }).Select(c => c.ID));
                Assert.Equal("Unknown category", bll.GetLocalLeafCategoryListByIds(new long[] { 99 }).Single().EnName);

                // colour pictures: allowed everywhere until the list is loaded, then by the first-level category
                bll.CategoryIds = null;
                Assert.True(bll.GetColourAtla(12));
                Assert.False(bll.GetColourAtla(0));
                bll.CategoryIds = new long[] { 10 };
                Assert.True(bll.GetColourAtla(12));
                bll.CategoryIds = new long[] { 20 };
                Assert.False(bll.GetColourAtla(12));
            }
        }

        [Fact]
        public void AttributesComeTypedByHowTheyAreFilledAndAreKeptUntilARefresh()
        {
            using (var standIn = new StandIn())
            {
                AddCategories(standIn);
                // Three attributes are filled three ways: 14 is a sku check_box, 2 a required
                // list_box, and 3 a STRING input. The BLL maps each to its own subclass, in the
                // server's order.
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 11, JArray.Parse(@"[
                    {id:14,names:{zh:'颜色',en:'Color'},sku:true,spec:1,attributeShowTypeValue:'check_box',values:[{id:29,names:{zh:'红色',en:'Red'}}]},
                    {id:2,names:{zh:'品牌',en:'Brand'},required:true,attributeShowTypeValue:'list_box',values:[{id:201,names:{zh:'无',en:'None'}}]},
                    {id:3,names:{zh:'材质',en:'Material'},attributeShowTypeValue:'input',inputType:'STRING'}]"));
                var bll = ProductCategory2BLL.CreateInstance(standIn.Shop);

                // The second argument forces a server read. A later call without it answers from
                // the kept copy.
                var attributes = bll.GetProductAttributes(11, true);
                var color = Assert.IsType<AliProductAttribute2ForSku>(attributes[0]);
                Assert.Equal("Red", color.Values.Single().Names.NameEn);
                Assert.IsType<AliProductAttribute2ForListBox>(attributes[1]);
                Assert.True(attributes[1].Required);
                Assert.IsType<AliProductAttribute2ForInput>(attributes[2]);

                standIn.Server.SetAttributes(StandIn.ShopIdentity, 11, new JArray());
                // The server now returns an empty array, yet the cached three remain without the
                // flag. With the flag the empty answer replaces them.
                Assert.Equal(3, bll.GetProductAttributes(11).Length);
                Assert.Empty(bll.GetProductAttributes(11, true));
                // a category that isn't a leaf is refused
                Assert.Throws<AliApiException>(() => bll.GetProductAttributes(10, true));
            }
        }
    }
}
