/*
 * Publishes a product through ProductQmApi.PublishNew to the StandIn's server and checks the JSON
 * stored there. It also checks that an empty subject is refused with AliApiException, leaving
 * ProductId null and no product on the server. NewProduct fills every field the tests use, so the
 * two cases differ only in the subject.
 */
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Exceptions;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// A product published to the gateway, and refused there when a required field is empty.
    /// (The product's own rules, VerifyObject's, are not asserted here: under Mono every type's
    /// Type.GUID is empty, so 123's rule cache mixes the rules of the entity types a run builds.)
    /// </summary>
    [Collection("stand-in")]
    public class ProductTests
    {
        private static AliProduct NewProduct(string subject)
        {
            return new AliProduct
            {
                Subject = subject,
                CategoryId = 200000345,
                UnitID = 100000015,
                Detail = "<p>cotton scarf</p>",
                Images = AliProductImage.Create(new[] { "https://img.example/a.jpg", "https://img.example/b.jpg" }),
                DeliveryTime = 7,
                PromiseTemplateID = 11,
                FreightTemplateId = 22,
                GrossWeight = 0.2,
                PackageLength = 20,
                PackageWidth = 15,
                PackageHeight = 3,
                ProductPrice = 12.5,
                IpmSkuStock = 30,
                SkuCode = "SC-1",
            };
        }

        [Fact]
        public void ProductIsPublishedToTheGatewayAndGetsItsId()
        {
            using (var standIn = new StandIn())
            {
                AliProduct product = NewProduct("Cotton scarf");

                // On success, PublishNew sets ProductId on the product object passed in, which the
                // next assert reads.
                Assert.True(ProductQmApi.EnsureInstance(standIn.Shop).PublishNew(product, false));

                Assert.True(product.ProductId > 0);
                var online = standIn.Server.GetShop(StandIn.ShopIdentity).Products.Single();
                Assert.Equal(product.ProductId.Value, (long)online["productId"]);
                Assert.Equal("Cotton scarf", (string)online["subject"]);
                // The two image addresses reach the server joined by a semicolon, in order.
                Assert.Equal("https://img.example/a.jpg;https://img.example/b.jpg", (string)online["imageURLs"]);
                // The product has no SKU list, so its price of 12.5 is expected as the first SKU's
                // price on the server.
                Assert.Equal(12.5, (double)online["aeopAeProductSKUs"][0]["skuPrice"]);
            }
        }

        [Fact]
        public void ProductWithAnEmptyRequiredFieldIsRefusedByTheGateway()
        {
            using (var standIn = new StandIn())
            {
                AliProduct product = NewProduct("");

                Assert.Throws<AliApiException>(() => ProductQmApi.EnsureInstance(standIn.Shop).PublishNew(product, false));
                // The refusal leaves the product without an id.
                Assert.Null(product.ProductId);
                Assert.Empty(standIn.Server.GetShop(StandIn.ShopIdentity).Products);
            }
        }
    }
}
