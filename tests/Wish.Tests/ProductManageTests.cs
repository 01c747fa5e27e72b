/*
 * Exercises the product page's jobs against the fixture's local merchant server: downloading
 * products, disabling and deleting them, basis-data templates, and turning a library product into
 * a Wish product. Tests that reach the server hand a static body to _fixture.Run, which runs it in
 * a separate program domain carrying a fresh merchant token that WishServerFixture.NewShop reads
 * back. Each such body builds its own local store with NewStore under a distinct id, then checks
 * the outcome both on the server and through the local product DAL. The template and conversion
 * tests need no server.
 */
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.PMS.ProductConvert;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The product page's jobs (132 ProductManageViewModel over 128 ProductBLL): download, enable/disable,
    /// delete; the basis-data templates; a product-library product imported as a Wish product
    /// </summary>
    [Collection("WishServer")]
    public class ProductManageTests
    {
        /// <summary>
        /// Shared by every test in the "WishServer" collection; xUnit injects it, and only its Run
        /// method is used here.
        /// </summary>
        private readonly WishServerFixture _fixture;

        public ProductManageTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Runs the user database setup before creating the store, so the store exists locally
        /// before DALFactory or ProductBLL.CreateInstances receive it; the id also serves as the
        /// store's name.
        /// </summary>
        static OnlineShop NewStore(int id)
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(id, ShopType.Wish, id.ToString()) { Nickname = "wish" };
            new Maintainer().CreateOrUpgrade(shop);
            return shop;
        }

        static WishProduct NewProduct(WishShop wishShop, string name, string sku)
        {
            var product = new WishProduct { Shop = wishShop, Name = name, Description = "A " + name, Currency = "USD", MainImage = WishProductImage.Create("https://img.example/" + sku + ".jpg") };
            // Relies on a new WishProduct already holding at least one variant; the SKU is what
            // matches a held product to the downloaded one.
            product.Variants[0].SKU = sku;
            product.Variants[0].Price = 5.5;
            return product;
        }

        [Fact]
        public void DownloadAddsTheShopsProductsAndReplacesAHeldOneOnlyWhenAsked()
        {
            _fixture.Run(Download);
        }

        static void Download()
        {
            OnlineShop shop = NewStore(75);
            WishShop wishShop = WishServerFixture.NewShop();
            WishProduct online = NewProduct(wishShop, "Lamp", "LAMP-1");
            new ProductAPI().CreateProduct(online, wishShop);
            var dal = DALFactory.CreateProductDAL(shop);
            // A local copy under the online product's ProductID, renamed and marked Changed,
            // stands for an edit not yet uploaded.
            WishProduct held = NewProduct(wishShop, "Old lamp", "LAMP-1");
            held.ProductID = online.ProductID;
            held.ProductLocaStatus = WSProductLocalStatus.Changed;
            dal.SaveProduct(held);
            var bll = ProductBLL.CreateInstances(shop);

            // With the third argument false the Changed copy survives the download: name "Old
            // lamp" and status Changed stay.
            bll.DownloadProduct(new[] { wishShop }, "", false, null, null);
            WishProduct kept = dal.GetAllProduct(new[] { wishShop }, false).Single(p => p.ProductID == online.ProductID);
            Assert.Equal("Old lamp", kept.Name);
            Assert.Equal(WSProductLocalStatus.Changed, kept.ProductLocaStatus);

            // With true the download overwrites it, bringing back the server's name "Lamp" and
            // resetting the status to None.
            bll.DownloadProduct(new[] { wishShop }, "", true, null, null);
            WishProduct replaced = dal.GetAllProduct(new[] { wishShop }, false).Single(p => p.ProductID == online.ProductID);
            Assert.Equal("Lamp", replaced.Name);
            Assert.Equal(WSProductLocalStatus.None, replaced.ProductLocaStatus);
        }

        [Fact]
        public void ProductDisabledOnlineAndInTheStoreThenDeleted()
        {
            _fixture.Run(DisableAndDelete);
        }

        static void DisableAndDelete()
        {
            OnlineShop shop = NewStore(76);
            WishShop wishShop = WishServerFixture.NewShop();
            var bll = ProductBLL.CreateInstances(shop);
            WishProduct product = NewProduct(wishShop, "Cup", "CUP-1");
            bll.UploadProduct(product, wishShop);

            // Disabling must reach both sides: every variant on the server reports Enabled false,
            // and the stored product's IsEnable is false.
            bll.ProductEnableOrDisable(product, false, wishShop);
            Assert.All(new ProductAPI().GetOneProduct(product, wishShop).Variants, v => Assert.False(v.Enabled));
            var dal = DALFactory.CreateProductDAL(shop);
            Assert.False(dal.GetAllProduct(new[] { wishShop }, false).Single(p => p.ProductID == product.ProductID).IsEnable);

            // Deletion drops the product from the local store and from the BLL's in-memory Datas
            // list.
            bll.DeleteProduct(new[] { product });
            Assert.DoesNotContain(dal.GetAllProduct(new[] { wishShop }, false), p => p.ProductID == product.ProductID);
            Assert.DoesNotContain(bll.Datas, p => p.ProductID == product.ProductID);
        }

        [Fact]
        public void BasisDataTemplatesAreCheckedSavedReplacedAndDeletedPerShop()
        {
            ProgramHost.Run(BasisData);
        }

        static void BasisData()
        {
            var shop = new OnlineShop(77, ShopType.Wish, "77");
            // Error is empty only for a valid template: here the name is empty and the minimum
            // time 10 exceeds the maximum 5, so a name alone still leaves an error until the
            // maximum becomes 15.
            var template = new ProductBasisDataInteractive { TemplateName = "", LocalizedShipping = "2.5", ShippingMinTime = 10, ShippingMaxTime = 5 };
            Assert.NotEqual(string.Empty, template.Error);
            template.TemplateName = "US";
            Assert.NotEqual(string.Empty, template.Error);
            template.ShippingMaxTime = 15;
            Assert.Equal(string.Empty, template.Error);

            Assert.True(ProductBasisDataInteractive.Save(template, shop));
            template.MaxQuantity = 20;
            // Saving the same template again replaces it rather than adding one, so GetList
            // returns a single entry carrying MaxQuantity 20.
            Assert.True(ProductBasisDataInteractive.Save(template, shop));
            ProductBasisDataInteractive saved = ProductBasisDataInteractive.GetList(shop).Single();
            Assert.Equal(20, saved.MaxQuantity);
            // Templates are kept per store: store 78 sees none of store 77's.
            Assert.Empty(ProductBasisDataInteractive.GetList(new OnlineShop(78, ShopType.Wish, "78")));

            Assert.True(ProductBasisDataInteractive.Delete(saved, shop));
            Assert.Empty(ProductBasisDataInteractive.GetList(shop));
            // A second delete of an already removed template reports false.
            Assert.False(ProductBasisDataInteractive.Delete(saved, shop));
        }

        [Fact]
        public void LibraryProductBecomesAWishProductWithAVariantPerSku()
        {
            // Needs no server or program domain, so it runs directly.
            var pms = new PMSProduct
            {
                Subject = "Scarf",
                Detail = "Warm",
                Images = new[] { "https://img.example/a.jpg", "https://img.example/b.jpg" },
                PriceSkuList = new System.Collections.Generic.List<PMSSkuPriceProperty>
                {
                    new PMSSkuPriceProperty { StoreCode = "SC-R-S", Price = 3.5m, Stock = 4, SkuPropertyList = new System.Collections.Generic.List<PMSProductProperty> { new PMSProductProperty { PropertyValueName = "Red" }, new PMSProductProperty { PropertyValueName = "S" }, new PMSProductProperty { PropertyValueName = "Wool" } } },
                    new PMSSkuPriceProperty { StoreCode = "SC-B-M", Price = 4m, Stock = 1, SkuPropertyList = new System.Collections.Generic.List<PMSProductProperty> { new PMSProductProperty { PropertyValueName = "Blue" }, new PMSProductProperty { PropertyValueName = "M" } } },
                }
            };

            var product = (WishProduct)ProductConvert.Convert(pms, ShopType.Wish);

            Assert.Equal("Scarf", product.Name);
            Assert.Equal("https://img.example/a.jpg", product.MainImage.ImageUri);
            // The first image becomes the main picture and the remaining ones the extra pictures,
            // in order.
            Assert.Equal(new[] { "https://img.example/b.jpg" }, product.ExtraImage.Select(i => i.ImageUri).ToArray());
            Assert.Equal(new[] { "SC-R-S", "SC-B-M" }, product.Variants.Select(v => v.SKU).ToArray());
            Assert.Equal(new[] { "Red", "Blue" }, product.Variants.Select(v => v.Color).ToArray());
            // Each SKU's first property value becomes Color and the rest join with commas into
            // Size: Red, S, Wool gives Color "Red" and Size "S,Wool".
            Assert.Equal(new[] { "S,Wool", "M" }, product.Variants.Select(v => v.Size).ToArray());
            Assert.Equal(3.5, product.Variants[0].Price);
            // Price 3.5m and Stock 4 of the first SKU arrive as Price 3.5 and Inventory 4.
            Assert.Equal(4, product.Variants[0].Inventory);
        }
    }
}
