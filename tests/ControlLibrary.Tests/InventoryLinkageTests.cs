/*
 * Signs in to the fixture's server once per test instance, then drives the inventory client
 * directly: two products are added, their primary-SKU entries looked up for product ids, a
 * combination SKU saved with links carrying conversion ratios, and the links read back by SKU and
 * by id. The second save passes the first link's Id, and the read-back shows the link set replaced
 * rather than extended. The Collection attribute puts this class in the same xUnit collection as
 * the other ApiServer tests, so they don't run in parallel against the shared server.
 */
using System.Linq;
using Api.Tests;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The inventory link window (InventoryLinkage) saves a combination code with its linked products
    /// through the inventory client's mixed-SKU save and reads the links back with FindMixSkus, as its
    /// view model does; here against the stand-in server.
    /// </summary>
    [Collection("ApiServer")]
    public class InventoryLinkageTests : IClassFixture<ApiServerFixture>
    {
        public InventoryLinkageTests(ApiServerFixture server)
        {
            ContextInit.Ensure();
            // The password is sent as the MD5 hash from StringUtility, not as plain text.
            ApiClient.GtaLoginClient(ApiClient.GetLoginMemberInfo()).Login(new GtaLoginReq
            {
                Account = ApiServerFixture.Account,
                Password = StringUtility.StringToMD5Hash(ApiServerFixture.Password),
                Version = "1.0",
            });
        }

        [Fact]
        public void A_combination_is_saved_with_its_links_and_read_back()
        {
            var api = ApiClient.GetInventoryClient();
            api.AddOrUpdateProduct(new Product { Sku = "LNK-A", Name = "A" });
            api.AddOrUpdateProduct(new Product { Sku = "LNK-B", Name = "B" });
            // One page of 1000 is taken to hold every primary SKU; Single fails the test if a SKU
            // is missing or appears twice.
            var primaries = api.GetPrimarySkus(1, 1000).Items;
            var a = primaries.Single(s => s.Sku == "LNK-A");
            var b = primaries.Single(s => s.Sku == "LNK-B");

            Assert.True(api.SaveMixSkuInfo(new VirtualSku { Sku = "LNK-SET", Remark = "set" }, new[]
            {
                new InventoryEntity { Sku = a.Sku, ProductInfo = new Product { Id = a.ProductId, Sku = a.Sku }, ConversionRatio = 1 },
                new InventoryEntity { Sku = b.Sku, ProductInfo = new Product { Id = b.ProductId, Sku = b.Sku }, ConversionRatio = 2 },
            }, false));

            var links = api.FindMixSkusBySku("LNK-SET");
            // The product ids and ratios 1 and 2 are compared in save order, so the links must
            // come back in the order they were given.
            Assert.Equal(new[] { a.ProductId, b.ProductId }, links.Select(l => l.ProductId).ToArray());
            Assert.Equal(new[] { 1, 2 }, links.Select(l => l.ConversionRatio).ToArray());
            // The combination itself is flagged IsCombinationSku yet is kept out of the
            // primary-SKU list.
            Assert.True(api.GetProductBySku2("LNK-SET").IsCombinationSku);
            Assert.DoesNotContain(api.GetPrimarySkus(1, 1000).Items, s => s.Sku == "LNK-SET");

            // Saving again under the found id replaces the links.
            Assert.True(api.SaveMixSkuInfo(new VirtualSku { Id = links[0].Id, Sku = "LNK-SET" }, new[]
            {
                new InventoryEntity { Sku = a.Sku, ProductInfo = new Product { Id = a.ProductId, Sku = a.Sku }, ConversionRatio = 3 },
            }, false));
            var again = api.FindMixSkus(links[0].Id);
            Assert.Equal(a.ProductId, again.Single().ProductId);
            Assert.Equal(3, again.Single().ConversionRatio);
        }
    }
}
