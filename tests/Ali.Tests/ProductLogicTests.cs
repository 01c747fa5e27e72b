using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product editor's regional price templates (027 NationalQuoteConfiguration.AppliNational /
    /// AppliNational1 with a saved NewNationQuoteTemplate, as the editor's 应用模板 and the batch edit's
    /// template processors call them).
    /// </summary>
    public class ProductLogicTests
    {
        /// <summary>
        /// SKU rows are created in these tests, so the store must exist first.
        /// </summary>
        static ProductLogicTests()
        {
            EnsureSettingStore();
        }

        /// <summary>
        /// Internal so the other test classes can call it from their own static constructors.
        /// Creating the store only when the file is missing makes repeated calls harmless.
        /// </summary>
        internal static void EnsureSettingStore()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        /// <summary>
        /// Attribute id of the SKU property used on both SKUs and in the template rows.
        /// </summary>
        private const long Color = 14;

        /// <summary>
        /// Product priced 10 with the Old quote type and two SKUs of Color: value 100 priced 10 and
        /// value 101 priced 12, since the index i gives value id 100 + i.
        /// </summary>
        private static AliProduct ProductInRedAndBlue()
        {
            var product = new AliProduct { ProductPrice = 10, SelectNationalQuoteType = NationalQuoteType.Old };
            product.SkuPriceList = new[] { 10d, 12d }.Select((price, i) => new AliProductSkuPrice(new[] { new AliProductSkuProperty(Color, 100 + i) }) { SkuPrice = price }).ToList().AsReadOnly();
            return product;
        }

        /// <summary>
        /// Template cell: a country cell passes CountryAttrId with a null ValueId and the country
        /// code as its name.
        /// </summary>
        private static NationQuoteAttrPropertyValue Value(long attrId, long? valueId, string name)
        {
            return new NationQuoteAttrPropertyValue { AttributeId = attrId, ValueId = valueId, ValueName = name };
        }

        [Fact]
        public void ASkuTemplatePricesEachSkuAndCountryByItsMatchingRowAndLeavesTheModeToTheCaller()
        {
            var product = ProductInRedAndBlue();
            // Three rows: RU red at 5, RU blue at 7, and US red with an empty price.
            var template = new NewNationQuoteTemplate
            {
                ConfigurationType = NationalQuoteConfigurationType.Relative,
                NewAttrs = new[]
                {
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "RU"), Value(Color, 100, "red") }, Price = "5" },
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "RU"), Value(Color, 101, "blue") }, Price = "7" },
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "US"), Value(Color, 100, "red") }, Price = "" },
                }
            };

            // Fills product.NationalQuoteConfiguration from the template's NewAttrs.
            NationalQuoteConfiguration.AppliNational1(template, product);

            var configuration = product.NationalQuoteConfiguration;
            // Countries are selected in the order their rows first appear, and US counts even
            // though its only row has no price.
            Assert.Equal(new[] { "RU", "US" }, configuration.SelectCountry);
            Assert.Equal(NationalQuoteConfigurationType.Relative, configuration.ConfigurationType);
            // RU's per-SKU quotes sorted by value id: red (100) takes 5 from the first row and
            // blue (101) takes 7.
            var ru = configuration.NewNationalQuotes.Where(q => q.CountryCode == "RU").OrderBy(q => q.SkuProperty1.AttributeValueId).Select(q => q.QuotePrice);
            Assert.Equal(new[] { "5", "7" }, ru);
            // a row without a price sets nothing; country rows carry no SKU and match no SKU row
            Assert.All(configuration.NewNationalQuotes.Where(q => q.CountryCode == "US"), q => Assert.True(string.IsNullOrEmpty(q.QuotePrice)));
            // The country-level quotes get no price from these rows.
            Assert.All(configuration.OldNationalQuotes, q => Assert.True(string.IsNullOrEmpty(q.QuotePrice)));
            // The quote mode stays Old after the template is applied.
            Assert.Equal(NationalQuoteType.Old, product.SelectNationalQuoteType);
        }

        [Fact]
        public void ACountryTemplateTakesTheCheckedOrPricedCountriesOnly()
        {
            // FR has a price, ES is only checked, and DE is neither.
            var product = ProductInRedAndBlue();
            var countries = new NationQuoteAttrTemplate { AttributeId = NewNationQuoteTemplate.CountryAttrId, AttributeName = "国家" };
            countries.AttributeValues.AddRange(new[]
            {
                new NationQuoteAttrValueTeml { ValueName = "FR", Price = "3" },
                new NationQuoteAttrValueTeml { ValueName = "ES", IsChecked = true },
                new NationQuoteAttrValueTeml { ValueName = "DE" },
            });
            var template = new NewNationQuoteTemplate { ConfigurationType = NationalQuoteConfigurationType.Percentage, Attrs = new[] { countries } };

            // Works from the template's Attrs list, not from NewAttrs.
            NationalQuoteConfiguration.AppliNational(template, product);

            var configuration = product.NationalQuoteConfiguration;
            // DE is left out because it is neither checked nor priced.
            Assert.Equal(new[] { "FR", "ES" }, configuration.SelectCountry);
            Assert.Equal("3", configuration.OldNationalQuotes.Single(q => q.CountryCode == "FR").QuotePrice);
            // every SKU of a priced country takes the country's value
            Assert.Equal(new[] { "3", "3" }, configuration.NewNationalQuotes.Where(q => q.CountryCode == "FR").Select(q => q.QuotePrice));
            // DE gets no country-level quote row either.
            Assert.DoesNotContain(configuration.OldNationalQuotes, q => q.CountryCode == "DE");
        }
    }
}

namespace Ali.Tests
{
    using JSON.GTA.Ali.BLL;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The batch SKU stock window (017 BatchSkuStock, opened by the product page with its stock template
    /// and by the order pages): the template's products, stocks imported by SKU code, the changed stocks
    /// submitted to the gateway per product.
    /// </summary>
    [Collection("stand-in")]
    public class BatchSkuStockTests
    {
        /// <summary>
        /// Ensures the settings store before this class's SKU rows are built.
        /// </summary>
        static BatchSkuStockTests()
        {
            ProductLogicTests.EnsureSettingStore();
        }

        /// <summary>
        /// Online SKU JSON with no SKU properties, priced 5, with the given code and stock.
        /// </summary>
        private static JObject Sku(string code, int stock)
        {
            return new JObject { { "aeopSKUProperty", new JArray() }, { "skuCode", code }, { "ipmSkuStock", stock }, { "skuPrice", 5 } };
        }

        /// <summary>
        /// Online product JSON carrying the given SKU objects.
        /// </summary>
        private static JObject Online(long id, string subject, string status, params JObject[] skus)
        {
            return new JObject { { "productId", id }, { "subject", subject }, { "productStatusType", status }, { "aeopAeProductSKUs", new JArray(skus) } };
        }

        [Fact]
        public void TheTemplatesProductsTakeImportedStocksAndTheChangedOnesAreSubmittedPerProduct()
        {
            using (var standIn = new StandIn())
            {
                // Two products hold "scarf" in their title: 201 on sale with two SKUs and 203
                // offline; 202 is a hat on sale.
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(201, "Red scarf", "onSelling", Sku("S-1", 5), Sku("S-2", 7)));
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(202, "Blue hat", "onSelling", Sku("H-1", 3)));
                standIn.Server.AddProduct(StandIn.ShopIdentity, Online(203, "Old scarf", "offline", Sku("O-1", 1)));
                var bll = Product.EnsureInstance(standIn.Shop, false);
                // Downloads every product of the shop into the local store, so that stock options
                // can be read.
                bll.DownloadAll(true, default(ProductOnlineState[]), null, null);

                // the template: products on sale whose title holds "scarf"; chosen products: any state
                var scarf = bll.GetSkuStockOptions(null, new Templat { State = ProductOnlineState.onSelling, Title = "scarf" });
                // On-sale and title filters together leave only 201's SKUs, because 203 is
                // offline.
                Assert.Equal(new[] { "S-1", "S-2" }, scarf.Select(o => o.SkuCode).OrderBy(c => c).ToArray());
                // Options chosen by product id ignore the state, so offline 203's SKU is included.
                Assert.Equal(new[] { "H-1", "O-1" }, bll.GetSkuStockOptions(new long[] { 202, 203 }, null).Select(o => o.SkuCode).OrderBy(c => c).ToArray());
                // State unknown lifts the state filter: S-1, S-2 and O-1 make 3 options.
                Assert.Equal(3, bll.GetSkuStockOptions(null, new Templat { State = ProductOnlineState.unknown, Title = "scarf" }).Length);

                // imported by SKU code (any case): added to the stock, or replacing it
                scarf = scarf.OrderBy(o => o.SkuCode).ToArray();
                // "s-1" matches S-1 regardless of case and X-9 matches nothing, so 1 option is
                // matched; in add mode S-1 goes from 5 to 5 + 10 = 15.
                Assert.Equal(1, Product.ApplySkuStocks(scarf, new Dictionary<string, int> { { "s-1", 10 }, { "X-9", 4 } }, true));
                Assert.Equal(15, scarf[0].TargetIpmSkuStock);
                // In replace mode S-2's target stock becomes the imported 0, not 7 + 0.
                Product.ApplySkuStocks(scarf, new Dictionary<string, int> { { "S-2", 0 } }, false);
                Assert.Equal(0, scarf[1].TargetIpmSkuStock);

                // the hat's SKU is gone online: its product fails alone, with the gateway's reason
                var hat = bll.GetSkuStockOptions(new long[] { 202 }, null).Single();
                hat.TargetIpmSkuStock = 9;
                // The hat's SKUs are removed on the server, so submitting its stock has to fail.
                standIn.Server.GetShop(StandIn.ShopIdentity).Products.Single(p => (long)p["productId"] == 202)["aeopAeProductSKUs"] = new JArray();

                // Both products are submitted in one call, and the expected result is 1.
                Assert.Equal(1, bll.SubmitSkuStocks(scarf.Concat(new[] { hat }).ToArray()));

                var online = standIn.Server.GetShop(StandIn.ShopIdentity).Products.Single(p => (long)p["productId"] == 201)["aeopAeProductSKUs"];
                // Product 201's online SKUs now hold the submitted stocks 15 and 0.
                Assert.Equal(new[] { 15, 0 }, online.Select(s => (int)s["ipmSkuStock"]).ToArray());
                // Submitted options are no longer marked as changed; the hat stays changed, and
                // its message names its SKU code.
                Assert.All(scarf, o => Assert.False(o.IsChanged));
                Assert.True(hat.IsChanged);
                Assert.Contains("H-1", hat.Message);
                // the stocks are written back to the shop's product store
                Assert.Equal(new[] { 0, 15 }, bll.GetSkuStockOptions(new long[] { 201 }, null).Select(o => o.SourceIpmSkuStock).OrderBy(s => s).ToArray());
            }
        }
    }
}

namespace Ali.Tests
{
    using JSON.GTA.Ali.BLL;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The batch marketing-image window's save (017 BatchGenerateMarketing / BatchEditMarktering over
    /// 021 Product.UpdateBatchMarktering): slot 1 the 3:4 image, slot 2 the square one.
    /// </summary>
    [Collection("stand-in")]
    public class BatchMarketingImageTests
    {
        static BatchMarketingImageTests()
        {
            ProductLogicTests.EnsureSettingStore();
        }

        [Fact]
        public void GeneratedLocalImagesAreCopiedIntoTheProductsFolderAndOnlineOnesKeptAsMarketingImages()
        {
            using (var standIn = new StandIn())
            {
                // Product 301 has only an id and a subject: no SKUs and no status.
                standIn.Server.AddProduct(StandIn.ShopIdentity, new JObject { { "productId", 301L }, { "subject", "Lamp" } });
                var bll = Product.EnsureInstance(standIn.Shop, false);
                bll.DownloadAll(true, default(ProductOnlineState[]), null, null);
                // The local ID is what UpdateBatchMarktering and GetLocalProductById take, not the
                // online ProductId.
                int localId = bll.SummaryProducts.Single(p => p.ProductId == 301).ID;
                string generated = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "marketing-" + System.Guid.NewGuid().ToString("N") + ".jpg");
                System.IO.File.WriteAllBytes(generated, new byte[] { 1, 2, 3 });
                try
                {
                    // Slot "1" gets a local file URI and slot "2" an online URL.
                    bll.UpdateBatchMarktering(localId, new CommonModel("1", new System.Uri(generated).AbsoluteUri), new CommonModel("2", "https://ae01.alicdn.com/kf/square.jpg"));

                    var images = bll.GetLocalProductById(localId).MarketImages;
                    // The local image is stored as a copy at another path with the same bytes, so
                    // it stays after the temporary source file is deleted.
                    string copied = images.Single(m => m.Name == "1").Value;
                    Assert.NotEqual(generated, copied);
                    Assert.True(System.IO.File.Exists(copied));
                    Assert.Equal(new byte[] { 1, 2, 3 }, System.IO.File.ReadAllBytes(copied));
                    // The online URL is stored as it is.
                    Assert.Equal("https://ae01.alicdn.com/kf/square.jpg", images.Single(m => m.Name == "2").Value);
                }
                finally
                {
                    System.IO.File.Delete(generated);
                }
            }
        }
    }
}

namespace Ali.Tests
{
    using System.Collections.ObjectModel;
    using JSON.GTA.Entity;

    /// <summary>
    /// The vehicle-fitment picker (017 CarCascadeWindow/CarCascadeControl over BasicLibrary's cascade
    /// attributes) and what BatchCarCascadeWindow saves from a fitment template.
    /// </summary>
    public class CarCascadePickerTests
    {
        /// <summary>
        /// Cascade node whose value string is "attrId,valueId", at the given level under parent.
        /// </summary>
        private static CarCascadeAttr Attr(CarCascadeAttr parent, string name, long attrId, long valueId, byte level)
        {
            return new CarCascadeAttr(parent, 0, 0, 0, name, attrId + "," + valueId, level);
        }

        [Fact]
        public void TheSearchShowsMatchingChildrenByTheirFullNameAndTheTemplateSavesItsFilledLevels()
        {
            // Toyota at level 2 with Corolla and Camry at level 3; Camry is selected.
            var make = Attr(null, "Toyota", 1, 10, 2);
            var corolla = Attr(make, "Corolla", 2, 20, 3);
            var camry = Attr(make, "Camry", 2, 21, 3);
            make.Children = new ReadOnlyCollection<CarCascadeAttr>(new[] { corolla, camry });
            camry.IsSelected = true;

            // The full name joins the parent's name and the node's own name with a space.
            Assert.Equal("Toyota Corolla", corolla.FullDisplayName);
            // The filter matches "coro" in the full name regardless of case, so only Corolla is
            // displayed.
            make.Filter = a => a.FullDisplayName.IndexOf("coro", System.StringComparison.OrdinalIgnoreCase) >= 0;
            Assert.Equal(new[] { corolla }, make.DisplayChildren);
            // Camry is hidden by the filter yet still counted as selected.
            Assert.Equal(1, make.SelectedQty);
            make.Filter = null;
            // A null filter shows every child again.
            Assert.Equal(2, make.DisplayChildren.Length);

            // a template's levels: empty levels are skipped, each value becomes an attribute property
            var template = new CarCascadeValCollection(new IList<CarCascadeVal>[] { new[] { new CarCascadeVal(1, 10) }, null, new[] { new CarCascadeVal(2, 20), new CarCascadeVal(2, 21) } });
            // The null middle level is skipped, leaving levels of 1 and 2 values.
            Assert.Equal(new[] { 1, 2 }, template.GetLevels().Select(l => l.Count).ToArray());
        }
    }
}
