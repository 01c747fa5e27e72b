/*
 * Checks AliToMagentoConverter. An AliProduct becomes a new, enabled MgtProduct for Magento,
 * marked as coming from Ali, with its description's links emptied, and any other input gives null.
 * It also checks MgtProductSource's per-property error indexer and its Error summary, where an
 * empty string means valid.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Magento.DataConverters;
using JSON.GTA.Magento.Entity;
using Xunit;
using ShopType = JSON.GTA.API.Contract.ShopType;

namespace Magento.Tests
{
    /// <summary>
    /// An AliExpress product converted to a Magento product (103's converter, as 106's plug-in calls it).
    /// </summary>
    public class ConverterTests
    {
        [Fact]
        public void AliProductIsConvertedToANewMagentoProduct()
        {
            var ali = new AliProduct
            {
                Subject = "Cotton scarf",
                Keyword = "scarf",
                Detail = "<p>soft <a href=\"http://x.example/a.html\">more</a></p>",
                SkuCode = "SC-1",
                GrossWeight = 0.2,
                ProductPrice = 12.5,
            };

            var product = (MgtProduct)new AliToMagentoConverter().ConvertFrom(ali);

            Assert.Equal("Cotton scarf", product.Subject);
            Assert.Equal("SC-1", product.Sku);
            // The href attribute and its value are replaced by #, and the link text stays.
            Assert.Equal("<p>soft <a #>more</a></p>", product.Description);
            Assert.Equal(MgtProductLocalStatus.New, product.LocalStatus);
            Assert.Equal(MgtProductStatus.Enabled, product.Status);
            Assert.Equal(ShopType.Ali, product.FromShopType);
            Assert.Equal(ShopType.Magento, product.ShopType);
        }

        [Fact]
        public void AnythingButAnAliProductGivesNull()
        {
            Assert.Null(new AliToMagentoConverter().ConvertFrom(new MgtProduct()));
        }

        [Fact]
        public void ProductSourceNeedsATitleAndAnAbsoluteUri()
        {
            var source = new MgtProductSource { Title = "factory", Uri = "not a uri" };
            // The indexer gives an empty string for a valid property: Title is set, but Uri is not
            // absolute, so it gets a message.
            Assert.Equal(string.Empty, source["Title"]);
            Assert.NotEqual(string.Empty, source["Uri"]);
            // A missing Title is an error even when the Uri is valid.
            Assert.NotEqual(string.Empty, new MgtProductSource { Uri = "https://a.example/1" }["Title"]);
            Assert.Equal(string.Empty, new MgtProductSource { Title = "t", Uri = "https://a.example/1" }.Error);
        }
    }
}
