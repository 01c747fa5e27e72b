/*
 * Moves product records between AliProduct objects and a spreadsheet package. On export, each
 * product becomes one NPOI row whose cell positions follow GetExcelHead; on import, the first
 * sheet is read back into a DataTable whose columns carry those same names. Export helpers copy
 * local image files into package folders under fresh GUID names and rewrite the references, while
 * import helpers resolve package-relative names back to files, kept inside a base folder by
 * CombineInside. Long text cells may hold a "关联文件:" marker written by GenerateTxt, which the
 * GetProduct* readers swap for the linked file's text. GenerateSysAttr/GenerateSystem,
 * GenerateCustomStr/GenerateCustom and GenreatePriceValue/GenerateSkus are paired writers and
 * parsers of the same text formats.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// Has no fields, so every method works only on its arguments plus the files and shared
    /// application objects it touches; one instance can serve a whole export or import.
    /// </summary>
    class DataPacketHelper
    {
        #region Export
        
        /// <summary>
        /// 生产产品的图片
        /// </summary>
        /// <param name="productImages"></param>
        /// <returns></returns>
        public string GenreateProductImages(AliProductImage[] productImages, string targetPath)
        {
            if (productImages == null || productImages.Length == 0)
                return string.Empty;

            List<string> imageList = new List<string>();
            foreach (AliProductImage image in productImages)
            {
                // Null entries are skipped without leaving an empty slot in the joined list.
                if (image == null)
                    continue;

                // The Uri is built outside the try, so an ImageUri that is not an absolute URI
                // throws out of the method instead of being skipped.
                Uri uri = new Uri(image.ImageUri);
                if (uri.IsFile)
                {
                    try
                    {
                        // A fresh GUID name on every call means there is no reuse here: the same
                        // source listed twice is copied twice, unlike MovePic with its cache.
                        string fileName = Guid.NewGuid() + Path.GetExtension(uri.LocalPath);
                        string newFileName = targetPath + "\\" + fileName;
                        // A missing local file, or any copy failure swallowed by the catch
                        // (including a targetPath that does not exist), drops that image from the
                        // result.
                        if (File.Exists(uri.LocalPath))
                        {
                            File.Copy(uri.LocalPath, newFileName);
                            imageList.Add(fileName);
                        }
                    }
                    catch
                    { }
                }
                else
                {
                    imageList.Add(image.ImageUri);
                }
            }

            return string.Join(",", imageList);
        }

        /// <summary>
        /// 移动并图片
        /// </summary>
        /// <param name="imageUri"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public string MovePic(string imageUri, string targetPath, Dictionary<string, string> pairs)
        {
            if (!string.IsNullOrWhiteSpace(imageUri))
            {
                try
                {
                    Uri uri = new Uri(imageUri);
                    if (uri.IsFile)
                    {
                        if (System.IO.File.Exists(uri.LocalPath))
                        {
                            string md5 = "";
                            md5 = ImageUtility.GetMD5HashFromFile(uri.LocalPath);
                            string temp;

                            // Cache hit: the earlier copy's full path is returned and nothing is
                            // written.
                            if (pairs.TryGetValue(md5, out temp)) 
                            {
                                return temp;
                            }
                            else
                            {
                                string fileName = Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);
                                string newFileName = targetPath + "\\" + fileName;
                                System.IO.File.Copy(uri.LocalPath, newFileName);
                                // The entry is added only after File.Copy succeeds, so a failed
                                // copy leaves no entry and is tried again on the next call.
                                pairs.Add(md5, newFileName);
                                return newFileName;
                            }

                        }
                    }
                    else
                    {
                        return imageUri;
                    }
                }
                catch
                { }
            }

            return string.Empty;
        }



        /// <summary>
        /// 当url为相对路径的时候转换  图片路径
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string ImagesConverts(string url, string path)
        {
            if (!url.Contains("http"))
            {
                Regex reg = new Regex(@"[^\\]+\.[^\\]+");
                if (reg.IsMatch(url))
                {
                    return CombineInside(path, reg.Match(url).Groups[0].Value) ?? string.Empty;
                }
            }
            return url;
        }

        /// <summary>
        /// Joins relativePath onto basePath and returns the normalized full path only if it stays
        /// inside basePath, otherwise null. A null or empty basePath means the current directory.
        /// With basePath C:\pkg, "img\a.jpg" gives C:\pkg\img\a.jpg, while "..\a.jpg" resolves to
        /// C:\a.jpg and yields null. "." resolves to C:\pkg itself, which lacks the trailing
        /// separator, and also yields null. A rooted relativePath replaces the base in Path.Combine
        /// and passes only if it already lies under basePath.
        /// </summary>
        private static string CombineInside(string basePath, string relativePath)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            string combined = Path.GetFullPath(Path.Combine(baseFull, relativePath));
            // The separator is appended before the prefix test so that a sibling folder such as
            // C:\pkg2 does not count as inside C:\pkg.
            string prefix = baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + Path.DirectorySeparatorChar;
            // The test ignores case, as Windows paths do. Callers must cope with the null:
            // File.Exists(null) is false, and StreamReader(null) throws.
            return combined.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? combined : null;
        }



        /// <summary>
        /// 商品描述中的图片复制到指定路径
        /// </summary>
        /// <param name="content"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public string CopyDescriptionImage(string content, string targetPath, Dictionary<string, string> pairs)
        {
            if (string.IsNullOrWhiteSpace(content))
                return string.Empty;

            if (!Directory.Exists(targetPath))
                Directory.CreateDirectory(targetPath);


            Regex rex = new Regex(@"^http://", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Group 1 captures the opening quote and \1 requires the same closing one, so
            // src="a'b.jpg" is taken whole; unquoted src values are not matched at all.
            Regex rexImg = new Regex(@"<img.*?src=(['""])(.*?)\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            // The matches come from the content as it was before the loop, so later replacements
            // neither shift nor add matches.
            foreach (Match match in rexImg.Matches(content))
            {
                {
                    string imgPath = match.Groups[2].Value;//获取Img  src 路径
                  
                    if (!string.IsNullOrEmpty(imgPath))
                    {
                        string newPath = MovePic(imgPath, targetPath, pairs);
                        content =  content.Replace(imgPath, newPath);
                    }
                }
            }

            return content;
        }





        /// <summary>
        /// 插入值到Excel工作簿中
        /// </summary>
        /// <param name="product"></param>
        /// <param name="row"></param>
        public void InsertValue(AliProduct product, IRow row, string mainImageString, string skuString, string mobileDetail, string nationalQuote, string directoryImg, string text, string propertyList, OnlineShop shop) 
        {
            // The ID is written as text rather than a double, so digits beyond double precision
            // are kept; a missing ID is written as "0".
            row.CreateCell(0).SetCellValue(product.ProductId.HasValue ? product.ProductId.ToString() : "0");
            row.CreateCell(1).SetCellValue(product.Subject);
            row.CreateCell(5).SetCellValue(mainImageString);
            row.CreateCell(6).SetCellValue((double)product.CategoryId);
            // Group IDs are joined with commas; null groups give an empty cell.
            row.CreateCell(7).SetCellValue(product.GroupIds != null ? string.Join(",", product.GroupIds) : string.Empty);


            row.CreateCell(9).SetCellValue(product.Detail);
            row.CreateCell(10).SetCellValue(propertyList);

            row.CreateCell(11).SetCellValue(GenerateCustomStr( product.CustomPropertyList));
            //整数
            row.CreateCell(12).SetCellValue((double)product.UnitID);
            // The sales mode is stored as one of two Chinese labels chosen by PackageType, not as
            // a boolean.
            row.CreateCell(13).SetCellValue(product.PackageType ? "打包出售" : "单件出售");
            //整数
            row.CreateCell(14).SetCellValue((double)product.LotNum);
            // The price cell holds ProductPrice when it is non-zero and there is no SKU property
            // list. Otherwise it holds one number when MinPrice equals MaxPrice, or else a range
            // text: MinPrice 3.5 and MaxPrice 9 give "3.5-9".
            if (product.ProductPrice != 0 && product.SkuPropertyList == null)
                row.CreateCell(15).SetCellValue(product.ProductPrice);
            else 
                if (product.MaxPrice == product.MinPrice)
                    row.CreateCell(15).SetCellValue(product.MaxPrice);
                else
                    row.CreateCell(15).SetCellValue(string.Format("{0}-{1}", product.MinPrice, product.MaxPrice));

            // Booleans in cells 16 and 22 are written as the texts "true"/"false", not as boolean
            // cells.
            row.CreateCell(16).SetCellValue(product.IsBulk ? "true" : "false");
            //整数
            row.CreateCell(17).SetCellValue((double)product.BulkOrder);
            row.CreateCell(18).SetCellValue((double)product.BulkDiscount);

            row.CreateCell(19).SetCellValue((double)product.DeliveryTime);
            row.CreateCell(20).SetCellValue(product.SkuCode);

            row.CreateCell(21).SetCellValue(skuString);
            row.CreateCell(22).SetCellValue(product.IsPackSell ? "true" : "false");
            row.CreateCell(23).SetCellValue(product.GrossWeight);
            //一定为整数
            row.CreateCell(24).SetCellValue((double)product.BaseUnit);
            row.CreateCell(25).SetCellValue((double)product.AddUnit);
            row.CreateCell(26).SetCellValue(product.AddWeight);

            row.CreateCell(27).SetCellValue((double)product.PackageLength);
            row.CreateCell(28).SetCellValue((double)product.PackageWidth);
            row.CreateCell(29).SetCellValue((double)product.PackageHeight);
            row.CreateCell(30).SetCellValue((double)product.FreightTemplateId);
            //整数
            row.CreateCell(31).SetCellValue((double)product.WsValidNum);

            if (product.SourceList != null && product.SourceList.Length > 0)
            {
                // Source URIs are joined with CRLF, giving one per line inside the cell.
                string sourceListValue = string.Join("\r\n", product.SourceList.Select(s => s.Uri));
                row.CreateCell(33).SetCellValue(sourceListValue);
            }

            if (!string.IsNullOrEmpty(product.SkuCode))
                row.CreateCell(34).SetCellValue((double)product.IpmSkuStock);

            
            row.CreateCell(35).SetCellValue((double)product.PromiseTemplateID);
            row.CreateCell(36).SetCellValue(mobileDetail);
            row.CreateCell(37).SetCellValue(nationalQuote);
            // Titles are serialized as JSON with the "AliRu_RU" entry left out; a null SubjectList
            // serializes to the text "null".
            row.CreateCell(38).SetCellValue(
                JsonConvert.SerializeObject(product.SubjectList?.Where(o => o.Name != "AliRu_RU")));

            // Marketing images are copied into directoryImg with their own per-call cache, and the
            // converted collection is stored as JSON.
            row.CreateCell(39).SetCellValue(JsonConvert.SerializeObject(this.ImagesMarketConvert(product.MarketImages, directoryImg)));

            row.CreateCell(40).SetCellValue(text);
            row.CreateCell(41).SetCellValue(product.DiscountPrice);
            row.CreateCell(42).SetCellValue(product.Currency);
            // Only the first video's ID and poster are exported; an empty list leaves null values.
            row.CreateCell(43).SetCellValue(product.VideoInfos.FirstOrDefault()?.MediaId);
            row.CreateCell(44).SetCellValue(product.VideoInfos.FirstOrDefault()?.PosterUrl);
            // The freight template name is found by matching FreightTemplateId against the shop
            // model's Datas after AsyncLoadDatas; no data or no match yields null. This lookup
            // runs again for every row.
            var model = JSON.GTA.Ali.BLL.FreightTemplateBLL.EnsureInstance(shop);
            model.AsyncLoadDatas(true);
            row.CreateCell(45).SetCellValue(model.Datas?.FirstOrDefault(o => o.ID == product.FreightTemplateId)?.Name);
            row.CreateCell(46).SetCellValue(product.VideoUrl);
            row.CreateCell(47).SetCellValue(product.MsrEuId);
            row.CreateCell(48).SetCellValue(JsonConvert.SerializeObject(product.QualificationStruct));
        }

        /// <summary>
        /// 转换营销图片
        /// </summary>
        /// <param name="bservableCollection"></param>
        /// <returns></returns>
        public ReadOnlyCollection<CommonModel> ImagesMarketConvert(ReadOnlyCollection<CommonModel> bservableCollection, string directoryImg, bool IsImportPacket = false, string imgPath = null) 
        {
            List<CommonModel> marketImages = new List<CommonModel>();
            // pairs is keyed by source path, not content hash, and lives only for this call, so
            // the same file listed twice is copied once.
            Dictionary<string, string> pairs = new Dictionary<string, string>();

            if (bservableCollection.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in bservableCollection)
                {
                    if (string.IsNullOrWhiteSpace(item.Value)) continue;

                    string imageIndex = null;
                    Uri uri = null;
                    if (!IsImportPacket)
                    {
                        uri = new Uri(item.Value);
                    }
                    else
                    {
                        uri = new Uri(ImagesConverts(item.Value, imgPath));
                    }
                    if (uri.IsFile)
                    {
                        string path;

                        if (!pairs.TryGetValue(uri.LocalPath, out path))
                        {
                            try
                            {
                                if (System.IO.File.Exists(uri.LocalPath))
                                {
                                    path = Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);
                                    System.IO.File.Copy(uri.LocalPath, Path.Combine(directoryImg, path));
                                }
                                else
                                {
                                    path = string.Empty;
                                }
                                
                            }
                            catch
                            {
                                path = string.Empty;
                            }

                            // Failures are cached too, so a path that failed once is not tried
                            // again within this call.
                            pairs[uri.LocalPath] = path;
                        }


                        // The stored value is the bare file name inside directoryImg, unlike
                        // MovePic, which returns the full path.
                        if (string.IsNullOrWhiteSpace(path))
                        {
                            imageIndex = string.Empty;
                        }
                        else
                        {
                            imageIndex = path;
                        } 

                    }
                    else
                    {
                        imageIndex = item.Value;
                    }

                    marketImages.Add(new CommonModel(item.Name, imageIndex));
                }
            }

            return new ReadOnlyCollection<CommonModel>(marketImages);
        }


        /// <summary>
        /// 转换营销图片
        /// </summary>
        /// <param name="bservableCollection"></param>
        /// <returns></returns>
        public ReadOnlyCollection<CommonModel> ImagesMarketConverts(ReadOnlyCollection<CommonModel> bservableCollection, string directoryImg, string imgPath = null)
        {
            List<CommonModel> marketImages = new List<CommonModel>();
            Dictionary<string, string> pairs = new Dictionary<string, string>();


            if (bservableCollection.IsEmptyAndGreaterThanZero())
            {
                for (int i = 1; i < 3; i++)
                {
                    string value = null;

                    if (bservableCollection.FirstOrDefault(o => o.Name == i.ToString() ) != null
                        && !string.IsNullOrWhiteSpace(bservableCollection.FirstOrDefault(o => o.Name == i.ToString()).Value))
                    {
                        var path = MovePic(ImagesConverts(bservableCollection.FirstOrDefault(o => o.Name == i.ToString()).Value, imgPath), directoryImg, pairs);
                        
                        if (string.IsNullOrWhiteSpace(path))
                        {
                            value = null;
                        }
                        else
                        {
                            value = path;
                        }     
                    }

                    marketImages.Add(new CommonModel(i.ToString(), value));
                }
            }

            return new ReadOnlyCollection<CommonModel>(marketImages);
        }

        /// <param name="deTailLocales"></param>
        /// <param name="directoryImg"></param>
        /// <returns></returns>
        public ReadOnlyCollection<DeTailLocale> ImagesDetailSourceListConvert(ReadOnlyCollection<DeTailLocale> deTailLocales, string directoryImg, bool IsImportPacket = false, string filePath = null, string imgPath = null) 
        {
            if (deTailLocales.IsEmptyAndGreaterThanZero())
            {
                List<DeTailLocale> listResult = new List<DeTailLocale>();
                Dictionary<string, string> paris = new Dictionary<string, string>();
                foreach (var item in deTailLocales)
                {
                    DeTailLocale resultDetail = new DeTailLocale();
                    resultDetail.LocaleType = item.LocaleType;
                    resultDetail.WebDetail = GetDetails(directoryImg, IsImportPacket, filePath, imgPath, paris, item.WebDetail);
                    resultDetail.MobileDetail = GetDetails(directoryImg, IsImportPacket, filePath, imgPath, paris, item.MobileDetail);
                    listResult.Add(resultDetail);
                }
                return new ReadOnlyCollection<DeTailLocale>(listResult);
            }

            return deTailLocales;
        }


        /// <summary>
        /// Maps each detail through productDetailConvert into a new list; input that fails the
        /// check gives an empty list rather than the input.
        /// </summary>
        private List<ProductDetailNew> GetDetails(string directoryImg, bool IsImportPacket, string filePath, string imgPath, Dictionary<string, string> pairs, List<ProductDetailNew> productDetails) 
        {
            List<ProductDetailNew> details = new List<ProductDetailNew>();
            if (productDetails.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in productDetails)
                {
                    details.Add(this.productDetailConvert(item, directoryImg, IsImportPacket, filePath, imgPath, paris: pairs));
                }
            }
            return details;
        }


        /// <summary>
        /// Dispatches on the detail's runtime type. Text-with-image and image items get their
        /// Images array rewritten, HTML items get their Contents rewritten, and any other type or
        /// null is returned untouched. The same object is modified and returned, not a copy. For
        /// HTML, export mode copies images through CopyDescriptionImage with the shared cache,
        /// while import mode goes through GetProductDescription, which reads any linked file,
        /// redirects src paths and does not use the cache.
        /// </summary>
        private ProductDetailNew productDetailConvert(ProductDetailNew productDetail, string directoryImg, bool IsImportPacket, string filePath, string imgPath, Dictionary<string, string> paris)
        {
            if (productDetail != null)
            {
               if (productDetail is ProductDetailNewFroTextImage)
                {
                    var newtextAndImag = productDetail as ProductDetailNewFroTextImage;
                    if (newtextAndImag.Images.IsEmptyAndGreaterThanZero())
                    {
                        newtextAndImag.Images = Images(newtextAndImag.Images, directoryImg, IsImportPacket, filePath, imgPath, pairs:paris);
                    }

                    return newtextAndImag;
                }
               else if (productDetail is ProductDetailNewForImge)
               {
                   var image = productDetail as ProductDetailNewForImge;
                    if (image.Images.IsEmptyAndGreaterThanZero())
                    {
                        image.Images = Images(image.Images, directoryImg, IsImportPacket, filePath, imgPath, pairs: paris);
                    }

                    return image;
               }
               else if (productDetail is ProductDetailNewForHtml)
               {
                   var html = productDetail as ProductDetailNewForHtml;
                   if (!IsImportPacket)
                   {
                       html.Contents = CopyDescriptionImage(html.Contents, directoryImg, paris);
                   }
                   else
                   {
                       html.Contents = GetProductDescription(html.Contents, filePath, imgPath);
                   }

                   return html;
               }
            }

            return productDetail;
        }


        /// <summary>
        /// Rewrites ImgUrl on each item in place and returns the same array. Export copies from the
        /// current URL into directoryImg. Import first resolves the URL against filePath, then
        /// copies into imgPath and leaves directoryImg unused. A blank or failed URL becomes an
        /// empty string.
        /// </summary>
        public MobileDetailForImageItem[] Images(MobileDetailForImageItem[] Imagess, string directoryImg, bool IsImportPacket, string filePath, string imgPath, Dictionary<string, string> pairs)
        {
            foreach (var images in Imagess)
            {
                if (!IsImportPacket)
                {
                    images.ImgUrl = MovePic(images.ImgUrl, directoryImg, pairs);
                }
                else
                {
                    images.ImgUrl = MovePic(ImagesConverts(images.ImgUrl, filePath), imgPath, pairs);
                }
            }

            return Imagess;

        }


        



        /// <summary>
        /// 生成系统属性
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string GenerateSysAttr(ReadOnlyCollection<AliProductProperty> list)
        {
            try
            {
                StringBuilder sbAttr = new StringBuilder();
                foreach (var attr in list)
                {
                    if (attr == null) continue;

                    sbAttr.Append(string.Empty);
                    sbAttr.Append(";");
                    sbAttr.Append(attr.AttrId);
                    sbAttr.Append(";");
                    sbAttr.Append(string.Empty);
                    sbAttr.Append(";");
                    sbAttr.Append(attr.AttrValueId);
                    sbAttr.Append(";");
                    sbAttr.Append(attr.AttrValue);
                    sbAttr.Append(";");
                    sbAttr.Append(attr.AttrValueUnit);
                    sbAttr.Append("\n");
                }
                return sbAttr.ToString();
            }
            catch
            { return string.Empty; }
        }



        /// <summary>
        ///  生成自定义属性   
        /// </summary>
        /// <param name="customAttrList"></param>
        /// <returns></returns>
        public string GenerateCustomStr(ReadOnlyCollection<AliProductCustomProperty> customAttrList) 
        {
            if (customAttrList != null)
            {
                try
                {
                    StringBuilder sbAttr = new StringBuilder();
                    foreach (var custom in customAttrList)
                    {
                        sbAttr.Append(custom.Name);
                        sbAttr.Append(":");
                        sbAttr.Append(custom.Value);
                        sbAttr.Append("\r\n");
                    }

                    return sbAttr.ToString();

                }
                catch
                {
                    return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 生成价格
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public string GenreatePriceValue(AliProduct product, string directoryImg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            {
                sb.Append("\"skuArray\": [");
                IList<AliProductSkuPrice> skuPriceList = (product.SkuPriceList == null || product.SkuPriceList.Count == 0)
                    ? (IList<AliProductSkuPrice>)new AliProductSkuPrice[] { new AliProductSkuPrice(new AliProductSkuProperty[0]) {SkuCode = product.SkuCode, IpmSkuStock = product.IpmSkuStock, SkuPrice = product.ProductPrice} }
                    : product.SkuPriceList;
                // Every field is a quoted string followed by a comma; the last comma is removed or
                // followed by another field before each object closes. Numbers are formatted with
                // the current culture, and double.Parse in GenerateSkus reads them the same way,
                // so export and import must use the same number format.
                string skuFormat = "\"{0}\":\"{1}\",";

                bool isFirst = true;
                Dictionary<string, string> paris = new Dictionary<string, string>();

                foreach (var skuPrice in skuPriceList)
                {
                    if (skuPrice != null)
                    {
                        // Objects after the first are preceded by a comma and CRLF; null SKUs are
                        // skipped without leaving a separator.
                        if (isFirst)
                            isFirst = false;
                        else
                            sb.Append(",\r\n");

                            sb.Append("{");
                            sb.Append(string.Format(skuFormat, "价格", skuPrice.SkuPrice));
                            sb.Append(string.Format(skuFormat, "日常促销价", skuPrice.SkuDiscountPrice));

                            var skuPropertyList = skuPrice.SkuPropertyList;

                            // The synthetic single SKU has an empty property array, so it never
                            // gets a 属性 section.
                            if (skuPropertyList.Count > 0)
                            {
                                sb.Append("\"属性\":{");

                                #region

                                string imag = string.Empty;
                                string images = string.Empty;

                                foreach (var skuProperty in skuPropertyList)
                                {
                                    if (skuProperty == null)
                                        continue;

                                    // A custom value is packed after '#': AttrId 14 with value 771
                                    // and custom text "Sky" becomes "14":"771#Sky", which
                                    // GenerateSkus splits on the '#'.
                                    if (!string.IsNullOrWhiteSpace(skuProperty.CustomAttrValue))
                                        sb.Append(string.Format(skuFormat, skuProperty.AttrId, string.Format("{0}#{1}", skuProperty.AttrValueId, skuProperty.CustomAttrValue)));
                                    else
                                        sb.Append(string.Format(skuFormat, skuProperty.AttrId, skuProperty.AttrValueId));

                                    if (skuProperty.CustomImage != null)
                                    {
                                        // The Uri is built outside any try, so a CustomImage URI
                                        // that is not absolute throws out of the whole JSON build.
                                        Uri uri = new Uri(skuProperty.CustomImage.ImageUri);
                                        if (uri.IsFile)
                                        {
                                            string path;

                                            // paris caches by source path for the whole call,
                                            // failures included, so an image shared by several
                                            // SKUs or properties is copied once.
                                            if (!paris.TryGetValue(uri.LocalPath, out path))
                                            {
                                                try
                                                {
                                                    if (System.IO.File.Exists(uri.LocalPath))
                                                    {
                                                        path = Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);
                                                        System.IO.File.Copy(uri.LocalPath, Path.Combine(directoryImg, path));
                                                    }
                                                    else
                                                    {
                                                        path = string.Empty;
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                    path = string.Empty;
                                                }

                                                paris[uri.LocalPath] = path;
                                            }


                                            if (string.IsNullOrWhiteSpace(path))
                                            {
                                                imag = string.Empty;
                                            }
                                            else
                                            {
                                                // The big image is written as "大图<AttrId>" holding
                                                // the copy's bare file name, or the remote URI as it
                                                // was.
                                                imag = string.Format(skuFormat, "大图" + skuProperty.AttrId, path);
                                            }
                                        }
                                        else
                                        {
                                            imag = string.Format(skuFormat, "大图" + skuProperty.AttrId, skuProperty.CustomImage.ImageUri);
                                        }
                                    }

                                    if (skuProperty.SkuImages.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var item in skuProperty.SkuImages)
                                        {
                                            var uri = new Uri(item.ImageUri);
                                            if (uri.IsFile)
                                            {
                                                string path;

                                                if (!paris.TryGetValue(uri.LocalPath, out path))
                                                {
                                                    try
                                                    {
                                                        if (System.IO.File.Exists(uri.LocalPath))
                                                        {
                                                            path = Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);
                                                            System.IO.File.Copy(uri.LocalPath, Path.Combine(directoryImg, path));
                                                        }
                                                        else
                                                        {
                                                            path = string.Empty;
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                        path = string.Empty;
                                                    }

                                                    paris[uri.LocalPath] = path;
                                                }


                                                if (string.IsNullOrWhiteSpace(path))
                                                {
                                                    images = string.Empty;
                                                }
                                                else
                                                {
                                                    // Each image is appended after a comma, so the list
                                                    // starts with one: two images give ",a.jpg,b.jpg",
                                                    // and GenerateSkus drops the empty first entry.
                                                    images = string.Format("{0},{1}", images, path);
                                                }
                                            }
                                            else
                                            {
                                                images = string.Format("{0},{1}", images, item.ImageUri);
                                            }
                                        }

                                        // The gathered list is wrapped into a "套图<AttrId>" field
                                        // holding all of this property's images.
                                        images = string.Format(skuFormat, "套图" + skuProperty.AttrId, images);
                                    }
                                }
                                
                                // Drops the comma after the last attribute pair before 属性 closes.
                                // The closing adds a comma again because 大图, 套图 or 库存 always
                                // follows.
                                sb = sb.Remove(sb.Length - 1, 1);
                                sb.Append("},");
                                // imag and images are appended once, after all properties are
                                // processed, holding whatever the loop last left in them.
                                sb.Append(imag);
                                sb.Append(images);
                                #endregion

                            }
                            sb.Append(string.Format(skuFormat, "库存", skuPrice.IpmSkuStock));
                            // The last field has no trailing comma, which keeps each object valid
                            // JSON; JavaScriptStringEncode escapes quotes and backslashes in the
                            // seller code.
                            sb.Append(string.Format("\"{0}\":\"{1}\"", "商家编码", HttpUtility.JavaScriptStringEncode(skuPrice.SkuCode)));


                        sb.Append("}");
                    }
                }

                sb.Append("]");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// 生成Excel的Head
        /// </summary>
        /// <param name="sheet"></param>
        public void GenerateHead(ISheet sheet)
        {
            List<string> head = GetExcelHead();

            IRow headRow = sheet.CreateRow(0);

            int index = 0;
            foreach (string name in head)
            {
                headRow.CreateCell(index).SetCellValue(name);
                index++;
            }
        }

        /// <summary>
        /// The order of this list is the column layout in both directions: InsertValue writes by
        /// these indexes, and GenerateDataFromExcel reads cells by position into columns with these
        /// names. Inserting or moving a name shifts every later column. A name appended at the end
        /// must also be listed as optional in GenerateDataFromExcel, or workbooks without it fail
        /// to import.
        /// </summary>
        public List<string> GetExcelHead()
        {
            return new List<string>() {"产品ID",
                                       "产品名称",
                                       "产品关键字",
                                       "产品其它关键1",
                                       "产品其它关键2",
                                       "商品图片",
                                       "产品类型",
                                       "产品分组",
                                       "产品简述",
                                       "产品详细描述",
                                       "系统属性",
                                       "自定义属性",
                                       "最小计量单位",
                                       "销售方式",
                                       "每包数量",
                                       "零售价",
                                       "是否支持批发价",
                                       "批发最小数量",
                                       "批发优惠百分比",
                                       "交货时间",
                                       "商家编码",
                                       "价格信息",
                                       "自定义计重",
                                       "产品包装后的重量",
                                       "最少多少包内按单件运费",
                                       "增加件数",
                                       "增加重量",
                                       "产品包装尺寸(长)",
                                       "产品包装尺寸(宽)",
                                       "产品包装尺寸(高)",
                                       "运费模板ID",
                                       "有效期",
                                       "支付宝",
                                       "数据来源",
                                       "库存",
                                       "服务模板",
                                       "产品手机描述",
                                       "区域调价",
                                       "标题集合（除美国）",
                                       "营销图片集合",
                                       "详情描述（新版）",
                                       "日常促销价",
                                       "货币单位",
                                       "视频ID",
                                       "视频封面链接",
                                       "运费模板名称",
                                       "视频链接",
                                       "欧盟负责人",
                                       "资质信息"
            };
        }
        #endregion

        #region Import

        /// <summary>
        /// 产生文本文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="path"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GenerateTxt(string content, string path, int id)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string strFileName = System.Guid.NewGuid().ToString() + "-" + id.ToString() + ".txt";
                string strPath = path + "\\" + strFileName;
                FileStream F = new FileStream(strPath, FileMode.Create);
                F.Close();
                StreamWriter SW = new StreamWriter(strPath, false, System.Text.Encoding.UTF8);
                SW.WriteLine(content);
                SW.Close();

                return "关联文件:" + strFileName;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// object转换成指定类型
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public object ConvertToObj<T>(object obj)
        {
            try
            {
                string str = "";
                if (obj == null)
                {
                    return default(T);
                }
                else
                {
                    str = obj.ToString();
                    if (!string.IsNullOrEmpty(str))
                        return System.Convert.ChangeType(str, typeof(T));
                    return default(T);
                }
            }
            catch 
            {
                return default(T);
            }
        }
                /// <summary>
                /// When content is a "关联文件:" marker, the named file inside filePath is read
                /// instead. Then &lt;img&gt; src paths are redirected to a folder derived from
                /// filePath by replacing "RelationFile" with "imgDecription": filePath
                /// D:\pkg\RelationFile gives D:\pkg\imgDecription. A file name that escapes
                /// filePath makes CombineInside return null, so the reader throws. In that case, as
                /// with any failure including null content, the method returns an empty string.
                /// </summary>
                public string GetProductDescription(string content, string filePath,string imgPath)
        {
            string fileName = "";
            try
            {
              
                if(!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    // Content must be longer than 4 characters, so a bare marker with no file name
                    // stays as text; the character at index 4, the colon, is skipped without being
                    // checked.
                    if (content.Length > 4)
                    {
                        if (content.Substring(0, 4) == "关联文件")
                        {
                            fileName = content.Substring(5);
                            using (StreamReader sr = new StreamReader(CombineInside(filePath, fileName), System.Text.Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }
                        }
                    }
                }
             
                Regex Guid_R = new Regex(@"(?<=\\)\w{8}-(\w{4}-){3}\w{12}(?=\\RelationFile)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                string imgDescriptionPath = filePath.Replace("RelationFile", "imgDecription");

                // imgPath is passed as the target folder but is only created there; the rewritten
                // paths point into the derived imgDecription folder.
                content =CopyDescriptionImage(content, imgPath, imgDescriptionPath);
                return content;
            }
            catch
            { return string.Empty; }
        }

        /// <summary>
        /// Resolves a "关联文件:" marker to the text of the linked file inside filePath, and otherwise
        /// returns the trimmed content. Null or empty input comes back unchanged. Any read failure,
        /// including a file name outside filePath, gives an empty string.
        /// </summary>
        public string GetProductSkus(string content, string filePath)
        {
            string fileName = "";
            try
            {
               
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    if (content.Length > 4)
                    {
                        if (content.Substring(0, 4) == "关联文件")
                        {
                            fileName = content.Substring(5);
                            using (StreamReader sr = new StreamReader(CombineInside(filePath, fileName), System.Text.Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }
                        }
                    }
                }
                return content;
            }
            catch
            { return string.Empty; }
        }
              /// <summary>
              /// Follows the same rules as GetProductSkus: a marker resolves to the linked file's
              /// text inside filePath, other content is trimmed, and read failures give an empty
              /// string.
              /// </summary>
              public string GetProductNationalQuote(string content, string filePath)
        {
            string fileName = "";
            try
            {

                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    if (content.Length > 4)
                    {
                        if (content.Substring(0, 4) == "关联文件")
                        {
                            fileName = content.Substring(5);
                            using (StreamReader sr = new StreamReader(CombineInside(filePath, fileName), System.Text.Encoding.UTF8))
                            {
                                content = sr.ReadToEnd();
                            }
                        }
                    }
                }
                return content;
            }
            catch
            { return string.Empty; }
        }

        #region SKU价格
        /// <summary>
        ///  复制商品描述文件中的图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public string CopyDescriptionImage(string content, string targetPath,string imgDesc)
        {
            if (!Directory.Exists(targetPath))
                Directory.CreateDirectory(targetPath);

            Regex rex = new Regex(@"^https?://", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex rexImg = new Regex(@"<img.*?src=(['""])(.*?)\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            foreach (Match match in rexImg.Matches(content))
            {
                try
                {
                    string imgPath = match.Groups[2].Value;
                    // Only http and https sources, in any letter case, are left alone.
                    if (!rex.IsMatch(imgPath))
                    {
                        // A src with no folder part makes GetDirectoryName return an empty string;
                        // Replace throws on an empty search value, and the catch leaves that tag
                        // unchanged.
                        string newPath = imgPath.Replace(Path.GetDirectoryName(imgPath), imgDesc);
                        if (File.Exists(newPath))
                        {
                            content = content.Replace(imgPath, newPath);
                        }
                        else
                        {
                            content = content.Replace(match.Value, "");
                        }
                    }
                }
                catch { }
            }

            return content;
        }




        /// <summary>
        /// 生成图片信息
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public string[] GeneratePhotoInfo(string content, string path = null)
        {
            List<string> photoList = new List<string>();
            if (!string.IsNullOrEmpty(content))
            {
                foreach (string photo in content.Split(new char[] { ',', ';', '，', '；' }))
                {
                    if (!string.IsNullOrWhiteSpace(photo))
                    {
                        var tempContent = photo.Trim();

                        Uri uri;
                        if (!Uri.TryCreate(tempContent.CompletionUri(), UriKind.Absolute, out uri))
                        {
                            string replacePath = CombineInside(path, tempContent);
                            if (File.Exists(replacePath))
                            {
                                photoList.Add(replacePath);
                            }
                        }
                        else
                        {
                            photoList.Add(tempContent);
                        }
                    }
                }
            }

            return photoList.Take(6).ToArray();
        }

        /// <summary>
        /// 生成SKU属性
        /// </summary>
        /// <param name="content"></param>
        /// <param name="product"></param>
        /// <param name="shop"></param>
        /// <param name="path"></param>
        public void GenerateSkus(string content, AliProduct product, OnlineShop shop, string path)
        {
            try
            {
                object[] list = GetJsonList(content);
                List<AliProductSkuProperty> properties = new List<AliProductSkuProperty>();
                List<AliProductSkuPrice> prices = new List<AliProductSkuPrice>();

                foreach (object ls in list)
                {
                    // JavaScriptSerializer yields Dictionary<string, object> for JSON objects, so
                    // each array item is read as one.
                    Dictionary<string, object> dic = ls as Dictionary<string, object>;
                    List<AliProductSkuProperty> currentItemProperties = new List<AliProductSkuProperty>();

                    if (dic.Keys.Contains("属性"))
                    {

                        #region SKU属性

                        // If 属性 is not an object, the as-cast gives null and the foreach throws
                        // into the outer catch.
                        foreach (KeyValuePair<string, object> kp in dic["属性"] as Dictionary<string, object>)
                        {
                            #region 值赋值
                            string skuAttrID = kp.Key;
                            string propertyID = "";
                            string customAttrvalue = "";
                            string value = kp.Value.ToString();

                            // Values are "valueId" or "valueId#custom"; with more than one '#',
                            // the text after the second is dropped.
                            if (!string.IsNullOrEmpty(value) && value.Contains("#"))
                            {
                                string[] values = value.Split(new char[] { '#' });
                                propertyID = values[0];
                                customAttrvalue = values[1];
                            }
                            else
                            {
                                propertyID = value;
                            }

                            AliProductSkuProperty property = null;
                            // long.Parse throws on a non-numeric ID, which aborts the whole cell
                            // through the outer catch.
                            property = properties.FirstOrDefault(s => s.AttrId == long.Parse(skuAttrID) && s.AttrValueId == long.Parse(propertyID));
                            if (property == null)
                            {
                                property = new AliProductSkuProperty(long.Parse(skuAttrID), long.Parse(propertyID));
                                properties.Add(property);
                            }


                            // The image keys sit beside 属性 at SKU level, named by prefix plus
                            // attribute ID, such as 大图14.
                            string customImage = GetValueByXpathForJSON(dic, "大图" + skuAttrID);
                            string customGroupImages = GetValueByXpathForJSON(dic, "套图" + skuAttrID);
                            #endregion

                            property.CustomAttrValue = customAttrvalue;

                            #region 大图
                            if (!string.IsNullOrEmpty(customImage))
                            {
                                // A value without an http(s) URL is taken as a file name inside
                                // path and used only if that file exists.
                                Regex rex = new Regex(@"(http|https)://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
                                if (!rex.IsMatch(customImage))
                                {
                                    //本地图片否
                                    string path2 = CombineInside(path, customImage);
                                    if (File.Exists(path2))
                                    {
                                        property.CustomImage = AliProductImage.Create(path2);
                                    }
                                }
                                else
                                {
                                    property.CustomImage = AliProductImage.Create(customImage);
                                }
                            }
                            #endregion


                            #region 套图
                            if (!string.IsNullOrEmpty(customGroupImages))
                            {
                                Regex rex = new Regex(@"(http|https)://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
                                if (!rex.IsMatch(customGroupImages))
                                {
                                    // RemoveEmptyEntries drops the empty entry produced by the
                                    // leading comma that GenreatePriceValue writes.
                                    string[] images = customGroupImages.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                    List<AliProductImage> imgs = new List<AliProductImage>();
                                    foreach (string str in images)
                                    {
                                        //本地图片否
                                        string path2 = CombineInside(path, str);
                                        if (File.Exists(path2))
                                        {
                                            imgs.Add(AliProductImage.Create(path2));
                                        }
                                    }
                                    property.SkuImages = imgs.ToArray();
                                }
                                else
                                {
                                    property.CustomImage = AliProductImage.Create(customImage);
                                }
                            }
                            #endregion

                            currentItemProperties.Add(property);
                        }
                        #endregion
                    }

                    // A SKU without 属性 gets an empty property list.
                    var skuPrice = new AliProductSkuPrice(currentItemProperties);

                    #region IpmSkuStock
                    string ipmSkuStock = GetValueByXpathForJSON(dic, "库存");
                    long ipmLongStock;
                    // An integer stock is used as is; "Y" in any case means 999; anything else,
                    // including a missing key, means 0.
                    if (long.TryParse(ipmSkuStock, out ipmLongStock))
                    {
                        skuPrice.IpmSkuStock = ipmLongStock;
                    }
                    else if (string.Compare(ipmSkuStock, "Y", true) == 0)
                    {
                        skuPrice.IpmSkuStock = 999;
                    }
                    else
                    {
                        skuPrice.IpmSkuStock = 0;
                    }
                    #endregion
                    #region SkuPrice
                    string skuPriceStr = GetValueByXpathForJSON(dic, "价格");
                    if (!string.IsNullOrEmpty(skuPriceStr))
                        skuPrice.SkuPrice = double.Parse(skuPriceStr);
                    #endregion

                    #region SkuDiscountPrice
                    string skuDiscountPrice = GetValueByXpathForJSON(dic, "日常促销价");
                    if (!string.IsNullOrEmpty(skuDiscountPrice))
                        skuPrice.SkuDiscountPrice = double.Parse(skuDiscountPrice);
                    #endregion
                    #region SkuCode
                    string skuCode = GetValueByXpathForJSON(dic, "商家编码");
                    skuPrice.SkuCode = skuCode;
                    #endregion
                    prices.Add(skuPrice);
                }

                // Only the property count decides this, so a single SKU that has, say, a colour
                // still goes into SkuPriceList.
                if (properties.Count == 0 && prices.Count == 1)
                {
                    product.ProductPrice = prices[0].SkuPrice;
                    product.DiscountPrice = prices[0].SkuDiscountPrice;
                    product.SkuCode = prices[0].SkuCode;
                    product.IpmSkuStock = prices[0].IpmSkuStock;
                }
                else
                {
                    product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(properties);
                    product.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(prices);
                    // Codes are joined with ';' in SKU order, so "A1" and "A2" give "A1;A2"; a SKU
                    // without a code adds an empty entry.
                    product.SkuCode = string.Join(";", prices.Select(o => o.SkuCode));
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 转化Json
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public object[] GetJsonList(string content)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, object> jsonList = serializer.DeserializeObject(content) as Dictionary<string, object>;

            return jsonList["skuArray"] as object[];
        }

        /// <summary>
        /// Reports whether a SKU item's 属性 object has a key equal to id's text, and if so hands
        /// back the whole item through dicObj. dicObj is left untouched when the result is false.
        /// An item without 属性 throws.
        /// </summary>
        public bool GetAtrrObj(int id, object obj, ref Dictionary<string, object> dicObj)
        {
            Dictionary<string, object> dic = obj as Dictionary<string, object>;
            foreach (var kp in (dic["属性"] as Dictionary<string, object>).Keys)
            {
                if (kp == id.ToString())
                {
                    dicObj = dic;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="jsonList"></param>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public string GetValueByXpathForJSON(Dictionary<string, object> jsonList, string xpath)
        {
            string value = "";
            try
            {
                string[] list = xpath.Split(new char[] { '/' });
                //如果jsonList不是null，默认都要返回空值

                foreach (string l in list)
                {
                    if (l == list.Last() && jsonList.Keys.Contains(l))
                    {
                        value = jsonList[l].ToString();
                        return value;
                    }
                    else
                    {
                        jsonList = (jsonList[l] as Dictionary<string, object>);
                        //向下迭加，当null，返回空值
                        if (jsonList == null)
                        {
                            return string.Empty;
                        }
                    }
                }
            }
            catch
            {
                return "";
            }
            return value;
        }
        #endregion

        #region 设置ALIexpress属性
        /// <summary>
        /// 生成自定义属性      size:Value7;size:value8
        /// </summary>
        /// <param name="product"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public ReadOnlyCollection<AliProductCustomProperty> GenerateCustom(AliProduct product, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                List<AliProductCustomProperty> customList = new List<AliProductCustomProperty>();

                if (content.Contains(Environment.NewLine))
                {
                    content = content.Replace(Environment.NewLine, "|");
                }
                else
                {
                    content = content.Replace("\n", "|");
                }

                foreach (string custom in content.Split(new char[] { '|' }))
                {
                    int index = custom.IndexOf(':');
                    if (index > 0 && index < custom.Length)
                    {
                        string name = custom.Substring(0, index).Trim();
                        string value = custom.Substring(index + 1).Trim();
                        AliProductCustomProperty customProperty = new AliProductCustomProperty();
                        customProperty.Name = name;
                        customProperty.Value = value;
                        customList.Add(customProperty);
                    }
                }
                return new ReadOnlyCollection<AliProductCustomProperty>(customList);
            }

            return null;
        }

        /// <summary>
        /// 生成系统属性     
        /// 3;关键字;1;绿色;;3;9;红色
        /// </summary>
        /// <param name="product"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public ReadOnlyCollection<AliProductProperty> GenerateSystem(AliProduct product, string content)
        {
            try
            {
                List<AliProductProperty> sysList = new List<AliProductProperty>();
                // '.' does not match "\n", so each match is one line, and the empty matches at
                // line ends are skipped below. A "\r" before a "\n" stays at the end of the last
                // field.
                Regex reg = new Regex(".*", RegexOptions.Multiline);
                foreach (Match match in reg.Matches(content))
                {
                    if (!string.IsNullOrEmpty(match.Value))
                    {
                        string[] str = match.Value.Split(new char[] { ';' });
                        if (str.Count() > 2 && !string.IsNullOrEmpty(str[1]))
                        {
                            //1;4;;800047026;;box;5
                            var attrId = long.Parse(str[1]);

                            long valueID;

                            if (long.TryParse(str[3], out valueID) && valueID > 0)
                            {
                                //容错
                                sysList.Add(new AliProductProperty(attrId, valueID) {AttrValueUnit = str[5]});
                            }
                            else
                            {
                                sysList.Add(new AliProductProperty(attrId, str[4]) { AttrValueUnit = str[5] });
                            }
                        }
                    }
                }

                return new ReadOnlyCollection<AliProductProperty>(sysList);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region
        /// <summary>
        /// Extracts every http or https URL ending in jpg, png or gif, in any case, and joins them
        /// with ';' with no separator after the last. The lazy match ends at the first such letter
        /// sequence, so a path containing "gifts" is cut right after "gif", and text between URLs
        /// is discarded. A null value gives an empty string.
        /// </summary>
        public string GetImagesStr(string value, string path = null)
        {
            if (value == null)
            {
                return "";
            }
            string imgsPathValue = "";
            Regex reg = new Regex("^http://.*?|\\w:\\.*?");
            Regex reg1 = new Regex("^https://.*?|\\w:\\.*?");
            Regex reg2 = new Regex("(http://|https://).*?(jpg|png|gif)", RegexOptions.IgnoreCase);

            MatchCollection mc = reg2.Matches(value);

            int index = 0;
            foreach (var item in mc)
            {
                string subStrValue = item.ToString().Trim(new char[] { ',', ';' });

                if (!reg.IsMatch(subStrValue) || !reg1.IsMatch(subStrValue))
                {
                    imgsPathValue += Path.Combine(path, subStrValue);
                }
                else
                {
                    imgsPathValue += subStrValue;
                }

                if (index < mc.Count - 1)
                {
                    imgsPathValue += ";";
                }

                index++;
            }
            return imgsPathValue;
        }


        #endregion

        /// <summary>
        /// 从Excel中导出数据实体集
        /// </summary>
        /// <returns></returns>
        public DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            DataTable table = new DataTable();

            table.TableName = "importTable";
            ISheet sheet = workbook.GetSheetAt(0);

            List<string> excelHead = new List<string>(); //列头
            List<string> currentHead = GetExcelHead(); //规定列头

            #region 检查列头
            foreach (var head in sheet.GetRow(0).Cells)
            {
                excelHead.Add(head.StringCellValue.Trim());
            }

            foreach (var head in currentHead)
            {
                // The names listed here may be absent from the workbook, so files without these
                // columns still import.
                if (!excelHead.Contains(head.Trim())
                    && (
                    !head.Equals("库存")
                    && !head.Equals("服务模板")
                    && !head.Equals("产品手机描述")
                    && !head.Equals("区域调价")
                    && !head.Equals("标题集合（除美国）")
                    && !head.Equals("营销图片集合")
                    && !head.Equals("详情描述（新版）")
                    && !head.Equals("日常促销价")
                    && !head.Equals("货币单位")
                    && !head.Equals("视频ID")
                    && !head.Equals("视频封面链接")
                    && !head.Equals("运费模板名称")
                    && !head.Equals("运费模板ID")
                    && !head.Equals("视频链接")
                    && !head.Equals("欧盟负责人")
                    && !head.Equals("资质信息")
                    )
                    )
                {
                    throw new Exception(string.Format("没找到“{0}”列", head));
                }
            }
            #endregion

            #region 初始化表
            foreach (var head in currentHead)
            {
                // Every column is string-typed, so numeric and boolean cell values are converted
                // to text when stored.
                DataColumn column = new DataColumn(head, typeof(string));
                table.Columns.Add(column);
            }
            #endregion

            #region 生成数据
            // The bound is the count of rows that exist in the sheet, which equals the last row
            // index plus one only when no row in between is missing.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                int index = 0;
                IRow tableRow = sheet.GetRow(i);
                if (tableRow != null)
                {
                    // LastCellNum is one past the last cell index, and -1 for a row with no cells,
                    // which the check below skips. It is capped at the header count so extra
                    // columns are ignored.
                    var tableRowLen = tableRow.LastCellNum;

                    if (tableRowLen > currentHead.Count) tableRowLen = (short)currentHead.Count;

                    if (tableRowLen > 0)
                    {
                        DataRow row = table.NewRow();
                        for (int j = 0; j < tableRowLen; j++)
                        {
                            ICell cell = tableRow.GetCell(j);
                            // An absent cell leaves its column as DBNull, and index still advances
                            // so later cells stay aligned with their headers.
                            if (cell == null)
                            {
                                index++;
                                continue;
                            }

                            #region try catch
                            try
                            {
                                switch (cell.CellType)
                                {
                                    case CellType.Boolean:
                                        {
                                            row[currentHead[index]] = cell.BooleanCellValue;
                                            break;
                                        }
                                    case CellType.Error:
                                        {
                                            row[currentHead[index]] = cell.ErrorCellValue;
                                            break;
                                        }
                                    case CellType.Numeric:
                                        {
                                            row[currentHead[index]] = cell.NumericCellValue;
                                            break;
                                        }
                                    case CellType.String:
                                        {
                                            row[currentHead[index]] = cell.StringCellValue;
                                            break;
                                        }
                                    // Formula cells are read as numbers; if that read fails, the
                                    // catch tries the string value and finally stores an empty
                                    // string.
                                    case CellType.Formula:
                                        {
                                            row[currentHead[index]] = cell.NumericCellValue;
                                            break;
                                        }
                                    default:
                                        {
                                            row[currentHead[index]] = cell.StringCellValue;
                                            break;
                                        }
                                }
                            }
                            catch
                            {
                                try
                                {
                                    row[currentHead[index]] = cell.StringCellValue;
                                }
                                catch
                                {
                                    row[currentHead[index]] = "";
                                }
                            }
                            #endregion

                            index++;
                        }

                        table.Rows.Add(row);
                    }
                }
            }
            #endregion

            return table;
        }

        /// <summary>
        /// 保留产品图片
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string LocalUpload(string fileName, OnlineShop shop)
        {
            byte[] fileData = File.ReadAllBytes(fileName);
            if (fileData.IsEmptyAndGreaterThanZero())
            {
                //需要转移视频箱
                Guid guid = Guid.NewGuid();
                string extension = Path.GetExtension(fileName);
                string fileFullName = (AppContext.IsMainAccount ? AppContext.AccountId : AppContext.OnlineAccount.ParentId) + "/" + guid + extension;

                ThreadProxy.Execute<byte[], string, bool>(JSON.GTA.Ali.BLL.Product.EnsureInstance(shop, false).Video, fileData, fileFullName, null);

                return fileFullName;
            }

            return null;
        }

        #endregion
    }
}
