/*
 * Covers two product-page jobs: a batch edit that renames products and sets variant SKUs from a
 * pattern, and size values a seller adds to an attribute list. The batch edit saves one published
 * and one draft product and builds the batch-edit ViewModel over them. It then queues a title
 * action and a child-SKU action and applies every queued action to every product. Finally it saves
 * through BatchUpdateProduct and reads the store back. The attribute test saves through one shop's
 * ProductAttrBLL and reloads through another shop's, so the saved values must be visible across
 * shops.
 */
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The product page's batch edit and the variant attributes, through 126's batch-edit view
    /// model and 128's BLL, in a program domain.
    /// </summary>
    [Collection("WishServer")]
    public class ProductEditTests
    {
        private readonly WishServerFixture _fixture;

        public ProductEditTests(WishServerFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void BatchEditChangesTheSelectedProductsAndKeepsThem()
        {
            _fixture.Run(BatchEdit);
        }

        static void BatchEdit()
        {
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(72, ShopType.Wish, "72") { Nickname = "wish" };
            new Maintainer().CreateOrUpgrade(shop);
            WishShop wishShop = WishServerFixture.NewShop();
            // This product counts as published: it has a ProductID, and its variant gets an ID
            // below.
            var online = new WishProduct { Shop = wishShop, Name = "Mug", ParentSku = "MUG", ProductID = "p-1", ProductLocaStatus = WSProductLocalStatus.None, NumSold = 0, NumSaves = 0 };
            Fill(online.Variants[0], "Red");
            online.Variants[0].VariantsID = "v-1";
            // The draft has no ProductID or variant ID, which is why its SKU is rewritten while
            // the published one keeps its own.
            var draft = new WishProduct { Shop = wishShop, Name = "Cup", ParentSku = "CUP", NumSold = 0, NumSaves = 0 };
            Fill(draft.Variants[0], "Blue");
            var products = new[] { online, draft };
            var bll = ProductBLL.CreateInstances(shop);
            foreach (var product in products)
                bll.SaveProduct(product);

            var viewModel = new ViewModel(shop, products);
            // Models are picked by their type name. Processor 0 with the argument "New " adds a
            // prefix, so "Mug" becomes "New Mug".
            viewModel.SelectedModel = viewModel.Models.Single(m => m.GetType().Name == "TitleModel");
            viewModel.SelectedModel.SelectedProcessorIndex = 0;
            viewModel.SelectedModel.GetSelectedProcessor().SetArgument("New ");
            viewModel.AddActionItem(new ActionItem(viewModel.SelectedModel));
            viewModel.SelectedModel = viewModel.Models.Single(m => m.GetType().Name == "ChildSkuModel");
            // The pattern joins the product's ParentSku and the variant's colour, so the draft's
            // variant becomes "CUP-Blue".
            viewModel.SelectedModel.GetSelectedProcessor().SetArgument("[产品主SKU]-[颜色]");
            viewModel.AddActionItem(new ActionItem(viewModel.SelectedModel));
            // Every queued action is applied in memory to every product before anything is saved,
            // and BatchUpdateProduct then writes both.
            foreach (var product in products)
                foreach (var item in viewModel.ActionItems)
                    item.Process(product);
            bll.BatchUpdateProduct(products);

            var saved = DALFactory.CreateProductDAL(shop).GetAllProduct(new[] { wishShop });
            WishProduct mug = saved.Single(p => p.ProductID == "p-1");
            WishProduct cup = saved.Single(p => p.ParentSku == "CUP");
            Assert.Equal("New Mug", mug.Name);
            Assert.Equal("New Cup", cup.Name);
            // Editing the published product is expected to mark it Changed in the store.
            Assert.Equal(WSProductLocalStatus.Changed, mug.ProductLocaStatus);
            // a published variant keeps its SKU; a new one gets the pattern's
            Assert.NotEqual("MUG-Red", mug.Variants.Single().SKU);
            Assert.Equal("CUP-Blue", cup.Variants.Single().SKU);
        }

        /// <summary>
        /// Gives a variant the same price, shipping cost, stock and shipping-time range, so only
        /// its colour differs between the two products.
        /// </summary>
        static void Fill(WishProductVariants variant, string color)
        {
            variant.Color = color;
            variant.Price = 5;
            variant.ShippingCost = 1;
            variant.Inventory = 10;
            variant.ShippingMinTime = 10;
            variant.ShippingMaxTime = 20;
        }

        [Fact]
        public void SizeValuesAddedBySellerAreCheckedAndKeptAsCommon()
        {
            _fixture.Run(AttributeValues);
        }

        static void AttributeValues()
        {
            // GetAllAttribute must run before AttrDatas is read.
            var bll = ProductAttrBLL.Instances(new OnlineShop(73, ShopType.Wish, "73"));
            bll.GetAllAttribute();
            Assert.Contains(bll.AttrDatas, a => a.AttrName == "Color" && a.AttrValue.Any(v => v.Value == "Black"));
            ProductAttribute sizes = bll.AttrDatas.First(a => a.AttrName == "服装尺码");
            // VerifyValues returns an empty string when each comma-separated value is allowed, and
            // a message for a value such as "large" that is not.
            Assert.Equal(string.Empty, sizes.VerifyValues("6XL, M"));
            Assert.NotEqual(string.Empty, sizes.VerifyValues("large"));

            // One existing value and one seller-added value are marked common, and the full list,
            // including the new value, is saved in one call.
            sizes.AttrValue.First(v => v.Value == "M").IsCommon = true;
            var added = new ProductAttrValue(sizes) { Value = "6XL", IsUserIncrease = true, IsCommon = true };
            bll.SaveAtrributeValue(sizes.AttrValue.Concat(new[] { added }).ToArray());

            // A second shop's BLL reloads the attributes: the common values come back as "M" then
            // "6XL", and "6XL" keeps its seller-added flag.
            var other = ProductAttrBLL.Instances(new OnlineShop(74, ShopType.Wish, "74"));
            other.GetAllAttribute();
            ProductAttribute reloaded = other.AttrDatas.First(a => a.AttrName == "服装尺码");
            Assert.Equal(new[] { "M", "6XL" }, reloaded.AttrValue.Where(v => v.IsCommon).Select(v => v.Value).ToArray());
            Assert.True(reloaded.AttrValue.Single(v => v.Value == "6XL").IsUserIncrease);
        }
    }
}
