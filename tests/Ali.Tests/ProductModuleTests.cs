/*
 * Runs the product batch-edit models and processors, the brand and certification helpers and the
 * picture upload, against products built in memory or served by a StandIn. Several tests go
 * through RunAction, which selects a processor by index, sets its argument and then calls the
 * model's Process with the product by ref, in the order the action item uses. The classes that
 * open a StandIn share one xUnit collection, so their tests do not run in parallel; each opens its
 * own StandIn in a using block and seeds categories, attributes or files before acting.
 */
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The batch edit (017 JSON.GTA.Ali.BatchEdit): a model's selected processor, with the argument
    /// the window's processor panel sets, run on a product the way an action item runs it
    /// (ActionItem.Process: Model.Process(ref product, SelectedProcessorIndex, Argument)).
    /// </summary>
    public class ProductModuleTests
    {
        /// <summary>
        /// Runs once, before the class's first test: ExecPath is evaluated on a pool thread and
        /// awaited before the settings file is checked.
        /// </summary>
        static ProductModuleTests()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            // CreateOrUpgrade is called only when the file is absent, so a settings store left by
            // an earlier run is reused as it is.
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        /// <summary>
        /// Builds a product with one SKU per entry of skuPrices; each SKU has no properties and a
        /// stock of 10. For example, ProductWithSkus(10, 5, 20, 30) gives price 10, stock 5 and two
        /// SKUs priced 20 and 30.
        /// </summary>
        private static AliProduct ProductWithSkus(double price, long stock, params double[] skuPrices)
        {
            var product = new AliProduct { ProductPrice = price, IpmSkuStock = stock };
            // The SKU stock of 10 differs from both the product's stock and the replacement value
            // used below, so each assert can tell which stock was written.
            product.SkuPriceList = skuPrices.Select(p => new AliProductSkuPrice(new AliProductSkuProperty[0]) { SkuPrice = p, IpmSkuStock = 10 }).ToList().AsReadOnly();
            return product;
        }

        /// <summary>
        /// Returns what the model's Process returns; the product may be replaced through ref, so
        /// callers read the edited values from their own variable afterwards.
        /// </summary>
        private static bool RunAction(IModel model, int processorIndex, object argument, ref AliProduct product)
        {
            model.SelectedProcessorIndex = processorIndex;
            IProcessor processor = model.GetSelectedProcessor();
            processor.GetArgument(); // the processor's panel shows its default before the user types
            processor.SetArgument(argument);
            // Passes the argument read back from the processor rather than the raw value, so the
            // value goes through the processor's own argument handling first.
            return model.Process(ref product, model.SelectedProcessorIndex, processor.GetArgument());
        }

        [Fact]
        public void PriceEditRaisesTheProductAndEverySkuPrice()
        {
            AliProduct product = ProductWithSkus(10, 5, 20, 30);
            var model = new ProductPrice();
            // The processor is found by its type rather than by a fixed index, so the test does
            // not depend on the order of model.Processors.
            int addPercentage = model.Processors.ToList().FindIndex(p => p is AddPercentageProcessor);

            // With 10 percent: the product price goes 10 → 11, and the SKU prices go 20 → 22 and
            // 30 → 33.
            Assert.True(RunAction(model, addPercentage, 10d, ref product));

            // Compared to two decimal places, which tolerates floating-point error from the
            // percentage.
            Assert.Equal(11, product.ProductPrice, 2);
            Assert.Equal(new[] { 22d, 33d }, product.SkuPriceList.Select(s => System.Math.Round(s.SkuPrice, 2)));
        }

        [Fact]
        public void StockEditSetsEverySkuStockAndLeavesTheProductStock()
        {
            AliProduct product = ProductWithSkus(10, 5, 20, 30);
            var model = new ProductIpmSkuStock();
            int replace = model.Processors.ToList().FindIndex(p => p is ReplaceNumberProcessor);

            Assert.True(RunAction(model, replace, 99d, ref product));

            // Every SKU stock goes from 10 to 99.
            Assert.Equal(new[] { 99, 99 }, product.SkuPriceList.Select(s => (int)s.IpmSkuStock));
            // The product-level stock stays at the 5 set by ProductWithSkus.
            Assert.Equal(5, product.IpmSkuStock);
        }

        [Fact]
        public void AddImagePutsTheImageAtItsPlaceAndKeepsSixImages()
        {
            var product = new AliProduct { Images = AliProductImage.Create(new[] { 1, 2, 3, 4, 5, 6 }.Select(i => "https://img.example/" + i + ".jpg").ToArray()) };
            // The processor is used directly, without a model; the address function it is given is
            // not the one asserted, because the test sets Uri itself.
            var processor = new JSON.GTA.Ali.BatchEdit.Processor.AddImageProcessor(null, () => "https://img.example/bank.jpg");
            var argument = (JSON.GTA.Ali.BatchEdit.Processor.AddImageProcessor.Info)processor.GetArgument();
            // Position 3 puts the new image third: 1, 2, new, 3, 4, 5, with image 6 dropped so the
            // count stays six.
            argument.Postion = 3;
            argument.Uri = "https://img.example/new.jpg";

            product = (AliProduct)processor.Process(product, argument);

            // The prefix and suffix are stripped so the order can be compared as short names.
            Assert.Equal(new[] { "1", "2", "new", "3", "4", "5" }, product.Images.Select(i => i.ImageUri.Replace("https://img.example/", "").Replace(".jpg", "")));
        }

        [Fact]
        public void TitleEditPutsTextBeforeTheTitleInEveryLanguage()
        {
            // This test also needs the Maintainer store, besides the settings store the static
            // constructor prepares.
            new JSON.GTA.DAL.DB.Maintainer().CreateOrUpgrade();
            var product = new AliProduct
            {
                SubjectList = new[] { new CommonModel("en_US", "Cotton scarf"), new CommonModel("fr_FR", "Echarpe") }.ToList().AsReadOnly()
            };
            // With LocaleType "-1" the edit reaches both subjects, en_US and fr_FR, as the asserts
            // check.
            var model = new Subject { LocaleType = "-1" };
            int frontAdd = model.Processors.ToList().FindIndex(p => p is JSON.GTA.Ali.BatchEdit.Processor.FrontAddTextMultilingual);

            // The trailing space in "New " separates it from the title: "Cotton scarf" becomes
            // "New Cotton scarf".
            Assert.True(RunAction(model, frontAdd, "New ", ref product));

            Assert.Equal("New Cotton scarf", product.SubjectList.Single(s => s.Name == "en_US").Value);
            Assert.Equal("New Echarpe", product.SubjectList.Single(s => s.Name == "fr_FR").Value);
        }

        [Fact]
        public void ReplaceDetailModuleSwapsTheModuleInTheDescription()
        {
            var source = new ProductDetailModuleInfo { Id = 1, Name = "Old", Type = ModuleType.Custom };
            var target = new ProductDetailModuleInfo { Id = 2, Name = "New", Type = ModuleType.Relation };
            // One en_US locale with two detail parts: a dynamic entry naming module 1, and an HTML
            // part whose text is followed by the source module's HTML.
            var details = new System.Collections.Generic.List<DeTailLocale>
            {
                new DeTailLocale
                {
                    LocaleType = Locale.en_US,
                    WebDetail = new System.Collections.Generic.List<ProductDetailNew>
                    {
                        new ProductDetailNewForDynamic { ModuleId = 1, ModuleName = "Old", MarketingType = ModuleType.Custom },
                        new ProductDetailNewForHtml { Contents = "<p>text</p>" + source.ToHtml() }
                    }
                }
            };
            var processor = new JSON.GTA.Ali.BatchEdit.Processor.ReplaceProductDetailModuleProcessor();

            // Convert edits the details list in place; the asserts read the same list afterwards.
            processor.Convert(details, Locale.en_US, new JSON.GTA.Ali.BatchEdit.Processor.ReplaceProductDetailModuleProcessor.Info { Source = source, Target = target });

            var module = details[0].WebDetail.OfType<ProductDetailNewForDynamic>().Single();
            Assert.Equal(2, module.ModuleId);
            Assert.Equal(ModuleType.Relation, module.MarketingType);
            // The text before the module is kept, and only the module's HTML is swapped for the
            // target's.
            Assert.Equal("<p>text</p>" + target.ToHtml(), details[0].WebDetail.OfType<ProductDetailNewForHtml>().Single().Contents);
        }

        [Fact]
        public void EuResponsiblePersonEditSetsItOnTheCategorysProductsOnly()
        {
            var shop = new JSON.GTA.Entity.OnlineShop(7, JSON.GTA.API.Contract.ShopType.Ali, "cn1");
            var model = new MsrEuModel(shop);
            var argument = new JSON.GTA.Ali.BatchEdit.Processor.AlterMsrEuProcessor.Info { CategoryId = 11, MsrEuId = "5001", MsrEuName = "EU Rep" };
            var inCategory = new AliProduct { CategoryId = 11 };
            var other = new AliProduct { CategoryId = 12, MsrEuId = "42", MsrEuName = "Other" };

            // The product in category 11 matches the argument's CategoryId, so the edit applies
            // and returns true.
            Assert.True(RunAction(model, 0, argument, ref inCategory));
            // The return value is not asserted for the product in category 12; only its unchanged
            // MsrEuId "42" is checked.
            RunAction(model, 0, argument, ref other);

            Assert.Equal("5001", inCategory.MsrEuId);
            Assert.Equal("EU Rep", inCategory.MsrEuName);
            Assert.Equal("42", other.MsrEuId);
        }
    }

    /// <summary>
    /// The batch edit's brand model over the category's attributes (021 ProductCategory2BLL, the stand-in's category).
    /// </summary>
    [Collection("stand-in")]
    public class ProductBrandEditTests
    {
        /// <summary>
        /// Seeds category 10 with leaf 11, whose single required list-box attribute 2 has the
        /// values 201 and 202. The expected brand value is 202, not 201, which is listed first.
        /// </summary>
        [Fact]
        public void DefaultBrandEditPutsTheCategorysBrandIntoTheProductProperties()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, Newtonsoft.Json.Linq.JObject.Parse("{id:10,parentId:0,level:1,isleaf:false,names:{zh:'服装',en:'Apparel'}}"));
                standIn.Server.AddCategory(StandIn.ShopIdentity, Newtonsoft.Json.Linq.JObject.Parse("{id:11,parentId:10,level:2,isleaf:true,names:{zh:'围巾',en:'Scarves'}}"));
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 11, Newtonsoft.Json.Linq.JArray.Parse(@"[
                    {id:2,names:{zh:'品牌'},required:true,attributeShowTypeValue:'list_box',values:[{id:201,names:{zh:'无',en:'None'}},{id:202,names:{zh:'甲',en:'Acme'}}]}]"));
                // the product editor has loaded the category's attributes before
                JSON.GTA.Ali.BLL.ProductCategory2BLL.CreateInstance(standIn.Shop).GetProductAttributes(11, true);
                var product = new AliProduct { CategoryId = 11 };
                var model = new BrandModels(standIn.Shop);
                model.SelectedProcessorIndex = model.Processors.ToList().FindIndex(p => p is JSON.GTA.Ali.BatchEdit.Processor.DefaultBrandFirstItemProcessor);
                IProcessor processor = model.GetSelectedProcessor();

                // The processor's default argument is used as is, without SetArgument.
                Assert.True(model.Process(ref product, model.SelectedProcessorIndex, processor.GetArgument()));

                // Assert.Single also checks that the edit added exactly one property.
                var brand = Assert.Single(product.PropertyList);
                Assert.Equal(2, brand.AttrId);
                Assert.Equal(202, brand.AttrValueId);
            }
        }
    }

    /// <summary>
    /// The product page's certification window (017 Authentication): its view model groups the
    /// selected products by category and keeps the categories whose attributes hold "认证".
    /// </summary>
    [Collection("stand-in")]
    public class ProductCertificationTests
    {
        /// <summary>
        /// Category 21 has attribute 348, category 22 has only attribute 2, and product 3 has no
        /// category (0). Only 21 becomes a row, holding products 1 and 2, while 3 and 4 are
        /// unsupported.
        /// </summary>
        [Fact]
        public void CertificationRowsAreTheCategoriesWithTheAttributeTheRestIsUnsupported()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, Newtonsoft.Json.Linq.JObject.Parse("{id:20,parentId:0,level:1,isleaf:false,names:{zh:'玩具',en:'Toys'}}"));
                standIn.Server.AddCategory(StandIn.ShopIdentity, Newtonsoft.Json.Linq.JObject.Parse("{id:21,parentId:20,level:2,isleaf:true,names:{zh:'积木',en:'Blocks'}}"));
                standIn.Server.AddCategory(StandIn.ShopIdentity, Newtonsoft.Json.Linq.JObject.Parse("{id:22,parentId:20,level:2,isleaf:true,names:{zh:'玩偶',en:'Dolls'}}"));
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 21, Newtonsoft.Json.Linq.JArray.Parse(@"[
                    {id:348,names:{zh:'认证'},attributeShowTypeValue:'check_box',values:[{id:1,names:{zh:'CE',en:'CE'}}]}]"));
                standIn.Server.SetAttributes(StandIn.ShopIdentity, 22, Newtonsoft.Json.Linq.JArray.Parse(@"[
                    {id:2,names:{zh:'品牌'},attributeShowTypeValue:'list_box',values:[{id:201,names:{zh:'无',en:'None'}}]}]"));
                var items = new[]
                {
                    new AliProductItem { ID = 1, CategoryId = 21 },
                    new AliProductItem { ID = 2, CategoryId = 21 },
                    new AliProductItem { ID = 3, CategoryId = 0 },
                    new AliProductItem { ID = 4, CategoryId = 22 },
                };
                // the window's view model loads the rows in the background as it is made
                var viewModel = new JSON.GTA.Ali.Views.AuthenticationViewModels(items, standIn.Shop);
                // Polls up to 200 times at 50 ms, about 10 seconds, and stops as soon as loading
                // ends.
                for (int i = 0; i < 200 && viewModel.IsWaiting; i++)
                    System.Threading.Thread.Sleep(50);

                // Fails here if the background load is still running after the polling.
                Assert.False(viewModel.IsWaiting);
                var row = Assert.Single(viewModel.Data);

                Assert.Equal(21, row.CategoryID);
                Assert.Equal(new[] { 1, 2 }, row.ProductIDs);
                Assert.Equal(348, row.BasicAttribute.Id);
                Assert.Equal(new[] { 3, 4 }, viewModel.NonsupportProduct);
            }
        }
    }

    /// <summary>
    /// The product page's picture upload (017 ALiImages, as the editor and the page's image download
    /// use it): local pictures go into the shop's photo bank, addresses stay; a repeat upload answers
    /// the bank's address of the same picture.
    /// </summary>
    [Collection("stand-in")]
    public class ProductPictureUploadTests
    {
        [Fact]
        public void LocalPicturesAreReplacedByThePhotoBankAddressesAndAddressesStay()
        {
            using (var standIn = new StandIn())
            {
                // Writes a four-byte file into the StandIn's folder for the upload to read.
                string picture = System.IO.Path.Combine(standIn.Folder, "red.jpg");
                System.IO.File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
                var images = new JSON.GTA.Ali.ViewModels.ALiImages(standIn.Shop);

                // The same local path is passed twice, with a web address between the two.
                string[] result = images.Aliimages(new[] { picture, "https://ae01.example/9.jpg", picture });

                Assert.StartsWith("https://", result[0]);
                Assert.Equal("https://ae01.example/9.jpg", result[1]);
                // The repeat upload answers the same bank address as the first.
                Assert.Equal(result[0], result[2]);
                // Only one photo reaches the bank, even though the picture was passed twice.
                Assert.Single(standIn.Server.GetShop(StandIn.ShopIdentity).Photos);
            }
        }
    }
}

