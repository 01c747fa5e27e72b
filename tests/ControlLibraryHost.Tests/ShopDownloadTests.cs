/*
 * Marks the shop as purchased on the fixture server, points the AliGatewayUri setting at a local
 * AliServer on a free port, and seeds one category and two products, one onSelling and one
 * offline. The download runs inside ProgramHost.Run: it signs in, registers an authorised
 * OnlineShop for the seeded identity in AppContext, and asks AliQmApi for onSelling products only.
 * The offline product must be left out, and the remaining SKU must carry its stock, price, first
 * image URL and the category's zh and en names.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AliExpressServer;
using Data.Tests;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ControlLibraryHost.Tests
{
    /// <summary>
    /// The AliExpress shop download behind the inventory check (AliQmApi, as InventoryCheck and
    /// SelectImportProduct use it) against the gateway stand-in, for a purchased shop.
    /// </summary>
    public class ShopDownloadTests : IClassFixture<ApiServerFixture>
    {
        private const string Identity = "cn3000000001";
        private readonly ApiServerFixture _server;

        public ShopDownloadTests(ApiServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void A_shops_selling_skus_come_down_with_stock_price_and_category_names()
        {
            // The purchase flag and gateway setting are set before the gateway server starts and
            // is seeded, and the server is disposed only after ProgramHost.Run returns.
            _server.Admin("SetPurchase", new { shopIdentity = Identity, purchased = true });
            int port = ApiServerFixture.FreePort();
            ApiServerFixture.SetSetting("AliGatewayUri", string.Format("http://127.0.0.1:{0}/openapi/", port));
            using (var ali = new AliServer(port))
            {
                ali.Start();
                ali.AddCategory(Identity, JObject.Parse("{id:11,parentId:0,level:1,isleaf:true,names:{zh:'围巾',en:'Scarves'}}"));
                ali.AddProduct(Identity, JObject.Parse("{productId:501,subject:'Silk scarf',categoryId:11,imageURLs:'http://img.example/1.jpg?x=1;http://img.example/2.jpg',productStatusType:'onSelling',aeopAeProductSKUs:[{skuCode:'SC-1',skuPrice:'12.5',ipmSkuStock:7}]}"));
                ali.AddProduct(Identity, JObject.Parse("{productId:502,subject:'Old hat',categoryId:11,productStatusType:'offline',aeopAeProductSKUs:[{skuCode:'HT-1',skuPrice:'3',ipmSkuStock:2}]}"));
                ProgramHost.Run(Download);
            }
        }

        private static void Download()
        {
            var member = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
            // The shop uses the same Identity the category and products were seeded under.
            var shop = new OnlineShop(31, ShopType.Ali, Identity) { Nickname = "download shop", Authrized = true };
            JSON.GTA.AppContext.SetAccount(member, null, new[] { shop });

            // The remaining arguments are null and a fresh BackgroundWorker on which no
            // cancellation is requested.
            var products = AliQmApi.Current.DownloadProduct(new JSON.GTA.ControlLibrary.ShopInfo(shop, 0), new[] { ProductStatus.onSelling }, null, new BackgroundWorker());

            var scarf = Assert.Single(products);
            Assert.Equal("SC-1", scarf.Sku);
            Assert.Equal(7, scarf.Quantity);
            Assert.Equal(12.5m, scarf.UnitCost);
            // imageURLs holds two URLs split by ';', the first with a query string; only the first
            // is kept, without its query.
            Assert.Equal("http://img.example/1.jpg", scarf.ImageUrl);
            Assert.Equal("围巾", scarf.CHDeclareName);
            Assert.Equal("Scarves", scarf.ENDeclareName);
        }
    }
}
