using System.Linq;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Products picked from the distributor (DRP) system, as 041 FindProducts (the AliExpress product page's
    /// 分销导入) calls 035 FindProductBLL: the category tree and a page of a category, the authorization it
    /// needs, the details fetched for the picked ones, and the products then marked as bound to the shop.
    /// </summary>
    [Collection("Data folder")]
    public class DistributorTests : DataFolderTest, IClassFixture<ApiServerFixture>
    {
        public DistributorTests(ApiServerFixture server)
        {
        }

        [Fact]
        public void Picked_products_come_with_details_once_authorized_and_are_marked_for_the_shop()
        {
            using (var drp = new DistributorServer.DistributorServer())
            {
                drp.AddToken("drp-token");
                drp.AddCategory("1", "01", "服装");
                drp.AddCategory("2", "0101", "连衣裙", "1");
                drp.AddProduct(JObject.Parse("{ProductId:'P1',Subject:'Silk dress',CategoryCode:'0101',CategoryId:200001,MaxPrice:30,EnterpriseId:'E7'," +
                    "ProductSpecifications:[" +
                    "{SkuCode:'SD-RS',SalePrice:25,PurchasePrice:12,DistributorMinSalePrice:20,IpmSkuStock:9,ImageUrl:'http://img.example/r.jpg',SpecificationPropertyList:[{Id:'14',Values:[{Id:'29',CustomName:'red'}]},{Id:'5',Values:[{Id:'100'}]}]}," +
                    "{SkuCode:'SD-BM',SalePrice:27,PurchasePrice:15,DistributorMinSalePrice:22,IpmSkuStock:4,ImageUrl:'http://img.example/b.jpg',SpecificationPropertyList:[{Id:'14',Values:[{Id:'30'}]},{Id:'5',Values:[{Id:'101'}]}]}]}"));
                drp.AddProduct(JObject.Parse("{ProductId:'P2',Subject:'Wool dress',CategoryCode:'0101',MaxPrice:40}"));
                drp.AddProduct(JObject.Parse("{ProductId:'P3',Subject:'Silk scarf',CategoryCode:'02',MaxPrice:10}"));
                ApiServerFixture.SetSetting("DistributorUri", drp.Uri);
                ProgramHost.Run(PickProducts);
            }
        }

        private static void PickProducts()
        {
            string drpUri = System.Configuration.ConfigurationManager.AppSettings["DistributorUri"];
            Maintainer.UserDBCreateOrUpgrade();
            var member = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq { Account = ApiServerFixture.Account, Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password), Version = "1.0" });
            new AccountBLL().Update(member, null, true);
            new Maintainer().CreateOrUpgrade();
            AppContext.CurrentShop = new OnlineShop(5, ShopType.Ali, "cn5");
            var bll = FindProductBLL.CreateFindProductBLL;

            // the window's tree, then page 1 of the chosen category with the search text
            var top = bll.GetSearchItemModels();
            Assert.Equal("服装", Assert.Single(top.ChildNodes).Name);
            var dresses = Assert.Single(bll.GetSearchItemModels(top.ChildNodes[0].Tag.ToString()).ChildNodes);
            int count;
            var page = bll.SummaryProducts(1, "silk", dresses.Code, 10, out count);
            Assert.Equal("P1", Assert.Single(page).ProductId);
            Assert.False(page[0].IsDRP);

            // no authorization yet: the import is refused with the code that opens the authorization window
            Assert.False(bll.FindToken());
            Assert.Equal("401", Assert.Throws<DRPException>(() => bll.FindAllByIds(new[] { "P1" })).MessageCode);

            // the token the authorization window (Findtoken) saves for the account
            new DistributorBLL().ModifyDistributor(new Distributor { LocalId = AppContext.AccountLocalId, Access_token = "drp-token", Refresh_token = "r1", DRPUserName = "buyer" });
            Assert.True(bll.FindToken());
            var details = bll.FindAllByIds(new[] { "P1", "P9" });
            Assert.Equal(2, details[0].ProductSpecifications.Length);
            Assert.NotEmpty(details[1].ErrorMessage);

            // ProductsManage's 分销导入 turns the fetched products into the shop's products (021 ProductForDRP):
            // each specification a priced SKU, the missing colour/size pairs added unpriced, the listing price the
            // lowest distributor price and the cost the highest purchase price
            var product = JSON.GTA.Ali.BLL.ProductForDRP.DRPForAli(new[] { details[0] }).Single();
            Assert.Equal("P1", product.DRPId);
            Assert.Equal(4, product.SkuPriceList.Count);
            Assert.Equal(new[] { "SD-BM", "SD-RS" }, product.SkuPriceList.Where(s => s.SkuPrice > 0).Select(s => s.SkuCode).OrderBy(c => c));
            Assert.Equal(2, product.SkuPriceList.Count(s => s.SkuPrice == 0 && s.IpmSkuStock == 0));
            Assert.Equal(4, product.SkuPropertyList.Count);
            Assert.Equal("red", product.SkuPropertyList.Single(p => p.AttrValueId == 29).CustomAttrValue);
            Assert.Equal(20d, product.ProductPrice);
            Assert.Equal(15m, product.ProductRefrence.CostPrice);
            Assert.Equal(drpUri + "product/P1", product.SourceList.Single().Uri);

            // listed again: the imported product is marked, the one that failed and the others are not
            page = bll.SummaryProducts(1, null, "01", 10, out count);
            Assert.Equal(2, count);
            Assert.Equal(new[] { "P1" }, page.Where(p => p.IsDRP).Select(p => p.ProductId));
        }
    }
}
