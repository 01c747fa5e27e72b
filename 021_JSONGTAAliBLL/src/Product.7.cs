/*
 * Prepares, saves and updates local Ali products, and keeps the shared SummaryProducts list in
 * step with each change. GetSelectShopProduce makes an unsaved copy of a stored product, and
 * SaveProduct gives a product a new local ID, resolves its freight template, stores its images and
 * mapping file, and saves it. BatchAdd runs the product, SKU and description images of many
 * products through SaveImage, with one URI cache for the whole batch. The customs-declaration
 * methods turn the product's reference and source data into a ProductCustom record and send it to
 * the server, or read it back from the server. After each successful write, the affected
 * AliProductItem is inserted or replaced in SummaryProducts using AliProductItem.Compare.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using System.Collections.Concurrent;
using JSON.GTA.ComponentModel;
using JSON.GTA.Tasks;
using JSON.GTA.WatermarkTemplate;
using System.IO.Compression;
using System.Net.Sockets;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        #region 方法

        /// <summary>
        /// 根据本地产品项，获取产品（浅克隆、部分属性清空，用于添加新产品等）
        /// </summary>
        /// <param name="item">本地产品项</param>
        /// <param name="FreightBLL"></param>
        /// <param name="isSame"></param>
        /// <returns></returns>
        public AliProduct GetSelectShopProduce(AliProductItem item, FreightTemplateBLL FreightBLL, bool isSame = false)
        {
            // Loads the stored product by its local ID and online ProductId. Only the first result
            // is used, and null is returned when nothing comes back.
            var products = _productDAL.GetProductList(false, new[] { item.ID }, item.ProductId);
            if (products != null && products.Any())
            {
                // A fresh local ID makes the copy a separate local record, so later saves do not
                // write over the product it was copied from.
                products[0].ID = this.GetNextProductLoaclId();//获取下一个本地ID                    
                // Online identity, state, diagnosis and error text are cleared so the copy looks
                // like a draft that has never been published.
                products[0].ProductId = null;
                products[0].LocalState = LocalState.None;
                products[0].OnlineState = null;
                products[0].IsTaobao = false;
                products[0].Diagnosis = null;
                products[0].ErrorMessage = string.Empty;
                // Group IDs are kept only when isSame is true. Otherwise the copy starts with no
                // groups.
                if (!isSame)
                {
                    products[0].GroupIds = null;//分组ID
                }
                // Only the first source survives, and only its Title and Uri are kept. Its Id,
                // Remark and Index are dropped, so three sources become one source with two
                // fields.
                if (products[0].SourceList != null && products[0].SourceList.Length > 0)
                {
                    products[0].SourceList = new[]
                {
                    new AliProductSource()
                    {
                        Title= products[0].SourceList[0].Title,
                        Uri= products[0].SourceList[0].Uri,
                    },
                };
                }
                // Chinese trade name, cost price, declared price and declared weight are cleared.
                // The other reference fields, such as TradeName and HsCode, stay as loaded.
                products[0].ProductRefrence.TradeNameCN = null;
                products[0].ProductRefrence.CostPrice = null;
                products[0].ProductRefrence.DeclarePrice = null;
                products[0].ProductRefrence.DeclareWeight = null;
                // Each SKU property is rebuilt from its attribute ID, value ID, custom value,
                // custom image and SKU images. The image objects are passed on as they are, and
                // other fields of the old properties are not carried over.
                if (products[0].SkuPropertyList != null)
                {
                    List<AliProductSkuProperty> list = new List<AliProductSkuProperty>();
                    foreach (var sku in products[0].SkuPropertyList)
                    {
                        list.Add(new AliProductSkuProperty(sku.AttrId, sku.AttrValueId)
                        {
                            CustomAttrValue = sku.CustomAttrValue,
                            CustomImage = sku.CustomImage,
                            SkuImages = sku.SkuImages,
                        });
                    }
                    products[0].SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(list);

                    // Each price entry is rebuilt against the new property instances, so the
                    // prices and SkuPropertyList refer to the same objects.
                    List<AliProductSkuPrice> skuPriceList = new List<AliProductSkuPrice>();
                    foreach (var skuPrice in products[0].SkuPriceList)
                    {
                        list = new List<AliProductSkuProperty>();
                        foreach (var skuProperty in skuPrice.SkuPropertyList)
                        {
                            // Matches on the AttrId and AttrValueId pair. First throws
                            // InvalidOperationException if a price refers to a pair that is not in
                            // the rebuilt property list.
                            list.Add(products[0].SkuPropertyList.First(pro => pro.AttrId == skuProperty.AttrId && pro.AttrValueId == skuProperty.AttrValueId));
                        }
                        skuPriceList.Add(new AliProductSkuPrice(list)
                        {
                            SkuCode = skuPrice.SkuCode,
                            SkuPrice = skuPrice.SkuPrice,
                            IpmSkuStock = skuPrice.IpmSkuStock
                        });
                    }
                    products[0].SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
                }
                // A unit ID of zero is replaced with the fixed default unit ID below.
                if (products[0].UnitID == 0)
                {
                    products[0].UnitID = 100000015;
                }
                // Looks up the template name by ID in FreightBLL.Datas. The name becomes null when
                // no template has that ID.
                if (products[0].FreightTemplateId != 0)
                {
                    products[0].FreightTemplateName = FreightBLL.Datas.FirstOrDefault(o => o.ID == products[0].FreightTemplateId)?.Name;
                }

                return products[0];
            }
            // Returned when the stored product could not be found.
            return null;
        }

        /// <summary>
        /// 保存产品
        /// </summary>
        /// <param name="product"></param>
        /// <param name="productDAL"></param>
        /// <returns></returns>
        public bool SaveProduct(AliProduct product, IProductDAL productDAL)
        {
            // Every call assigns a new local ID, even if the product already had one, so the DAL
            // saves it under that new ID.
            product.ID = GetNextProductLoaclId();//获取下一个本地ID 
            // Asks for a forced reload of the current shop's freight templates before matching by
            // name, so the template ID is resolved from the template name rather than from the ID
            // the product carried.
            FreightTemplateBLL bll = FreightTemplateBLL.EnsureInstance(productDAL.CurrentShop);
            bll.AsyncLoadDatas(isForce: true);
            // When IsEmptyAndGreaterThanZero holds for the templates whose Name equals
            // FreightTemplateName, the first match's ID is used. In every other case, including a
            // null template list, the ID becomes 0.
            if (bll.Datas != null && bll.Datas.Where(o => o.Name == product.FreightTemplateName).IsEmptyAndGreaterThanZero())
            {
                product.FreightTemplateId = bll.Datas.FirstOrDefault(o => o.Name == product.FreightTemplateName).ID;
            }
            else
            {
                product.FreightTemplateId = 0;
            }

            // A blank identity gets a new GUID with its dashes removed, which is 32 hex
            // characters.
            if (string.IsNullOrWhiteSpace(product.ProductIdentity))
                product.ProductIdentity = Guid.NewGuid().ToString().Replace("-", "").Trim();

            // Images are stored and the mapping file is written before the DAL save, and the
            // result of Save is what the caller receives. The one-element array holds the default
            // DownLoadWatermark value.
            this.SaveAllImage(product, false, new DownLoadWatermark[1], false, false, productDAL.CurrentShop);
            SaveMappingFile(product);
            return productDAL.Save(product);
        }
        public bool SaveProductSubject(int localID, Locale locale, string subject)
        {
            // SummaryProducts is refreshed only after the DAL reports success, using an item
            // reloaded by local ID. On failure the list is left as it was.
            if (_productDAL.SaveProductSubject(localID, locale, subject))
            {
                SummaryProducts.InsertOrReplaceForThread(this.GetProductItemByID(localID), AliProductItem.Compare);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Processes each selected product in turn. The downLoads flags choose which image groups
        /// go through SaveImage with the watermark setting, each product is then saved through
        /// EnsureLocalLatest, and task.Message is updated with running counts.
        /// </summary>
        public void BatchAdd(DownLoadWatermark[] downLoads, AliProductItem[] aliProductItems, WatermarlTemplat setting, GTATask task)
        {
            // Maps each source image URI to the URI SaveImage returned. The map lives for the
            // whole batch, so an image shared by several products, or used twice in one product,
            // is processed once and then reused, even if it was first saved under another
            // product's folder.
            Dictionary<string, string> imageCache = new Dictionary<string, string>();
            int iCount = aliProductItems.Length;
            task.Message = "正在执行添加水印";

            int successd = 0;
            int failed = 0;
            foreach (var item in aliProductItems)
            {

                // Any exception for a product is swallowed. That product is counted as neither
                // success nor failure, and the progress message is not updated for it.
                try
                {

                    // Loads the full local product. Its images are written under the folder from
                    // GetProductImagePath, in the subfolders pImg, sImg and dImgNew.
                    AliProduct realNameProductByID = GetLocalProductById(item.ID, false);
                    string imgParentFile = GetProductImagePath(realNameProductByID.ID);
                    string pImgPath = Path.Combine(imgParentFile, "pImg");
                    // Main images are processed when either the Product flag or the AddWarterMark
                    // flag is present.
                    if (downLoads.Contains(DownLoadWatermark.Product) || downLoads.Contains(DownLoadWatermark.AddWarterMark))
                    {
                        if (realNameProductByID.Images != null && realNameProductByID.Images.Length > 0)
                        {
                            AliProductImage[] imageArrays = realNameProductByID.Images;
                            int Count = realNameProductByID.Images.Length;
                            // With AddWarterMark, only the first main image is processed. For
                            // example, with five images only index 0 is rewritten and indexes 1 to
                            // 4 keep their URIs.
                            if (downLoads.Contains(DownLoadWatermark.AddWarterMark))
                            {
                                Count = 1;
                            }
                            for (int i = 0; i < Count; i++)
                            {
                                if (!string.IsNullOrWhiteSpace(realNameProductByID.Images[i].ImageUri))
                                {
                                    string key = string.Empty;
                                    string serverUri = realNameProductByID.Images[i].ImageUri;
                                    // A cached non-empty URI is reused. Otherwise SaveImage
                                    // produces a new one, passing the product's minimum price, and
                                    // the result is cached under the source URI.
                                    if (imageCache.TryGetValue(serverUri, out key) && !string.IsNullOrEmpty(key))
                                    {
                                        imageArrays[i] = AliProductImage.Create(key);
                                    }
                                    else
                                    {
                                        // The file name prefix is one-based. Index 0 gives
                                        // "PImg1_" and index 2 gives "PImg3_".
                                        imageArrays[i] = AliProductImage.Create(SaveImage(serverUri, setting, pImgPath, string.Format("PImg{0}_", i + 1), true, realNameProductByID.GetMinPrice()));
                                        imageCache.Add(serverUri, imageArrays[i].ImageUri);

                                    }
                                }
                            }
                            realNameProductByID.Images = imageArrays;
                        }
                    }


                    string sImgPath = Path.Combine(imgParentFile, "sImg");
                    var kvs = new List<KeyValuePair<AliProductSkuProperty, AliProductImage>>();
                    // SKU custom images are handled only when the AttributeImage flag is set and
                    // the product has a property list. Properties without a custom image URI are
                    // skipped.
                    if (downLoads.Contains(DownLoadWatermark.AttributeImage) && realNameProductByID.SkuPropertyList != null)
                    {
                        foreach (AliProductSkuProperty sku in realNameProductByID.SkuPropertyList)
                        {
                            if (sku.CustomImage == null || string.IsNullOrWhiteSpace(sku.CustomImage.ImageUri))
                                continue;
                            string serverUri = sku.CustomImage.ImageUri;

                            string key = string.Empty;
                            if (imageCache.TryGetValue(sku.CustomImage.ImageUri, out key) && !string.IsNullOrEmpty(key))
                            {
                                kvs.Add(new KeyValuePair<AliProductSkuProperty, AliProductImage>(sku, AliProductImage.Create(key)));
                            }
                            else
                            {
                                // SKU image files are named from the custom attribute value plus
                                // "_", not from a position.
                                string newUri = SaveImage(serverUri, setting, sImgPath, sku.CustomAttrValue + "_", true, realNameProductByID.GetMinPrice());
                                kvs.Add(new KeyValuePair<AliProductSkuProperty, AliProductImage>(sku, AliProductImage.Create(newUri)));

                                imageCache.Add(serverUri, newUri);
                            }
                        }
                        // The new images are attached to the SKU properties only after every SKU
                        // image has been processed.
                        foreach (var kv in kvs)
                        {
                            kv.Key.CustomImage = kv.Value;
                        }
                    }
                    string webDetailImg = Path.Combine(imgParentFile, "dImgNew");
                    #region 内容描述
                    // Description images are processed when the WenKeDescription flag is set and
                    // IsEmptyAndGreaterThanZero holds for DetailSourceList.
                    if (downLoads.Contains(DownLoadWatermark.WenKeDescription) && realNameProductByID.DetailSourceList.IsEmptyAndGreaterThanZero())
                    {
                        // r counts image items across every source, covering web and mobile
                        // details alike, and it is never reset. It goes up before the name is
                        // built, so the first image is saved as "DImgNew2_", the second as
                        // "DImgNew3_", and so on.
                        int r = 0;
                        // Iterates over a ToList snapshot of the source list.
                        foreach (var descrs in realNameProductByID.DetailSourceList.ToList())
                        {
                            if (descrs.WebDetail.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var detail in descrs.WebDetail)
                                {
                                    // Web details handle three kinds: image lists, text-and-image
                                    // lists and HTML. The mobile loop below handles only the first
                                    // two.
                                    if (detail is ProductDetailNewForImge)
                                    {
                                        #region ProductDetailNewForImge
                                        ProductDetailNewForImge detailForImage = detail as ProductDetailNewForImge;
                                        if (detailForImage != null &&
                                            detailForImage.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (MobileDetailForImageItem item1 in detailForImage.Images)
                                            {
                                                // r goes up for every item, including items with a
                                                // blank URL, so blank items still use up a number.
                                                r++;
                                                if (!string.IsNullOrWhiteSpace(item1.ImgUrl))
                                                {
                                                    string key = string.Empty;
                                                    string serverUri = item1.ImgUrl;
                                                    if(imageCache.TryGetValue(serverUri,out key) && !string.IsNullOrEmpty(key))
                                                    {
                                                        item1.ImgUrl = key;
                                                    }
                                                    else
                                                    {
                                                        item1.ImgUrl = SaveImage(serverUri, setting, webDetailImg, string.Format("DImgNew{0}_", r + 1), true, realNameProductByID.GetMinPrice());
                                                        imageCache.Add(serverUri, item1.ImgUrl);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    else if (detail is ProductDetailNewFroTextImage)
                                    {
                                        #region ProductDetailNewFroTextImage
                                        ProductDetailNewFroTextImage detailForImages = detail as ProductDetailNewFroTextImage;
                                        if (detailForImages != null &&
                                            detailForImages.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (MobileDetailForImageItem item1 in detailForImages.Images)
                                            {
                                                // Same caching and naming as the image-list branch,
                                                // applied to text-and-image details.
                                                r++;
                                                if (!string.IsNullOrWhiteSpace(item1.ImgUrl))
                                                {
                                                    string key = string.Empty;
                                                    string serverUri = item1.ImgUrl;
                                                    if (imageCache.TryGetValue(serverUri, out key) && !string.IsNullOrEmpty(key))
                                                    {
                                                        item1.ImgUrl = key;
                                                    }
                                                    else
                                                    {
                                                        item1.ImgUrl = SaveImage(serverUri, setting, webDetailImg, string.Format("DImgNew{0}_", r + 1), true, realNameProductByID.GetMinPrice());
                                                        imageCache.Add(serverUri, item1.ImgUrl);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    else if (detail is ProductDetailNewForHtml)
                                    {
                                        #region ProductDetailNewForHtml
                                        ProductDetailNewForHtml detailForHtml = detail as ProductDetailNewForHtml;

                                        // HTML content is parsed with HtmlAgilityPack. SelectNodes
                                        // returns null when there are no img elements, and in that
                                        // case Contents is left unchanged.
                                        if (!string.IsNullOrWhiteSpace(detailForHtml.Contents))
                                        {
                                            HtmlDocument htmlDoc = new HtmlDocument();
                                            htmlDoc.LoadHtml(detailForHtml.Contents);

                                            HtmlNodeCollection listNodes = htmlDoc.DocumentNode.SelectNodes("//img");

                                            if (listNodes != null)
                                            {
                                                int tt = 0;

                                                foreach (HtmlNode node in listNodes)
                                                {
                                                    // The src value is HTML-decoded before the cache
                                                    // lookup so that encoded entities such as &amp;
                                                    // match the raw URI. The new URI is HTML-encoded
                                                    // again when it is written back.
                                                    string searchUrl = HttpUtility.HtmlDecode(node.GetAttributeValue("src", string.Empty));

                                                    if (!string.IsNullOrWhiteSpace(searchUrl))
                                                    {
                                                        tt++;
                                                        string key = string.Empty;
                                                        string serverUri = searchUrl;
                                                        if (imageCache.TryGetValue(searchUrl, out key) && !string.IsNullOrEmpty(key))
                                                        {
                                                            searchUrl = key;
                                                        }
                                                        else
                                                        {
                                                            // r does not change inside the HTML branch, so every
                                                            // image in one HTML block gets the same
                                                            // "DImgNew{r+1}_" prefix.
                                                            searchUrl = SaveImage(serverUri, setting, webDetailImg, string.Format("DImgNew{0}_", r + 1), true, realNameProductByID.GetMinPrice());
                                                            imageCache.Add(serverUri, searchUrl);
                                                              
                                                        }
                                                        node.SetAttributeValue("src", HttpUtility.HtmlEncode(searchUrl));
                                                    }
                                                }
                                                // The edited document is serialized back into
                                                // Contents, which now carries the rewritten src
                                                // values.
                                                detailForHtml.Contents = htmlDoc.DocumentNode.InnerHtml;
                                            }
                                        }
                                        #endregion
                                    }
                                }
                            }

                            // Mobile details go through the same caching and numbering, and they
                            // share r with the web details.
                            if (descrs.MobileDetail.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var detail in descrs.MobileDetail)
                                {
                                    if (detail is ProductDetailNewForImge)
                                    {
                                        #region ProductDetailNewForImge
                                        ProductDetailNewForImge detailForImage = detail as ProductDetailNewForImge;
                                        if (detailForImage != null &&
                                            detailForImage.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (MobileDetailForImageItem item1 in detailForImage.Images)
                                            {
                                                r++;
                                                if (!string.IsNullOrWhiteSpace(item1.ImgUrl))
                                                {
                                                    string key = string.Empty;
                                                    string serverUri = item1.ImgUrl;
                                                    if(imageCache.TryGetValue(serverUri,out key) && !string.IsNullOrEmpty(key))
                                                    {
                                                        item1.ImgUrl = key;
                                                    }
                                                    else
                                                    {
                                                        item1.ImgUrl = SaveImage(serverUri, setting, webDetailImg, string.Format("DImgNew{0}_", r + 1), true, realNameProductByID.GetMinPrice());
                                                        imageCache.Add(serverUri, item1.ImgUrl);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    else if (detail is ProductDetailNewFroTextImage)
                                    {
                                        #region ProductDetailNewFroTextImage
                                        ProductDetailNewFroTextImage detailForImages = detail as ProductDetailNewFroTextImage;
                                        if (detailForImages != null &&
                                            detailForImages.Images.IsEmptyAndGreaterThanZero())
                                        {
                                            foreach (MobileDetailForImageItem item1 in detailForImages.Images)
                                            {
                                                r++;
                                                if (!string.IsNullOrWhiteSpace(item1.ImgUrl))
                                                {
                                                    string key = string.Empty;
                                                    string serverUri = item1.ImgUrl;
                                                    if (imageCache.TryGetValue(serverUri, out key) && !string.IsNullOrEmpty(key))
                                                    {
                                                        item1.ImgUrl = key;
                                                    }
                                                    else
                                                    {
                                                        item1.ImgUrl = SaveImage(serverUri, setting, webDetailImg, string.Format("DImgNew{0}_", r + 1), true, realNameProductByID.GetMinPrice());
                                                        imageCache.Add(serverUri, item1.ImgUrl);
                                                    }
                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    // The product is marked Changed before the save is attempted, whatever the
                    // outcome.
                    realNameProductByID.LocalState = LocalState.Changed;
                    // A product counts as a success only when IsEmptyAndGreaterThanZero holds for
                    // downLoads and EnsureLocalLatest returns true. Every other outcome that
                    // throws no exception counts as a failure.
                    if (downLoads.IsEmptyAndGreaterThanZero() && EnsureLocalLatest(realNameProductByID, false, true, false))
                    {
                        successd++;
                    }
                    else
                    {
                        failed++;
                    }

                    // Reports the shop nickname, the total number selected, and the success and
                    // failure counts so far.
                    task.Message = String.Format("{0}添加水印任务{1}个产品数据,成功{2}，失败{3}", new object[] { base.CurrentShop.Nickname, iCount, successd, failed });
                }
                catch(Exception)
                { 
                
                }
            }

        }
        /// <summary>
        /// 视频同步
        /// </summary>
        /// <returns></returns>
        public bool SanycVideo(OnlineShop onlineShop)
        {
            try
            {
                // Reads the shop's video list from the DAL and passes it to the video BLL with the
                // shop ID.
                List<JSON.GTA.Entity.VideoInfo> list = _productDAL.GetVideoList(onlineShop);
                _videoBLL.SanycVideo(list, onlineShop.ShopId);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the message, so the
                // original exception type and stack trace are not kept.
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 上传报关信息到服务器
        /// 更新本地数据缓存中的报关信息
        /// </summary>
        /// <param name="product"></param>
        /// <returns>返回是否上传成功</returns>
        public bool UploadCustomInfoToServer(AliProduct product)
        {
            // Both checks throw ArgumentNullException with "product" as the parameter name,
            // including when only ProductRefrence is null.
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            if (product.ProductRefrence == null)
            {
                throw new ArgumentNullException("product");
            }
            // Only products with a positive online ProductId are uploaded. A null ProductId
            // compares as false, and the method returns false.
            if (product.ProductId > 0)
            {
                //执行上传
                AliProductSource[] NewSources = product.SourceList;
                AliProductRefrence newRefrence = product.ProductRefrence;
                // Calls the overload with isCover set to true. That path does not reassign the ref
                // arguments, so the locals still hold the product's own source array and reference
                // object.
                if (UploadCustomInfoToServer(product.ProductId.Value, ref NewSources, ref newRefrence, true))
                {
                    //保存报关信息到本地缓存
                    SaveCustomInfo(product.ProductId.Value, NewSources, newRefrence, product.ID);
                    //加载并更新当前本地对象
                    product.SourceList = NewSources;
                    // After a successful upload, the declaration data is saved to the local cache
                    // under the online and local IDs. A new AliProductItem is then built from the
                    // product and put into SummaryProducts.
                    product.ProductRefrence.Copy(newRefrence);
                    //加载该商品对应的UI对象
                    AliProductItem aliproduct = new AliProductItem();
                    //更新UI对象属性
                    aliproduct.UpdateProperty(product);
                    //刷新UI
                    SummaryProducts.InsertOrReplaceForThread(aliproduct, AliProductItem.Compare);
                    return true;
                }
            }
            // Returned when there is no positive ProductId or when the upload reports failure.
            return false;
        }
        /// <summary>
        /// 上传产品的报关信息
        /// </summary>
        /// <param name="productId">产品Id</param>
        /// <param name="sourceList">报关信息中的货源信息</param>
        /// <param name="refrence">报关信息</param>
        /// <param name="isCover">是否覆盖本地数据</param>
        /// <returns></returns>
        public bool UploadCustomInfoToServer(long productId, ref AliProductSource[] sourceList, ref AliProductRefrence refrence, bool isCover)
        {
            // productId must be positive, and refrence must not be null. sourceList may be null.
            if (productId <= 0L)
            {
                throw new ArgumentOutOfRangeException("productId");
            }
            if (refrence == null)
            {
                throw new ArgumentNullException("refrence");
            }

            // Builds the server record from the reference fields. Note that Remark goes to
            // LocalRemark.
            ProductCustom currentProductCustom = new ProductCustom();
            currentProductCustom.ProductId = productId;
            currentProductCustom.TradeName = refrence.TradeName;
            currentProductCustom.TradeNameCN = refrence.TradeNameCN;
            currentProductCustom.DeclarePrice = refrence.DeclarePrice;
            currentProductCustom.DeclareWeight = refrence.DeclareWeight;
            currentProductCustom.LocalRemark = refrence.Remark;
            currentProductCustom.CostPrice = refrence.CostPrice;
            currentProductCustom.IsBattery = refrence.IsBattery;
            currentProductCustom.IsLiquid = refrence.IsLiquid;
            currentProductCustom.IsPureBattery = refrence.IsPureBattery;
            currentProductCustom.IsBreakable = refrence.IsBreakable;
            currentProductCustom.ContainsSpecialGoods = refrence.ContainsSpecialGoods;
            currentProductCustom.HsCode = refrence.HsCode;

            // Each source is copied with its Index mapped to SortIndex. A null sourceList leaves
            // the record's SourceList null.
            if (sourceList != null)
            {
                currentProductCustom.SourceList = new ProductCustomSource[sourceList.Length];
                for (int index = 0; index < currentProductCustom.SourceList.Length; index++)
                {
                    currentProductCustom.SourceList[index] = new ProductCustomSource();
                    currentProductCustom.SourceList[index].Id = sourceList[index].Id;
                    currentProductCustom.SourceList[index].Title = sourceList[index].Title;
                    currentProductCustom.SourceList[index].Uri = sourceList[index].Uri;
                    currentProductCustom.SourceList[index].Remark = sourceList[index].Remark;
                    currentProductCustom.SourceList[index].SortIndex = sourceList[index].Index;
                }
            }

            // isCover uploads the record and replaces the server data, and the return value is
            // whatever UploadCustom reports.
            if (isCover)
            {
                // Only the first source is checked. Its Title and Uri must not be blank, and its
                // Uri may be at most 500 characters, so a 501-character URI throws before anything
                // is sent.
                if (currentProductCustom.SourceList.IsEmptyAndGreaterThanZero())
                {
                    if (string.IsNullOrWhiteSpace(currentProductCustom.SourceList?[0].Title) || string.IsNullOrWhiteSpace(currentProductCustom.SourceList?[0].Uri))
                        throw new Exception("货源必填属性不能为空");
                    if (currentProductCustom.SourceList?[0].Uri?.Length > 500) throw new Exception("网址长度不能超过500字符");
                }
                return ApiClient.GetProductClient().UploadCustom(base.CurrentShop.ShopId, currentProductCustom);
            }
            else
            {
                // Without isCover, the server merges the record and returns the merged result.
                // That result is then copied back into refrence and sourceList for the caller.
                currentProductCustom = ApiClient.GetProductClient().UploadAndMergeCustom(base.CurrentShop.ShopId, currentProductCustom);
                // These assignments change the caller's reference object itself, not just the ref
                // variable.
                refrence.TradeName = currentProductCustom.TradeName;
                refrence.TradeNameCN = currentProductCustom.TradeNameCN;
                refrence.CostPrice = currentProductCustom.CostPrice;
                refrence.DeclarePrice = currentProductCustom.DeclarePrice;
                refrence.DeclareWeight = currentProductCustom.DeclareWeight;
                refrence.Remark = currentProductCustom.LocalRemark;
                refrence.IsBattery = currentProductCustom.IsBattery;
                refrence.IsLiquid = currentProductCustom.IsLiquid;
                refrence.IsPureBattery = currentProductCustom.IsPureBattery;
                refrence.IsBreakable = currentProductCustom.IsBreakable;
                refrence.ContainsSpecialGoods = currentProductCustom.ContainsSpecialGoods;
                refrence.HsCode = currentProductCustom.HsCode;
                // sourceList is replaced by a new array built from the merged sources. SortIndex
                // is not copied back into Index.
                sourceList = currentProductCustom.SourceList.Select(tmp => new AliProductSource()
                {
                    Id = tmp.Id,
                    Remark = tmp.Remark,
                    Title = tmp.Title,
                    Uri = tmp.Uri
                }).ToArray();
                // The merge path always returns true once the call returns.
                return true;//不处理  
            }
        }
        /// <summary>
        ///  从远程服务器上获取报关信息，并添加到Refrence中(货源信息则不需要填充，报关信息）
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="refrence"></param>
        /// <returns></returns>
        public bool GetRefrenceFromServer(long productId, AliProductRefrence refrence)
        {
            // Fills an existing reference object in place from the server record, which is fetched
            // without sources.
            if (refrence == null)
            {
                throw new ArgumentNullException("refrence");
            }
            ProductCustom productCustom = ApiClient.GetProductClient().GetCustomWithoutSource(base.CurrentShop.ShopId, productId);
            if (productCustom != null)
            {
                // Only seven fields are copied: cost, declared price, declared weight, remark, the
                // two trade names and the update time. The battery, liquid, breakable,
                // special-goods and HsCode fields stay as they were.
                refrence.CostPrice = productCustom.CostPrice;
                refrence.DeclarePrice = productCustom.DeclarePrice;
                refrence.DeclareWeight = productCustom.DeclareWeight;
                refrence.Remark = productCustom.LocalRemark;
                refrence.TradeName = productCustom.TradeName;
                refrence.TradeNameCN = productCustom.TradeNameCN;
                refrence.UpdateTime = productCustom.UpdateTime;
            }
            // Returns true even when the server returned null and nothing was copied.
            return true;//不处理             
        }
        /// <summary>
        /// 系统属性
        /// </summary>
        /// <param name="localIDs"></param>
        /// <returns></returns>
        public Dictionary<int, ReadOnlyCollection<AliProductProperty>> GetSysProperties(params int[] localIDs)
        {
            // Returns the DAL's property lists keyed by local product ID.
            return _productDAL.GetSysProperties(localIDs);
        }
        public void UpdateSysProperties(int localID, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            // After the DAL update, the item is reloaded with the two-argument
            // GetProductItemByID(localID, true) before it is put into SummaryProducts.
            _productDAL.UpdateSysProperties(localID, propertyList);
            SummaryProducts.InsertOrReplaceForThread(this.GetProductItemByID(localID, true), AliProductItem.Compare);
        }

        public void UpdateSysPropertiess(int localID, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            // Same flow as UpdateSysProperties, but it uses the DAL's UpdateSysPropertiess and the
            // one-argument GetProductItemByID.
            _productDAL.UpdateSysPropertiess(localID, propertyList);
            SummaryProducts.InsertOrReplaceForThread(this.GetProductItemByID(localID), AliProductItem.Compare);
        }

        /// <summary>
        ///  从远程服务器上获取报关信息
        /// </summary>
        /// <param name="product"></param>
        /// <param name="isCoverLocal"></param>
        /// <returns></returns>
        public bool GetCustomInfoFromServer(AliProduct product, bool isCoverLocal)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            // Runs only when ProductId has a value. Unlike the upload method, it does not require
            // the ID to be positive.
            if (product.ProductId.HasValue)
            {
                AliProductSource[] NewSources = product.SourceList;
                AliProductRefrence newRefrence = product.ProductRefrence;
                // The overload may replace the ref locals. The returned sources are then assigned
                // to the product, and the returned reference is copied into the product's existing
                // ProductRefrence object through Copy.
                if (GetCustomInfoFromServer(product.ProductId.Value, ref NewSources, ref newRefrence, isCoverLocal))
                {
                    product.SourceList = NewSources;
                    product.ProductRefrence.Copy(newRefrence);
                    //加载该商品对应的UI对象
                    AliProductItem aliproduct = new AliProductItem();
                    //更新UI对象属性
                    aliproduct.UpdateProperty(product);
                    //刷新UI
                    SummaryProducts.InsertOrReplaceForThread(aliproduct, AliProductItem.Compare);
                    // Returns true only after the product has been updated and its item has been
                    // refreshed in SummaryProducts.
                    return true;
                }
            }
            // Returned when there is no ProductId or when the overload reports false.
            return false;
        }

        #endregion
    }
}
