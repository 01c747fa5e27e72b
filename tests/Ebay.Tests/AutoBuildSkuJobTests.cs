/*
 * Tests the SKU builder. The view model starts from a format made of one bracketed name per
 * variation attribute. Perform then writes each variation's SKU by putting that variation's own
 * values into the format.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.SKUControl;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The product editor's "auto-build SKU" button (AutoBuildSkuButton -> AutoBuildSkuCode window).
    /// </summary>
    public class AutoBuildSkuJobTests
    {
        [Fact]
        public void EachVariationGetsTheFormatWithItsOwnValues()
        {
            var product = new EbayItemBusinessProduct
            {
                VariationSpecificsSet = new[] { new EbayItemAttr { Name = "Color" }, new EbayItemAttr { Name = "Size" } },
                Variation = new[]
                {
                    new EbayItemVariation { VariationSpecifics = new[] { new EbayItemAttr { Name = "Color", Value = new[] { "Red" } }, new EbayItemAttr { Name = "Size", Value = new[] { "M" } } } },
                    new EbayItemVariation { VariationSpecifics = new[] { new EbayItemAttr { Name = "Color", Value = new[] { "Blue" } }, new EbayItemAttr { Name = "Size", Value = new[] { "L" } } } },
                },
            };
            var model = new AutoBuildSkuCodeViewModel(product);
            // The default format is built from VariationSpecificsSet, Color then Size.
            Assert.Equal("Code-[Color]-[Size]", model.BuildFormat);

            model.BuildFormat = "MUG-[Color]-[Size]";
            model.Perform();

            // "MUG-[Color]-[Size]" with Red and M gives "MUG-Red-M", and with Blue and L gives
            // "MUG-Blue-L".
            Assert.Equal("MUG-Red-M", product.Variation[0].SKU);
            Assert.Equal("MUG-Blue-L", product.Variation[1].SKU);
        }
    }
}
