/*
 * Tests the reset of SKU attribute pictures. A product is downloaded with a SKU picture, and that
 * picture is then changed in the online JSON. DownLoadChangeSkuAttributeVauleImage reports
 * old-to-new URL pairs and downloads the new file through NetCache. The test then repeats the
 * page's pass over the product model: it finds the SKU with a picture and its SkuProperty, has
 * TryChgImgUrl upload the new picture, and saves the model with UpdateProductStableNumberId. A
 * second test covers an image reused through its OrigImage and a file that can't be read.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary.MelroDex;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product page's SKU attribute picture reset (017 ProductsManage.9 ResetSkuAttributeVauleImage):
    /// the BLL finds the SKU pictures changed on AliExpress and downloads them (NetCache), the page's pass
    /// goes over the product model (Skus, Attributes, SkuProperties, ImagesInfo) and has
    /// MainUploadDatumProcessor / CreateAliProductImage upload the picture, and the new picture is stored
    /// in the product's SKU property.
    /// </summary>
    [Collection("stand-in")]
    public class ProductGalleryTests
    {
        /// <summary>
        /// The first SKU's picture at download time; the change list uses it as the key for the new
        /// picture.
        /// </summary>
        private const string OldPicture = "http://img.example/red-old.jpg";

        static ProductGalleryTests()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        /// <summary>
        /// Online product in category 30 with two SKUs of property 14: value 771 carries skuImage
        /// and value 772 carries none.
        /// </summary>
        private static JObject ProductWithSkuPicture(long productId, string skuImage)
        {
            return JObject.Parse("{productId:" + productId + ",subject:'Cap',productStatusType:'onSelling',categoryId:30,aeopAeProductSKUs:[" +
                "{skuCode:'C-RED',skuPrice:'12.5',ipmSkuStock:3,aeopSKUProperty:[{skuPropertyId:14,propertyValueId:771,skuImage:'" + skuImage + "'}]}," +
                "{skuCode:'C-BLUE',skuPrice:'12.5',ipmSkuStock:3,aeopSKUProperty:[{skuPropertyId:14,propertyValueId:772}]}]}");
        }

        private static string Picture(StandIn standIn, string name, params byte[] content)
        {
            string path = Path.Combine(standIn.Folder, name);
            File.WriteAllBytes(path, content);
            return new Uri(path).AbsoluteUri;
        }

        private static void WaitForDownloads()
        {
            // Polls every 50 ms up to 200 times, about 10 seconds, until NetCache has no pending
            // tasks; on timeout it returns silently, and the File.Exists assertion that follows
            // fails instead.
            for (int i = 0; i < 200 && NetCache.Instance.TasksPool.NowFindTaskCount > 0; i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void AnSkuPictureChangedOnlineIsDownloadedUploadedAndStoredInTheLocalSkuProperty()
        {
            using (var standIn = new StandIn())
            {
                var online = ProductWithSkuPicture(801, OldPicture);
                var bll = standIn.DownloadProducts(online);
                var item = bll.SummaryProducts.Single();
                string newPicture = Picture(standIn, "red-new.jpg", 0xFF, 0xD8, 1, 2, 3);
                // Only the red SKU's picture is changed, to the local file; the blue SKU stays
                // without a picture.
                online["aeopAeProductSKUs"][0]["aeopSKUProperty"][0]["skuImage"] = newPicture;

                var changes = bll.DownLoadChangeSkuAttributeVauleImage(new[] { item });
                // The change list must hold exactly one entry for the old URL, and its value is
                // the new picture.
                Assert.Equal(newPicture, Assert.Single(changes, c => c.Key == OldPicture).Value);
                WaitForDownloads();
                // The download is recorded as a Main ImagesData entry under the new URL, with a
                // local file.
                var data = bll.ImagesData.Single(d => d.InitialImagesUrl == newPicture && d.Type == ImagesDataType.Main);
                Assert.True(File.Exists(data.LocalFilePath));

                // the page's pass: only the SKU value that has a picture is taken, its picture is made a product picture
                var product = bll.GetOriginalProductById(item.ID);
                // Only the red SKU has OldImages, so it alone is taken.
                var sku = Assert.Single(product.Skus, s => !string.IsNullOrWhiteSpace(s.OldImages));
                var attribute = product.Attributes.First(a => a.Id == sku.AttrId);
                Assert.Equal(new long[] { 771, 772 }, attribute.Values.Select(v => v.Id).ToArray());
                var property = product.SkuProperties.Single(p => p.AttrId == attribute.Id && p.AttrValueId == sku.AttrValueId);
                var imgs = product.ImagesInfo.Imgs.Concat(product.ImagesInfo.ExtendImages).ToArray();
                // The property's current URI is the old picture; looking it up in the change list
                // gives the new one. Item1 is expected to be 1 and Item3[0].Img to be the uploaded
                // URL.
                var image = MainUploadDatumProcessor.TryChgImgUrl(new[] { changes[property.CustomImage.ImageUri] }, imgs);
                Assert.Equal(1, image.Item1);
                property.CustomImage.ImageUri = image.Item3[0].Img;
                // Saves the edited model; the product is read again afterwards to see what was
                // stored.
                bll.UpdateProductStableNumberId(product);

                var saved = bll.GetOriginalProductById(item.ID).SkuPropertyList;
                Assert.StartsWith("https://ae01.alicdn.com/kf/", saved.Single(p => p.AttrValueId == 771).CustomImage.ImageUri);
                // Value 772 never had a picture and must still have no CustomImage.
                Assert.Null(saved.Single(p => p.AttrValueId == 772).CustomImage);
            }
        }

        [Fact]
        public void APictureAlreadyMadeIsReusedAndAPictureThatCannotBeReadFails()
        {
            using (var standIn = new StandIn())
            {
                string picture = Picture(standIn, "green.jpg", 0xFF, 0xD8, 9, 9, 9);
                // An image already made from the local picture: OrigImage is the source file and
                // Img its uploaded URL.
                var made = new AliProduct.AliImages { Img = "https://ae01.alicdn.com/kf/made.jpg", OrigImage = picture };

                // The picture matches made.OrigImage, so the uploaded URL of the existing image is
                // returned instead of making a new one.
                var reused = MainUploadDatumProcessor.TryNewMainImageData(picture, new[] { made }, 0, new AliProduct.AliImages());
                Assert.Equal(made.Img, reused.Img);

                // A file URI in the StandIn folder that is never written.
                string missing = new Uri(Path.Combine(standIn.Folder, "gone.jpg")).AbsoluteUri;
                var result = MainUploadDatumProcessor.TryChgImgUrl(new[] { missing }, new[] { made });
                // Nothing is changed for the missing file (Item1 is 0), and Item4 reports it as an
                // ImagesData entry under its original URL.
                Assert.Equal(0, result.Item1);
                Assert.Equal(missing, Assert.Single(result.Item4).InitialImagesUrl);
                // Even with forceSendImage, CreateAliProductImage gives null for a file it can't
                // read.
                Assert.Null(new ImagesData(missing) { Type = ImagesDataType.Main }.CreateAliProductImage("801", forceSendImage: true));
            }
        }
    }
}
