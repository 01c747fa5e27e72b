/*
 * Runs the capture box and the capture engines inside ProgramHost.Run. One test stores products
 * through the data layer and lists, filters and updates them. Another serves a saved AliExpress
 * page and its description script from an HttpListener on a free loopback port, then captures it
 * through CaptureBLL.Capture. The last checks which addresses GetEngine and CaptureOne refuse. The
 * collection attribute keeps these tests from running in parallel with others in the same xunit
 * collection.
 */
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

        /// <summary>
        /// Adds an AliExpress product and a 1688 product straight through the data layer, then
        /// reads them back in several ways.
        /// </summary>
        private static void StoreAndList()
        {
            var shop = new OnlineShop(7, ShopType.Ali, "shop");
            var bll = new CaptureBLL();
            // The first product carries two images and a category property, so both can be checked
            // after reading; the save reports true.
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "1005001", CaptureUrlType = PlatFormType.AliExpress, CaptureUrl = "https://www.aliexpress.com/item/1005001.html",
                Subject = "Cotton shirt", ProductPrice = 9.5, ProductImg = new[] { "http://img.example/a.jpg", "http://img.example/b.jpg" },
                CagegoryProperty = new[] { new ProductProperty { PropertyName = "Material", PropertyValueName = "Cotton" } },
            }));
            // Waits over a second so the two capture times differ even at one-second resolution,
            // which the newest-first order below relies on.
            System.Threading.Thread.Sleep(1100);
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "6200300", CaptureUrlType = PlatFormType.Alibaba, CaptureUrl = "https://detail.1688.com/offer/6200300.html",
                Subject = "纯棉衬衫", ProductPrice = 35, ProductImg = new[] { "http://img.example/c.jpg" },
            }));

            // With no platform filter and no keyword, every product in the box is listed, newest
            // first.
            var listed = bll.GetProducts(null, null, shop);
            Assert.Equal(new[] { "纯棉衬衫", "Cotton shirt" }, listed.Select(p => p.Subject));
            // The listing shows the first image and, for a product not yet imported, the text 未导入.
            Assert.Equal("http://img.example/a.jpg", listed[1].ProductImage);
            Assert.Equal("未导入", listed[1].IsImport);

            // The platform filter takes the platform's number as a string, and only the AliExpress
            // product matches.
            var aliExpress = Assert.Single(bll.GetProducts(((int)PlatFormType.AliExpress).ToString(), null, shop));
            Assert.Equal(9.5, aliExpress.ProductPrice);
            // The full record, read by its local id, still holds the category property.
            var stored = bll.DAL.GetCaptureProductByProductLocalId(aliExpress.ProductLocalId);
            Assert.Equal("Material", Assert.Single(stored.CagegoryProperty).PropertyName);

            // capturing the same product again updates it in place
            Assert.True(bll.DAL.CaptureProductManipulateType(new CaptureProduct
            {
                ProductID = "1005001", CaptureUrlType = PlatFormType.AliExpress, CaptureUrl = "https://www.aliexpress.com/item/1005001.html",
                Subject = "Cotton shirt, new", ProductPrice = 8, ProductImg = new string[0],
            }));
            // Saving the same ProductID and platform again changes the existing record: the count
            // stays 2 and the old local id finds the new subject.
            Assert.Equal(2, bll.GetProducts(null, null, shop).Count);
            Assert.Equal("Cotton shirt, new", bll.DAL.GetCaptureProductByProductLocalId(aliExpress.ProductLocalId).Subject);
        }

        /// <summary>
        /// A saved AliExpress product page, served on this machine, is captured into the box through
        /// the engine the address selects (its page rules from the shipped Settings\CaptrueAli.xml) and
        /// listed back with what the page holds. The page gives no category: with one, the engine asks
        /// the AliExpress open API (a live site) for the category's attributes.
        /// </summary>
        [Fact]
        public void ASavedAliExpressPageIsCapturedIntoTheBoxAndListedBack()
        {
            ProgramHost.Run(CaptureSavedPage);
        }

        /// <summary>
        /// When served, {0} in descUrl is replaced with the site's address, so the description
        /// script is fetched from the same listener. The two skuProducts entries carry the prices
        /// 12.50 and 13.00.
        /// </summary>
        private const string SavedPage = @"<html><head><meta name=""keywords"" content=""linen shirt, summer shirt, men shirt, casual""/></head><body>
<h1 id=""product-name"">Linen shirt</h1><span id=""sku-price"">12.50</span> <span> / piece</span>
<div id=""product-desc""><div class=""ui-box""><div class=""ui-box-inner""><div class=""ui-box-body"">
<dl><dt>Material:</dt><dd>Linen</dd></dl><dl><dt>Sleeve Length:</dt><dd>Short</dd></dl></div></div></div></div>
<div id=""custom-description""><p>Cool linen</p><img src=""http://img.example/d1.jpg""></div>
<script>window.runParams.imageBigViewURL=[""http://img.example/a.jpg"",""http://img.example/b.jpg""];
window.runParams.categoryId=""0"";window.runParams.descUrl=""{0}desc.js"";
var skuProducts=[{""skuAttr"":""14:175#Red"",""skuVal"":{""skuPrice"":""12.50""}},{""skuAttr"":""14:173#Blue"",""skuVal"":{""skuPrice"":""13.00""}}];</script></body></html>";

        /// <summary>
        /// Serves the page on a free port, captures it through the engine the address selects,
        /// checks the stored record field by field, and then removes it.
        /// </summary>
        private static void CaptureSavedPage()
        {
            // the engine joins its folder and Settings\CaptrueAli.xml with a Windows separator
            string folder = System.IO.Path.GetDirectoryName(typeof(CaptureAliExpressData).Assembly.Location);
            // On systems whose separator is not a backslash, the joined path names a file with a
            // literal backslash, so the rules file is copied to that name.
            if (System.IO.Path.DirectorySeparatorChar != '\\')
                System.IO.File.Copy(System.IO.Path.Combine(folder, "Settings", "CaptrueAli.xml"), System.IO.Path.Combine(folder, "Settings\\CaptrueAli.xml"), true);
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            // The port is taken from a TcpListener on port 0 and released before the HttpListener
            // binds it.
            string site = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var http = new System.Net.HttpListener();
            http.Prefixes.Add(site);
            http.Start();
            // A background thread answers each request until the listener stops; desc.js gets the
            // description script and any other path gets the saved page. The HttpListenerException
            // from GetContext when Stop interrupts it is swallowed, so the loop can see
            // IsListening turn false.
            new System.Threading.Thread(() =>
            {
                while (http.IsListening)
                {
                    try
                    {
                        var context = http.GetContext();
                        string page = context.Request.Url.AbsolutePath.EndsWith("desc.js") ? "window.productDescription='<p>Cool linen</p><img src=\"http://img.example/d1.jpg\">';" : SavedPage.Replace("{0}", site);
                        byte[] body = System.Text.Encoding.UTF8.GetBytes(page);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (System.Net.HttpListenerException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();

            var shop = new OnlineShop(7, ShopType.Ali, "shop");
            var bll = new CaptureBLL();
            try
            {
                // an address of the site (the saved page stands under it here)
                Assert.Equal(1, bll.Capture(site + "www.aliexpress.com/item/3256001.html"));

                // Searching by the page title finds exactly one product.
                var listed = Assert.Single(bll.GetProducts(null, "Linen shirt", shop));
                Assert.Equal("Linen shirt", listed.Subject);
                Assert.Equal(12.5, listed.ProductPrice);
                Assert.Equal("http://img.example/a.jpg", listed.ProductImage);
                var stored = bll.DAL.GetCaptureProductByProductLocalId(listed.ProductLocalId);
                Assert.Equal(PlatFormType.AliExpress, stored.CaptureUrlType);
                Assert.Equal("3256001", stored.ProductID);
                // The images match imageBigViewURL, the description holds the custom text, and
                // each skuProducts entry gives one price.
                Assert.Equal(new[] { "http://img.example/a.jpg", "http://img.example/b.jpg" }, stored.ProductImg);
                Assert.Contains("Cool linen", stored.ProductDeteil);
                Assert.Equal(new[] { 12.5, 13.0 }, stored.PriceSkuList.Select(k => k.Price));
            }
            finally
            {
                // The captured product is deleted and the listener stopped even when an assertion
                // fails, so a later run does not find it in the box.
                bll.DAL.DeleteProduct(bll.GetProducts(null, "Linen shirt", shop).ToList());
                http.Stop();
            }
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
            // GetEngine throws NotSupportedException for a host no engine takes, and the message
            // names the address.
            var error = Assert.Throws<NotSupportedException>(() => CaptureBLL.GetEngine("http://www.example.com/item/1.html", out count, out platform));
            Assert.Contains("http://www.example.com/item/1.html", error.Message);
            Assert.Throws<NotSupportedException>(() => new CaptureBLL().Capture("https://shop.example.org/offer/1.html"));

            // Through out parameters, GetEngine also reports whether the address is one product or
            // a list, and which platform it is on: an item page gives PerProduct, a 1688 offer
            // list gives ProductList.
            Assert.IsType<CaptureAliExpressData>(CaptureBLL.GetEngine("https://www.aliexpress.com/item/1005001.html", out count, out platform));
            Assert.Equal(CaptureCountType.PerProduct, count);
            Assert.Equal(PlatFormType.AliExpress, platform);
            Assert.IsType<CaptureCNAlibabaData>(CaptureBLL.GetEngine("https://shop1.1688.com/page/offerlist.htm", out count, out platform));
            Assert.Equal(CaptureCountType.ProductList, count);
            Assert.Equal(PlatFormType.Alibaba, platform);

            // A store group address is a list, which CaptureOne refuses because it takes a single
            // product.
            Assert.Throws<NotSupportedException>(() => CaptureBLL.CaptureOne("https://www.aliexpress.com/store/group/shirts/1234_5678.html"));
        }
    }
}
