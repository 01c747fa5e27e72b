using System;
using System.Linq;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;
using JSON.GTA.CaptureData;
using JSON.GTA.CaptureData.Bll;
using JSON.GTA.Entity;
using Xunit;

namespace Capture.Tests
{
    [Collection("program")]
    public class CaptureTests
    {
        /// <summary>
        /// Products captured from AliExpress and 1688 go into the capture box (Data/CaptureProduct.db,
        /// created on first use) and are listed back, newest capture first, and by platform.
        /// </summary>
        [Fact]
        public void CapturedProductsGoIntoTheBoxAndAreListedBack()
        {
            ProgramHost.Run(StoreAndList);
        }

        private static void StoreAndList()
        {
            var shop = new OnlineShop(7, ShopType.Ali, "shop");
            var bll = new CaptureBLL();
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "1005001", CaptureUrlType = PlatFormType.AliExpress, CaptureUrl = "https://www.aliexpress.com/item/1005001.html",
                Subject = "Cotton shirt", ProductPrice = 9.5, ProductImg = new[] { "http://img.example/a.jpg", "http://img.example/b.jpg" },
                CagegoryProperty = new[] { new ProductProperty { PropertyName = "Material", PropertyValueName = "Cotton" } },
            }));
            System.Threading.Thread.Sleep(1100);
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "6200300", CaptureUrlType = PlatFormType.Alibaba, CaptureUrl = "https://detail.1688.com/offer/6200300.html",
                Subject = "纯棉衬衫", ProductPrice = 35, ProductImg = new[] { "http://img.example/c.jpg" },
            }));

            var listed = bll.GetProducts(null, null, shop);
            Assert.Equal(new[] { "纯棉衬衫", "Cotton shirt" }, listed.Select(p => p.Subject));
            Assert.Equal("http://img.example/a.jpg", listed[1].ProductImage);
            Assert.Equal("未导入", listed[1].IsImport);

            var aliExpress = Assert.Single(bll.GetProducts(((int)PlatFormType.AliExpress).ToString(), null, shop));
            Assert.Equal(9.5, aliExpress.ProductPrice);
            var stored = bll.DAL.GetCaptureProductByProductLocalId(aliExpress.ProductLocalId);
            Assert.Equal("Material", Assert.Single(stored.CagegoryProperty).PropertyName);

            // capturing the same product again updates it in place
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "1005001", CaptureUrlType = PlatFormType.AliExpress, CaptureUrl = "https://www.aliexpress.com/item/1005001.html",
                Subject = "Cotton shirt, new", ProductPrice = 8, ProductImg = new string[0],
            }));
            Assert.Equal(2, bll.GetProducts(null, null, shop).Count);
            Assert.Equal("Cotton shirt, new", bll.DAL.GetCaptureProductByProductLocalId(aliExpress.ProductLocalId).Subject);
        }

        /// <summary>
        /// An address no engine takes is refused before anything is fetched; a list address is
        /// refused where a single product is asked for.
        /// </summary>
        [Fact]
        public void UnsupportedAddressesAreRefused()
        {
            ProgramHost.Run(Refuse);
        }

        private static void Refuse()
        {
            CaptureCountType count;
            PlatFormType platform;
            var error = Assert.Throws<NotSupportedException>(() => CaptureBLL.GetEngine("http://www.example.com/item/1.html", out count, out platform));
            Assert.Contains("http://www.example.com/item/1.html", error.Message);
            Assert.Throws<NotSupportedException>(() => new CaptureBLL().Capture("https://shop.example.org/offer/1.html"));

            Assert.IsType<CaptureAliExpressData>(CaptureBLL.GetEngine("https://www.aliexpress.com/item/1005001.html", out count, out platform));
            Assert.Equal(CaptureCountType.PerProduct, count);
            Assert.Equal(PlatFormType.AliExpress, platform);
            Assert.IsType<CaptureCNAlibabaData>(CaptureBLL.GetEngine("https://shop1.1688.com/page/offerlist.htm", out count, out platform));
            Assert.Equal(CaptureCountType.ProductList, count);
            Assert.Equal(PlatFormType.Alibaba, platform);

            Assert.Throws<NotSupportedException>(() => CaptureBLL.CaptureOne("https://www.aliexpress.com/store/group/shirts/1234_5678.html"));
        }
    }
}
