/*
 * Moves Wish products between a packet file and the local product store. Export writes each
 * product as one row of an .xls sheet and copies local images into per-product folders. It moves
 * any cell text of 32700 characters or more into side text files, then packs the temporary folder
 * into the target file. Import unpacks such a packet, reads the sheet back into a string DataTable
 * and rebuilds each row as a draft product, resolving relative image names and side-file
 * references against the unpacked folders, then batch-saves the result. Both directions share the
 * column order from GetExcelHead, the folder names, the ProductSeqID-named image subfolders and
 * the "关联文件:" reference prefix, so a change on one side must be mirrored on the other. Each run
 * works in a GUID-named folder next to the packet and deletes it in a finally block.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.Entity;
using JSON.Libraries.ExcelTemplate;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.IO;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// Holds no per-call state apart from the shared URL regex, so Export and Import keep their
    /// working paths in locals.
    /// </summary>
    public class WishProductsPacket
    {
        private Regex re = new Regex(@"^Https?://", RegexOptions.IgnoreCase);
        private const string separate = "|*|";
        /// <summary>
        /// Terminator that Import splits reference cells on, keeping only the first piece; for
        /// example "关联文件:a.txt|*end*|" yields "关联文件:a.txt".
        /// </summary>
        private const string end = "|*end*|";

        /// <summary>
        /// Queues Export as a background task rather than running it on the caller's thread. The
        /// object array holds savePath, products, shop and hh in the order of Export's first four
        /// parameters, so the two signatures must stay in step.
        /// </summary>
        public void Export1(string savePath, IList<IPlatformProduct> products, OnlineShop shop, int hh = 0)
        {
            TaskEngine.AddTask(new GTATask("产品数据导出", new Action<string, IList<IPlatformProduct>, OnlineShop, int, GTATask>(Export), true, true, new object[] { savePath, products, shop, hh }));
        }

        /// <summary>
        /// Builds the packet at savePath. It deletes any previous file there, fills a workbook row
        /// by row while copying images and writing side files into a temporary folder, and writes
        /// products.xls and config.inf. It then packs the folder into savePath and removes the
        /// folder. A failure inside one product's row only raises the failure count; failures
        /// outside the row loop propagate after cleanup.
        /// </summary>
        public void Export(string savePath, IList<IPlatformProduct> products, OnlineShop shop, int hh, GTATask tasks)
        {
            // The old file is removed before the product list is checked, so it is gone even when
            // the selection turns out to be empty.
            if (File.Exists(savePath))
            {
                File.Delete(savePath);
            }
            // Thrown before the try block, so no temporary folder exists yet at this point.
            if (products == null || products.Count == 0)
            {
                throw new Exception("未选择产品");
            }
            var items = products.Select(s => s as WishProduct).ToArray();
            string guidName = Guid.NewGuid().ToString();
            // Cast requires every item to be a WishProduct; a product of another type throws here
            // while building the list, still before the temporary folder is created.
            List<WishProduct> wishProducts = new List<WishProduct>(products.Cast<WishProduct>());
            // The temporary folder sits beside the target file and gets a GUID name, so repeated
            // exports into the same folder don't collide.
            string tempDirectorypath = Path.Combine(Path.GetDirectoryName(savePath), guidName);//临时目录
            try
            {
                string filename = Path.GetFileName(savePath);//文件名
                // products.xls and these folder names form the layout Import looks for after
                // unpacking; renaming one here needs the same change in Import.
                string filepath = tempDirectorypath + "\\products.xls";
                string mainPath = Path.Combine(tempDirectorypath, "MainImage");
                string extraPath = Path.Combine(tempDirectorypath, "ExtraImage");
                string descriptionPath = Path.Combine(tempDirectorypath, "imgDecription");
                string txtPath = Path.Combine(tempDirectorypath, "RelationFile");
                string variantPath = Path.Combine(tempDirectorypath, "VariantsImage");

                HSSFWorkbook book = new HSSFWorkbook();
                ExcelHelper.InitializeWorkbook(book);
                ISheet s1 = book.CreateSheet("Sheet1");
                // Writes the header row that GenerateDataFromExcel checks on import.
                GenerateHead(s1);
                if (!Directory.Exists(tempDirectorypath))
                {
                    Directory.CreateDirectory(tempDirectorypath);
                }
                int sucess = 0;
                int errorr = 0;
                for (int i = 0; i < wishProducts.Count; i++)
                {
                    try
                    {
                        // Excel cells hold at most 32767 characters, so long text goes to a UTF-8
                        // file under RelationFile and the cell gets "关联文件:<guid>.txt" instead;
                        // GetData reverses this on import. The product's own Description is
                        // overwritten with that reference.
                        if (wishProducts[i].Description?.Length >= 32700)
                        {
                            string rule = GenerateTxt(wishProducts[i].Description, txtPath);
                            wishProducts[i].Description = rule;
                        }

                        // Row 0 is the header, so product i lands in row i + 1. Columns follow
                        // GetExcelHead by index, and columns 8 and 9 are left blank.
                        IRow row = s1.CreateRow(i + 1);
                        row.CreateCell(0).SetCellValue(wishProducts[i].ProductID);//产品ID
                        row.CreateCell(1).SetCellValue(wishProducts[i].Name);//产品名称
                        row.CreateCell(2).SetCellValue(wishProducts[i].Description);//产品描述
                        row.CreateCell(3).SetCellValue(wishProducts[i].ParentSku);//产品父sku
                        row.CreateCell(4).SetCellValue(wishProducts[i].Tags);//标签

                        // Variants become a {"VariantsArray": [...]} string and move to a side
                        // file at 32700 characters or more, the same as the description. A null
                        // Variants array throws inside VariantsString and counts this product as
                        // failed.
                        string variant = VariantsString(wishProducts[i].Variants, variantPath, wishProducts[i].ProductSeqID.ToString());
                        if (variant.Length >= 32700)
                        {
                            variant = GenerateTxt(variant, txtPath);
                        }
                        row.CreateCell(5).SetCellValue(variant);//变体信息
                        // Local image files are copied into MainImage/<ProductSeqID>/, and each
                        // image's ImageUri is cut to the bare file name before serializing. Import
                        // rebuilds the full path from that name and column 11.
                        row.CreateCell(6).SetCellValue(NetworkOrLocal(wishProducts[i].MainImage, Path.Combine(mainPath, wishProducts[i].ProductSeqID.ToString())));//主图路径
                        row.CreateCell(7).SetCellValue(wishProducts[i].Brand);//产品品牌
                        row.CreateCell(10).SetCellValue(NetworkOrLocal(wishProducts[i].ExtraImage, Path.Combine(extraPath, wishProducts[i].ProductSeqID.ToString())));//额外图片
                        // This local ID names the per-product image folders, so Import needs it to
                        // find the copied files.
                        row.CreateCell(11).SetCellValue(wishProducts[i].ProductSeqID);
                        // Shipping data becomes JSON only when the IsEmptyAndGreaterThanZero check
                        // passes; otherwise the cell is set to null. Long JSON goes to a side file
                        // like the description.
                        var WarehouseToShippings = wishProducts[i].WarehouseToShippings.IsEmptyAndGreaterThanZero() ? JsonConvert.SerializeObject(wishProducts[i].WarehouseToShippings) : null;//国际运费
                        if (WarehouseToShippings?.Length >= 32700)
                        {
                            WarehouseToShippings = GenerateTxt(WarehouseToShippings, txtPath);
                        }
                        row.CreateCell(12).SetCellValue(WarehouseToShippings);

                        row.CreateCell(13).SetCellValue(wishProducts[i].Category);//类目
                        row.CreateCell(14).SetCellValue(wishProducts[i].Unit);
                        row.CreateCell(15).SetCellValue(wishProducts[i].IsPromoted);
                        // Condition is written as its byte value; Import casts column 16 back to
                        // ProductConditionEnum.
                        row.CreateCell(16).SetCellValue((byte)wishProducts[i].Condition);
                        // Video and default shipping prices are stored as JSON text, or null when
                        // absent; Import deserializes columns 17 and 18.
                        row.CreateCell(17).SetCellValue((wishProducts[i].VideoUrl != null) ? JsonConvert.SerializeObject(wishProducts[i].VideoUrl) : null);
                        row.CreateCell(18).SetCellValue((wishProducts[i].DefaultShippingPrices.IsEmptyAndGreaterThanZero() ? JsonConvert.SerializeObject(wishProducts[i].DefaultShippingPrices) : null));
                        // A missing Msrp or ReferenceValue is written as 0.
                        row.CreateCell(19).SetCellValue((wishProducts[i].Msrp.HasValue ? wishProducts[i].Msrp.Value : 0));
                        row.CreateCell(20).SetCellValue(wishProducts[i].Currency);
                        row.CreateCell(21).SetCellValue((wishProducts[i].ReferenceValue.HasValue ? wishProducts[i].ReferenceValue.Value : 0));
                        row.CreateCell(22).SetCellValue(wishProducts[i].IsEnabledUnit);
                        row.CreateCell(23).SetCellValue(wishProducts[i].IsShowShipping);
                        sucess++;
                    }
                    catch
                    {
                        // Any exception for this product, including a failed image copy, moves on
                        // to the next product and is only counted here.
                        errorr++;
                    }
                }
                ExcelHelper.WriteToFile(book, filepath);
                tasks.Message = string.Format("产品数据导出完成\r\n成功： {0}  失败： {1}", sucess, errorr);
                ExcelHelper.WriteToFile(book, filepath);
                // config.inf holds the shop type as its numeric byte value written as text.
                using (StreamWriter writer = new StreamWriter(Path.Combine(tempDirectorypath, "config.inf")))
                {
                    var type = ((byte)shop.ShopType);
                    writer.Write(type);
                }
                // Packing runs while the temporary folder still exists; the finally block removes
                // the folder afterwards, even when packing throws.
                FileUtility.PackFiles(savePath, tempDirectorypath);
                UserInterfaceFactory.Message.ShowMessage("任务结束", "产品数据包导出\r\n导出产品数据包完成" + savePath);
            }
            catch
            {
                throw;
            }
            finally
            {
                Directory.Delete(tempDirectorypath, true);
            }
        }

        /// <summary>
        /// Serializes an image array for one cell. Each local image is first copied into targetPath
        /// and its ImageUri replaced with the bare file name, which changes the image objects the
        /// product holds. Example: D:\pics\a.jpg is copied to targetPath\a.jpg and stored as
        /// "a.jpg". A null or empty array gives an empty string.
        /// </summary>
        private string NetworkOrLocal(WishProductImage[] imgs, string targetPath)
        {
            if (imgs != null && imgs.Length != 0)
            {
                foreach (var img in imgs)
                {
                    if (!re.IsMatch(img.ImageUri) && !string.IsNullOrWhiteSpace(img.ImageUri))
                    {
                        var fileName = Path.GetFileName(img.ImageUri);
                        CopyImage(img.ImageUri, targetPath);
                        img.ImageUri = fileName;
                    }
                }
                return JsonConvert.SerializeObject(imgs);
            }
            return string.Empty;
        }

        /// <summary>
        /// Single-image form of the same conversion, used for the main image; a null image gives an
        /// empty string.
        /// </summary>
        private string NetworkOrLocal(WishProductImage img, string targetPath)
        {
            if (img != null)
            {
                if (!re.IsMatch(img.ImageUri) && !string.IsNullOrWhiteSpace(img.ImageUri))
                {
                    var fileName = Path.GetFileName(img.ImageUri);
                    CopyImage(img.ImageUri, targetPath);
                    img.ImageUri = fileName;
                }
                return JsonConvert.SerializeObject(img);
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds the variants JSON by string formatting. Scalars use the quoted format, so Enabled
        /// is written as "True" and Price as a quoted number. Inventories and LogisticsDetails use
        /// the unquoted format because JsonConvert already produced JSON for them. Example: two
        /// variants give "{ "VariantsArray": [{...},{...}]}".
        /// </summary>
        private string VariantsString(WishProductVariants[] variants, string path, string productSeqID)
        {
            _ = string.Empty;
            var common = "\"{0}\":\"{1}\",";
            var num = "\"{0}\":{1},";
            StringBuilder builder = new StringBuilder();
            builder.Append("{ \"VariantsArray\": [");
            foreach (var variant in variants)
            {
                builder.Append("{");
                builder.AppendFormat(common, "Color", variant.Color);
                builder.AppendFormat(common, "Enabled", variant.Enabled);
                builder.AppendFormat(common, "IsSelected", variant.IsSelected);
                builder.AppendFormat(common, "Price", variant.Price);
                builder.AppendFormat(common, "SeqID", variant.SeqID);
                // Size and SKU go through JavaScriptStringEncode so quotes and backslashes in them
                // don't end the string early.
                builder.AppendFormat(common, "Size", HttpUtility.JavaScriptStringEncode(variant.Size));
                builder.AppendFormat(common, "SKU", HttpUtility.JavaScriptStringEncode(variant.SKU));
                builder.AppendFormat(common, "QuantityValue", variant.QuantityValue);
                builder.AppendFormat(common, "Cost", variant.Cost);
                // The unquoted format inserts the serialized JSON directly, so these two members
                // stay arrays or objects in the text.
                builder.AppendFormat(num, "Inventories", JsonConvert.SerializeObject(variant.Inventories));
                builder.AppendFormat(num, "LogisticsDetails", JsonConvert.SerializeObject(variant.LogisticsDetails));
                builder.AppendFormat(common, "GTIN", variant.GTIN);
                builder.Append("},");
            }
            var result = builder.ToString();
            // Drops the last character, the comma after the final variant, then closes the array
            // and the outer object.
            return result.Remove(result.Length - 1, 1) + "]}";
        }

        /// <summary>
        /// 检查文件夹的创建
        /// </summary>
        private static void FindOrCreateFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Writes content to a new GUID-named UTF-8 .txt file in path, creating the folder on first
        /// use. Returns the reference "关联文件:&lt;name&gt;.txt" that replaces the cell text.
        /// WriteLine adds a line break after the content. On any error it returns an empty string,
        /// so the cell ends up empty instead of the row failing.
        /// </summary>
        private string GenerateTxt(string content, string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var random = Guid.NewGuid().ToString() + ".txt";
                string txtName = Path.Combine(path, random);
                var txt = new FileStream(txtName, FileMode.Create);

                txt.Close();
                StreamWriter sw = new StreamWriter(txtName, false, System.Text.Encoding.UTF8);
                sw.WriteLine(content);//开始写入值
                sw.Close();
                return "关联文件:" + random;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Headers are written in GetExcelHead order, so a header's index equals the data column
        /// index used by Export and Import.
        /// </summary>
        private void GenerateHead(ISheet s1)
        {
            var excelHeaders = GetExcelHead();
            IRow row = s1.CreateRow(0);
            for (var i = 0; i < excelHeaders.Count; i++)
            {
                row.CreateCell(i).SetCellValue(excelHeaders[i]);
            }
        }

        /// <summary>
        /// Reads a packet produced by Export and saves its products into toShop's store. The packet
        /// is unpacked into a GUID folder beside it, products.xls becomes a string DataTable, and
        /// each row becomes a new draft WishProduct; a row that throws is counted as failed and
        /// skipped. When shops are given, the product is added once per shop with Shop set just
        /// before each add. Everything collected is saved in one call after the loop.
        /// </summary>
        public void Import(string packetFile, OnlineShop toShop, WishShop[] shops, GTATask tasks)
        {
            string guidName = Guid.NewGuid().ToString();//临时文件名
            string tempDirectorypath = Path.Combine(Path.GetDirectoryName(packetFile), guidName);//临时目录
            try
            {
                if (File.Exists(packetFile))
                {
                    FileUtility.UnpackFiles(packetFile, tempDirectorypath);
                    string filePath = Path.Combine(tempDirectorypath, "products.xls");
                    string mainPath = Path.Combine(tempDirectorypath, "MainImage");
                    string extraPath = Path.Combine(tempDirectorypath, "ExtraImage");
                    string variantPath = Path.Combine(tempDirectorypath, "VariantsImage");
                    string txtPath = Path.Combine(tempDirectorypath, "RelationFile");

                    HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(filePath);
                    // GenerateDataFromExcel throws when a required header is missing, which ends
                    // the import before any product is built.
                    DataTable dataTable = GenerateDataFromExcel(workbook);
                    IList<WishProduct> dis = new List<WishProduct>();
                    int sucess = 0;
                    int errorr = 0;
                    tasks.Message = string.Format("产品数据导入\r\n正在努力导入产品中……");
                    for (var i = 0; i < dataTable.Rows.Count; i++)
                    {
                        try
                        {
                            tasks.Message = string.Format("产品数据导入\r\n正在导入第 {0} 个产品，成功 {1} 个，失败 {2} 个", i + 1, sucess, errorr);
                            WishProduct wishPro = new WishProduct();
                            // Imported products start as local drafts. Column 0, the exported
                            // product ID, is not read.
                            wishPro.ProductLocaStatus = WSProductLocalStatus.Draft;

                            wishPro.Name = dataTable.Rows[i][1].ToString();//产品名称 
                            // GetData swaps a "关联文件:" reference for the text of that file under
                            // RelationFile.
                            wishPro.Description = GetData(dataTable.Rows[i][2].ToString(), txtPath);//产品描述
                            wishPro.ParentSku = dataTable.Rows[i][3].ToString();//父SKU
                            wishPro.Tags = dataTable.Rows[i][4].ToString();//标签   

                            //详细的变体信息

                            if (!string.IsNullOrWhiteSpace(dataTable.Rows[i][5].ToString()))
                            {
                                try
                                {
                                    // Every backslash is doubled first so raw backslashes in the
                                    // hand-built JSON parse as literal characters. If that parse
                                    // fails, the untouched text is tried once more, and a second
                                    // failure fails the row.
                                    wishPro.Variants = GetVariants(dataTable.Rows[i][5].ToString().Replace("\\", @"\\"), wishPro, Path.Combine(variantPath, dataTable.Rows[i][11].ToString()), txtPath);
                                }
                                catch (Exception ex)
                                {
                                    wishPro.Variants = GetVariants(dataTable.Rows[i][5].ToString(), wishPro, Path.Combine(variantPath, dataTable.Rows[i][11].ToString()), txtPath);
                                }

                            }
                            else
                            {
                                // A product without variants is rejected; this bare exception only
                                // serves to reach the row's failure count.
                                throw new Exception();
                            }

                            // Relative image names are resolved under MainImage/<local ID>/ taken
                            // from column 11, which is where Export copied them.
                            wishPro.MainImage = GetImage(dataTable.Rows[i][6].ToString(), Path.Combine(mainPath, dataTable.Rows[i][11].ToString()));//主图
                            wishPro.Brand = dataTable.Rows[i][7].ToString();//产品品牌
                            wishPro.ExtraImage = GetExtraImages(dataTable.Rows[i][10].ToString(), Path.Combine(extraPath, dataTable.Rows[i][11].ToString()));//额外图片
                            // A shipping reference is cut at the end marker and the named file is
                            // read from RelationFile; otherwise the cell itself is parsed as JSON.
                            // Any failure here leaves WarehouseToShippings unset without failing
                            // the row.
                            if (!string.IsNullOrWhiteSpace(dataTable.Rows[i][12]?.ToString()))
                            {
                                try
                                {
                                    if (dataTable.Rows[i][12].ToString().Contains("关联文件"))
                                    {
                                        var rulesFiles = dataTable.Rows[i][12].ToString().Split(new string[] { end }, StringSplitOptions.RemoveEmptyEntries);
                                        // Example: "关联文件:x.txt" splits on ':' into "关联文件" and
                                        // "x.txt"; GetFileName drops any folder part before
                                        // joining with RelationFile.
                                        var content = File.ReadAllText(Path.Combine(txtPath, Path.GetFileName(rulesFiles[0].Split(':')[1])));
                                        wishPro.WarehouseToShippings = JsonConvert.DeserializeObject<WarehouseToShipping[]>(content);
                                    }
                                    else
                                    {
                                        wishPro.WarehouseToShippings = JsonConvert.DeserializeObject<WarehouseToShipping[]>(dataTable.Rows[i][12].ToString());
                                    }//国际运费 
                                }
                                catch
                                {
                                }
                            }


                            // Columns 13 to 23 hold the later fields, which GenerateDataFromExcel
                            // lets a packet's header omit.
                            if (dataTable.Rows[i].ItemArray.Length > 13)
                            {
                                wishPro.Category = dataTable.Rows[i][13].ToString();
                                wishPro.Unit = dataTable.Rows[i][14].ToString();
                                wishPro.IsPromoted = dataTable.Rows[i][15].ToBoolean(false);
                                // Condition comes back from the byte value Export wrote in column
                                // 16.
                                wishPro.Condition = (ProductConditionEnum)(dataTable.Rows[i][16].ToByte(1));
                                if (dataTable.Rows[i][17] != null)
                                {
                                    wishPro.VideoUrl = JsonConvert.DeserializeObject<JSON.GTA.Wish.Entity.Video>(dataTable.Rows[i][17].ToString());
                                }
                                if (dataTable.Rows[i][18] != null)
                                {
                                    wishPro.DefaultShippingPrices = JsonConvert.DeserializeObject<List<DefaultShippingPrices>>(dataTable.Rows[i][18].ToString());
                                }
                                // Export wrote 0 for a missing Msrp or ReferenceValue, so these
                                // cells never carry an empty marker for null.
                                wishPro.Msrp = (float?)dataTable.Rows[i][19].ToDouble();
                                wishPro.Currency = dataTable.Rows[i][20].ToString();
                                wishPro.ReferenceValue = dataTable.Rows[i][21].ToInt32();
                                wishPro.IsEnabledUnit = dataTable.Rows[i][22].ToBoolean(false);


                                try
                                {
                                    // A failure reading IsShowShipping is ignored so the product
                                    // is still imported.
                                    wishPro.IsShowShipping = dataTable.Rows[i][23].ToBoolean(false);
                                }
                                catch (Exception)
                                {

                                }
                            }
                            if (shops != null && shops.Any())
                            {
                                foreach (var item in shops)
                                {
                                    wishPro.Shop = item;
                                    dis.Add(wishPro);
                                }
                            }
                            else
                            {
                                dis.Add(wishPro);
                            }

                            sucess++;
                        }
                        catch (Exception ex)
                        {
                            errorr++;
                        }
                    }
                    tasks.Message = "产品数据导入完成\r\n成功: " + sucess + " 失败: " + errorr;
                    // All collected products are saved in this single call after the loop; only
                    // rows that threw are left out.
                    ProductBLL.CreateInstances(toShop).BatchSaveAs(dis.ToArray());

                }

            }
            catch
            {
                throw;
            }
            finally
            {
                // The unpacked folder is deleted after both success and failure of the import.
                Directory.Delete(tempDirectorypath, true);
            }



        }

        /// <summary>
        /// Parses a JSON array of CountryShipping and orders it by CountryCode; null elements get a
        /// null key and sort first. Any parse failure returns null instead of throwing.
        /// </summary>
        private static CountryShipping[] ConvertShippings(string str)
        {
            try
            {

                var country = str.DeserializeString<CountryShipping[]>(SerializeType.Json);
                return country?.OrderBy(s => s?.CountryCode).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the main-image cell. The export format is a serialized WishProductImage, and a
        /// relative ImageUri in it becomes directoryImage plus the file name. A cell that doesn't
        /// yield an image object, including an empty one, falls to the catch, which treats the text
        /// as a plain URL or path. URLs are kept, other paths are re-rooted under directoryImage,
        /// and empty text gives WishProductImage.Create with an empty string.
        /// </summary>
        private WishProductImage GetImage(string image, string directoryImage)
        {
            try
            {
                var productImage = JsonConvert.DeserializeObject<WishProductImage>(image);
                if (!re.IsMatch(productImage.ImageUri) && !string.IsNullOrWhiteSpace(productImage.ImageUri))
                {
                    // Example: "a.jpg" with directoryImage ending in MainImage\17 becomes
                    // MainImage\17\a.jpg.
                    productImage.ImageUri = Path.Combine(directoryImage, Path.GetFileName(productImage.ImageUri));
                }
                return productImage;
            }
            catch (Exception ex)
            {
                var productImage = string.Empty;
                if (!string.IsNullOrWhiteSpace(image))
                {
                    if (re.IsMatch(image))
                    {
                        productImage = image;
                    }
                    else
                    {
                        productImage = Path.Combine(directoryImage, Path.GetFileName(image));
                    }
                }

                return WishProductImage.Create(productImage);

            }

        }
        /// <summary>
        /// 判断是否为关联文件
        /// </summary>
        ///  
        private string GetData(string content, string filePath)
        {
            string temp = "";
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();
                    if (content.Length > 4 && content.Substring(0, 4) == "关联文件")
                    {
                        temp = Path.GetFileName(content.Substring(5));
                        using (StreamReader rule = new StreamReader(Path.Combine(filePath, temp), System.Text.Encoding.UTF8))
                        {
                            content = rule.ReadToEnd();
                        }
                    }
                }
                return content;
            }
            catch
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Reads the extra-images cell, first as a JSON array of WishProductImage with relative
        /// names re-rooted under directoryImage. Otherwise it reads the cell as '|'-separated URLs
        /// or paths, re-rooted the same way. An empty cell makes the JSON branch throw and then
        /// returns null from the catch.
        /// </summary>
        private WishProductImage[] GetExtraImages(string imgs, string directoryImage)
        {
            try
            {
                var productImage = JsonConvert.DeserializeObject<WishProductImage[]>(imgs);
                foreach (var item in productImage)
                {
                    if (!re.IsMatch(item.ImageUri) && !string.IsNullOrWhiteSpace(item.ImageUri))
                    {
                        item.ImageUri = Path.Combine(directoryImage, Path.GetFileName(item.ImageUri));
                    }
                }
                return productImage;
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrWhiteSpace(imgs))
                {
                    List<string> items = new List<string>();
                    foreach (var item in imgs.Split('|'))
                    {
                        if (re.IsMatch(item))
                        {
                            items.Add(item);
                        }
                        else
                        {
                            items.Add(Path.Combine(directoryImage, Path.GetFileName(item)));
                        }
                    }
                    return WishProductImage.Create(items);
                }
                return null;

            }

        }

        /// <summary>
        /// Rebuilds variants from the column 5 text. Inline JSON containing "VariantsArray" is
        /// parsed directly. Otherwise the text is read as a single side-file reference, and that
        /// file under tempDirectorypath (the RelationFile folder Import passes in) is parsed the
        /// same way. Any other text yields an empty array, and parse errors propagate to Import.
        /// </summary>
        private WishProductVariants[] GetVariants(string vars, WishProduct product, string imagePath, string tempDirectorypath)
        {
            List<WishProductVariants> variantList = new List<WishProductVariants>();
            if (vars.Contains("VariantsArray"))
            {
                var doc = JObject.Parse(vars);
                var videos = doc.Value<JArray>("VariantsArray");
                foreach (JObject video in videos)
                {
                    WishProductVariants wishPV = new WishProductVariants(product);
                    wishPV.Color = video.Value<string>("Color");
                    wishPV.Enabled = video["Enabled"].Value<bool>();
                    wishPV.IsSelected = video["IsSelected"].Value<bool>();
                    // Price is set only when its text form is non-blank; otherwise it keeps
                    // whatever the WishProductVariants constructor set.
                    if (!string.IsNullOrWhiteSpace(video.Value<string>("Price")))
                    {
                        wishPV.Price = video.Value<double>("Price");
                    }
                    wishPV.SeqID = video.Value<long>("SeqID");
                    wishPV.Size = video["Size"].Value<string>();
                    wishPV.SKU = video["SKU"].Value<string>();
                    if (video["QuantityValue"]?.HasValues ?? false)
                    {
                        wishPV.QuantityValue = video["QuantityValue"]?.Value<double>();
                    }
                    if (video["Cost"]?.HasValues ?? false)
                    {
                        wishPV.Cost = video["Cost"]?.Value<double>();
                    }
                    // Inventories and LogisticsDetails are read only when they have child tokens,
                    // so null or an empty array leaves them unset.
                    if (video["Inventories"]?.HasValues ?? false)
                    {
                        wishPV.Inventories = JsonConvert.DeserializeObject<List<Inventories>>(video.Value<JArray>("Inventories").ToString());
                    }
                    if (video["LogisticsDetails"]?.HasValues ?? false)
                    {
                        wishPV.LogisticsDetails = JsonConvert.DeserializeObject<LogisticsDetails>(video.Value<JObject>("LogisticsDetails").ToString());
                    }
                    // GTIN is optional; a missing key gives null.
                    wishPV.GTIN = video["GTIN"]?.Value<string>();
                    variantList.Add(wishPV);
                }

            }
            else
            {
                // Export writes an oversized variants string as one reference without the end
                // marker, so this split normally leaves that single piece.
                string[] variants = vars.Split(new string[] { end }, StringSplitOptions.RemoveEmptyEntries);
                if (variants.Length == 1 && variants[0].Contains("关联文件"))
                {
                    // rulesFiles[1] is the file name after ':'; GetFileName strips any folder part
                    // before it is joined with the RelationFile folder.
                    var rulesFiles = variants[0].Split(':');

                    var doc1 = JObject.Parse(File.ReadAllText(Path.Combine(tempDirectorypath, Path.GetFileName(rulesFiles[1]))));
                    foreach (JToken video in doc1.Value<JArray>("VariantsArray"))
                    {
                        WishProductVariants wishPV = new WishProductVariants(product);
                        wishPV.Color = video["Color"].Value<string>();
                        wishPV.Enabled = video["Enabled"].Value<bool>();
                        wishPV.IsSelected = video["IsSelected"].Value<bool>();
                        // Unlike the inline branch, Price is read here without a blank check.
                        wishPV.Price = video["Price"].Value<double>();
                        wishPV.SeqID = video["SeqID"].Value<long>();

                        wishPV.Size = video["Size"].Value<string>();
                        wishPV.SKU = video["SKU"].Value<string>();


                        if (video["QuantityValue"]?.HasValues ?? false)
                        {
                            wishPV.QuantityValue = video["QuantityValue"]?.Value<double>();
                        }
                        if (video["Cost"]?.HasValues ?? false)
                        {
                            wishPV.Cost = video["Cost"]?.Value<double>();
                        }
                        if (video["Inventories"]?.HasValues ?? false)
                        {
                            wishPV.Inventories = JsonConvert.DeserializeObject<List<Inventories>>(video.Value<JArray>("Inventories").ToString());
                        }
                        if (video["LogisticsDetails"]?.HasValues ?? false)
                        {
                            wishPV.LogisticsDetails = JsonConvert.DeserializeObject<LogisticsDetails>(video.Value<JObject>("LogisticsDetails").ToString());
                        }
                        wishPV.GTIN = video["GTIN"]?.Value<string>();

                        variantList.Add(wishPV);
                    }
                    return variantList.ToArray();


                }

            }
            return variantList.ToArray();
        }


        /// <summary>
        /// 读取Excel并生成DataTable
        /// </summary>
        /// <param name="workbook"></param>
        /// <returns></returns>
        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            // Turns the first sheet into a DataTable whose 24 string columns are named after
            // GetExcelHead. Headers are only checked for presence, and values are taken by
            // position, so the sheet's column order must match GetExcelHead. The first 13 names
            // are required and the other 11 may be missing, so packets without the later fields
            // still load.
            DataTable temp = new DataTable("importTable");
            ISheet sheet = workbook.GetSheetAt(0);
            List<string> excelHeaders = new List<string>();
            List<string> colums = GetExcelHead();
            foreach (var cell in sheet.GetRow(0).Cells)
            {
                excelHeaders.Add(cell.StringCellValue.Trim());
            }
            foreach (var item in colums)
            {
                if (!excelHeaders.Contains(item.Trim()) && !item.Equals("类目") && !item.Equals("单位") && !item.Equals("是否促销产品") && !item.Equals("商品保存状况") && !item.Equals("视频") && !item.Equals("默认运输价格") && !item.Equals("产品零售价") && !item.Equals("货币") && !item.Equals("单位价格") && !item.Equals("是否启用单位") && !item.Equals("是否自定义运费"))
                {
                    // Reports the first required header that is not found.
                    throw new Exception(string.Format(WishLang.NotFoundTheColumn, item));
                }
            }
            foreach (string rc in colums)
            {
                DataColumn dc = new DataColumn(rc, typeof(string));
                temp.Columns.Add(dc);
            }
            // Row 0 is the header. Cells beyond the 24 known columns are ignored, and rows whose
            // LastCellNum is not positive are skipped.
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                int j = 0;//当前列索引
                IRow sheetRow = sheet.GetRow(i);
                if (sheetRow != null)
                {
                    int celllen = sheetRow.LastCellNum;
                    if (celllen > colums.Count)
                    {
                        celllen = colums.Count;
                    }
                    if (celllen > 0)
                    {
                        DataRow dr = temp.NewRow();
                        for (int yield = 0; yield < celllen; ++yield)
                        {
                            ICell sheetCel = sheetRow.GetCell(yield);
                            // A missing cell still advances j, keeping later values under the
                            // right column name; its field stays DBNull.
                            if (sheetCel == null)
                            {
                                j++;
                                continue;
                            }
                            try
                            {
                                // Each value goes into a string column, so DataRow converts it;
                                // for example, a Boolean becomes "True" or "False" and the number
                                // 12345 becomes "12345".
                                switch (sheetCel.CellType)
                                {
                                    case CellType.Boolean:
                                        dr[colums[j]] = sheetCel.BooleanCellValue;
                                        break;
                                    case CellType.Error:
                                        dr[colums[j]] = sheetCel.ErrorCellValue;
                                        break;
                                    case CellType.Numeric:
                                        dr[colums[j]] = sheetCel.NumericCellValue;
                                        break;
                                    case CellType.String:
                                        dr[colums[j]] = sheetCel.StringCellValue;
                                        break;
                                    // Formula cells are read as numbers; a formula with a text
                                    // result throws, and the catch reads it as a string instead.
                                    case CellType.Formula:
                                        dr[colums[j]] = sheetCel.NumericCellValue;
                                        break;
                                    default:
                                        dr[colums[j]] = sheetCel.StringCellValue;
                                        break;
                                }
                            }
                            catch
                            {
                                dr[colums[j]] = sheetCel.StringCellValue;
                            }
                            j++;
                        }
                        temp.Rows.Add(dr);
                    }
                }

            }
            return temp;
        }

        /// <summary>
        /// The index of each of the 24 names is the column number used by Export and Import; for
        /// example, 5 holds variants, 11 the local ID and 12 international shipping.
        /// </summary>
        private List<string> GetExcelHead()
        {
            return new List<string>()
            {   "产品ID",
                "产品名称",
                "产品描述",
                "产品父SKU",
                "标签",
                "变体",
                "产品主图",
                "品牌",
                "产品详细信息网址",
                "UPC",
                "额外图片",
                "本地ID",
                "国际运费",
                "类目",
                "单位",
                "是否促销产品",
                "商品保存状况",
                "视频",
                "默认运输价格",
                "产品零售价",
                "货币",
                "单位价格",
                "是否启用单位",
                "是否自定义运费"};
        }


        #region 复制图片

        /// <summary>
        /// 复制图片到目标目录
        /// </summary>
        private void CopyImage(string uri, string targetPath)
        {
            // Copies uri into targetPath under its own file name, creating the folder first and
            // overwriting any file of that name. Errors are rethrown, so Export counts the product
            // as failed.
            try
            {
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                string fileName = Path.Combine(targetPath, Path.GetFileName(uri));
                File.Copy(uri, fileName, true);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        #endregion




    }
}
