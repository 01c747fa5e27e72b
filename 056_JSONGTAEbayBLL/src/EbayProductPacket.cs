/*
 * Exports selected eBay products into a packet file and imports such packets back into the current
 * shop. Export fetches full product details and writes one spreadsheet row per product into
 * products.xls inside a GUID-named temporary folder. Along the way it copies local images into img
 * and imgDecription, moves oversized text into RelationFile, writes config.inf with the shop type,
 * then packs the folder into the target path. Import unpacks a packet into a temporary folder,
 * loads the sheet into a DataTable and rebuilds each product by column position, pointing non-http
 * image references at the unpacked folders, then hands the list to ProductBLL. GetExcelHead fixes
 * the column order that InsertValue, GenerateDataFromExcel and Import all index by number, and
 * both entry points, when given no task, only queue a GTATask built around themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using JSON.GTA.Ebay.DAL;
using NPOI.HSSF.UserModel;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.API;
using NPOI.SS.UserModel;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Data;
using Newtonsoft.Json;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// Ebay产品数据包
    /// </summary>
    public class EbayProductPacket : BaseBLL
    {
        #region Ctor
        /// <summary>
        /// 初始化Shop对象
        /// </summary>
        /// <param name="shop">Shop对象</param>
        public EbayProductPacket(OnlineShop shop)
            : base(shop)
        {
        
        }

        /// <summary>
        /// 初始化Shop对象
        /// </summary>
        /// <param name="shop">Shop对象</param>
        public EbayProductPacket(OnlineShop shop, bool isCover, bool isSeqId)
            : base(shop)
        {
            // These two flags only affect Import, which picks the four-argument AddProducts
            // overload when IsCover is true; the one-argument constructor leaves both false.
            IsCover = isCover;
            IsSeqId = isSeqId;
        }
        #endregion

        #region Props
        /// <summary>
        /// 是否覆盖
        /// </summary>
        public bool IsCover
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否保持序号
        /// </summary>
        public bool IsSeqId
        {
            get;
            private set;
        }
        #endregion

        #region Methods
        /// <summary>
        /// 导出产品数据包
        /// </summary>
        /// <param name="savePath">数据包保存路径</param>
        /// <param name="productList">选中的产品</param>
        /// <param name="task">所属任务</param>
        public void Export(string savePath, IList<EbayProductBasicInfo> productList, GTATask task)
        {
            // A null list and an empty list are both rejected with ArgumentNullException, so a
            // queued export always has at least one product to fetch.
            if (productList == null || productList.Count == 0)
            {
                throw new ArgumentNullException("productList");
            }

            if (task == null)
            {
                // With no task, nothing is exported here: the method wraps itself in a delegate,
                // registers savePath and productList as the task's parameters and queues it with
                // TaskEngine, so the real work runs in the branch below once a task is supplied.
                Action<string, EbayProductBasicInfo[], GTATask> exp = Export;

                task = new GTATask(string.Format("{0} - 导出产品", CurrentShop), exp, true, true);

                task.AddMethodParas(savePath);
                task.AddMethodParas(productList);

                TaskEngine.AddTask(task);
            }
            else
            {
                // The working folder is a fresh GUID created next to savePath, so parallel exports
                // to the same directory do not share files; it is removed in the finally block
                // whether or not packing happens.
                string tempDir = Guid.NewGuid().ToString();

                task.Message = "第1/3步，正在获取产品详情……";

                // Full details are fetched once for the whole selection, and the loop below walks
                // this array rather than productList.
                EbayItemBusinessProduct[] products = ProductBLL.CreateInstance(CurrentShop).GetProduct(productList.ToArray());

                string tempDirPath = Path.Combine(Path.GetDirectoryName(savePath), tempDir);

                // id holds the ProLoadSeqID of the product being written so the catch block can
                // name it; it stays 0 until the first product is reached.
                int id = 0;

                try
                {
                    string packetFolderName = Path.GetFileName(savePath);

                    string productFilePath = Path.Combine(tempDirPath, "products.xls");

                    string productImgFolder = Path.Combine(tempDirPath, "img");

                    // Each of these subfolders becomes part of the packet layout that Import
                    // expects: img for listing and variation pictures, imgDecription for images
                    // found in descriptions, RelationFile for text moved out of cells.
                    Directory.CreateDirectory(productImgFolder);

                    string productImgDecriptionFolder = Path.Combine(tempDirPath, "imgDecription");

                    Directory.CreateDirectory(productImgDecriptionFolder);

                    string productRelationFilePath = Path.Combine(tempDirPath, "RelationFile");

                    Directory.CreateDirectory(productRelationFilePath);
                    
                    // The workbook is built fully in memory and written to disk only after the
                    // loop, and only when at least one row was added.
                    HSSFWorkbook workbook = new HSSFWorkbook();

                    ExcelHelper.InitializeWorkbook(workbook);

                    ISheet sheet = workbook.CreateSheet("Sheet1");

                    #region 创建表头

                    // Row 0 holds the header; data rows start at 1, which is why rowIndex begins
                    // at 1 and also serves as the 1-based progress number in the task message.
                    GenerateHead(sheet);

                    #endregion

                    int packetCount = 0;

                    #region 填充行

                    int rowIndex = 1;

                    bool exportFailure = false;

                    foreach (EbayItemBusinessProduct product in products)
                    {
                        // The feature check runs before every product, so access that lapses
                        // mid-export stops the loop and keeps the rows already written.
                        if (VerifyHelper.Verify(Modules.ExportProduct, true, true))
                        {
                            // A subfolder named after the product's ProLoadSeqID is created under
                            // img for each product.
                            Directory.CreateDirectory(Path.Combine(productImgFolder, product.ProLoadSeqID.ToString()));

                            // The pause check happens once per product, before any of its files or
                            // cells are produced.
                            task.CheckIsPause();

                            task.Message = string.Format("第2/3步，正在导出第{0}/{1}个产品……", rowIndex, products.Length);

                            id = product.ProLoadSeqID;

                            //复制产品描述中的图片
                            if (!string.IsNullOrWhiteSpace(product.Description))
                            {
                                // Local images in the description are copied into imgDecription
                                // and their src text is replaced by the new bare file name before
                                // the length check, so the measured length is that of the
                                // rewritten HTML.
                                product.Description = CopyDescriptionImage(product.Description, productImgDecriptionFolder);

                                // Text of 32700 characters or more is written to a UTF-8 txt file
                                // in RelationFile and the cell receives only the marker returned
                                // by GenerateTxt, which GetProductDescription later resolves on
                                // import.
                                if (product.Description.Length >= 32700)
                                {
                                    //做TXT文件
                                    string str = GenerateTxt(product.Description, productRelationFilePath);

                                    product.Description = str;
                                }
                            }

                            // The grouped price and quantity data is built before any cell is
                            // created and gets the same 32700-character spill rule as the
                            // description.
                            string productPropertity = GroupProperty(product);

                            //保存分组属性为txt文件
                            if (productPropertity.Length >= 32700)
                            {
                                //做TXT文件
                                productPropertity = GenerateTxt(productPropertity, productRelationFilePath);
                            }

                            IRow row = sheet.CreateRow(rowIndex);

                            ImageBLL imgBll = new ImageBLL(CurrentShop);

                            //****创建图片****
                            //图片信息
                            string detailImg = GenreateProductImages(productImgFolder, product.PictureDetails.Picture);

                            // The array copy holds the same picture objects, so rewriting FullURL
                            // below changes the product's own variation pictures; that is what
                            // lets column 61, serialized later in InsertValue, carry
                            // packet-relative file names instead of the original local paths.
                            EbayItemVariationSpecificPicture[] ebayItemVaritationSpecificPicture = new EbayItemVariationSpecificPicture[product.VariationSpecificPicture.Length];

                            product.VariationSpecificPicture.CopyTo(ebayItemVaritationSpecificPicture, 0);

                            foreach (EbayItemVariationSpecificPicture ebayItemVarition in ebayItemVaritationSpecificPicture)
                            {
                                foreach (EbayVariationSpecificPictureSet set in ebayItemVarition.VariationSpecificPictureSet)
                                {
                                    foreach (EbayPictures picture in set.Picture)
                                    {
                                        // Each variation picture is copied on its own and its
                                        // FullURL becomes the new file name, the unchanged remote
                                        // address, or an empty string when a local file is missing
                                        // or the copy fails.
                                        picture.FullURL = GenreateProductImages(productImgFolder, picture);
                                    }
                                }
                            }
                            //*****结束图片*******

                            InsertValue(product, row, detailImg, productPropertity);

                            // Both counters advance only for rows actually written; packetCount
                            // decides whether anything is packed and is reported in the final
                            // message.
                            rowIndex++;

                            packetCount++;
                        }
                        else
                        {
                            // On a failed feature check no further products are processed, but the
                            // rows already built are still saved and packed below.
                            exportFailure = true;
                            break;
                        }
                    }
                    #endregion

                    // When no product was written, no xls, config file or packet is produced, and
                    // the temporary folder is simply deleted.
                    if (packetCount > 0)
                    {
                        task.Message = "第3/3步，正在压缩到数据包……";
                        ExcelHelper.WriteToFile(workbook, productFilePath);

                        // config.inf holds a single integer, the shop type, written as text with
                        // no line break.
                        using (StreamWriter sw = new StreamWriter(Path.Combine(tempDirPath, "config.inf")))
                        {
                            // The cast to byte keeps only the low 8 bits of the ShopType value, so
                            // for example 3 is written as "3" while values above 255 wrap around.
                            byte constfig = (byte)CurrentShop.ShopType;
                            sw.Write((int)constfig);
                        }

                        //压缩到包
                        FileUtility.PackFiles(savePath, tempDirPath);
                    }

                    // Three outcomes are reported: a partial packet after a lapsed check, nothing
                    // exported at all, or a full export with its count and path.
                    if (exportFailure)
                    {
                        if (packetCount > 0)
                        {
                            task.Message = string.Format("因功能过期,仅导出{0}个产品，数据包保存在：{1}", packetCount, savePath);
                        }
                        else
                        {
                            task.Message = "您没有开通该功能，请先购买后在使用。";
                        }
                    }
                    else
                    {
                        task.Message = string.Format("已成功导出{0}个产品，数据包保存在：{1}", packetCount, savePath);
                    }
                }
                catch (Exception ex)
                {
                    // An error after a product with a non-zero ProLoadSeqID has been reached is
                    // rethrown with that number in the message and the original exception as
                    // inner; otherwise the exception is rethrown as is.
                    if (id > 0)
                    {
                        throw new Exception(string.Format("产品序号：{0}导出失败，失败原因：{1}", id, ex.Message), ex);
                    }
                    else
                    {
                        throw ex;
                    }
                }
                finally
                {
                    // Runs on success and on failure, removing every intermediate file once the
                    // packet has been written or the export has aborted.
                    Directory.Delete(tempDirPath, true);
                }
            }
        }

        /// <summary>生成图片信息</summary>
        private string GenreateProductImages(string targetPath, params EbayPictures[] productImages)
        {
            // Called with a single picture through params as well as with a whole array; a null or
            // empty array gives an empty string.
            if (productImages == null || productImages.Length == 0)
            {
                return string.Empty;
            }
            else
            {
                List<string> imageList = new List<string>();

                foreach (EbayPictures item in productImages)
                {
                    if (item != null)
                    {
                        // The Uri is built outside the try, so a FullURL that is not an absolute
                        // URI throws here and aborts the whole export through Export's catch.
                        Uri uri = new Uri(item.FullURL);

                        if (uri.IsFile)
                        {
                            try
                            {
                                // Copies get a new GUID name keeping the original extension, so
                                // two source files with the same name cannot overwrite each other
                                // inside the packet.
                                string newFileName = System.Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);

                                string newFilePath = targetPath + "\\" + newFileName;

                                if (File.Exists(uri.LocalPath))
                                {
                                    File.Copy(uri.LocalPath, newFilePath);

                                    // Only the bare file name is stored; GeneratePhotoInfo joins
                                    // it with the unpacked img folder on import.
                                    imageList.Add(newFileName);
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            // Non-file URIs are kept as given, and missing local files or failed
                            // copies are left out of the list entirely.
                            imageList.Add(item.FullURL);
                        }
                    }
                }

                // For a local picture followed by a remote one the result is "<guid>.jpg|&|" plus
                // the remote address; GeneratePhotoInfo splits on the same "|&|" separator.
                return string.Join("|&|", imageList);
            }
        }

        /// <summary>
        /// Copies a local file into targetPath under a GUID name and returns that name, returns a
        /// non-file URI unchanged, and returns an empty string for blank input, a missing file or
        /// any error.
        /// </summary>
        private string MovePicRFileName(string imageUri, string targetPath)
        {
            if (!string.IsNullOrWhiteSpace(imageUri))
            {
                try
                {
                    Uri uri = new Uri(imageUri);

                    if (uri.IsFile)
                    {
                        if (File.Exists(uri.LocalPath))
                        {
                            string newFileName = System.Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);

                            string newFilePath = targetPath + "\\" + newFileName;

                            File.Copy(uri.LocalPath, newFilePath);

                            return newFileName;
                        }
                    }
                    else
                    {
                        return imageUri;
                    }
                }
                catch
                {
                }
            }

            return string.Empty;
        }

        /// <summary>移动图片</summary>
        private string MovePic(string imageUri, string targetPath)
        {
            // Same contract as MovePicRFileName: a GUID-named copy for an existing local file, the
            // original text for a remote URI, and an empty string for blank input, a missing file
            // or any exception, including a string that is not a URI.
            if (!string.IsNullOrWhiteSpace(imageUri))
            {
                try
                {
                    Uri uri = new Uri(imageUri);

                    if (uri.IsFile)
                    {
                        if (File.Exists(uri.LocalPath))
                        {
                            string newFileName = System.Guid.NewGuid().ToString() + Path.GetExtension(uri.LocalPath);

                            string newFilePath = targetPath + "\\" + newFileName;

                            File.Copy(uri.LocalPath, newFilePath);

                            return newFileName;
                        }
                    }
                    else
                    {
                        return imageUri;
                    }
                }
                catch
                {
                }
            }

            return string.Empty;
        }

        /// <summary>Copy产品描述中的图片</summary>
        private string CopyDescriptionImage(string content, string targetPath)
        {
            // The folder is created here as well, so the method works even when Export has not
            // prepared it.
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }

            Regex urlRegex = new Regex("^http://", RegexOptions.Singleline | RegexOptions.IgnoreCase);

            // Group 1 captures the opening quote so the backreference ends the src at the matching
            // quote; group 2 is the src value, for either single or double quotes.
            Regex exp = new Regex("<img.*?src=(['\"])(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

            foreach (Match match in exp.Matches(content))
            {
                string image = match.Groups[2].Value;

                if (!string.IsNullOrEmpty(image))
                {
                    // Matches are collected from the text as it was before the loop, and each src
                    // is resolved through MovePic independently.
                    string path = MovePic(image, targetPath);

                    // Replace swaps every occurrence of the src text anywhere in the content, and
                    // a missing local file turns it into an empty string.
                    content = content.Replace(image, path);
                }
            }

            return content;
        }

        /// <summary>
        /// 插入产品
        /// </summary>
        /// <param name="product">产品</param>
        /// <param name="row">行</param>
        private void InsertValue(EbayItemBusinessProduct product, IRow row,
            string detailImg, string propertygroup)
        {
            // Each cell index must match the position of its header in GetExcelHead and the row
            // index Import reads, so moving one column means changing all three places together.
            row.CreateCell(0).SetCellValue(product.Title);
            row.CreateCell(1).SetCellValue(product.SubTitle);
            row.CreateCell(2).SetCellValue(product.ListingStatus.ToString());
            row.CreateCell(3).SetCellValue(product.Site.ToString());
            row.CreateCell(4).SetCellValue(detailImg);
            row.CreateCell(5).SetCellValue(product.ConditionDescription);
            row.CreateCell(6).SetCellValue(product.Country);
            row.CreateCell(7).SetCellValue(product.PostalCode);
            row.CreateCell(8).SetCellValue(product.StoreCategoryID);
            row.CreateCell(9).SetCellValue(product.StoreCategory2ID);
            row.CreateCell(10).SetCellValue(product.Location);
            row.CreateCell(11).SetCellValue(product.HitCounter.ToString());
            row.CreateCell(12).SetCellValue(product.DispatchTimeMax.ToString());
            row.CreateCell(13).SetCellValue(product.PictureDetails.GalleryType.ToString());
            row.CreateCell(14).SetCellValue(product.ScheduleTime.ToString());
            row.CreateCell(15).SetCellValue(product.ListingType.ToString());
            row.CreateCell(16).SetCellValue(product.ListingDuration);
            row.CreateCell(17).SetCellValue(product.CurrentPrice);
            row.CreateCell(18).SetCellValue(product.QuantitySold);
            row.CreateCell(19).SetCellValue(product.Description);
            row.CreateCell(20).SetCellValue(product.ReturnPolicy.ReturnsAcceptedOption);
            row.CreateCell(21).SetCellValue(product.ReturnPolicy.ReturnsWithinOption);
            row.CreateCell(22).SetCellValue(product.ReturnPolicy.RefundOption);
            row.CreateCell(23).SetCellValue(product.ReturnPolicy.ShippingCostPaidByOption);
            row.CreateCell(24).SetCellValue(product.ReturnPolicy.Description);
            row.CreateCell(25).SetCellValue(GenerateSysAttr(product.ItemSpecifics));
            // When CustomAttributes is null, cell 26 is never created and reads back empty, which
            // Import treats as no custom attributes.
            if (product.CustomAttributes != null)
                row.CreateCell(26).SetCellValue(GenerateCustomStr(product.CustomAttributes.ToArray()));

            row.CreateCell(27).SetCellValue(propertygroup);
            row.CreateCell(28).SetCellValue(GetPriceAther(product));
            // Produces text such as {"PayPalEmailAddress":"x","PaymentMethods":["A","B"]}; an
            // empty method list gives [""], which Import reads back as one empty entry.
            StringBuilder PayAndPayM = new StringBuilder();
            PayAndPayM.Append("{\"PayPalEmailAddress\":\"");
            PayAndPayM.Append(product.PayPalEmailAddress);
            PayAndPayM.Append("\",\"PaymentMethods\":[\"");
            PayAndPayM.Append(string.Join("\",\"", product.PaymentMethods));
            PayAndPayM.Append("\"]}");
            row.CreateCell(29).SetCellValue(PayAndPayM.ToString());

            // Both shipping-type columns receive the same ShippingType value, and Import reads
            // only column 30.
            row.CreateCell(30).SetCellValue(product.ShippingDetails.ShippingType.ToString());
            row.CreateCell(31).SetCellValue(product.ShippingDetails.ShippingType.ToString());

            // Builds {"ExcludeShipToLocation":["A","B"]} by hand; an empty array gives
            // {"ExcludeShipToLocation":[]}.
            if (product.ShippingDetails.ExcludeShipToLocation != null)
            {
                StringBuilder buider = new StringBuilder();
                buider.Append("{\"ExcludeShipToLocation\":[");

                for (int s = 0; s < product.ShippingDetails.ExcludeShipToLocation.Length; s++)
                {
                    buider.Append("\"");
                    buider.Append(product.ShippingDetails.ExcludeShipToLocation[s]);
                    buider.Append("\",");
                }
                if (product.ShippingDetails.ExcludeShipToLocation.Length > 0)
                {
                    // Drops the trailing comma left after the last entry; skipped for an empty
                    // array, where no comma was added.
                    buider.Remove(buider.Length - 1, 1);
                }
                buider.Append("]}");
                row.CreateCell(32).SetCellValue(buider.ToString());
            }
            else
            {
                // A null list is stored as this fixed text, and Import compares against the same
                // text to leave ExcludeShipToLocation unset.
                row.CreateCell(32).SetCellValue("运送到所有国家");
            }

            row.CreateCell(33).SetCellValue(GenerateShippingStr(product.ShippingDetails));
            row.CreateCell(34).SetCellValue(GeneratePackageStr(product.ShippingPackageDetails));
            row.CreateCell(35).SetCellValue(product.LocalStatus.ToString());
            // Cells 36 and 55 are never created, so those header columns stay empty and Import
            // does not read them.
            row.CreateCell(37).SetCellValue(product.PrimaryCategoryName);
            row.CreateCell(38).SetCellValue(product.SecondaryCategoryName);
            // The cell holds "0" when ItemID is null and ItemName otherwise; Import reads it back
            // into ItemName.
            row.CreateCell(39).SetCellValue(product.ItemID == null ? "0" : product.ItemName);
            row.CreateCell(40).SetCellValue(product.Currency);
            row.CreateCell(41).SetCellValue(product.StartTime.ToString());
            row.CreateCell(42).SetCellValue(product.EndTime.ToString());
            row.CreateCell(43).SetCellValue(product.ViewItemURL);
            row.CreateCell(44).SetCellValue(product.PrimaryCategoryId);
            row.CreateCell(45).SetCellValue(product.SecondaryCategoryID);
            row.CreateCell(46).SetCellValue(product.SellerProvidedTitle);
            row.CreateCell(47).SetCellValue(product.SkypeID);
            row.CreateCell(48).SetCellValue(product.TaxCategory);
            row.CreateCell(49).SetCellValue(product.PrivateNotes);
            row.CreateCell(50).SetCellValue((product.TimeLeft == null ? "" : product.TimeLeft));
            row.CreateCell(51).SetCellValue(product.HighBidder);
            row.CreateCell(52).SetCellValue((product.PromotionalStartTime.ToString() == null ? "" : product.PromotionalStartTime.ToString()));
            row.CreateCell(53).SetCellValue((product.PromotionalEndTime.ToString() == null ? "" : product.PromotionalEndTime.ToString()));
            // The variation specifics are stored as JSON and restored on import through
            // GetItemSpeecificesNameAndValues with selector 3.
            row.CreateCell(54).SetCellValue(ProductVariationSpecificsSet(product.VariationSpecificsSet));
            row.CreateCell(56).SetCellValue(product.ConditionID.ToString());
            row.CreateCell(57).SetCellValue(product.SiteID);
            row.CreateCell(58).SetCellValue(product.UPC);
            row.CreateCell(59).SetCellValue(product.EAN);
            row.CreateCell(60).SetCellValue(product.ISBN);
            // By this point the picture URLs have already been rewritten by Export to
            // packet-relative names or remote addresses.
            row.CreateCell(61).SetCellValue(GenerateVariationSpecificPicture(product.VariationSpecificPicture));
            row.CreateCell(62).SetCellValue(product.ProLoadSeqID);
            row.CreateCell(63).SetCellValue(product.ItemID);
        }

        private string GenerateVariationSpecificPicture(EbayItemVariationSpecificPicture[] list)
        {
            try
            {
                // Any serialization error yields an empty string; a null array serializes as the
                // text null.
                return Newtonsoft.Json.JsonConvert.SerializeObject(list);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 产品系统属性转化
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GenerateSysAttr(EbayItemAttr[] list)
        {
            try
            {
                // Stored in cell 25 and read back with selector 1; a failure here leaves the cell
                // empty instead of aborting the row.
                return Newtonsoft.Json.JsonConvert.SerializeObject(list);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private string GenerateShippingStr(EbayItemShippingDetails shippingDetails)
        {
            // Unlike the neighbouring helpers this has no catch, so a serialization error
            // propagates to Export and ends the export.
            return Newtonsoft.Json.JsonConvert.SerializeObject(shippingDetails);
        }

        private string GeneratePackageStr(EbayItemPackageDetails packageDetails)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(packageDetails);
        }

        /// <summary>
        /// 自定义属性转化
        /// </summary>
        /// <param name="customAttrList"></param>
        /// <returns></returns>
        private string GenerateCustomStr(EbayItemAttr[] customAttrList)
        {
            // A null list and a serialization failure both end as an empty string.
            string CustomAttrStr;

            if (customAttrList != null)
            {
                try
                {
                    CustomAttrStr = JsonConvert.SerializeObject(customAttrList);
                }
                catch
                {
                    CustomAttrStr = string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }
            return CustomAttrStr;
        }
        /// <summary>
        /// 填充表头
        /// </summary>
        /// <param name="sheet">sheet</param>
        private void GenerateHead(ISheet sheet)
        {
            List<string> headCol = GetExcelHead();

            // Cell index equals list index, which is the same numbering InsertValue writes to and
            // GenerateDataFromExcel reads from.
            IRow headRow = sheet.CreateRow(0);

            int headCount = 0;

            foreach (string item in headCol)
            {
                headRow.CreateCell(headCount).SetCellValue(item);

                headCount++;
            }
        }

        /// <summary>
        /// 获取Excel表头对照表
        /// </summary>
        /// <returns>表头对照表</returns>
        private List<string> GetExcelHead()
        {
            // The order of these 64 names is the column contract for the whole packet format,
            // indexes 0 to 63; GenerateDataFromExcel also uses the names as DataTable column names
            // and caps each data row at this count.
            List<string> head = new List<string>()
            {
                "产品名称",
                "产品副标题",
                "物品状况",
                "刊登站点",
                "商品图片",
                "物品状况描述",
                "物品所在地",
                "物品所在地邮编",
                "店铺第一分类",
                "店铺第二分类",
                "物品所在地城市",
                "计数器",
                "订单处理时间",
                "收费服务",
                "预约刊登时间",
                "刊登类型",
                "刊登天数",
                "当前价",
                "销售量",
                "商品描述",
                "是否允许退换货",
                "退货天数",
                "退换货选项",
                "退货运费由谁负责",
                "退货政策详情",
                "系统属性",
                "自定义属性",
                "属性组合",
                "其它",
                "付款",
                "国内运输类型",
                "国际运输类型",
                "不运送国家",
                "运输信息",
                "运输包裹信息",
                "本地状态",
                "线上状态",
                "产品属性第一分类",
                "产品属性第二分类",
                "本地名称",
                "货币",
                "开始时间",
                "结束世间",
                "项目url",
                "主类别id",
                "次类别id",
                "卖房提供的标题",
                "skype用户名id",
                "税务类别代码",
                "注意",
                "剩余时间",
                "出价最高者",
                "促销开始时间",
                "促销结束时间",
                "多属性参数",
                "产品状态",
                "新物品旧程度Id",
                "站点Id",
                "UPC",
                "EAN",
                "ISBN",
                "规格属性",
                "本地序号",
                "项目ID"
            };

            return head;
        }

        /// <summary>
        /// Writes content to a GUID-named txt file in path and returns the marker text that
        /// replaces the original in the cell.
        /// </summary>
        private static string GenerateTxt(string content, string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string fileName = Guid.NewGuid().ToString() + ".txt";
                string filePath = path + "\\" + fileName;
                // The empty file is created first, then overwritten by the UTF-8 writer below.
                new FileStream(filePath, FileMode.Create).Close();

                StreamWriter sw = new StreamWriter(filePath, false, Encoding.UTF8);
                // WriteLine adds a line terminator, which GetProductDescription reads back as part
                // of the text.
                sw.WriteLine(content);
                sw.Close();
                // The marker is the four-character prefix followed by a colon and the file name,
                // for example "关联文件:<guid>.txt"; GetProductDescription skips exactly these five
                // characters to recover the name.
                return "关联文件:" + fileName;
            }
            catch
            {
                // On any file error the caller receives an empty string, which then replaces the
                // whole description or property group.
                return "";
            }
        }

        /// <summary>
        /// 获取价格和刊登的属性
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private static string GetPriceAther(EbayItemBusinessProduct product)
        {
            // For example PrivateListing false, prices 10 and 8 and SKU "A1" give
            // {"PrivateListing":"False","BuyerDickerSet":{"BestOfferAutoAcceptPrice":"10","MinimumBestOfferPrice":"8"},"SKU":"A1"};
            // Import parses each quoted value back with bool.Parse and double.Parse.
            StringBuilder detail = new StringBuilder();
            detail.Append("{\"PrivateListing\":\"");
            detail.Append(product.PrivateListing);
            detail.Append("\",\"BuyerDickerSet\":{\"BestOfferAutoAcceptPrice\":\"");
            detail.Append(product.BestOfferAutoAcceptPrice);
            detail.Append("\",\"MinimumBestOfferPrice\":\"");
            detail.Append(product.MinimumBestOfferPrice);
            detail.Append("\"},\"SKU\":\"");
            detail.Append(product.SKU);
            detail.Append("\"}");
            return detail.ToString();
        }


        /// <summary>
        /// 分组属性
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private string GroupProperty(EbayItemBusinessProduct product)
        {
            // The JSON shape depends on ListingType and must stay in step with
            // ImportPropertityGroup, which parses the same keys for the same type.
            StringBuilder packets = new StringBuilder();
            packets.Append("{");
            switch (product.ListingType)
            {
                case (EbayListingTypeCode.Chinese):
                    packets.Append("\"StartPrice\":\"");
                    packets.Append(product.StartPrice);
                    packets.Append("\",\"ReservePrice\":\"");
                    packets.Append(product.ReservePrice);
                    packets.Append("\",\"BuyItNowPrice\":\"");
                    packets.Append(product.BuyItNowPrice);
                    packets.Append("\",\"Quantity\":\"");
                    packets.Append(product.Quantity);
                    packets.Append("\",\"LotSize\":\"");
                    packets.Append(product.LotSize);
                    packets.Append("\"}");
                    // For an auction listing the values become quoted strings, for example
                    // {"StartPrice":"1","ReservePrice":"5","BuyItNowPrice":"9","Quantity":"1","LotSize":"0"}.
                    return packets.ToString();
                   
                case (EbayListingTypeCode.FixedPriceItem):
                    packets.Append("\"StartPrice\":\"");
                    packets.Append(product.StartPrice);
                    packets.Append("\",\"Quantity\":\"");
                    packets.Append(product.Quantity);
                    packets.Append("\",\"LotSize\":\"");
                    packets.Append(product.LotSize);
                    packets.Append("\"}");
                    // Fixed-price listings carry only StartPrice, Quantity and LotSize.
                    return packets.ToString();
                case (EbayListingTypeCode.ItemIsMultiItem):
                    // Multi-variation listings store the serialized Variation array instead of
                    // hand-built fields.
                    return GenerateGroupStr(product.Variation);
            }
            // Any other listing type returns null.
            return null;
        }

        /// <summary>
        /// 产品分组信息转化
        /// </summary>
        /// <param name="ebayItemAttr"></param>
        /// <returns></returns>
        private string GenerateGroupStr(EbayItemVariation[] ebayItemAttr)
        {
            // A null variation array becomes an empty string instead of the text null.
            if (ebayItemAttr != null)
            {
                return JsonConvert.SerializeObject(ebayItemAttr);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 产品变种键值转化
        /// </summary>
        /// <param name="ebayItemAttr"></param>
        /// <returns></returns>
        private string ProductVariationSpecificsSet(EbayItemAttr[] ebayItemAttr)
        {
            // A null array or a serialization error gives an empty string.
            if (ebayItemAttr != null)
            {
                try
                {
                    return JsonConvert.SerializeObject(ebayItemAttr);
                }
                catch
                {

                }
            }
            return string.Empty;

        }
        /// <summary>
        /// 导入产品数量
        /// </summary>
        /// <param name="packetFile">数据包文件名称</param>
        /// <param name="task">所属任务</param>
        public void Import(string packetFile, GTATask task)
        {
            // A packet path that does not exist is ignored without a message or exception.
            if (File.Exists(packetFile))
            {
                if (task == null)
                {
                    // Without a task the import is only queued, labelled with the packet's file
                    // name without extension and carrying packetFile as its parameter.
                    string name = Path.GetFileNameWithoutExtension(packetFile);

                    Action<string, GTATask> imp = Import;

                    task = new GTATask(CurrentShop + " - 导入数据包", imp, name, true, true);

                    task.AddMethodParas(packetFile);

                    TaskEngine.AddTask(task);
                }
                else
                {
                    // The packet is unpacked into a fresh GUID folder next to it, and that folder
                    // is removed in the finally block.
                    string tempDir = Guid.NewGuid().ToString();

                    string tempDirPath = Path.Combine(Path.GetDirectoryName(packetFile), tempDir);

                    try
                    {
                        task.Message = "第1/3步，正在解压数据包……";
                        task.CheckIsPause();
                        // Unpacking must finish before any path below is used; all of them point
                        // inside the unpacked folder.
                        FileUtility.UnpackFiles(packetFile, tempDirPath);

                        string productFilePath = Path.Combine(tempDirPath, "products.xls");

                        string productImgFolder = Path.Combine(tempDirPath, "img");

                        string productImgDecriptionFolder = Path.Combine(tempDirPath, "imgDecription");

                        string productRelationFilePath = Path.Combine(tempDirPath, "RelationFile");

                        task.CheckIsPause();

                        task.Message = "第2/3步，正在读取数据……";

                        #region 生成DataTable

                        // products.xls must be present in the packet; a missing or unreadable file
                        // ends the whole import with an exception.
                        HSSFWorkbook workbook = ExcelHelper.ReadTemplateWorkbook(productFilePath);

                        // Every DataTable column is a string column named after a header, so
                        // row[n] below is the n-th column of GetExcelHead.
                        using (DataTable productTable = GenerateDataFromExcel(workbook))
                        {
                            //生成Proudct
                            IList<EbayItemBusinessProduct> productList = new List<EbayItemBusinessProduct>();

                            // counter counts rows turned into products, counterSec counts rows
                            // that threw; rows skipped for an empty title are in neither.
                            int counter = 0;

                            int counterSec = 0;

                            foreach (DataRow row in productTable.Rows)
                            {
                                // Any exception in a row, such as a failed Parse or malformed
                                // JSON, abandons only that row and adds it to the failure count.
                                try
                                {
                                    if (row == null)
                                    {
                                        continue;
                                    }

                                    EbayItemBusinessProduct product = new EbayItemBusinessProduct(CurrentShop);

                                    // A blank title marks a row as empty and it is skipped
                                    // silently.
                                    if (row[0].ToString().Trim() == "")
                                    {
                                        continue;
                                    }

                                    product.Title = row[0].ToString();

                                    product.SubTitle = row[1].ToString();

                                    // Imported products always start as not online, whatever
                                    // status was exported in column 2.
                                    product.ListingStatus = ProductOnLineStatus.NotOnline;

                                    // Enum.Parse needs the exact name written by ToString on
                                    // export; an unknown or empty value fails the row.
                                    product.Site = (EbaySiteCodeType)Enum.Parse(product.Site.GetType(), row[3].ToString());

                                    #region 物品图片
                                    string strUrl = Path.Combine(tempDirPath, "imgUrl");

                                    List<string> images = new List<string>();

                                    // Bare file names in the picture column are joined to the
                                    // unpacked img folder.
                                    product.PictureDetails.Picture = GeneratePhotoInfo(row[4].ToString(), productImgFolder);

                                    #endregion

                                    product.ConditionDescription = row[5].ToString();

                                    product.Country = row[6].ToString();

                                    product.PostalCode = row[7].ToString();

                                    // Both store category cells must hold numbers; an empty cell
                                    // makes long.Parse throw and fails the row.
                                    product.StoreCategoryID = long.Parse(row[8].ToString());

                                    product.StoreCategory2ID = long.Parse(row[9].ToString());

                                    product.Location = row[10].ToString();

                                    product.HitCounter = (EbayHitCounterCodeType)Enum.Parse(product.HitCounter.GetType(), row[11].ToString());

                                    product.DispatchTimeMax = int.Parse(row[12].ToString());

                                    product.PictureDetails.GalleryType = (EbayGalleryTypeCode)Enum.Parse(product.PictureDetails.GalleryType.GetType(), row[13].ToString());

                                    // The exported schedule time in column 14 is discarded and the
                                    // field cleared.
                                    product.ScheduleTime = null;

                                    product.ListingType = (EbayListingTypeCode)Enum.Parse(product.ListingType.GetType(), row[15].ToString());

                                    product.ListingDuration = row[16].ToString();

                                    product.CurrentPrice = double.Parse(row[17].ToString());

                                    // An empty sales count becomes 0 instead of failing the row.
                                    product.QuantitySold = string.IsNullOrWhiteSpace(row[18].ToString()) ? 0 : int.Parse(row[18].ToString());

                                    #region 产品描述
                                    // Resolves a relation-file marker to the file text and
                                    // repoints relative description images at the unpacked
                                    // imgDecription folder.
                                    product.Description = GetProductDescription(row[19].ToString(), productRelationFilePath, productImgDecriptionFolder);
                                    #endregion

                                    product.ReturnPolicy.ReturnsAcceptedOption = row[20].ToString();

                                    product.ReturnPolicy.ReturnsWithinOption = row[21].ToString();

                                    product.ReturnPolicy.RefundOption = row[22].ToString();

                                    product.ReturnPolicy.ShippingCostPaidByOption = row[23].ToString();

                                    product.ReturnPolicy.Description = row[24].ToString();

                                    string attrText = row[25].ToString();

                                    // Selector 1 fills ItemSpecifics; a parse failure is swallowed
                                    // and leaves the product's current value.
                                    GetItemSpeecificesNameAndValues(product, attrText, 1);

                                    string cunstomAttr = row[26].ToString();

                                    // An empty custom-attribute cell is skipped, leaving
                                    // CustomAttributes as the new product has it.
                                    if (cunstomAttr != null && cunstomAttr != "")
                                    {
                                        GetItemSpeecificesNameAndValues(product, cunstomAttr, 2);
                                    }

                                    // The property group goes through the same relation-file
                                    // lookup because Export may have moved it to a txt file.
                                    string productPropertity = GetProductDescription(row[27].ToString(), productRelationFilePath, productImgDecriptionFolder);

                                    // ListingType must already be set from column 15, because it
                                    // decides which fields the JSON is parsed into.
                                    ImportPropertityGroup(product, productPropertity);

                                    // Unlike the group columns, the price and payment JSON is
                                    // parsed without a catch, so empty or malformed text fails the
                                    // whole row.
                                    JObject PriceAndAtherJson = JObject.Parse(row[28].ToString());

                                    product.PrivateListing = bool.Parse(PriceAndAtherJson["PrivateListing"].Value<string>());

                                    JObject BuyerDicker = PriceAndAtherJson["BuyerDickerSet"].Value<JObject>();

                                    product.BestOfferAutoAcceptPrice = double.Parse(BuyerDicker["BestOfferAutoAcceptPrice"].Value<string>());

                                    product.MinimumBestOfferPrice = double.Parse(BuyerDicker["MinimumBestOfferPrice"].Value<string>());

                                    product.SKU = PriceAndAtherJson["SKU"].Value<string>();

                                    JObject PayAndPaym = JObject.Parse(row[29].ToString());

                                    product.PayPalEmailAddress = PayAndPaym["PayPalEmailAddress"].Value<string>();

                                    JArray PaymentMethods = PayAndPaym["PaymentMethods"].Value<JArray>();

                                    List<string> listPaym = new List<string>();
                                    for (int i = 0; i < PaymentMethods.Count; i++)
                                    {
                                        listPaym.Add(PaymentMethods[i].Value<string>());
                                    }

                                    product.PaymentMethods = listPaym.ToArray();//这个字段国际站为必填项

                                    // Only the domestic type column is read; column 31 is ignored.
                                    product.ShippingDetails.ShippingType = (EbayShippingTypeCode)Enum.Parse(product.ShippingDetails.ShippingType.GetType(), row[30].ToString());

                                    string shipments = row[32].ToString();

                                    // The sentinel text means no exclusions, so
                                    // ExcludeShipToLocation keeps the new product's value.
                                    if (shipments != "运送到所有国家")
                                    {
                                        JObject Shipjson = JObject.Parse(shipments);

                                        product.ShippingDetails.ExcludeShipToLocation = Shipjson["ExcludeShipToLocation"].Value<JArray>().Select(j => j.Value<string>()).ToArray();
                                    }

                                    string products = row[33].ToString();

                                    // Selector 4 replaces the whole ShippingDetails object, so the
                                    // ShippingType and exclusions set just above remain only when
                                    // this JSON fails to parse; otherwise the serialized object's
                                    // own copies apply.
                                    GetItemSpeecificesNameAndValues(product, products, 4);

                                    products = row[34].ToString();

                                    GetItemSpeecificesNameAndValues(product, products, 5);

                                    // Local status and update time are reset instead of read, so
                                    // columns 35, 41, 42, 50, 52 and 53 are not restored.
                                    product.LocalStatus = ProductLocalStatus.NoRecord;

                                    product.PrimaryCategoryName = row[37].ToString();

                                    product.SecondaryCategoryName = row[38].ToString();

                                    product.ItemName = row[39].ToString();

                                    product.Currency = row[40].ToString();

                                    product.LocalUpdateTime = DateTime.Now;

                                    product.ViewItemURL = row[43].ToString();

                                    product.PrimaryCategoryId = row[44].ToString();

                                    product.SecondaryCategoryID = row[45].ToString();

                                    product.SellerProvidedTitle = row[46].ToString();

                                    product.SkypeID = row[47].ToString();

                                    product.TaxCategory = row[48].ToString();

                                    product.PrivateNotes = row[49].ToString();

                                    product.HighBidder = row[51].ToString();

                                    // ConditionID and SiteID must be integers; an empty cell fails
                                    // the row.
                                    product.ConditionID = int.Parse(row[56].ToString());

                                    product.SiteID = int.Parse(row[57].ToString());
                                   
                                    // UPC, EAN and ISBN are optional, and any error reading them
                                    // is ignored.
                                    try
                                    {
                                        if(row[58] != null)
                                        {
                                            product.UPC = row[58].ToString();
                                        }
                                        if(row[59] != null)
                                        {
                                            product.EAN = row[59].ToString();
                                        }
                                        if(row[60] != null)
                                        {
                                            product.ISBN = row[60].ToString();
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    // Selector 3 restores the variation specifics; failure leaves
                                    // them unchanged.
                                    GetItemSpeecificesNameAndValues(product, row[54].ToString(), 3);

                                    // Relative variation picture names are joined to the unpacked
                                    // img folder, as for the main pictures.
                                    GetItemVariationSpecificPicture(product, row[61].ToString(), productImgFolder);

                                    try
                                    {
                                        // A missing or non-numeric sequence number leaves
                                        // ProLoadSeqID at 0 or its existing value instead of
                                        // failing the row.
                                        product.ProLoadSeqID = string.IsNullOrWhiteSpace(row[62].ToString()) ? 0 : int.Parse(row[62].ToString());
                                    }
                                    catch (Exception)
                                    {

                                    }

                                    product.ItemID = row[63].ToString();

                                    productList.Add(product);

                                    counter++;
                                }
                                catch
                                {
                                    // The row is left out of productList; processing continues
                                    // with the next row.
                                    counterSec++;
                                }
                            }

                            ProductBLL productBll = ProductBLL.CreateInstance(CurrentShop);

                            // With IsCover set, the cover and keep-sequence flags go to
                            // AddProducts; otherwise the two-argument overload is used.
                            if (IsCover)
                            {
                                productBll.AddProducts(productList.ToArray(), packetFile, IsCover, IsSeqId);
                            }
                            else
                            {
                                productBll.AddProducts(productList.ToArray(), packetFile);
                            }

                            // Reports rows converted and rows that threw; the store call above
                            // runs before this message is set.
                            task.Message = "产品数据导入完成" + "\r\n" + "成功: " + counter + " " + "失败: " + counterSec;
                        }
                        #endregion
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // Runs after AddProducts returns or fails, so anything that needs the
                        // unpacked images must be done inside the try.
                        Directory.Delete(tempDirPath, true);
                    }

                }
            }
        }

        /// <summary>对Ebay VariationPicture赋值</summary>
        private void GetItemVariationSpecificPicture(EbayItemBusinessProduct product, string jsonText, string directoryImg)
        {
            try
            {
                // A failed deserialization is swallowed; a picture with a null FullURL throws
                // inside the loop after the array has already been assigned.
                product.VariationSpecificPicture = JsonConvert
                            .DeserializeObject<EbayItemVariationSpecificPicture[]>(jsonText);

                if (product.VariationSpecificPicture != null)
                {
                    foreach (var item in product.VariationSpecificPicture)
                    {
                        if (item.VariationSpecificPictureSet != null)
                        {
                            foreach (var set in item.VariationSpecificPictureSet)
                            {
                                if (set.Picture != null)
                                {
                                    foreach (var pic in set.Picture)
                                    {
                                        // Only values starting with "http", case-insensitive, are
                                        // kept; everything else is reduced to its file name inside
                                        // directoryImg.
                                        if (pic.FullURL.IndexOf("http", StringComparison.CurrentCultureIgnoreCase) != 0)
                                        {
                                            pic.FullURL = Path.Combine(directoryImg, Path.GetFileName(pic.FullURL));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 导入分组属性
        /// </summary>
        /// <param name="product"></param>
        /// <param name="jsonText28"></param>
        private static void ImportPropertityGroup(EbayItemBusinessProduct product, string jsonText28)
        {
            try
            {
                // Each branch reads back the keys GroupProperty wrote for the same listing type; a
                // failed parse stops at that point and leaves the remaining fields unchanged.
                switch (product.ListingType)
                {
                    case (EbayListingTypeCode.Chinese):
                        JObject data = JObject.Parse(jsonText28);
                        product.StartPrice = double.Parse(data["StartPrice"].Value<string>());
                        product.ReservePrice = double.Parse(data["ReservePrice"].Value<string>());
                        product.BuyItNowPrice = double.Parse(data["BuyItNowPrice"].Value<string>());
                        product.Quantity = int.Parse(data["Quantity"].Value<string>());
                        product.LotSize = int.Parse(data["LotSize"].Value<string>());
                        break;
                    case (EbayListingTypeCode.FixedPriceItem):
                        JObject data2 = JObject.Parse(jsonText28);
                        product.StartPrice = double.Parse(data2["StartPrice"].Value<string>());
                        product.Quantity = int.Parse(data2["Quantity"].Value<string>());
                        product.LotSize = int.Parse(data2["LotSize"].Value<string>());
                        break;
                    case (EbayListingTypeCode.ItemIsMultiItem):
                        // For multi-variation listings the cell holds the serialized Variation
                        // array rather than a JSON object.
                        var variation = JsonConvert.DeserializeObject<EbayItemVariation[]>(jsonText28);
                        product.Variation = variation;
                        break;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 产品属性格式转化
        /// </summary>
        /// <param name="product"></param>
        /// <param name="jsonText"></param>
        /// <param name="selected"></param>
        private void GetItemSpeecificesNameAndValues
            (EbayItemBusinessProduct product, string jsonText, int selected)
        {
            try
            {
                // Selector codes: 1 ItemSpecifics, 2 CustomAttributes, 3 VariationSpecificsSet, 4
                // ShippingDetails, 5 ShippingPackageDetails; any other value does nothing.
                switch (selected)
                {
                    case (1):
                        // If deserialization returns null, the List constructor throws and the
                        // catch keeps the previous value.
                        product.ItemSpecifics = new List<EbayItemAttr>(JsonConvert.
                            DeserializeObject<List<EbayItemAttr>>(jsonText)).ToArray();
                        break;
                    case (2):

                        // Custom attributes are wrapped in an ObservableCollection, matching the
                        // property's collection type.
                        product.CustomAttributes = new ObservableCollection<EbayItemAttr>(JsonConvert.
                            DeserializeObject<EbayItemAttr[]>(jsonText));
                        break;
                    case (3):
                        product.VariationSpecificsSet = JsonConvert.
                            DeserializeObject<EbayItemAttr[]>(jsonText);
                        break;
                    case (4):
                        // The deserialized object replaces ShippingDetails wholesale rather than
                        // merging field by field.
                        product.ShippingDetails = JsonConvert.
                            DeserializeObject<EbayItemShippingDetails>(jsonText);
                        break;
                    case (5):
                        product.ShippingPackageDetails = JsonConvert.
                            DeserializeObject<EbayItemPackageDetails>(jsonText);
                        break;
                }
            }
            catch
            {
            }
        }
        /// <summary>获取产品描述</summary>
        /// <param name="content">描述中图片信息内容</param>
        /// <param name="filePath">描述文件的路径</param>
        /// <param name="imgPath">图片绝对路径</param>
        private string GetProductDescription(string content, string filePath, string imgPath)
        {
            string relationStr = "";

            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    content = content.Trim();

                    // The prefix check needs more than four characters; text without the prefix is
                    // treated as inline content.
                    if (content.Length > 4 && content.Substring(0, 4) == "关联文件")
                    {
                        // Skips the prefix and colon, so "关联文件:abc.txt" gives "abc.txt", which is
                        // looked up in the unpacked RelationFile folder.
                        relationStr = content.Substring(5);

                        using (StreamReader sr = new StreamReader(Path.Combine(filePath, Path.GetFileName(relationStr)), Encoding.UTF8))
                        {
                            content = sr.ReadToEnd();
                        }
                    }

                    Regex exp = new Regex("<img.*?src=(['\"])(.*?)\\1.*?>", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);

                    foreach (Match match in exp.Matches(content))
                    {
                        string img = match.Groups[2].Value;

                        if (!string.IsNullOrEmpty(img))
                        {
                            // Remote images are left alone; relative names become full paths
                            // inside the unpacked imgDecription folder.
                            if (img.IndexOf("http", StringComparison.CurrentCultureIgnoreCase) != 0)
                            {
                                string path = Path.Combine(imgPath, Path.GetFileName(img));

                                content = content.Replace(img, path);
                            }


                        }
                    }
                }
                // Blank content is returned as given, and non-blank content comes back trimmed or
                // replaced by the relation file's text.
                return content;
            }
            catch
            {
                // A missing relation file or any read error yields an empty string for the whole
                // field.
                return string.Empty;
            }
        }

        /// <summary>生成图片信息</summary>
        private EbayPictures[] GeneratePhotoInfo(string content, string directoryImg)
        {
            // Null or empty content returns null, leaving the product without listing pictures.
            if (content != null && content != "")
            {
                List<EbayPictures> imgList = new List<EbayPictures>();
                EbayPictures img = null;
                // Empty pieces are dropped, so "a.jpg|&||&|b.jpg" yields two pictures.
                string[] photoStr = content.Split(new string[] { "|&|" }, StringSplitOptions.RemoveEmptyEntries);
                for (int count = 0; count < photoStr.Length; count++)
                {
                    //生成图片信息
                    img = new EbayPictures();
                    string imgStr = photoStr[count];

                    // For example "a.jpg" becomes the unpacked img folder plus "a.jpg", while a
                    // value starting with "http" is kept as is.
                    if (imgStr.IndexOf("http", StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        imgStr = Path.Combine(directoryImg, Path.GetFileName(imgStr));
                    }

                    img.FullURL = imgStr;

                    imgList.Add(img);
                }

                return imgList.ToArray();
            }
            return null;
        }

        #region 读取数据
        /// <summary>从Excel生成Datatable</summary>
        /// <param name="workbook">Ebay产品模板列表</param>
        private DataTable GenerateDataFromExcel(HSSFWorkbook workbook)
        {
            //创建Datatable
            DataTable dtable = new DataTable("importTable");

            // Only the first sheet is read, matching the single sheet Export creates.
            ISheet sheet = workbook.GetSheetAt(0);

            List<string> cellHeadCol = new List<string>();

            List<string> headCol = GetExcelHead();
            //检查标题是否对应
            foreach (ICell cell in sheet.GetRow(0).Cells)
            {
                cellHeadCol.Add(cell.StringCellValue.Trim());
            }

            // Each expected header must appear somewhere in row 0, otherwise the import stops with
            // an exception naming the missing column; only presence is checked, and data is still
            // read by position.
            foreach (string item in headCol)
            {
                if (!cellHeadCol.Contains(item.Trim()))
                {
                    if (!item.Equals("库存") && !item.Equals("服务模板"))
                    {
                        throw new Exception(string.Format("没找到“{0}”列", item));

                    }
                }
            }

            //生成列名
            foreach (var item in headCol)
            {
                // Columns are named and ordered exactly as GetExcelHead, which is what lets Import
                // address them by index.
                DataColumn column = new DataColumn(item, typeof(string));
                dtable.Columns.Add(column);
            }

            //填充产品信息
            for (int i = 1; i < sheet.PhysicalNumberOfRows; i++)
            {
                int j = 0;

                // Reading starts at row 1, skipping the header, and rows missing from the sheet
                // are skipped.
                IRow row = sheet.GetRow(i);

                if (row != null)
                {
                    // Cells beyond the 64th column are ignored.
                    int cellnum = row.LastCellNum;

                    //确保读取列数不大于head的数量

                    if (cellnum > headCol.Count)
                    {
                        cellnum = headCol.Count;
                    }

                    // Rows with no cells are not added, so they never reach Import's loop.
                    if (cellnum > 0)
                    {
                        DataRow addRow = dtable.NewRow();

                        //把单元格内容添加至产品
                        for (int c = 0; c < cellnum; c++)
                        {
                            ICell finCell = row.GetCell(c);

                            if (finCell == null)
                            {
                                // j still advances for a missing cell, so it always equals c and
                                // every value lands under the header at the same position.
                                j++;

                                continue;
                            }
                            else
                            {
                                //判断单元格属性，并赋值.
                                try
                                {
                                    // Booleans and numbers are stored into string columns; Import
                                    // then parses that text back.
                                    switch (finCell.CellType)
                                    {
                                        case CellType.Boolean:
                                            addRow[headCol[j]] = finCell.BooleanCellValue;
                                            break;
                                        case CellType.Error:
                                            addRow[headCol[j]] = finCell.ErrorCellValue;
                                            break;
                                        case CellType.Numeric:
                                            addRow[headCol[j]] = finCell.NumericCellValue;
                                            break;
                                        case CellType.String:
                                            addRow[headCol[j]] = finCell.StringCellValue;
                                            break;
                                        case CellType.Formula:
                                            // Formula cells are read as numbers; a text formula
                                            // result throws and falls through to the string
                                            // fallback below.
                                            addRow[headCol[j]] = finCell.NumericCellValue;
                                            break;
                                        default:
                                            addRow[headCol[j]] = finCell.StringCellValue;
                                            break;
                                    }
                                }
                                catch
                                {
                                    //数据格式为文本类型，但内容为数值
                                    try
                                    {
                                        // If the typed read fails the string value is tried, and
                                        // failing that the cell is stored as empty text.
                                        addRow[headCol[j]] = finCell.StringCellValue;
                                    }
                                    catch
                                    {
                                        addRow[headCol[j]] = "";
                                    }
                                }

                                j++;
                            }
                        }
                        // The row is added even when every cell was empty text; Import skips it
                        // later through the empty-title check.
                        dtable.Rows.Add(addRow);
                    }
                }
            }

            return dtable;
        }
        #endregion
        #endregion
    }
}
