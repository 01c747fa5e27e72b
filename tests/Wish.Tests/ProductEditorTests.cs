/*
 * Exercises the product editor's jobs. These cover customs templates, the repeated-SKU lookup,
 * expanding variants from a template and converting another shop's product. They also cover the
 * old shop login, the capture box's import mark and batch save-as. Most bodies run through the
 * fixture's Run and start from NewStore, whose distinct shop IDs keep each test's store apart. The
 * variant-template test runs directly and needs no store. The capture-box test uses
 * ProgramHost.Run, and save-as also signs in and sets the account and current shop before using
 * the product view model.
 */
using System.Collections.Generic;
using System.Linq;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The product editor's jobs (126 Product/ProductViewModel, CustomsClearance, EditVariantTemplate over
    /// 128 ProductBLL and 130 WishProduct), the import from another shop (ProductImport's ProductConvers)
    /// and the old platform entry's shop login (IntoPlatformCommand's IShopAuth)
    /// </summary>
    [Collection("WishServer")]
    public class ProductEditorTests
    {
        private readonly WishServerFixture _fixture;

        public ProductEditorTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Creates the user database and a store for shop id, using the id's text as the shop's
        /// key, so each test that passes its own id gets its own data.
        /// </summary>
        static OnlineShop NewStore(int id)
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(id, ShopType.Wish, id.ToString()) { Nickname = "wish" };
            new Maintainer().CreateOrUpgrade(shop);
            return shop;
        }

        [Fact]
        public void CustomsTemplatesAreSavedUnderUniqueNamesReplacedAndDeleted()
        {
            _fixture.Run(CustomsTemplates);
        }

        static void CustomsTemplates()
        {
            var bll = ProductBLL.CreateInstances(NewStore(81));
            // Existing templates are deleted first, so the duplicate-name checks and the single
            // "Battery" result don't depend on earlier runs.
            foreach (var old in bll.GetLogisticsDetails())
                bll.DeleteData(old.SeqID);
            Assert.True(bll.Save(new LogisticsDetails { TemplateName = "Battery", DeclaredName = "cell", Weight = 0.2 }));
            Assert.True(bll.Save(new LogisticsDetails { TemplateName = "Toy", DeclaredName = "toy" }));
            // Save returns false for a template name that already exists, whatever the other
            // fields hold.
            Assert.False(bll.Save(new LogisticsDetails { TemplateName = "Toy" }));

            LogisticsDetails toy = bll.GetLogisticsDetails().Single(t => t.TemplateName == "Toy");
            toy.DeclaredName = "plush toy";
            Assert.True(bll.UpdateData(toy));
            // Renaming to another template's name is refused, and the store keeps the earlier
            // successful edit "plush toy".
            toy.TemplateName = "Battery";
            Assert.False(bll.UpdateData(toy));
            Assert.Equal("plush toy", bll.GetLogisticsDetails().Single(t => t.SeqID == toy.SeqID).DeclaredName);

            Assert.True(bll.DeleteData(toy.SeqID));
            Assert.Equal(new[] { "Battery" }, bll.GetLogisticsDetails().Select(t => t.TemplateName));
            // Deleting an ID that is already gone returns false.
            Assert.False(bll.DeleteData(toy.SeqID));
        }

        [Fact]
        public void SkusAlreadyInTheStoreAreFoundBeforeSaving()
        {
            _fixture.Run(RepeatedSku);
        }

        static void RepeatedSku()
        {
            OnlineShop shop = NewStore(82);
            var dal = DALFactory.CreateProductDAL(shop);
            // Both products are saved straight through the DAL, so the lookup below sees only
            // store data.
            foreach (var sku in new[] { "MUG-1", "MUG-2" })
            {
                var product = new WishProduct { Name = sku, Description = sku, Currency = "USD", MainImage = WishProductImage.Create("https://img.example/" + sku + ".jpg") };
                product.Variants[0].SKU = sku;
                product.Variants[0].Price = 3;
                dal.SaveProduct(product);
            }

            // Only SKUs already in the store come back: "MUG-2" is found and "NEW-1" is not.
            WishProductVariants[] found = ProductBLL.CreateInstances(shop).GetVariantsByVarSKU(new[] { "MUG-2", "NEW-1" });

            Assert.Equal(new[] { "MUG-2" }, found.Select(v => v.SKU));
        }

        [Fact]
        public void VariantTemplateGivesAVariantPerColourAndSizeKeepingMatchingOnes()
        {
            var product = new WishProduct();
            product.Variants[0].Color = "Red";
            product.Variants[0].Size = "S";
            product.Variants[0].SKU = "KEEP";

            // Colours are matched with case ignored, so "red" meets the existing Red/S variant,
            // which keeps its SKU "KEEP". Two colours × two sizes give 4 variants.
            product.VariationsComputing(new[]
            {
                new WishVariantsAttr { AttrName = "Color", AttrValues = new[] { "red", "Blue" } },
                new WishVariantsAttr { AttrName = "尺码", AttrValues = new[] { "S", "M" } },
            });

            Assert.Equal(4, product.Variants.Length);
            Assert.Equal("KEEP", product.Variants.Single(v => v.Color == "Red" && v.Size == "S").SKU);
            Assert.Contains(product.Variants, v => v.Color == "Blue" && v.Size == "M");
            // The selected colour values read back as "Red" then "Blue", using the kept variant's
            // spelling.
            Assert.Equal(new[] { "Red", "Blue" }, CommonMethods.GetSelectedAttrValue(product, "颜色"));
        }

        [Fact]
        public void ProductOfAnotherShopBecomesACaptureProductInDollarsWithItsSkuProperties()
        {
            _fixture.Run(Convers);
        }

        static void Convers()
        {
            // A USD rate of 7 is saved first so CNY prices are divided by 7: 70 becomes 10, and
            // SKU prices 14 and 21 become 2 and 3.
            RateHelper.Current.SaveRate(RateHelper.AllRateKey, new List<JSON.GTA.Entity.ExchangeRate> { new JSON.GTA.Entity.ExchangeRate("美元", "USD", 7m, 7m) }, SerializeType.Json);
            var pms = new PMSProduct
            {
                OnlineProductId = "3001",
                ImportSoure = ShopType.Ebay,
                Subject = "Scarf",
                CategoryId = "200",
                Price = 70m,
                Currency = "CNY",
                PriceSkuList = new List<PMSSkuPriceProperty>
                {
                    new PMSSkuPriceProperty { StoreCode = "S-R", Price = 14m, Stock = 3, SkuPropertyList = new List<PMSProductProperty> { new PMSProductProperty { PropertyName = "Color", PropertyValueName = "Red" }, new PMSProductProperty { PropertyName = "Size", PropertyValueName = "S" } } },
                    new PMSSkuPriceProperty { StoreCode = "S-B", Price = 21m, Stock = 0, SkuPropertyList = new List<PMSProductProperty> { new PMSProductProperty { PropertyName = "Color", PropertyValueName = "Blue" }, new PMSProductProperty { PropertyName = "Size", PropertyValueName = "S" } } },
                },
            };

            var capture = ProductBLL.CreateInstances(NewStore(83)).ProductConvers(new[] { pms }, new OnlineShop(84, ShopType.Ebay, "84")).Single();

            // The text category "200" becomes the number 200.
            Assert.Equal(200, capture.CategoryId);
            Assert.Equal(10d, capture.ProductPrice, 6);
            Assert.Equal(new[] { 2d, 3d }, capture.PriceSkuList.Select(s => System.Math.Round(s.Price, 6)));
            // SKU properties are gathered by name: the two colours join as "Red,Blue", and the
            // shared size "S" appears once.
            Assert.Equal("Red,Blue", capture.FilterSkuPropertys.Single(p => p.PropertyName == "Color").PropertyValueName);
            Assert.Equal("S", capture.FilterSkuPropertys.Single(p => p.PropertyName == "Size").PropertyValueName);
        }

        [Fact]
        public void OldPlatformEntryLogsInOnlyWithTheShopsOwnValidToken()
        {
            _fixture.Run(Login);
        }

        static void Login()
        {
            // ShopBLL is used here through its IShopAuth interface.
            IShopAuth auth = ShopBLL.CreateInstance(new OnlineShop(85, ShopType.Wish, WishServerFixture.MerchantId));
            string token = ProgramHost.Arg("token");

            // Login succeeds only when the merchant ID and the issued token both match. The same
            // token for another merchant fails, and so does an unknown token for the right
            // merchant.
            Assert.True(auth.Login(new ONLINE_SHOP((byte)ShopType.Wish, WishServerFixture.MerchantId) { SHOP_AccessToken = token }));
            Assert.False(auth.Login(new ONLINE_SHOP((byte)ShopType.Wish, "another-merchant") { SHOP_AccessToken = token }));
            Assert.False(auth.Login(new ONLINE_SHOP((byte)ShopType.Wish, WishServerFixture.MerchantId) { SHOP_AccessToken = "unknown" }));
        }
            [Fact]
        public void CaptureBoxProductImportedIntoAShopIsMarkedForThatShopOnly()
        {
            ProgramHost.Run(ImportRecord);
        }

        static void ImportRecord()
        {
            var wish = new OnlineShop(86, ShopType.Wish, "86");
            var box = new CaptureBLL();
            // The capture product is inserted straight through the box's DAL, and its local ID is
            // then found by subject.
            Assert.True(box.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "7700", CaptureUrlType = PlatFormType.AliExpress, CaptureUrl = "https://www.aliexpress.com/item/7700.html",
                Subject = "Wool hat", ProductPrice = 4, ProductImg = new[] { "http://img.example/h.jpg" },
            }));
            int localId = box.GetProducts(null, null, wish).Single(p => p.Subject == "Wool hat").ProductLocalId;

            // The import record is written by a BLL created for shop 86, so the mark belongs to
            // that shop.
            CaptureBLL.CreateInstance(wish).UploadImportRecord(new[] { localId });

            // The IsImport text for shop 86, which imported the product, differs from the text for
            // shop 87, which did not.
            Assert.Equal("已导入", box.GetProducts(null, null, wish).Single(p => p.ProductLocalId == localId).IsImport);
            Assert.Equal("未导入", box.GetProducts(null, null, new OnlineShop(87, ShopType.Wish, "87")).Single(p => p.ProductLocalId == localId).IsImport);
        }

        [Fact]
        public void BatchSaveAsMakesANewProductPerSelectedProductAndShop()
        {
            _fixture.Run(SaveAs);
        }

        static void SaveAs()
        {
            WishServerFixture.SignIn();
            Maintainer.UserDBCreateOrUpgrade();
            new Maintainer().CreateOrUpgrade();
            var shop = new OnlineShop(88, ShopType.Wish, "88") { Nickname = "wish-saveas", Setting = new ShopSetting() };
            new Maintainer().CreateOrUpgrade(shop);
            // The account and CurrentShop are set before the view model is created.
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller01", "pass-01", new List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop });
            JSON.GTA.AppContext.CurrentShop = shop;
            WishShop first = WishServerFixture.NewShop();
            // The second target shop exists only as an object, yet save-as is expected to store a
            // copy under it too.
            var second = new WishShop { ShopSeqID = 2, ShopName = "wish-02", ShopMerchantId = "merchant-02", ShopToken = "t2", IsEnable = true };
            var product = new WishProduct { Shop = first, ProductID = "P-1", Name = "Bag", Description = "Bag", Currency = "USD", MainImage = WishProductImage.Create("https://img.example/bag.jpg") };
            product.Variants[0].SKU = "BAG-1";
            product.Variants[0].Price = 8;
            product.Variants[0].VariantsID = "V-1";

            // BatchSaveAs makes one copy per product and target shop: 1 product × 2 shops = 2
            // copies.
            new JSON.GTA.Wish.ViewModels.ProductManageViewModel(shop).BatchSaveAs(new[] { product }, new[] { first, second });

            var dal = DALFactory.CreateProductDAL(shop);
            WishProduct[] copies = dal.GetAllProduct(new[] { first, second }, false);
            Assert.Equal(2, copies.Length);
            // Copies drop the ProductID and variant IDs, so they are new unpublished products,
            // while the source object keeps "P-1".
            Assert.All(copies, c => Assert.True(string.IsNullOrEmpty(c.ProductID) && string.IsNullOrEmpty(c.Variants[0].VariantsID)));
            Assert.Equal(new[] { 1, 2 }, copies.Select(c => c.Shop.ShopSeqID).OrderBy(i => i));
            Assert.Equal("P-1", product.ProductID);
        }
    }
}
