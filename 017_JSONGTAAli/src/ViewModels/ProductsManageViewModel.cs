/*
 * Downloads the images of the selected products into one folder per product under a chosen
 * directory, running as a GTATask that reports progress and honours pauses. For each product it
 * loads the local copy through _productBLL and checks which image sources the downLoad flags ask
 * for: main images, SKU colour images, detail images and marketing images. Each address is handed
 * to SaveImage with a mode value, the product folder, a running index and sometimes a name. The
 * SKU list is first reordered to follow the category's customised-picture attributes. The
 * category's GetColourAtla result decides whether each colour branch reads SKU image lists or
 * single custom images.
 */
using JSON.DataTableConverter;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.Libraries.ExcelTemplate;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Documents;
using JSON.GTA.Logistics;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Windows.Threading;
using JSON.GTA.Caching;
using LiveCharts;
using NPOI.XSSF.UserModel;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductsManageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// downLoad is tested only with Contains, so it works as a set of flags and any combination
        /// is allowed. An empty array only creates the product folders. Products are handled in
        /// array order, and the task message is overwritten for each product and once more at the
        /// end.
        /// </summary>
        private void DownloadImagesPath(DownLoadWatermark[] downLoad, string selectedPath,
          AliProductItem[] aliProductItems, GTATask task)
        {
            // The root folder is checked once, before the loop, so a missing folder throws before
            // any product folder is created or any progress message is set.
            if (!Directory.Exists(selectedPath))
                throw new Exception("选择保存的文件夹不存在");

            for (int i1 = 0; i1 < aliProductItems.Length; i1++)
            {
                // The flag is read for each product from its CategoryId for _currentShop, and it
                // reverses which SKU image source the two colour branches below use.
                bool isATlaProduct =
                    ProductCategory2BLL.CreateInstance(_currentShop).GetColourAtla(aliProductItems[i1].CategoryId);

                // The pause check runs once per product, so a pause takes effect between products
                // rather than partway through one product's images.
                task.CheckIsPause();
                // The counter is shown 1-based: the third of ten products reads 3/10.
                task.Message = string.Format("正在下载第 {0}/{1} 个产品的图片…", i1 + 1, aliProductItems.Length);

                var aliProductItem = aliProductItems[i1];
                // The folder is named after the product ID, so an ID that appears twice in the
                // input, or a second run, reuses the same folder.
                var productFolder = Path.Combine(selectedPath, aliProductItem.ID.ToString());
                if (!Directory.Exists(productFolder))
                    Directory.CreateDirectory(productFolder);

                var product = _productBLL.GetLocalProductById(aliProductItem.ID, false);
                // Only SKU-type attributes with CustomizedPic set are kept, and they decide which
                // SKU properties take part in the colour-image steps.
                var attributes = _productBLL.CategoryBLL.GetProductAttributes(product.CategoryId, false, true)
                    .Where(i => i is AliProductAttribute2ForSku && (i as AliProductAttribute2ForSku).CustomizedPic);
                
                // By default skus is a copy of SkuPropertyList in its stored order, or null when
                // that list is null. It stays this way when the condition below is false.
                var skus = product.SkuPropertyList?.ToList();

                if (product.SkuPropertyList.IsEmptyAndGreaterThanZero() && attributes.IsEmptyAndGreaterThanZero())
                {
                    // skus is rebuilt in attribute order. For each customised-picture attribute,
                    // and for each of its values in the attribute's own order, the first SKU
                    // property with the matching AttrId and AttrValueId is taken. Properties of
                    // other attributes are dropped, and for duplicate values only the first is
                    // kept. Example: values A, B, C with stored SKUs C, A give skus A, C.
                    skus = new List<AliProductSkuProperty>();
                    foreach (var Attribute in attributes)
                    {
                        // This query is lazy, so each FirstOrDefault below runs the Where again
                        // over SkuPropertyList.
                        var sku = product.SkuPropertyList.Where(i => i.AttrId == Attribute.Id);
                        if (sku.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var value in ((AliProductAttribute2ForSku)Attribute).Values)
                            {
                                if (sku.FirstOrDefault(y => y.AttrValueId == value.Id) != null)
                                {
                                    skus.Add(sku.FirstOrDefault(y => y.AttrValueId == value.Id));

                                }
                            }
                        }
                    }

                }

                // Every product image is saved with its position as the index, so file order
                // follows product.Images.
                if (downLoad.Contains(DownLoadWatermark.有标识))
                {
                    //下载产品图片
                    var imageUris = product.Images.Select(o => o.ImageUri).ToArray();
                    if (imageUris.IsEmptyAndGreaterThanZero())
                    {
                        for (int i = 0; i < imageUris.Count(); i++)
                        {
                            SaveImage(DownLoadWatermark.有标识, productFolder, i, imageUris[i]);
                        }
                    }
                }

                // j is shared by both colour-image branches. When both flags are set, the second
                // branch continues numbering where the first stopped: three images in the first
                // make the second start at 3.
                var j = 0;
                //下载颜色图
                if (downLoad.Contains(DownLoadWatermark.线型图有标识))
                {
                    // When the GetColourAtla flag is set, every non-blank entry of each SKU's
                    // SkuImages is saved; otherwise only each SKU's CustomImage. Both paths pass
                    // DownLoadWatermark.详情无标识 as the mode.
                    if (isATlaProduct)
                    {
                        if (skus.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skus.Count; i++)
                            {
                                var skuProperty = skus[i];
                                if (skuProperty.SkuImages.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var item in skuProperty.SkuImages)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.ImageUri))
                                        {
                                            // The name joins CustomAttrValue, the running j and
                                            // AttrValueId, so several images of one SKU get
                                            // different names. Example: value Red, j 2 and id 5
                                            // give Red25.
                                            SaveImage(DownLoadWatermark.详情无标识, productFolder, j, item.ImageUri,
                                                skuProperty.CustomAttrValue + j + skuProperty.AttrValueId);
                                            j++;
                                        }
                                    }
                                }
                            }
                        }


                    }
                    else
                    {
                        if (skus.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skus.Count; i++)
                            {
                                var skuProperty = skus[i];
                                if (skuProperty.CustomImage != null && !string.IsNullOrWhiteSpace(skuProperty.CustomImage.ImageUri))
                                {
                                    // Here the name leaves out j, because this loop takes at most
                                    // one custom image per SKU.
                                    SaveImage(DownLoadWatermark.详情无标识, productFolder, j, skuProperty.CustomImage.ImageUri,
                                        skuProperty.CustomAttrValue + skuProperty.AttrValueId);
                                    j++;
                                }

                            }
                        }
                    }

                }

                //下载颜色图无标识   
                if (downLoad.Contains(DownLoadWatermark.线型图无标识))
                {
                    // Source selection is the reverse of the branch above. Without the flag, SKU
                    // image lists are used; with it, the single CustomImage is used. Every name
                    // here includes j.
                    if (!isATlaProduct)
                    {
                        if (skus.IsEmptyAndGreaterThanZero())
                        {
                            for (int i = 0; i < skus.Count; i++)
                            {
                                var skuProperty = skus[i];
                                if (skuProperty.SkuImages.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var item in skuProperty.SkuImages)
                                    {
                                        if (!string.IsNullOrWhiteSpace(item.ImageUri))
                                        {
                                            SaveImage(DownLoadWatermark.线型图无标识, productFolder, j, item.ImageUri,
                                               skuProperty.CustomAttrValue + j + skuProperty.AttrValueId);
                                            j++;
                                        }
                                    }
                                }

                            }
                        }
                    }
                    else if (skus.IsEmptyAndGreaterThanZero())
                    {
                        for (int i = 0; i < skus.Count; i++)
                        {
                            var skuProperty = skus[i];
                            if (skuProperty.CustomImage != null && !string.IsNullOrWhiteSpace(skuProperty.CustomImage.ImageUri))
                            {
                                SaveImage(DownLoadWatermark.线型图无标识, productFolder, j, skuProperty.CustomImage.ImageUri,
                                    skuProperty.CustomAttrValue + j + skuProperty.AttrValueId);
                                j++;
                            }

                        }
                    }
                }

                //下载图文描述图片
                if (downLoad.Contains(DownLoadWatermark.详情无标识))
                {
                    // k numbers all detail images of this product across every DetailSourceList
                    // entry and across both web and mobile sections, without restarting. Four web
                    // images and two mobile images get indices 0 to 5.
                    var k = 0;
                    foreach (var item in product.DetailSourceList)
                    {
                        if (item.WebDetail.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item1 in item.WebDetail)
                            {
                                // Image and text-image blocks contribute their non-blank ImgUrl
                                // values in order. All detail images are passed with the mode
                                // value DownLoadWatermark.线型图有标识.
                                if (item1 is ProductDetailNewForImge)
                                {
                                    var detailForImage = item1 as ProductDetailNewForImge;
                                    if (detailForImage != null)
                                    {
                                        var imgUrls = detailForImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl)).Select(i => i.ImgUrl).ToList();
                                        if (imgUrls.IsEmptyAndGreaterThanZero())
                                        {
                                            for (int i = 0; i < imgUrls.Count(); i++)
                                            {
                                                SaveImage(DownLoadWatermark.线型图有标识, productFolder, k, imgUrls[i]);
                                                k++;
                                            }
                                        }
                                    }

                                }
                                else if (item1 is ProductDetailNewFroTextImage)
                                {
                                    var detailTextImage = item1 as ProductDetailNewFroTextImage;

                                    if (detailTextImage != null)
                                    {
                                        var imgUrls = detailTextImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl)).Select(s => s.ImgUrl).ToList();
                                        if (imgUrls.IsEmptyAndGreaterThanZero())
                                        {
                                            for (int i = 0; i < imgUrls.Count(); i++)
                                            {
                                                SaveImage(DownLoadWatermark.线型图有标识, productFolder, k, imgUrls[i]);
                                                k++;
                                            }
                                        }
                                    }

                                }
                                else if (item1 is ProductDetailNewForHtml)
                                {
                                    var detailHtml = item1 as ProductDetailNewForHtml;
                                    if (!string.IsNullOrWhiteSpace(detailHtml.Contents))
                                    {
                                        // HTML blocks are parsed with HtmlAgilityPack and the src
                                        // of every img element is saved. SelectNodes returns null
                                        // when there is no img element, which is why the result is
                                        // checked.
                                        var htmlDocument = new HtmlAgilityPack.HtmlDocument();
                                        htmlDocument.LoadHtml(detailHtml.Contents);
                                        var imgNodeCollection = htmlDocument.DocumentNode.SelectNodes("//img");

                                        if (imgNodeCollection != null)
                                        {

                                            foreach (var imgNode in imgNodeCollection)
                                            {
                                                // The src value is HTML-decoded so that an
                                                // entity-escaped address is used in its plain form.
                                                // Example: "&amp;" becomes "&".
                                                var src = HttpUtility.HtmlDecode(imgNode.GetAttributeValue("src", string.Empty));

                                                if (!string.IsNullOrWhiteSpace(src))
                                                {
                                                    SaveImage(DownLoadWatermark.线型图有标识, productFolder, k, src);
                                                    k++;
                                                }
                                            }

                                            // The reserialised HTML is written back into the
                                            // product's detail block in memory. The loop above
                                            // only reads src into a local, so the attribute values
                                            // in the markup are left as they were.
                                            detailHtml.Contents = htmlDocument.DocumentNode.InnerHtml;
                                        }

                                    }

                                }
                            }

                        }
                        // The mobile section is scanned only for image and text-image blocks, so
                        // HTML blocks here add no images and k is not advanced for them.
                        if (item.MobileDetail.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item1 in item.MobileDetail)
                            {
                                if (item1 is ProductDetailNewForImge)
                                {
                                    var detailForImage = item1 as ProductDetailNewForImge;
                                    if (detailForImage != null)
                                    {
                                        var imgUrls = detailForImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl)).Select(i => i.ImgUrl).ToList();
                                        if (imgUrls.IsEmptyAndGreaterThanZero())
                                        {
                                            for (int i = 0; i < imgUrls.Count(); i++)
                                            {
                                                SaveImage(DownLoadWatermark.线型图有标识, productFolder, k, imgUrls[i]);
                                                k++;
                                            }
                                        }
                                    }

                                }
                                else if (item1 is ProductDetailNewFroTextImage)
                                {
                                    var detailTextImage = item1 as ProductDetailNewFroTextImage;

                                    if (detailTextImage != null)
                                    {
                                        var imgUrls = detailTextImage.Images?.Where(w => !string.IsNullOrWhiteSpace(w.ImgUrl)).Select(s => s.ImgUrl).ToList();
                                        if (imgUrls.IsEmptyAndGreaterThanZero())
                                        {
                                            for (int i = 0; i < imgUrls.Count(); i++)
                                            {
                                                SaveImage(DownLoadWatermark.线型图有标识, productFolder, k, imgUrls[i]);
                                                k++;
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                }

                //下载主图无标识
                if (downLoad.Contains(DownLoadWatermark.主图无标识))
                {
                    // Only the first product image is saved, always at index 0, whereas the 有标识
                    // flag above saves them all.
                    var imageUris = product.Images.Select(o => o.ImageUri).ToArray();
                    if (imageUris.IsEmptyAndGreaterThanZero())
                    {
                        SaveImage(DownLoadWatermark.主图无标识, productFolder, 0, imageUris[0]);
                    }
                }

                if (downLoad.Contains(DownLoadWatermark.营销图无标识))
                {
                    // Marketing images are taken from the Value of each MarketImages entry. They
                    // are numbered by position with their own index starting at 0. If MarketImages
                    // is null, the ?. operator makes imageUris null.
                    var imageUris = product.MarketImages?.Select(o => o.Value).ToArray();
                    if (imageUris.IsEmptyAndGreaterThanZero())
                    {
                        for (var i = 0; i < imageUris.Length; i++)
                        {
                            var marketImageUri = imageUris[i];
                            SaveImage(DownLoadWatermark.营销图无标识, productFolder, i, marketImageUri);

                        }
                    }
                }
            }
            // The closing message reports the number of input products, not the number of images
            // saved.
            task.Message = string.Format("已经下载完成 {0} 个产品的图片", aliProductItems.Length);
        }
    }
}
