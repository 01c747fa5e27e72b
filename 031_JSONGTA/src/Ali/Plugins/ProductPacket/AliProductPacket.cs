/*
 * Packs Ali products into a package file and unpacks such a package back into saved products. The
 * package holds an Excel sheet, copied images, side text files and a config.inf carrying the shop
 * type. Export reads each product's detailed record, copies local main, SKU and description images
 * into a temporary folder beside the target, writes one sheet row per product under a fixed header
 * and packs that folder. Import unpacks into its own temporary folder, loads the sheet into a
 * DataTable checked against the same header list, rebuilds each product from its cells and passes
 * it to SaveProvider. Both sides must agree on column positions, folder names, the "关联文件:" prefix
 * for oversized cells, the semicolon layout of system attributes, the Name:Value lines of custom
 * attributes and the skuArray JSON of prices.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Linq;

using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DataConverters;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.Exceptions;
using JSON.GTA.Plugins.Packet;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;
using System.Web.Script.Serialization;
using System.Web;


namespace JSON.GTA.Ali.Plugins.ProductPacket
{
    /// <summary>
    /// 阿里产品打包器(Excel)
    /// </summary>
    public class AliProductPacket : BaseProductPacket
    {
        
        /// <summary>
        /// 判断包的来源
        /// </summary>
        /// <param name="packetFile"></param>
        /// <returns></returns>
        public override int GetImportShopType(string packetFile)
        {
            // A GUID-named folder beside the packet keeps concurrent reads from colliding, and the
            // finally block below removes it.
            string tempPath = Guid.NewGuid().ToString();
            string filePath = Path.Combine(Path.GetDirectoryName(packetFile), tempPath);
            try
            {
                // Only config.inf is extracted, not the whole package. Export writes that file
                // holding the shop type as a plain integer.
                if (FileUtility.UnpackSpecifiedFiles(packetFile, filePath, "config.inf"))
                {
                    string filename = Path.Combine(filePath, "config.inf");
                    using (StreamReader sr = new StreamReader(filename))
                    {
                        string configCon = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(configCon))
                        {
                            // Newlines are stripped before parsing, so "3\r\n" yields 3. Text that
                            // is not a number throws, and the catch below turns that into 0.
                            return Convert.ToInt32(configCon.Replace(Environment.NewLine, ""));
                        }
                    }
                }
                // 0 is the answer both when config.inf could not be extracted and when it is
                // empty.
                return 0;
            }
            catch
            {
                // Any failure, whether unpacking, reading or parsing, is reported as shop type 0
                // rather than as an exception.
                return 0;
            }
            finally
            {
                // The temporary extraction folder and everything in it is removed whatever the
                // outcome.
                Directory.Delete(filePath, true);
            }
        }

        /// <summary>
        /// 导出产品
        /// </summary>
        /// <param name="savePath">保存的位置</param>
        /// <param name="products">要导出的产品</param>
        /// <param name="shop">要导出的商店</param>
        public override void Export(string savePath, IList<ICrossPlatform> products, ONLINE_SHOP shop)
        {
            // An empty or null selection is rejected before any folder is created.
            if (products == null || products.Count == 0)
            {
                throw new Exception("未选择产品");
            }

            // Each item is cast with "as", so an item that is not an AliProduct becomes a null
            // entry in the array passed to the detail lookup.
            AliProduct[] aliProducts = (from item in products
                                        select item as AliProduct).ToArray();

            string tempPath = Guid.NewGuid().ToString();
            // The rows are written from the records returned here, not from the objects the caller
            // passed in, and the two flags are passed as false.
            var exportProducts = Product.EnsureInstance(shop).GetLocalProductsDetail(aliProducts, false, false);
            string filePath = Path.Combine(Path.GetDirectoryName(savePath), tempPath);
            // Holds the ID of the product being written, so a failure can be reported against it.
            // It stays 0 until the loop starts.
            int currentProductId = 0; ;
            try
            {
                string fileName = Path.GetFileName(savePath);
                // Package layout, which Import reads back by the same names: products.xls for the
                // sheet, img for main and SKU images, imgDecription for description images,
                // RelationFile for oversized cell text, and config.inf at the root.
                string excelPath = Path.Combine(filePath, "products.xls");
                string imgPath = Path.Combine(filePath, "img");
                Directory.CreateDirectory(imgPath);
                string imgDecriptionPath = Path.Combine(filePath, "imgDecription");
                Directory.CreateDirectory(imgDecriptionPath);
                string relationFile = Path.Combine(filePath, "RelationFile");
                Directory.CreateDirectory(relationFile);
                HSSFWorkbook workbook = new HSSFWorkbook();
                ExcelHelper.InitializeWorkbook(workbook);
                ISheet sheet = workbook.CreateSheet("Sheet1");

                // 生成标题
                this.GenerateHead(sheet);
                // Row 0 holds the header from GenerateHead, so product data starts at row 1, one
                // row per product in the order returned.
                int rowIndex = 1;
                foreach (AliProduct product in exportProducts)
                {
                    currentProductId = product.ID;
                    if (!string.IsNullOrWhiteSpace(product.Detail))
                    {
                        // Local images referenced by img tags are copied into imgDecription first,
                        // because copying rewrites the src values and changes the length checked
                        // next.
                        product.Detail = CopyDescriptionImage(product.Detail, imgDecriptionPath);
                        // A description of 32700 characters or more is moved into a UTF-8 text
                        // file under RelationFile. The cell then holds only "关联文件:" plus that
                        // file's name.
                        if (product.Detail.Length >= 32700)
                        {
                            string newContent = GenerateTxt(product.Detail, relationFile);
                            product.Detail = newContent;
                        }
                    }

                    //产品规格
                    string skuDetail = this.GenreatePriceValue(product, imgPath);
                    // The SKU JSON gets the same treatment, but only when it is strictly longer
                    // than 32700 characters.
                    if (skuDetail.Length > 32700)
                    {
                        skuDetail = GenerateTxt(skuDetail, relationFile);
                    }
                    IRow row = sheet.CreateRow(rowIndex);
                    // Main images are copied into img during this call. The cell receives the
                    // comma-joined list of new file names and untouched remote URIs.
                    this.InsertValue(product, row, this.GenreateProductImages(product.Images, imgPath), skuDetail);
                    rowIndex++;
                }

                ExcelHelper.WriteToFile(workbook, excelPath);
                // 写入配置文件
                string configFilepath = Path.Combine(filePath, "config.inf");
                // config.inf receives the shop type as a decimal integer with no newline, which is
                // what GetImportShopType parses back.
                using (StreamWriter wr = new StreamWriter(configFilepath))
                {
                    byte shopType = shop.SHOP_TYPE.Value;
                    wr.Write((int)shopType);
                }

                // Everything under the temporary folder, including sheet, image folders,
                // RelationFile and config, goes into the package at savePath.
                FileUtility.PackFiles(savePath, filePath);
            }
            catch (Exception ex)
            {
                // Once the loop has reached a product with a positive ID, the failure is rewrapped
                // with that ID and the original message. Earlier failures are rethrown as they
                // are.
                if (currentProductId > 0)
                {
                    throw new Exception(string.Format("产品序号：{0}导出失败，失败原因：{1}", currentProductId, ex.Message), ex);
                }
                throw ex;
            }
            finally
            {
                // Whether or not the export succeeded, the temporary folder is deleted, so only
                // the packed file at savePath remains.
                Directory.Delete(filePath, true);
            }
        }

        /// <summary>
        /// 生成产品图片
        /// </summary>
        /// <param name="productImages"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private string GenreateProductImages(AliProductImage[] productImages, string targetPath)
        {
            // A null or empty image array gives an empty cell.
            if (productImages == null || productImages.Length == 0)
            {
                return string.Empty;
            }
            List<string> images = new List<string>();

            foreach (var item in productImages)
            {
                if (item == null)
                {
                    continue;
                }
                // The Uri is built outside the try, so an ImageUri that is not an absolute URI
                // throws out of this method and fails the export of the current product.
                var uri = new Uri(item.ImageUri);
                if (uri.IsFile)
                {
                    try
                    {
                        // Copies get a fresh GUID name with the original extension. Two products
                        // pointing at the same local file therefore produce two separate copies.
                        string filename = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(uri.LocalPath);
                        string destFileName = targetPath + @"\" + filename;
                        // A local file that is missing or fails to copy is silently left out of
                        // the list, so the cell names only images that actually exist in img.
                        if (File.Exists(uri.LocalPath))
                        {
                            File.Copy(uri.LocalPath, destFileName);
                            images.Add(filename);
                        }
                    }
                    catch { }
                }
                else
                {
                    images.Add(item.ImageUri);
                }
            }
            return string.Join<string>(",", images);
        }

        /// <summary>
        /// 移动图片至转移文件夹
        /// </summary>
        /// <param name="imageUri"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private string MovePic(string imageUri, string targetPath)
        {
            // Returns the full destination path of the copy for a local file, the input unchanged
            // for a non-file URI, and an empty string for blank input, a missing file or any
            // failure.
            if (!string.IsNullOrWhiteSpace(imageUri))
            {
                try
                {
                    var uri = new Uri(imageUri);
                    if (uri.IsFile)
                    {
                        string localFileName = uri.LocalPath;
                        if (!File.Exists(localFileName))
                        {
                            return string.Empty;
                        }
                        string filename = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(uri.LocalPath);
                        string destFileName = targetPath + @"\" + filename;
                        // Unlike the main images, the full path inside the temporary imgDecription
                        // folder is returned, not just the file name. Import relies on this,
                        // because it swaps the directory part for its own imgDecription folder.
                        File.Copy(uri.LocalPath, destFileName);
                        return destFileName;
                    }
                    return imageUri;
                }
                catch
                {
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 复制产品描述中的图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private string CopyDescriptionImage(string content, string targetPath)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            Regex r1 = new Regex("^http://", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Group 1 captures the opening quote and \1 requires the same quote to close. Group 2
            // is therefore the src value whether it uses single or double quotes.
            Regex r = new Regex("<img.*?src=(['\"])(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection ms = r.Matches(content);
            foreach (Match s in ms)
            {
                string old_imageName = s.Groups[2].Value;
                string new_imageName = MovePic(old_imageName, targetPath);
                // string.Replace substitutes every occurrence of the old src in the description,
                // so an image used twice is copied once per match. All its occurrences end up
                // pointing at the last copy made.
                content = content.Replace(old_imageName, new_imageName);
            }
            return content;
        }

        /// <summary>
        /// 往excel添加值
        /// </summary>
        /// <param name="product"></param>
        /// <param name="row"></param>
        /// <param name="mainImageString">商品图片地址</param>
        /// <param name="skuString">skus</param>
        public void InsertValue(AliProduct product, IRow row, string mainImageString, string skuString)
        {
            // Column 0 carries the online product ID, or 0 when there is none. Import does not
            // read it back.
            row.CreateCell(0).SetCellValue(product.ProductId.HasValue ? product.ProductId.Value : 0);
            row.CreateCell(1).SetCellValue(product.Subject); //产品名称
            row.CreateCell(2).SetCellValue(product.Keyword); //产品关键字
            row.CreateCell(3).SetCellValue(product.ProductMoreKeywords1); //其它关键字1
            row.CreateCell(4).SetCellValue(product.ProductMoreKeywords2); //其它关键字2
            row.CreateCell(5).SetCellValue(mainImageString); //图片
            row.CreateCell(6).SetCellValue(product.CategoryId); //产品类型 
            // Group IDs are written comma-separated, for example "12,34". Import splits on commas
            // and drops anything that does not parse as a long.
            row.CreateCell(7).SetCellValue(product.GroupIds != null ? string.Join<long>(",", product.GroupIds) : string.Empty); //产品分组
            // Column 8 is not filled on export and not read on import. The header row still names
            // it.
            row.CreateCell(9).SetCellValue(product.Detail); //产品详细描述
            row.CreateCell(10).SetCellValue(this.GenerateSysAttr(product.PropertyList)); //系统属性
            row.CreateCell(11).SetCellValue(this.GenerateCustomStr(product.CustomPropertyList)); //自定义属性
            row.CreateCell(12).SetCellValue(product.UnitID); //最小计量单位
            row.CreateCell(13).SetCellValue(product.PackageType ? "打包出售" : "单件出售"); //销售方式
            row.CreateCell(14).SetCellValue(product.LotNum); //每包数量 
            row.CreateCell(15).SetCellValue(product.ProductPrice); //零售价
            row.CreateCell(16).SetCellValue(product.IsBulk ? "true" : "false"); //是否支持批发价
            row.CreateCell(17).SetCellValue(product.BulkOrder); //批发最小数量
            row.CreateCell(18).SetCellValue(product.BulkDiscount); //批发优惠百分比
            row.CreateCell(19).SetCellValue(product.DeliveryTime); //交货时间
            row.CreateCell(20).SetCellValue(product.SkuCode); //商家编码
            row.CreateCell(21).SetCellValue(skuString); //价格信息
            row.CreateCell(22).SetCellValue(product.IsPackSell ? "true" : "false"); //自定义产品计重
            row.CreateCell(23).SetCellValue(product.GrossWeight); //产品包装后的重量
            row.CreateCell(24).SetCellValue(product.BaseUnit); //最少多少包内按单件运费
            row.CreateCell(25).SetCellValue(product.AddUnit); //增加件数
            row.CreateCell(26).SetCellValue(product.AddWeight); //增加重量
            row.CreateCell(27).SetCellValue(product.PackageLength); //包装长基（cm）
            row.CreateCell(28).SetCellValue(product.PackageWidth); //包装宽基（cm）
            row.CreateCell(29).SetCellValue(product.PackageHeight); //包装高基（cm）
            row.CreateCell(30).SetCellValue(product.FreightTemplateId); //运费模板ID  
            row.CreateCell(31).SetCellValue(product.WsValidNum); //有效期
            // Source URIs are joined with CRLF into cell 32, and Import reads index 32 back as
            // Source. When the list is empty the cell is not created, and Import then reads an
            // empty string.
            if (product.SourceList != null && product.SourceList.Length > 0)//数据来源
            {
                var source = string.Join("\r\n", (from s in product.SourceList
                                                  select s.Uri).ToArray<string>());
                row.CreateCell(32).SetCellValue(source);
            }
        }

        /// <summary>
        /// 生成系统属性
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GenerateSysAttr(System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty> list)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Each property becomes one line of six semicolon-separated fields: empty, AttrId,
                // empty, AttrValueId, AttrValue, empty. For example, attribute 200 with value id 0
                // and text Cotton gives ";200;;0;Cotton;". GenerateSystem reads fields 1, 3 and 4.
                foreach (var item in list)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    sb.Append(string.Empty);
                    sb.Append(";");
                    sb.Append(item.AttrId);
                    sb.Append(";");
                    sb.Append(string.Empty);
                    sb.Append(";");
                    sb.Append(item.AttrValueId);
                    sb.Append(";");
                    sb.Append(item.AttrValue);
                    sb.Append(";");
                    sb.Append(string.Empty);
                    // Lines end with a bare \n. Null entries are skipped without leaving a blank
                    // line.
                    sb.Append("\n");
                }
                return sb.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 生成自定义属性
        /// </summary>
        /// <param name="customAttrList"></param>
        /// <returns></returns>
        private string GenerateCustomStr(ReadOnlyCollection<AliProductCustomProperty> customAttrList)
        {
            if (customAttrList != null)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    // Each custom property becomes a "Name:Value" line ending in CRLF. On import
                    // GenerateCustom splits each line at its first colon.
                    foreach (var item in customAttrList)
                    {
                        sb.Append(item.Name);
                        sb.Append(":");
                        sb.Append(item.Value);
                        sb.Append("\r\n");
                    }
                    return sb.ToString();
                }
                catch
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 生成价格及销售信息
        /// </summary>
        /// <param name="product"></param>
        /// <param name="directoryImg">图片路径</param>
        /// <returns></returns>
        private string GenreatePriceValue(AliProduct product, string directoryImg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"skuArray\": [");
            IList<AliProductSkuPrice> tmpSkuList = null;
            // A product without SKU prices still yields one SKU entry, built from the
            // product-level code, stock and price with no properties. Import collapses a single
            // property-less entry back into those product fields.
            if (product.SkuPriceList != null && product.SkuPriceList.Count > 0)
            {
                tmpSkuList = product.SkuPriceList;
            }
            else
            {
                tmpSkuList = new AliProductSkuPrice[] {
                new AliProductSkuPrice(new AliProductSkuProperty[]{})
                {
                    SkuCode = product.SkuCode,
                    IpmSkuStock = product.IpmSkuStock,
                    SkuPrice = product.ProductPrice
                }
                };
            }

            //生成属性
            var isFirst = true;
            // Every value written through this format is quoted and followed by a comma. Only the
            // final 商家编码 pair is written without a trailing comma.
            string formatBody = "\"{0}\":\"{1}\",";
            // Caches copies by local source path for this product, so a SKU image shared by
            // several properties is copied once. A failed copy is cached as an empty name and not
            // retried.
            Dictionary<string, string> imgPath = new Dictionary<string, string>();
            foreach (var skuPrice in tmpSkuList)
            {
                if (skuPrice == null)
                {
                    continue;
                }

                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    // Entries after the first are preceded by ",\r\n", which keeps the array valid
                    // JSON for the serializer used on import.
                    sb.Append(",\r\n");
                }
                sb.Append("{");

                //价格
                sb.Append(string.Format(formatBody, "价格", skuPrice.SkuPrice));

                // Properties are written as "attrId":"valueId" pairs inside a 属性 object. A custom
                // value is appended after '#', as in "14":"771#Red".
                if (skuPrice.SkuPropertyList.Count > 0)
                {
                    sb.Append("\"属性\":{");
                    string property1 = string.Empty;
                    foreach (AliProductSkuProperty property in skuPrice.SkuPropertyList)
                    {
                        if (property == null)
                            continue;
                        if (!string.IsNullOrWhiteSpace(property.CustomAttrValue))
                        {
                            sb.Append(string.Format(formatBody, property.AttrId, property.AttrValueId + "#" + property.CustomAttrValue));
                        }
                        else
                        {
                            sb.Append(string.Format(formatBody, property.AttrId, property.AttrValueId));
                        }
                        // property1 is reassigned for every property that has a CustomImage, so
                        // the entry written after the 属性 object is the one for the last such
                        // property of this SKU.
                        if (property.CustomImage != null)
                        {
                            var uri = new Uri(property.CustomImage.ImageUri);
                            if (uri.IsFile)
                            {
                                string localPath = uri.LocalPath;
                                string skuImagePath = null;
                                // A path that was already handled reuses the cached result. This
                                // covers both the copied GUID file name and an empty string for a
                                // missing file.
                                if (!imgPath.TryGetValue(localPath, out skuImagePath))
                                {
                                    try
                                    {
                                        if (File.Exists(localPath))
                                        {
                                            skuImagePath = Guid.NewGuid().ToString() + System.IO.Path.GetExtension(uri.LocalPath);
                                            File.Copy(localPath, Path.Combine(directoryImg, skuImagePath));
                                        }
                                        else
                                        {
                                            skuImagePath = string.Empty;
                                        }
                                    }
                                    catch
                                    {
                                        skuImagePath = string.Empty;
                                    }
                                    imgPath[localPath] = skuImagePath;
                                }
                                if (string.IsNullOrWhiteSpace(skuImagePath))
                                {
                                    property1 = string.Empty;
                                }
                                else
                                {
                                    // The value is the bare GUID file name inside img.
                                    // GenerateSkus combines it with the unpacked img folder and
                                    // reads it back through the key "大图" plus the attribute ID.
                                    property1 = string.Format(formatBody, "大图" + property.AttrId, skuImagePath);
                                }

                            }
                            else
                            {
                                property1 = string.Format(formatBody, "大图" + property.AttrId, property.CustomImage.ImageUri);
                            }
                        }
                    }
                    // Removes the comma left by the last property pair, so the object closes as
                    // {"14":"771#Red"} rather than with a dangling comma.
                    sb = sb.Remove(sb.Length - 1, 1);
                    sb.Append("},");
                    // The big-image pair carries its own trailing comma, or is empty, so the 库存
                    // pair that follows is still correctly separated.
                    sb.Append(property1);
                }


                //库存
                sb.Append(string.Format(formatBody, "库存", skuPrice.IpmSkuStock));

                //商家编码
                sb.Append(string.Format("\"{0}\":\"{1}\"", "商家编码", HttpUtility.JavaScriptStringEncode(skuPrice.SkuCode)));

                // For price 9.9, property 14:771 with custom text Red, stock 10 and code A1, the
                // entry reads {"价格":"9.9","属性":{"14":"771#Red"},"库存":"10","商家编码":"A1"}.
                sb.Append("}");
            }
            sb.Append("]");
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// 生成excel表头
        /// </summary>
        /// <param name="sheet"></param>
        private void GenerateHead(ISheet sheet)
        {
            // The header names are written into row 0 in list order. Import checks uploaded sheets
            // against this same list.
            List<string> head = this.GetExcelHead();
            IRow headRow = sheet.CreateRow(0);
            int colIndex = 0;
            foreach (string name in head)
            {
                headRow.CreateCell(colIndex).SetCellValue(name);
                colIndex++;
            }
        }

        /// <summary>
        /// 获得标题
        /// </summary>
        /// <returns></returns>
        private List<string> GetExcelHead()
        {
            // 34 names at indices 0 to 33. InsertValue and Import address cells by these
            // positions, so inserting or reordering a name shifts every later column on both
            // sides.
            return new List<string>
            {"产品ID", "产品名称", "产品关键字", "产品其它关键1", "产品其它关键2","商品图片","产品类型","产品分组","产品简述","产品详细描述","系统属性", "自定义属性",
             "最小计量单位","销售方式","每包数量","零售价","是否支持批发价","批发最小数量","批发优惠百分比","交货时间","商家编码","价格信息",
             "自定义计重","产品包装后的重量","最少多少包内按单件运费","增加件数","增加重量","产品包装尺寸(长)","产品包装尺寸(宽)","产品包装尺寸(高)","运费模板",
                "有效期","支付宝",
                "数据来源"
            };
        }

        /// <summary>
        /// 生成描述文件
        /// </summary>
        /// <param name="content"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static string GenerateTxt(string content, string path)
        {
            // Returns the "关联文件:" reference on success. On any failure it returns an empty string,
            // which then becomes the whole cell value.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string fileName = Guid.NewGuid() + ".txt";
                string fileString = path + "\\" + fileName;
                // An empty file is created first and then reopened by a StreamWriter that
                // overwrites it with UTF-8 text.
                FileStream fs = new FileStream(fileString, FileMode.Create);
                fs.Close();
                var file = new StreamWriter(fileString, false, Encoding.UTF8);
                file.WriteLine(content);
                file.Close();
                // The reference holds only the file name. Import resolves it against its own
                // RelationFile folder and skips the colon by taking the text from index 5.
                return "关联文件:" + fileName;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 产品打包类型
        /// </summary>
        public override int ExportShopType
        {
            // Export always reports packet type 1.
            get { return 1; }
        }

        /// <summary>
        /// 导入阿里商品
        /// </summary>
        /// <param name="packetFile">要导入的文件</param>
        /// <param name="toShop">商品要导入到的商店</param>
        /// <returns>导入后的所有产品</returns>
        public override IList<ICrossPlatform> Import(string packetFile, ONLINE_SHOP toShop)
        {
            // The unpack folder sits beside the packet under a fresh GUID name and is deleted in
            // the finally block, after the products have been saved.
            string tempPath = Guid.NewGuid().ToString();
            string filePath = Path.Combine(Path.GetDirectoryName(packetFile), tempPath);

            try
            {
                // A packet path that does not exist makes the method return null rather than an
                // empty list.
                if (File.Exists(packetFile))
                {
                    //解压
                    FileUtility.UnpackFiles(packetFile, filePath);

                    string excelPath = Path.Combine(filePath, "products.xls");

                    string imgPath = Path.Combine(filePath, "img");
                    string imgDecriptionPath = Path.Combine(filePath, "imgDecription");
                    string relationFilePath = Path.Combine(filePath, "RelationFile");

                    // The folder names here must match those Export creates. Images and side files
                    // are resolved relative to them.
                    HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(excelPath);
                    // Throws when any expected header is missing, before any product is saved.
                    DataTable dt = GenerateDataFromExcel(workbook);

                    List<AliProduct> importProducts = new List<AliProduct>();
                    //保存产品信息
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            if (row == null)
                            {
                                continue;
                            }
                            //不填标题则跳过
                            AliProduct ImportProducts = new AliProduct();

                            // A row whose product-name cell is blank is skipped entirely. This
                            // also drops rows that hold only stray cells.
                            if (row[1].ToString().Trim() == "")
                            {
                                continue;
                            }
                            ImportProducts.Subject = row[1].ToString();
                            ImportProducts.Keyword = row[2].ToString();
                            ImportProducts.ProductMoreKeywords1 = row[3].ToString();
                            ImportProducts.ProductMoreKeywords2 = row[4].ToString();

                            // Cell 5 is split into local file paths under img and remote URLs, and
                            // missing local files are dropped.
                            ImportProducts.Images = AliProductImage.Create(GeneratePhotoInfo(row[5].ToString(), imgPath));
                            if (!string.IsNullOrEmpty(row[6].ToString().Trim()))
                            {
                                // The category cell must hold a whole number when not blank. Text
                                // such as "12.5" makes Convert.ToInt64 throw, and that exception
                                // is not among those caught below.
                                ImportProducts.CategoryId = Convert.ToInt64(row[6]);
                            }

                            string groupIDList = row[7].ToString();
                            if (!string.IsNullOrWhiteSpace(groupIDList))
                            {
                                // Group IDs are kept only when at least one parses. Otherwise
                                // GroupIds is left as the new product's default.
                                string[] groupIds = groupIDList.Split(new char[] { ',' });
                                List<long> tmpGroupIds1 = new List<long>();
                                foreach (string item in groupIds)
                                {
                                    long itemProductID = 0;
                                    if (long.TryParse(item, out itemProductID))
                                    {
                                        tmpGroupIds1.Add(itemProductID);
                                    }
                                }
                                if (tmpGroupIds1.Count > 0)
                                {
                                    ImportProducts.GroupIds = new SortReadOnlyCollection<long>(tmpGroupIds1);
                                }
                            }
                            // The description may come inline or from a RelationFile text file.
                            // The shop's temp path is passed to make sure that directory exists.
                            ImportProducts.Detail = GetProductDescription(row[9].ToString(), relationFilePath, toShop.GetTempPath());
                            // A malformed system-attribute cell yields null for the whole property
                            // list rather than a partial list.
                            ImportProducts.PropertyList = this.GenerateSystem(ImportProducts, row[10].ToString());                         
                            ImportProducts.CustomPropertyList = this.GenerateCustom(ImportProducts, row[11].ToString());
                            // ConvertToObj boxes a value of exactly type T, so each cast matches
                            // its type argument. Blank or unparsable cells become 0, for example
                            // "abc" gives 0 for BulkOrder.
                            ImportProducts.UnitID = (int)this.ConvertToObj<int>(row[12]);
                            ImportProducts.PackageType = row[13].ToString().Trim() == "打包出售" ? true : false;
                            ImportProducts.LotNum = (uint)this.ConvertToObj<uint>(row[14].ToString());
                            ImportProducts.ProductPrice = (double)this.ConvertToObj<double>(row[15].ToString());
                            ImportProducts.IsBulk = row[16].ToString().ToLower().Trim() == "true" ? true : false;
                            ImportProducts.BulkOrder = (int)this.ConvertToObj<int>(row[17].ToString());
                            ImportProducts.BulkDiscount = (int)this.ConvertToObj<int>(row[18].ToString());
                            long deliverytime = (long)this.ConvertToObj<long>(row[19].ToString());
                            // DeliveryTime holds a byte, so the parsed long is clamped into 0..255
                            // before the cast. For example, 300 stores 255 and -5 stores 0.
                            if (deliverytime > 255)
                            {
                                ImportProducts.DeliveryTime = 255;
                            }
                            else if (deliverytime < 0)
                            {
                                ImportProducts.DeliveryTime = 0;
                            }
                            else
                            {
                                ImportProducts.DeliveryTime = (byte)deliverytime;
                            }
                            
                            ImportProducts.SkuCode = row[20].ToString();
                            // The SKU JSON is read inline or from RelationFile. GenerateSkus then
                            // fills either the product-level price, code and stock or the SKU
                            // lists.
                            string content = GetProductSkus(row[21].ToString(), relationFilePath);
                            GenerateSkus(content, ImportProducts, toShop, imgPath);
                            ImportProducts.IsPackSell = row[22].ToString().ToLower().Trim() == "true" ? true : false;
                            ImportProducts.GrossWeight = (double)this.ConvertToObj<double>(row[23].ToString());
                            ImportProducts.BaseUnit = (int)this.ConvertToObj<int>(row[24].ToString());
                            ImportProducts.AddUnit = (int)this.ConvertToObj<int>(row[25].ToString());
                            ImportProducts.AddWeight = (double)this.ConvertToObj<double>(row[26].ToString());
                            ImportProducts.PackageLength = (int)this.ConvertToObj<int>(row[27].ToString());
                            ImportProducts.PackageWidth = (int)this.ConvertToObj<int>(row[28].ToString());
                            ImportProducts.PackageHeight = (int)this.ConvertToObj<int>(row[29].ToString());
                            long tempFreightTemplateId = 0;
                            // A non-numeric freight template cell leaves FreightTemplateId at its
                            // default instead of setting 0.
                            if (long.TryParse(row[30].ToString(), out tempFreightTemplateId)) ImportProducts.FreightTemplateId = tempFreightTemplateId;

                            ImportProducts.WsValidNum = (int)this.ConvertToObj<int>(row[31].ToString());

                            // Column 32 is where InsertValue writes the joined source URIs, so the
                            // two sides match by position.
                            ImportProducts.Source = row[32].ToString();

                            ImportProducts.LocalState = 0;//本地草稿状态
                            ImportProducts.OnlineState = null;//默认非任何在线状态

                            // Products arrive as local drafts with no online state. The first
                            // argument to SaveOne is passed as null.
                            SaveProvider.SaveOne(null, toShop, ImportProducts, true);

                            // A product is added only after SaveOne returns. A save that throws
                            // either of the two caught exception types drops the product from the
                            // result and continues with the next row, while any other exception
                            // aborts the whole import.
                            importProducts.Add(ImportProducts);

                        }
                        catch (SaveProductImagesErrorException ex)
                        {
                        }
                        catch (SavedButHasException ex)
                        {
                        }
                    }
                    // The DataTable is released once all rows are processed. The result list holds
                    // the product objects themselves.
                    dt.Dispose();

                    // The returned list contains only products saved without exception, in sheet
                    // order.
                    return importProducts.Cast<ICrossPlatform>().ToList();
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // The unpacked folder, including images the saved products may have been built
                // from, is deleted whether the import succeeded or threw.
                Directory.Delete(filePath, true);
            }

        }

        /// <summary>
        /// 转换object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private object ConvertToObj<T>(object obj)
        {
            // Returns a boxed T parsed from the value's text, or default(T) for null, empty text
            // or any conversion failure. "12" becomes 12 for int, while "12.5" for int fails and
            // gives 0.
            try
            {
                string objStr = "";
                if (obj == null)
                {
                    return default(T);
                }
                objStr = obj.ToString();
                if (!string.IsNullOrEmpty(objStr))
                {
                    // Convert.ChangeType parses with the current culture's number format.
                    object o = Convert.ChangeType(objStr, typeof(T));
                    return o;
                }
                else
                {
                    return default(T);
                }
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// 获得或生成产品详情
        /// </summary>
        /// <param name="content">excel内容或txt路径</param>
        /// <param name="filePath">txt所在的路径</param>
        /// <param name="imgPath">图片路径</param>
        /// <returns></returns>
        private string GetProductDescription(string content, string filePath, string imgPath)
        {
            string fileName = "";
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    // The prefix check matches what GenerateTxt writes. Substring(5) skips the
                    // four prefix characters and the colon, so "关联文件:a.txt" reads a.txt.
                    if (content.Length > 4 && content.Substring(0, 4) == "关联文件")
                    {
                        fileName = content.Substring(5);
                        string file = Path.Combine(filePath, fileName);
                        // A reference that resolves outside RelationFile, for example "..\x.txt",
                        // yields an empty description instead of being read.
                        if (!IsInsideFolder(filePath, file))
                        {
                            return string.Empty;
                        }
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(file, System.Text.Encoding.UTF8))
                        {
                            string newContent = sr.ReadToEnd();
                            content = newContent;
                        }
                    }
                }

                Regex LocalhostCheck = new Regex(@"(?<=\\)\w{8}-(\w{4}-){3}\w{12}(?=\\RelationFile)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                // Description images live in the sibling imgDecription folder, found by replacing
                // RelationFile in the path.
                string imgDecription = filePath.Replace("RelationFile", "imgDecription");
                // Paths to local description images are redirected into the unpacked imgDecription
                // folder. Tags whose files are missing are removed.
                content = CopyDescriptionImage(content, imgPath, imgDecription);
                Regex link = new Regex(@"(?<=<a.*?)href=""http://www.aliexpress.com.*?""(?=.*?>)");
                // Removes href attributes that match the fixed site prefix in this pattern from
                // anchor tags and leaves the rest of each tag in place.
                content = link.Replace(content, "");
                return content;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取SKU描述
        /// </summary>
        /// <param name="content"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetProductSkus(string content, string filePath)
        {
            string fileName = "";
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    // Same "关联文件:" convention and folder guard as the description, but the loaded
                    // text is returned without any image rewriting.
                    if (content.Length > 4 && content.Substring(0, 4) == "关联文件")
                    {
                        fileName = content.Substring(5);
                        string file = Path.Combine(filePath, fileName);
                        if (!IsInsideFolder(filePath, file))
                        {
                            return string.Empty;
                        }
                        using (System.IO.StreamReader sr = new System.IO.StreamReader(file, System.Text.Encoding.UTF8))
                        {
                            string newContent = sr.ReadToEnd();
                            content = newContent;
                        }
                    }
                }
                // Inline content is returned trimmed. Empty or null input comes back as it is, and
                // GenerateSkus then fails to parse it and leaves the product's SKU fields unset.
                return content;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 判断路径是否位于指定文件夹内
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The base gets exactly one trailing separator before the prefix test, so "C:\img"
            // accepts "C:\img\a.jpg" but rejects "C:\img2\a.jpg" and "C:\img\..\a.jpg". The
            // comparison ignores case.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 复制描述中的图片
        /// </summary>
        /// <param name="content"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        private string CopyDescriptionImage(string content, string targetPath, string imgDesc)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            Regex LocalhostCheck = new Regex(@"^http://", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            Regex r = new Regex("<img.*?src=(['\"])(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
            MatchCollection ms = r.Matches(content);
            foreach (Match s in ms)
            {
                try
                {
                    string old_imageName = s.Groups[2].Value;

                    // For a local src only the directory part is swapped.
                    // "C:\out\g1\imgDecription\a.jpg" becomes "D:\in\g2\imgDecription\a.jpg" when
                    // imgDesc is "D:\in\g2\imgDecription".
                    if (!LocalhostCheck.IsMatch(old_imageName))
                    {

                        // string.Replace swaps every occurrence of the old directory text inside
                        // the src, not only the leading one.
                        string new_imageName = old_imageName.Replace(Path.GetDirectoryName(old_imageName), imgDesc);

                        if (System.IO.File.Exists(new_imageName))
                        {
                            content = content.Replace(old_imageName, new_imageName);
                        }
                        else
                        {
                            // When the redirected file does not exist, the whole img tag is
                            // removed from the description rather than left pointing at the old
                            // machine's path.
                            content = content.Replace(s.Value, "");
                        }
                    }
                }
                catch { continue; }
            }
            return content;
        }

        /// <summary>
        /// 处理主图信息
        /// </summary>
        /// <param name="content"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private string[] GeneratePhotoInfo(string content, string path)
        {
            List<string> photos = new List<string>();
            if (!string.IsNullOrEmpty(content))
            {
                // The lazy match runs up to each jpg, png or gif occurrence. "a.jpg,b.png" yields
                // "a.jpg" and ",b.png", and the Trim below strips the leading comma.
                Regex r = new Regex(@".*?(jpg|png|gif)", RegexOptions.IgnoreCase);
                MatchCollection ms = r.Matches(content);
                int i = 1;
                foreach (Match m in ms)
                {
                    var photoName = m.Value.Trim(new char[] { ',' });
                    // Finds the first run of word characters, '?' or '=' that ends in a comma and
                    // replaces it with a single space. A match without a comma is left untouched.
                    var regex = new Regex(@"[\?\w=]+,", RegexOptions.Multiline);
                    var match = regex.Match(photoName);
                    var strConvert = match.Groups[0].Value;
                    if (strConvert.Trim().ToString() != "")
                    {
                        photoName = photoName.Replace(strConvert, " ");
                    }
                    if (m != null && !string.IsNullOrEmpty(photoName) && !string.IsNullOrEmpty(photoName))
                    {
                        var checkRe = new Regex(@"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
                        if (!checkRe.IsMatch(photoName))
                        {
                            string filePath = Path.Combine(path, photoName);
                            // Local names must resolve inside img and exist. Others are dropped,
                            // so the returned array may be shorter than the cell's list.
                            if (IsInsideFolder(path, filePath) && File.Exists(filePath))
                            {
                                photos.Add(filePath);
                                i++;
                            }
                        }
                        else
                        {
                            photos.Add(photoName);
                            i++;
                        }
                    }
                }
            }
            return photos.ToArray();
        }

        /// <summary>
        /// Parses the skuArray JSON written by GenreatePriceValue into SKU properties and prices.
        /// Any exception, such as bad JSON, a non-numeric attribute ID or an unparsable price,
        /// leaves the product's SKU fields untouched because they are assigned only at the end.
        /// </summary>
        private void GenerateSkus(string content, AliProduct product, ONLINE_SHOP shop, string path)
        {
            try
            {
                var list = GetJsonList(content);
                //生成属性
                List<AliProductSkuProperty> atrrList = new List<AliProductSkuProperty>();
                List<AliProductSkuPrice> priceList = new List<AliProductSkuPrice>();
                foreach (var item in list)
                {
                    // Each array element is expected to be a JSON object. JavaScriptSerializer
                    // returns those as Dictionary<string, object>.
                    var jsonList = item as Dictionary<string, object>;

                    //解析属性
                    List<AliProductSkuProperty> tmpSpecAttrList = new List<AliProductSkuProperty>();
                    if (jsonList.Keys.Contains("属性"))
                    {
                        var json = jsonList["属性"] as Dictionary<string, object>;
                        foreach (var jsonItem in json)
                        {
                            string skuAttrID = jsonItem.Key;
                            string propertyID = "";
                            string customProperty = "";
                            string jsonValue = jsonItem.Value.ToString();
                            // "771#Red" splits into value ID 771 and custom text Red. Text after a
                            // second '#' is ignored.
                            if (!string.IsNullOrEmpty(jsonValue) && jsonValue.Contains("#"))
                            {
                                string[] tempAttr = jsonValue.Split(new char[] { '#' });
                                propertyID = tempAttr[0];
                                customProperty = tempAttr[1];
                            }
                            else
                            {
                                propertyID = jsonValue;
                            }
                            AliProductSkuProperty tempAttr1 = null;
                            // Properties are shared across SKUs by attribute ID and value ID. When
                            // two SKUs use the same pair, one object is reused and its custom text
                            // and image are those of the later SKU.
                            tempAttr1 = atrrList.FirstOrDefault(s => s.AttrId == long.Parse(skuAttrID) && s.AttrValueId == long.Parse(propertyID));
                            if (tempAttr1 == null)
                            {
                                tempAttr1 = new AliProductSkuProperty(long.Parse(skuAttrID), long.Parse(propertyID));
                                atrrList.Add(tempAttr1);
                            }
                            // CustomAttrValue is reset to empty when this SKU has no custom text,
                            // even on a reused property.
                            tempAttr1.CustomAttrValue = customProperty;

                            // The big-image key sits beside 属性 in the SKU object, named "大图"
                            // followed by the attribute ID, as written on export.
                            string customImage = this.GetValueByXpathForJSON(jsonList, "大图" + skuAttrID);

                            if (!string.IsNullOrEmpty(customImage))
                            {
                                Regex LocalhostCheck = new Regex(@"http://([\w-]+\.)+[\w-]+(/[\w- ./?%&=]*)?");
                                if (!LocalhostCheck.IsMatch(customImage))
                                {
                                    string new_imageName = Path.Combine(path, customImage);
                                    if (IsInsideFolder(path, new_imageName) && File.Exists(new_imageName))
                                    {
                                        tempAttr1.CustomImage = AliProductImage.Create(new_imageName);
                                    }
                                }
                                else
                                {
                                    tempAttr1.CustomImage = AliProductImage.Create(customImage);
                                }
                            }
                            tmpSpecAttrList.Add(tempAttr1);
                        }
                    }

                    AliProductSkuPrice tempPrice = new AliProductSkuPrice(tmpSpecAttrList);

                    string skuStock = GetValueByXpathForJSON(jsonList, "库存");
                    long tempSkuStock = 0;
                    // A numeric stock is taken as it is, "Y" in any case becomes 999, and anything
                    // else becomes 0.
                    if (long.TryParse(skuStock, out tempSkuStock))
                    {
                        tempPrice.IpmSkuStock = tempSkuStock;
                    }
                    else if (string.Compare(skuStock, "Y", true) == 0)
                    {
                        tempPrice.IpmSkuStock = 999;
                    }
                    else
                    {
                        tempPrice.IpmSkuStock = 0;
                    }
                    string priceValue = GetValueByXpathForJSON(jsonList, "价格");
                    if (!string.IsNullOrEmpty(priceValue))
                    {
                        // A missing price leaves the SKU price at its default. A present but
                        // non-numeric price throws and abandons all SKU parsing for this product.
                        tempPrice.SkuPrice = double.Parse(priceValue);
                    }
                    string productCode = GetValueByXpathForJSON(jsonList, "商家编码");
                    tempPrice.SkuCode = productCode;
                    priceList.Add(tempPrice);
                }

                // One SKU with no properties is the synthetic entry Export writes for products
                // without SKU lists. Its values are restored to the product fields instead of
                // creating a one-item list.
                if (atrrList.Count == 0 && priceList.Count == 1)
                {
                    product.ProductPrice = priceList[0].SkuPrice;
                    product.SkuCode = priceList[0].SkuCode;
                    product.IpmSkuStock = priceList[0].IpmSkuStock;
                }
                else
                {
                    product.SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(atrrList);
                    product.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(priceList);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The content must be a JSON object with a skuArray member. Otherwise the lookup throws
        /// and GenerateSkus gives up.
        /// </summary>
        private object[] GetJsonList(string content)
        {
            JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
            var Dobject = jsonSerializer.DeserializeObject(content) as System.Collections.Generic.Dictionary<string, object>;

            return Dobject["skuArray"] as object[];
        }

        /// <summary>
        /// Returns true and hands back obj as a dictionary when its 属性 object has a key equal to
        /// id's decimal text. Otherwise it returns false and leaves dicObj as it was.
        /// </summary>
        public bool GetAtrrObj(int id, object obj, ref Dictionary<string, object> dicObj)
        {
            var tobj = obj as Dictionary<string, object>;
            var Lobj = tobj["属性"] as Dictionary<string, object>;
            foreach (var q in Lobj.Keys)
            {
                if (q == id.ToString())
                {
                    dicObj = tobj;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks nested dictionaries along a '/'-separated path and returns the last segment's
        /// value as text. A missing key at any level returns an empty string through the catch.
        /// </summary>
        private string GetValueByXpathForJSON(Dictionary<string, object> jsonList, string xpath)
        {
            string strvalue = "";
            try
            {
                string[] lvpath = xpath.Split('/');
                foreach (string item in lvpath)
                {
                    // Whether a segment is treated as the final one is decided by comparing its
                    // text with the last segment's text, not by its position.
                    if (item == lvpath.Last() && jsonList.Keys.Contains(item))
                    {
                        strvalue = jsonList[item].ToString();
                        return strvalue;
                    }
                    // A value along the path that is not an object ends the walk with an empty
                    // string.
                    jsonList = (jsonList[item]) as Dictionary<string, object>;
                    if (jsonList == null)
                    {
                        return string.Empty;
                    }
                }

            }
            catch
            {
                return "";
            }
            return strvalue;
        }

        /// <summary>
        /// Rebuilds custom properties from the "Name:Value" lines written by GenerateCustomStr.
        /// Empty content returns null rather than an empty collection.
        /// </summary>
        private ReadOnlyCollection<AliProductCustomProperty> GenerateCustom(AliProduct product, string content)
        {
            if (!string.IsNullOrEmpty(content))
            {
                List<AliProductCustomProperty> tempList = new List<AliProductCustomProperty>();
                // CRLF line breaks are used when present and bare \n otherwise. Either is turned
                // into '|' so a single split handles both.
                if (content.Contains(System.Environment.NewLine))
                {
                    content = content.Replace(Environment.NewLine, "|");
                }
                else
                {
                    content = content.Replace("\n", "|");
                }
                var customs = content.Split(new char[] { '|' });
                foreach (var item in customs)
                {
                    var index = item.IndexOf(':');
                    // Only pieces with a colon after at least one character become properties,
                    // split at the first colon. "Size:10:12" gives name Size and value "10:12",
                    // and blank pieces are skipped.
                    if (index > 0 && index < item.Length)
                    {
                        var name = item.Substring(0, index).Trim();
                        var value = item.Substring(index + 1).Trim();
                        var aliProCustomProperty = new AliProductCustomProperty();
                        aliProCustomProperty.Name = name;
                        aliProCustomProperty.Value = value;
                        tempList.Add(aliProCustomProperty);
                    }
                }
                return new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(tempList);
            }
            return null;
        }

        /// <summary>
        /// Parses the six-field semicolon lines from GenerateSysAttr. Field 1 is the attribute ID,
        /// field 3 the value ID and field 4 the value text.
        /// </summary>
        private ReadOnlyCollection<AliProductProperty> GenerateSystem(AliProduct product, string content)
        {
            try
            {
                List<AliProductProperty> tempList = new List<AliProductProperty>();

                // With Multiline, ".*" yields one match per line plus empty matches at line ends,
                // and the empty matches are skipped.
                Regex r = new Regex(@".*", RegexOptions.Multiline);
                MatchCollection matches = r.Matches(content);
                foreach (Match m in matches)
                {
                    if (string.IsNullOrEmpty(m.Value))
                    {
                        continue;
                    }
                    string[] line = m.Value.Split(';');
                    // A line with an empty attribute field is ignored. A non-numeric attribute ID
                    // or a line with fewer than five fields throws, and the whole list becomes
                    // null.
                    if (!string.IsNullOrEmpty(line[1]))
                    {
                        long attrId = long.Parse(line[1]);
                        // A positive value ID makes an ID-based property. Otherwise the text in
                        // field 4 is used, so ";200;;0;Cotton;" gives attribute 200 with text
                        // Cotton.
                        long valueId = 0;
                        // 此处存在扩展属性，只能通过key-value设置（attr不在产品特征中，但又是自定义属性时可能发生）
                        if (long.TryParse(line[3], out valueId) && valueId > 0)
                        {
                            tempList.Add(new AliProductProperty(attrId, valueId));
                        }
                        else
                        {
                            tempList.Add(new AliProductProperty(attrId, line[4]));
                        }
                    }
                }
                return new ReadOnlyCollection<AliProductProperty>(tempList);
            }
            catch
            {
                // null here means the product's property list is set to null instead of empty.
                return null;
            }
        }

        /// <summary>
        /// 解析excel中的数据到table
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        public DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            // Loads the first sheet into a table whose string columns are named after
            // GetExcelHead. The header row is used only to confirm that the columns exist.
            DataTable dt = new DataTable("importTable");
            var sheet = workbook.GetSheetAt(0);
            var titleRow = new List<string>();//显示列
            List<string> head = GetExcelHead();
            // Header cells are read as text, so a numeric header cell throws here.
            foreach (var cell in sheet.GetRow(0).Cells)
            {
                titleRow.Add(cell.StringCellValue.Trim());
            }

            //判断是否有缺少列
            foreach (var item in head)
            {
                // Only the presence of each expected header is checked, not its position. Data is
                // still placed by cell index, so a sheet with reordered columns passes this check
                // with its values in the wrong fields.
                if (!titleRow.Contains(item.Trim()))
                {
                    throw new Exception(string.Format(lang.NotFoundTheColumn, item));
                }
            }
            //添加列
            foreach (var st in head)
            {
                DataColumn column = new DataColumn(st, typeof(System.String));
                dt.Columns.Add(column);
            }

            // Data starts at row 1. Missing rows and rows with no cells are skipped, and at most
            // the first 34 cells of a row are read.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                int j = 0;
                var row = sheet.GetRow(i);
                if (row == null)
                {
                    continue;
                }
                // Cells past the known header count are ignored.
                int cellCount = row.LastCellNum;
                if (cellCount > head.Count)
                {
                    cellCount = head.Count;
                }
                if (cellCount <= 0)
                {
                    continue;
                }
                var dataRow = dt.NewRow();
                for (int k = 0; k < cellCount; k++)
                {
                    var cell = row.GetCell(k);
                    // j advances for empty cells too, so it always equals k and each value lands
                    // in the column of the same index.
                    if (cell == null)
                    {
                        j = j + 1;
                        continue;
                    }
                    try
                    {
                        // Values are stored into string columns, so numbers and booleans are
                        // turned into their text. A numeric 12 becomes "12" and true becomes
                        // "True", which the import's lower-case "true" checks accept.
                        switch (cell.CellType)
                        {
                            case CellType.Boolean:
                                dataRow[head[j]] = cell.BooleanCellValue;
                                break;
                            case CellType.Error:
                                dataRow[head[j]] = cell.ErrorCellValue;
                                break;
                            case CellType.Numeric:
                                dataRow[head[j]] = cell.NumericCellValue;
                                break;
                            case CellType.String:
                                dataRow[head[j]] = cell.StringCellValue;
                                break;
                            case CellType.Formula:
                                dataRow[head[j]] = cell.NumericCellValue;
                                break;
                            default:
                                dataRow[head[j]] = cell.StringCellValue;
                                break;
                        }
                    }
                    catch
                    {
                        // A cell whose typed read throws is retried as text, and an exception from
                        // that retry propagates out of this method.
                        dataRow[head[j]] = cell.StringCellValue;
                    }
                    j++;
                }
                dt.Rows.Add(dataRow);
            }
            return dt;
        }

        /// <summary>
        /// The class keeps no fields, so a new instance is an equivalent copy.
        /// </summary>
        public override object Clone()
        {
            AliProductPacket packet = new AliProductPacket();
            return packet;
        }
    }
}
