using System;
using System.Linq;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Utilities;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The products page's download: the shop's listings fetched from eBay into the shop's product
    /// store, listed on the page and read back whole.
    /// </summary>
    public class ProductStoreJobTests : IClassFixture<ApiServerFixture>
    {
        [Fact]
        public void DownloadedListingsAreStoredListedAndReadBack()
        {
            ProgramHost.Run(DownloadAndReadBack);
        }

        static void DownloadAndReadBack()
        {
            var shop = ProgramHost.CreateShop();
            // signed in to the program's server (the product images' watermark settings come from it)
            var member = ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
            JSON.GTA.AppContext.SetAccount(member, null, new[] { shop });
            using (var server = ProgramHost.StartServer())
            {
                server.AddListing(Fixtures.Listing());
                var bll = ProductBLL.CreateInstance(shop);
                bll.BeginInitialize(); // the page loads the store first
                // the listings on sale, as the page downloads them
                bll.DownloadProduct(DateTime.Now.AddDays(-30), DateTime.Now, true, true, 0, null);
                Assert.Equal(10, Assert.Single(bll.Data).QuantityAvailable);
                // all listings of a period: the stored one is covered, not added again
                bll.DownloadProduct(DateTime.Now.AddDays(-30), DateTime.Now, false, true, 0, null);

                bll.BeginInitialize();
                var listed = Assert.Single(bll.Data);
                Assert.Equal("110000000500", listed.ItemID);
                var product = bll.GetOneProduct(listed.SeqID);
                Assert.Equal("Blue ceramic mug", product.Title);
                Assert.Equal("MUG-BLUE", product.SKU);
                Assert.Equal(12.5, product.StartPrice);
            }
        }
    }
}
