/*
 * Tests three parts of product editing. Pictures are uploaded through ALiImages into the StandIn
 * shop's photo bank. A captured product's attributes and SKU variants are turned into an
 * AliProduct by ProductImport.SetProductAttr. Values from a batch import are matched against a SKU
 * attribute's values. The static constructor prepares the settings store once, before any test of
 * the class runs. The import test registers a category and its attributes on the server and reads
 * them through ProductCategory2BLL before importing, so the attribute ids 2, 3 and 14 it maps to
 * are known.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.CaptureData;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using Xunit;
using Product = JSON.GTA.Ali.BLL.Product;

namespace Ali.Tests
{
    /// <summary>
    /// The product editor's picture upload (017 ALiImages): local pictures go into the shop's photo bank
    /// and come back as its URLs, pictures already online are kept, and a full bank stops the upload.
    /// The import of a captured product into the editor (017 ProductImport.SetProductAttr, which the
    /// editor's category change calls too): mapped attributes and SKU values become the product's
    /// properties and SKU rows priced from the captured variants. The batch import's SKU-value matching
    /// (BatchImportProductViewModel.MatchSkuAttribute over the category's SKU attribute).
    /// </summary>
    [Collection("stand-in")]
    public class ProductEditorTests
    {
        /// <summary>
        /// Runs once, before the first test of the class. It reads AppContext.ExecPath on a pool
        /// thread and blocks until that returns, then creates the settings database only if its
        /// file is missing, so an existing store is left as it is.
        /// </summary>
        static ProductEditorTests()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!File.Exists(DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        [Fact]
        public void LocalPicturesGoIntoThePhotoBankAndAFullBankStopsTheUpload()
        {
            using (var standIn = new StandIn())
            {
                // The local picture is written into the StandIn folder; the second entry of the
                // upload is an https URL, which should come back unchanged.
                string picture = Path.Combine(standIn.Folder, "red.jpg");
                File.WriteAllBytes(picture, new byte[] { 1, 2, 3, 4 });
                var images = new ALiImages(standIn.Shop);

                // The returned array follows the input order: index 0 is the uploaded local file
                // and index 1 the online picture.
                string[] uploaded = images.Aliimages(new[] { picture, "https://ae01.example/online.jpg" });

                Assert.StartsWith("https://", uploaded[0]);
                // The result for the local file must be a new https URL, not the local path that
                // was passed in.
                Assert.NotEqual(picture, uploaded[0]);
                Assert.Equal("https://ae01.example/online.jpg", uploaded[1]);
                // Only the local picture goes into the bank, so the bank holds exactly one photo
                // after the first call.
                Assert.Single(standIn.Server.GetShop(StandIn.ShopIdentity).Photos);
                // The bank's capacity is cut to 5 and the picture's content changed, so the next
                // upload must throw ImageBankFullException rather than return URLs.
                standIn.Server.GetShop(StandIn.ShopIdentity).PhotoCapacity = 5;
                File.WriteAllBytes(picture, new byte[] { 5, 6 });
                Assert.Throws<JSON.GTA.Ali.Exceptions.ImageBankFullException>(() => images.Aliimages(new[] { picture }));
            }
        }
        /// <summary>
        /// Same id as the category JSON below; the attributes are registered under it and the
        /// imported product must end up in it.
        /// </summary>
        private const long CategoryId = 4711;

        [Fact]
        public void TheImportMapsAttributesAndPricesTheSkuRowsFromTheCapturedVariants()
        {
            using (var standIn = new StandIn())
            {
                standIn.Server.AddCategory(StandIn.ShopIdentity, JObject.Parse("{id:4711,parentId:0,level:1,isleaf:true,names:{zh:'连衣裙',en:'Dresses'}}"));
                // Attribute 14 is the SKU attribute with values 29 and 30, attribute 2 a list with
                // value 201, and attribute 3 a free text input.
                standIn.Server.SetAttributes(StandIn.ShopIdentity, CategoryId, JArray.Parse(@"[
                    {id:14,names:{zh:'颜色',en:'Color'},sku:true,spec:1,attributeShowTypeValue:'check_box',values:[{id:29,names:{zh:'红色',en:'Red'}},{id:30,names:{zh:'蓝色',en:'Blue'}}]},
                    {id:2,names:{zh:'品牌',en:'Brand'},attributeShowTypeValue:'list_box',values:[{id:201,names:{zh:'无',en:'None'}}]},
                    {id:3,names:{zh:'材质',en:'Material'},attributeShowTypeValue:'input',inputType:'STRING'}]"));
                // The result is discarded; the call is made so that the category's attributes are
                // read before the import runs.
                ProductCategory2BLL.CreateInstance(standIn.Shop).GetProductAttributes(CategoryId, true);
                // Builds a captured variant with one SKU property named 颜色, carrying the given
                // value name, and with the given store code.
                Func<string, string, SkuPriceProperty> variant = (name, store) => new SkuPriceProperty
                {
                    SkuPropertyList = new[] { new ProductProperty { PropertyName = "颜色", PropertyValueName = name } },
                    StoreCode = store,
                };
                // Red sets Price and blue only ActivityPrice; the last assertion expects SKU
                // prices 12.5 and 9, so each row takes the price its variant carries.
                var red = variant("红", "R1"); red.Price = 12.5; red.Stock = 4;
                var blue = variant("蓝", "B1"); blue.ActivityPrice = 9; blue.Stock = 6;
                // Brand (2) has one value mapped to 201 and one unmatched value without a target;
                // the expected result keeps only 201. Material (3) has no value mappings, and its
                // text Cotton comes from the CaptureSourceAttr entry with the same source name 面料.
                // The colour value 绿 maps to 99, which attribute 14 doesn't have and no variant
                // uses.
                var mapping = new MappingModel
                {
                    TargeCategoryId = CategoryId,
                    TargeCategoryName = "Dresses",
                    SourceProductInfo = new CaptureProduct { PriceSkuList = new[] { red, blue } },
                    CaptureSourceAttr = new List<CaptureAttrMapping> { new CaptureAttrMapping { SourceAttrName = "面料", CaptureAttrValueMappings = new List<CaptureAttrValueMapping> { new CaptureAttrValueMapping { SourceAttrValueName = "Cotton" } } } },
                    CaptureAttrMappings = new List<CaptureAttrMapping>
                    {
                        new CaptureAttrMapping { SourceAttrName = "牌子", TargeAttrId = 2, CaptureAttrValueMappings = new List<CaptureAttrValueMapping> { new CaptureAttrValueMapping { TargeAttrValueId = 201 }, new CaptureAttrValueMapping { SourceAttrValueName = "unmatched" } } },
                        new CaptureAttrMapping { SourceAttrName = "面料", TargeAttrId = 3 },
                    },
                    CaptureSkuMappings = new List<CaptureAttrMapping> { new CaptureAttrMapping { SourceAttrName = "颜色", TargeAttrId = 14, CaptureAttrValueMappings = new List<CaptureAttrValueMapping>
                    {
                        new CaptureAttrValueMapping { SourceAttrValueName = "红", TargeAttrValueId = 29 },
                        new CaptureAttrValueMapping { SourceAttrValueName = "蓝", TargeAttrValueId = 30 },
                        new CaptureAttrValueMapping { SourceAttrValueName = "绿", TargeAttrValueId = 99 },
                    } } },
                };
                var product = new AliProduct();

                ProductImport.SetProductAttr(product, mapping, Product.EnsureInstance(standIn.Shop, false));

                Assert.Equal(CategoryId, product.CategoryId);
                // Each property is written as "attr:valueId:text": a list value leaves the text
                // empty ("2:201:") and an input leaves the value id empty ("3::Cotton").
                Assert.Equal(new[] { "2:201:", "3::Cotton" }, product.PropertyList.Select(p => p.AttrId + ":" + p.AttrValueId + ":" + p.AttrValue));
                Assert.Equal("USD", product.Currency);
                Assert.Equal(new long[] { 29, 30 }, product.SkuPropertyList.Select(p => p.AttrValueId));
                // Each SKU row joins the value id, price, stock and code: red gives 29, 12.5, 4,
                // R1 and blue gives 30, 9, 6, B1.
                Assert.Equal(new[] { "29:12.5:4:R1", "30:9:6:B1" }, product.SkuPriceList.Select(s => s.SkuPropertyList.Single().AttrValueId + ":" + s.SkuPrice + ":" + s.IpmSkuStock + ":" + s.SkuCode));
            }
        }

        [Fact]
        public void BatchImportSkuMatchingOffersAnEmptyChoiceAndNeverPicksItForACapturedValue()
        {
            // Colour attribute 14 with two values, 29 (红色) and 31 (白色).
            var color = new AliProductAttribute2ForSku(14, new AliNames2(new Dictionary<string, string> { { "zh", "颜色" }, { "en", "Color" } }), AliProductAttributeShowTypes.check_box, null, false, false, true,
                new List<AliProductAttributeValue2>
                {
                    new AliProductAttributeValue2(29, new AliNames2(new Dictionary<string, string> { { "zh", "红色" }, { "en", "Red" } })),
                    new AliProductAttributeValue2(31, new AliNames2(new Dictionary<string, string> { { "zh", "白色" }, { "en", "White" } })),
                }, 1, true, true, null);
            // Called twice on purpose; the value list is then expected to hold one empty value
            // with id 0 ahead of 29 and 31, not two.
            color.ConvertValues();
            color.ConvertValues();
            var match = new BatchImportProductViewModel.MatchSkuAttribute(color, new[] { "颜色" })
            {
                // One captured product whose colour holds three values in a single comma-separated
                // string; each value becomes its own row to match.
                ProductPropertyss = new[] { new[] { new ProductProperty { PropertyName = "颜色", PropertyValueName = "红色,黑色,绿色" } } },
            };

            // Setting the selected names is what makes MatchAttributeValue hold the rows checked
            // below.
            match.SelectedValues = new[] { "颜色" };

            Assert.Equal(new long[] { 0, 29, 31 }, color.Values.Select(v => v.Id));
            // A row with no chosen value is recorded as -1, so "no choice" can be told apart from
            // the empty value's id 0.
            var chosen = match.MatchAttributeValue.ToDictionary(v => v.SelectPropertyName, v => v.SelectAliAttributeValue == null ? -1 : v.SelectAliAttributeValue.Id);
            // 红色 gets 29, the value of the same name; 黑色 is expected to get 31, and 绿色 no choice
            // at all.
            Assert.Equal(29, chosen["红色"]);
            Assert.Equal(31, chosen["黑色"]);
            Assert.Equal(-1, chosen["绿色"]);
            // Every row offers all three values, including the empty one, even though none of the
            // rows has it chosen.
            Assert.All(match.MatchAttributeValue, v => Assert.Equal(3, v.Values.Length));
        }
    }
}
