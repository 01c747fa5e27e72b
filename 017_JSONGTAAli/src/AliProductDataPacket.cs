/*
 * Moves Alibaba shop products between the local store and a zipped data packet built around an
 * .xls sheet. Export loads the full local details of the chosen products and writes one sheet row
 * per product. Cell texts longer than about 32,700 characters go into side text files, images are
 * copied into subfolders, and a config.inf holding the shop type number is written before the
 * temporary folder is packed into the packet. Import unpacks a packet, reads the sheet into a
 * DataTable, rebuilds and saves one AliProduct per row, then passes the saved IDs to a background
 * image upload. When Export or Import is called without a task, it queues itself on the task
 * engine and returns; the work runs on the later call that carries the task. Each run works in a
 * folder named by a new GUID beside the packet, and a finally block deletes that folder.
 */
using HtmlAgilityPack;
using JSON.DataTableConverter;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// 获取阿里巴巴产品类，提供产品通过数据包形式的导入和导出操作
    /// </summary>
    class AliProductDataPacket : ProductDataPacket
    {
        /// <summary>
        /// Shared helper that builds and reads sheet cells, copies images and writes the side
        /// files. Export, Import and both halves of the packet format all go through this one
        /// instance.
        /// </summary>
        private DataPacketHelper _dataHelper = new DataPacketHelper();

        /// <summary>
        /// 验证压缩包是否正确
        /// </summary>
        /// <param name="packetFile">压缩包文件地址</param>
        /// <returns>合格状态</returns>
        protected override bool CanImprot(string packetFile)
        {
            // Only config.inf is unpacked, into a GUID-named folder beside the packet, so checking
            // a packet does not unpack its images or sheet.
            string id = System.Guid.NewGuid().ToString();
            string tempPath = System.IO.Path.Combine(Path.GetDirectoryName(packetFile), id);
            try
            {
                if (FileUtility.UnpackSpecifiedFiles(packetFile, tempPath, "config.inf"))
                {
                    using (StreamReader sr = new StreamReader(System.IO.Path.Combine(tempPath, "config.inf")))
                    {
                        string content = sr.ReadToEnd();
                        if (!String.IsNullOrEmpty(content))
                        {
                            // Line breaks are stripped before parsing, so a file holding "1" plus
                            // a newline still parses as 1. The packet passes only when the number
                            // equals 1. Export writes the shop type number into this file, so only
                            // packets exported from a shop whose type converts to 1 pass. Text
                            // that is not a number makes Convert.ToInt32 throw, and the catch
                            // turns that into false.
                            return Convert.ToInt32(content.Replace(Environment.NewLine, "")) == 1;
                        }
                    }
                }
                // Reached when config.inf was not unpacked or is empty; both count as a packet
                // that cannot be imported.
                return false;
            }
            catch { return false; }
            finally
            {
                // Runs after every return above, including the catch, so the unpacked config.inf
                // never stays on disk.
                Directory.Delete(tempPath, true);
            }
        }

        /// <summary>
        /// 导出产品
        /// </summary>
        /// <param name="savePath">保存路径</param>
        /// <param name="productList">要导出的产品列表</param>
        protected override void Export(string savePath, AliProductItem[] productList, OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            // An empty array is rejected the same way as null, so an export always has at least
            // one product to look up.
            if (productList == null || productList.Length == 0) throw new ArgumentNullException("productList");
            if (task == null)
            {
                // First call path: the method wraps itself in a task and queues it. The parameters
                // are added in the same order as the delegate's first three parameters (path,
                // list, shop), and this call returns without exporting anything.
                task = new Tasks.GTATask(string.Format("{0} - 导出产品", currentShop), new Action<String, AliProductItem[], OnlineShop, Tasks.GTATask>(Export), true, true);
                task.AddMethodParas(savePath);
                task.AddMethodParas(productList);
                task.AddMethodParas(currentShop);
                Tasks.TaskEngine.AddTask(task);
                return;
            }
            // The GUID names the temporary folder that collects the sheet, images and side files
            // before packing. The folder is created next to the target packet file.
            string id = System.Guid.NewGuid().ToString();
            task.Message = "第1/3步，正在获取产品详情……";

            // Export works on full product records read from the local store by ID, with all
            // property ways, rather than on the summary items passed in. The loop below walks this
            // array, so its length drives the progress text.
            AliProduct[] products = Product.EnsureInstance(currentShop).GetLocalProductsDetail(productList.Select(p => { return p.ID; }).ToArray(), ReadProductPropertyWays.All);
            string tempPath = Path.Combine(Path.GetDirectoryName(savePath), id);
            // Holds the ID of the product being written. It stays 0 until the first product is
            // reached, which lets the catch tell failures before the loop from failures on a
            // product.
            var currenctId = 0;
            try
            {
                // The subfolder names below are the packet layout that Import reads back: img for
                // main images, imgDecription for description images, RelationFile for long texts
                // and PropertyList for long system attribute texts.
                string productPackName = Path.GetFileName(savePath);//阿里产品数据包名称
                string productsExcelPath = Path.Combine(tempPath, "products.xls");//阿里产品数据文件
                string imageTempPath = Path.Combine(tempPath, "img");//大图文件夹
                Directory.CreateDirectory(imageTempPath);
                string descriptionImageTempPath = Path.Combine(tempPath, "imgDecription");
                Directory.CreateDirectory(descriptionImageTempPath);
                string descriptionTempPath = Path.Combine(tempPath, "RelationFile");
                Directory.CreateDirectory(descriptionTempPath);
                string systemAttributeTempPath = Path.Combine(tempPath, "PropertyList");
                Directory.CreateDirectory(systemAttributeTempPath);
                HSSFWorkbook wb = new HSSFWorkbook();
                ExcelHelper.InitializeWorkbook(wb);
                ISheet sheet = wb.CreateSheet("Sheet1");
                // Row 0 holds the column heads, so product rows start at row 1.
                _dataHelper.GenerateHead(sheet);
                // index counts products written; ok is the next sheet row and the display number,
                // so ok is always index + 1. status records that the rights check failed part way.
                int index = 0;
                int ok = 1;
                bool status = false;
                foreach (AliProduct product in products)
                {
                    //验证导出产品字段是否开通了分类导出到 3为批量功能验证
                    if (!GTA.BLL.VerifyHelper.VerifyAli(GTA.API.Contract.Modules.BulkImportExportProducts, false, true))
                    {
                        status = true;
                        break;
                    }

                    // Blocks here while the task is paused, between products, so a product row is
                    // never half written by a pause.
                    task.CheckIsPause();
                    task.Message = string.Format("第2/3步，正在导出第{0}/{1}个产品……", ok, products.Length);
                    currenctId = product.ID;

                    //描述
                    if (!string.IsNullOrWhiteSpace(product.Detail))
                    {
                        // Images referenced in the description are copied into imgDecription and
                        // the returned text replaces Detail. A new empty dictionary is passed each
                        // time, so nothing from an earlier product is reused.
                        product.Detail = _dataHelper.CopyDescriptionImage(product.Detail, descriptionImageTempPath, new Dictionary<string, string>());//将草稿中的图片复制到产品图片文件夹
                        // An .xls cell holds at most 32,767 characters, so long text is written to
                        // a text file and the cell gets what GenerateTxt returns. Example: a
                        // 40,000-character description becomes that returned value instead of the
                        // text.
                        if (product.Detail.Length >= 32700)
                        {
                            var url = _dataHelper.GenerateTxt(product.Detail, descriptionTempPath, currenctId);
                            product.Detail = url;
                        }
                    }

                    //手机描述
                    string mobileDetail = MobileDetail.ConvertTo(product.MobileDetail);
                    if (product.MobileDetail != null)
                    {
                        mobileDetail = _dataHelper.CopyDescriptionImage(mobileDetail, descriptionImageTempPath, new Dictionary<string, string>());//将草稿中的图片复制到产品图片文件夹
                        if (mobileDetail.Length >= 32700)
                        {
                            _dataHelper.GenerateTxt(mobileDetail, descriptionTempPath, currenctId);
                        }
                    }
                    //阶梯价，混批价，会员优惠价
                    string priceValue = _dataHelper.GenreatePriceValue(product, imageTempPath);
                    if (priceValue.Length > 32700)
                    {
                        priceValue = _dataHelper.GenerateTxt(priceValue, descriptionTempPath, currenctId);
                    }

                    //国际资质
                    string nationalQuote = product.NationalQuoteConfiguration?.ToJsonString(product.SelectNationalQuoteType);
                    if (nationalQuote != null && nationalQuote.Length > 32700)
                    {
                        nationalQuote = _dataHelper.GenerateTxt(nationalQuote, descriptionTempPath, currenctId);
                    }

                    //系统属性
                    string systemAttributes = _dataHelper.GenerateSysAttr(product.PropertyList);
                    if (systemAttributes.Length > 32700)
                    {
                        systemAttributes = _dataHelper.GenerateTxt(systemAttributes, systemAttributeTempPath, currenctId);
                    }
                    //副语言
                    string detailSource = DeTailLocale.ToConvertString(_dataHelper.ImagesDetailSourceListConvert(product.DetailSourceList, imageTempPath, false));
                    if (detailSource.Length > 32700)
                    {
                        detailSource = _dataHelper.GenerateTxt(detailSource, descriptionTempPath, currenctId);
                    }

                    //写入产品信息到Execl
                    var row = sheet.CreateRow(ok);

                    // Fills the row's cells from the product and the strings prepared above. The
                    // main images are copied into img as part of this call.
                    _dataHelper.InsertValue(product, row, _dataHelper.GenreateProductImages(product.Images, imageTempPath), priceValue, mobileDetail, nationalQuote, imageTempPath, detailSource, systemAttributes, currentShop);

                    ok++;
                    index++;
                }

                // With no product written (rights failed on the first product), no sheet,
                // config.inf or packet file is produced.
                if (index > 0)
                {
                    //写入到数据包
                    task.Message = "第3/3步，正在压缩到数据包……";
                    ExcelHelper.WriteToFile(wb, productsExcelPath);
                    using (StreamWriter sr = new StreamWriter(Path.Combine(tempPath, "config.inf")))
                    {
                        // The shop type is narrowed to a byte and written as its decimal number.
                        // CanImprot later parses this text back.
                        byte types = (byte)currentShop.ShopType;
                        sr.Write((int)types);
                    }
                    FileUtility.PackFiles(savePath, tempPath);
                }

                // Three outcomes: a rights lapse after some products (partial packet), a lapse
                // before any product (no packet), or a full export.
                if (status)
                {
                    if (index > 0)
                    {
                        task.Message = string.Format("因功能过期,仅导出{0}个产品，数据包保存在：{1}", index, savePath);
                    }
                    else
                    {
                        task.Message = "您没有开通该功能，请先购买后在使用。";
                    }
                }
                else
                {
                    task.Message = string.Format("已成功导出{0}个产品，数据包保存在：{1}", index, savePath);
                }
            }
            catch (Exception ex)
            {
                // Failures after the loop began are rewrapped with the ID of the product being
                // written, keeping the original as inner exception; earlier failures are rethrown
                // as they are.
                if (currenctId > 0)
                {
                    throw new Exception(string.Format("产品序号：{0}导出失败，失败原因：{1}", currenctId, ex.Message), ex);
                }
                throw ex;
            }
            finally
            {
                // The temporary folder is removed whether export succeeded or failed, so only the
                // packed file remains.
                Directory.Delete(tempPath, true);
            }
        }

        /// <summary>
        /// 导入产品
        /// </summary>
        /// <param name="packetFile">数据包文件</param>
        protected override void Import(string packetFile, OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            // A missing packet file makes the method return without a message or exception.
            if (File.Exists(packetFile))
            {
                if (task == null)
                {
                    string taskTitle = Path.GetFileNameWithoutExtension(packetFile);

                    // Same self-queueing pattern as Export. The packet's file name without
                    // extension is passed to the task constructor, and the parameters follow the
                    // delegate's order.
                    task = new Tasks.GTATask(string.Format("{0} - 导入数据包", currentShop.ToString()), new Action<string, OnlineShop, GTA.Tasks.GTATask>(Import), taskTitle, true, true);
                    task.AddMethodParas(packetFile);
                    task.AddMethodParas(currentShop);
                    Tasks.TaskEngine.AddTask(task);
                    return;
                }
                string id = System.Guid.NewGuid().ToString();
                string tempPath = Path.Combine(Path.GetDirectoryName(packetFile), id);
                try
                {
                    task.Message = "第1/3步，正在解压数据包……";
                    task.CheckIsPause();
                    // The whole packet is unpacked into the GUID folder; the paths below expect
                    // the layout Export writes.
                    FileUtility.UnpackFiles(packetFile, tempPath); //解压到服务器路径

                    string productsExcelPath = Path.Combine(tempPath, "products.xls");//数据文件
                    string imagesTempPath = Path.Combine(tempPath, "img");//产品主图
                    string descriptionImageTempPath = Path.Combine(tempPath, "imgDecription");//描述图片
                    string descriptionTempPath = Path.Combine(tempPath, "RelationFile");//描述
                    string systemAttributeTempPath = Path.Combine(tempPath, "PropertyList");//系统字段
                    task.CheckIsPause();

                    task.Message = "第2/3步，正在读取数据……";

                    // Each sheet row becomes a DataTable row. The columns are then read by
                    // position (0 is the product ID, 1 the subject, and so on), so the column
                    // order must match what Export writes.
                    HSSFWorkbook wb = ExcelHelper.ReadTemplateWorkbook(productsExcelPath);
                    using (DataTable table = _dataHelper.GenerateDataFromExcel(wb))
                    {
                        //判断是否存在相同的产品，给出提示，选择覆盖还是重新上传
                        Dictionary<int, long> productIds = new Dictionary<int, long>();
                        // Maps row index to product ID for rows whose first cell parses to a
                        // positive long. Example: rows "12345", "" and "0" give only {0: 12345};
                        // the other two rows import as new products.
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            long productId;
                            if (table.Rows[i] != null && long.TryParse(table.Rows[i][0].ToString(), out productId) && productId > 0)
                            {
                                productIds.Add(i, productId);
                            }
                        }
                        if (productIds.Count > 0)
                        {
                            // Counts local summary products whose ID appears among the packet IDs,
                            // to ask the user before overwriting.
                            int cnt = Product.EnsureInstance(currentShop, false).SummaryProducts.CountForThread(p => { return p.ProductId > 0 && productIds.Values.Contains(p.ProductId.Value); });
                            if (cnt > 0)
                            {
                                //需选择处理方式
                                bool? result = BasicLibrary.UserInterfaceFactory.Message.ConfirmYesNoCancel(string.Format("检测到本地存在 <B>{0}</B> 个相同的产品，是否覆盖？", cnt));
                                // Yes keeps the IDs so matching products are overwritten. No
                                // clears them so every row is imported as a new product. Cancel
                                // returns null and stops the import before any row is saved.
                                if (result.HasValue)
                                {
                                    if (!result.Value)
                                    {
                                        productIds.Clear();
                                    }
                                }
                                else
                                {
                                    task.Message = "检测到相同的产品，手动选择中断。";
                                    return;
                                }
                            }
                        }

                        List<AliProduct> returnResult = new List<AliProduct>();
                        //获取现有模板数据，保存模板名称以获取模板ID
                        var freightTemplateBLL = FreightTemplateBLL.EnsureInstance(currentShop);
                        freightTemplateBLL.AsyncLoadDatas();
                        var promiseTemplateBLL = PromiseTemplateBLL.EnsureInstance(currentShop);
                        promiseTemplateBLL.AsyncLoadDatas();

                        var productGroupBLL = ProductGroupBLL.EnsureInstance(AppContext.CurrentShop);//内销产品分组
                        var productDetailModule = ProductDetailModule.EnsureInstance(currentShop);
                        productDetailModule.GetOnlineAllModules();
                        productGroupBLL.AsyncLoadDatas();
                        for (int i = 0; i < table.Rows.Count; i++)
                        {
                            // As in Export, the rights check runs before each row. A lapse stops
                            // the import, but rows already saved stay saved and their images are
                            // not handed to the upload below.
                            if (!GTA.BLL.VerifyHelper.VerifyAli(GTA.API.Contract.Modules.BulkImportExportProducts, false, true))
                            {
                                task.Message = "您没有开通该功能，请先购买后在使用。";
                                return;
                            }
                            task.CheckIsPause();
                            // The row number shown is 1-based while i is the 0-based DataTable
                            // index.
                            task.Message = string.Format("第3/3步，正在保存第{0}/{1}行数据……", i + 1, table.Rows.Count);
                            DataRow dataRow = table.Rows[i];//当前的Row
                            try
                            {
                                if (dataRow == null) continue;
                                AliProduct product = new AliProduct();
                                long pid;
                                // Only rows kept in productIds get an existing ID. Rows without
                                // one stay without an ID and are later saved as new products.
                                if (productIds.Count > 0 && productIds.TryGetValue(i, out pid))
                                {
                                    product.ProductId = pid;
                                }
                                string subject = "";
                                // Rows with a blank subject are skipped and are not counted in the
                                // result.
                                if (dataRow[1].ToString().Trim() == "")
                                {
                                    continue;
                                }
                                else
                                {
                                    product.Subject = subject = dataRow[1].ToString();
                                }
                                // Column 5 names the main images, which are resolved against the
                                // unpacked img folder.
                                product.Images = AliProductImage.Create(_dataHelper.GeneratePhotoInfo(dataRow[5].ToString(), imagesTempPath));
                                if (!string.IsNullOrEmpty(dataRow[6].ToString().Trim()))
                                {
                                    product.CategoryId = Convert.ToInt64(dataRow[6]);
                                }
                                // When isSelectGroup is set, column 7 is read as comma-separated
                                // group IDs. Each ID is kept only if it is found in the loaded
                                // group tree, searched recursively by IsGroup. Otherwise every
                                // product gets the groups already selected in the products view.
                                if (Views.ProductsManage.isSelectGroup)
                                {
                                    string groupText = dataRow[7].ToString();
                                    if (!string.IsNullOrWhiteSpace(groupText))
                                    {
                                        string[] groupTexts = groupText.Split(',');
                                        List<long> groupIds = new List<long>();
                                        long groupId;
                                        foreach (string text in groupTexts)
                                        {
                                            if (long.TryParse(text, out groupId))
                                            {
                                                if (productGroupBLL?.Datas != null && productGroupBLL.Datas.Any() && IsGroup(productGroupBLL.Datas, groupId))
                                                {
                                                    groupIds.Add(groupId);
                                                }
                                            }
                                        }
                                        if (groupIds.Count > 0)
                                        {
                                            product.GroupIds = new SortReadOnlyCollection<long>(groupIds);
                                        }
                                    }
                                }
                                else
                                {
                                    product.GroupIds = Views.ProductsManage.GroupIds;
                                }
                                // Columns 9 and 10 may hold either text or a reference to a side
                                // file, so both go through GetProductDescription with the matching
                                // folder. This mirrors the spill rule used on export.
                                product.Detail = _dataHelper.GetProductDescription(dataRow[9].ToString(), descriptionTempPath, currentShop.GetPlatformTempPath());
                                product.PropertyList = _dataHelper.GenerateSystem(product, _dataHelper.GetProductDescription(dataRow[10].ToString(), systemAttributeTempPath, currentShop.GetPlatformTempPath()));
                                product.CustomPropertyList = _dataHelper.GenerateCustom(product, dataRow[11].ToString());
                                product.UnitID = (int)_dataHelper.ConvertToObj<int>(dataRow[12]);
                                // Only the exact text 打包出售 sets PackageType. The true/false
                                // columns below compare trimmed, lower-cased text with "true";
                                // anything else gives false.
                                product.PackageType = (dataRow[13].ToString().Trim() == "打包出售") ? true : false;
                                product.LotNum = (uint)_dataHelper.ConvertToObj<uint>(dataRow[14].ToString());
                                product.ProductPrice = (double)_dataHelper.ConvertToObj<double>(dataRow[15].ToString());
                                if (dataRow[41] != null)
                                {
                                    product.DiscountPrice = (double)_dataHelper.ConvertToObj<double>(dataRow[41].ToString());
                                }
                                product.IsBulk = (dataRow[16].ToString().ToLower().Trim() == "true") ? true : false;
                                product.BulkOrder = (int)_dataHelper.ConvertToObj<int>(dataRow[17].ToString());
                                product.BulkDiscount = (int)_dataHelper.ConvertToObj<int>(dataRow[18].ToString());
                                long deliveryTime = (long)_dataHelper.ConvertToObj<long>(dataRow[19].ToString());
                                // DeliveryTime is a byte, so the parsed long is clamped to 0..255
                                // first. Example: 300 gives 255, -5 gives 0, 15 stays 15.
                                if (deliveryTime > 255)
                                {
                                    product.DeliveryTime = 255;
                                }
                                else if (deliveryTime < 0)
                                {
                                    product.DeliveryTime = 0;
                                }
                                else
                                {
                                    product.DeliveryTime = (byte)deliveryTime;
                                }
                                product.SkuCode = dataRow[20].ToString();//自定义商品代码
                                string skus = _dataHelper.GetProductSkus(dataRow[21].ToString(), descriptionTempPath);
                                // The SKU text, read directly or from a side file, is applied to
                                // the product together with its SKU images from img.
                                _dataHelper.GenerateSkus(skus, product, currentShop, imagesTempPath);
                                product.IsPackSell = (dataRow[22].ToString().ToLower().Trim() == "true") ? true : false;
                                product.GrossWeight = (double)_dataHelper.ConvertToObj<double>(dataRow[23].ToString());
                                product.BaseUnit = (int)_dataHelper.ConvertToObj<int>(dataRow[24].ToString());
                                product.AddUnit = (int)_dataHelper.ConvertToObj<int>(dataRow[25].ToString());
                                product.AddWeight = (double)_dataHelper.ConvertToObj<double>(dataRow[26].ToString());
                                product.PackageLength = (int)_dataHelper.ConvertToObj<int>(dataRow[27].ToString());
                                product.PackageWidth = (int)_dataHelper.ConvertToObj<int>(dataRow[28].ToString());
                                product.PackageHeight = (int)_dataHelper.ConvertToObj<int>(dataRow[29].ToString());
                                // The freight template is matched by name against column 45, and
                                // the first template with that name supplies the ID. With no
                                // match, or templates not loaded, FreightTemplateId is left
                                // unchanged.
                                if (freightTemplateBLL.Datas != null && !string.IsNullOrWhiteSpace(dataRow[45].ToString()) && freightTemplateBLL.Datas.Where(o => o.Name == dataRow[45].ToString()).IsEmptyAndGreaterThanZero())
                                {
                                    product.FreightTemplateId = freightTemplateBLL.Datas.Where(o => o.Name == dataRow[45].ToString()).FirstOrDefault().ID;
                                }
                                product.WsValidNum = (int)_dataHelper.ConvertToObj<int>(dataRow[31].ToString());
                                product.Source = dataRow[33].ToString();
                                try
                                {
                                    // Stock is only filled when it is still 0. A cell that does
                                    // not parse as an int makes it 999.
                                    if (product.IpmSkuStock == 0)
                                    {
                                        product.IpmSkuStock = (long)int.Parse(dataRow[34].ToString());
                                    }
                                }
                                catch
                                {
                                    product.IpmSkuStock = 999;
                                }
                                if (dataRow[35] != null)
                                {
                                    long promiseTemplateID = 0;
                                    // The promise template ID is kept only if a loaded template
                                    // has the same online ID, otherwise it is set to 0. A cell
                                    // that does not parse leaves the value unchanged.
                                    if (long.TryParse(dataRow[35].ToString(), out promiseTemplateID))
                                    {
                                        if (promiseTemplateBLL.Datas?.Where(o => o.OnineID == promiseTemplateID).FirstOrDefault() != null)
                                            product.PromiseTemplateID = promiseTemplateID;
                                        else
                                            product.PromiseTemplateID = 0;
                                    }
                                }
                                else
                                {
                                    product.PromiseTemplateID = 0;
                                }

                                if (dataRow[36] != null)
                                {
                                    product.MobileDetail = MobileDetail.CreateInstance(_dataHelper.GetProductDescription(dataRow[36].ToString(), descriptionTempPath, currentShop.GetPlatformTempPath()));
                                }
                                if (dataRow[37] != null)
                                {
                                    try
                                    {
                                        // Column 37 is parsed as a JSON object. Invalid JSON is
                                        // swallowed, so the product simply has no national quote
                                        // configuration.
                                        JObject result = JObject.Parse(_dataHelper.GetProductDescription(dataRow[37].ToString(), descriptionTempPath, currentShop.GetPlatformTempPath()));
                                        product.NationalQuoteConfiguration = NationalQuoteConfiguration.Create(result, product);
                                    }
                                    catch { }
                                }

                                //设置大语言字段
                                try
                                {
                                    if (dataRow[38] != null)
                                    {
                                        product.SubjectList = JsonConvert.DeserializeObject<ReadOnlyCollection<CommonModel>>(dataRow[38].ToString());
                                        // The Chinese entry of the subject list is forced to equal
                                        // the column 1 subject, and is added when missing. This
                                        // keeps the two subjects from disagreeing.
                                        if (product.SubjectList.IsEmptyAndGreaterThanZero())
                                        {
                                            //防止副语言中没有当前语言你
                                            List<CommonModel> result = product.SubjectList.ToList();

                                            if (result.FirstOrDefault(o => o.Name == GTA.Ali.Entity.Locale.zh.ToString()) != null)
                                            {
                                                result.FirstOrDefault(o => o.Name == GTA.Ali.Entity.Locale.zh.ToString()).Value = subject;
                                            }
                                            else
                                            {
                                                result.Add(new CommonModel(GTA.Ali.Entity.Locale.zh.ToString(), subject));
                                            }

                                            product.SubjectList = new ReadOnlyCollection<CommonModel>(result);
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                //设置主图片
                                try
                                {
                                    if (dataRow[39] != null)
                                    {
                                        product.MarketImages = _dataHelper.ImagesMarketConverts(JsonConvert.DeserializeObject<ReadOnlyCollection<CommonModel>>(dataRow[39].ToString()), currentShop.GetPlatformImagePath(), imagesTempPath);
                                    }
                                }
                                catch
                                {
                                }

                                //可能存在每种语言分单个文件了
                                try
                                {
                                    if (dataRow[40] != null)
                                    {
                                        string path = _dataHelper.GetProductSkus(dataRow[40].ToString(), descriptionTempPath);
                                        // Column 40 may reference per-language side files. The
                                        // details are rebuilt with their images resolved against
                                        // img.
                                        product.DetailSourceList = _dataHelper.ImagesDetailSourceListConvert(DeTailLocale.CreateInstance(path), "", true, imagesTempPath, currentShop.GetPlatformTempPath());
                                    }
                                    // When the packet has no per-language details but a plain
                                    // description exists, a single Chinese entry is built from
                                    // Detail and the mobile detail blocks. Only image and text
                                    // mobile blocks are carried over.
                                    if (!product.DetailSourceList.IsEmptyAndGreaterThanZero() && !string.IsNullOrWhiteSpace(product.Detail))
                                    {
                                        DeTailLocale detailLocale = new DeTailLocale();
                                        detailLocale.LocaleType = Locale.zh;
                                        detailLocale.WebDetail = new List<ProductDetailNew>();
                                        detailLocale.WebDetail.Add(new ProductDetailNewForHtml() { Contents = product.Detail });
                                        if (product.MobileDetail.IsEmptyAndGreaterThanZero())
                                        {
                                            detailLocale.MobileDetail = new List<ProductDetailNew>();
                                            foreach (var item in product.MobileDetail)
                                            {
                                                if (item is MobileDetailForImage)
                                                {
                                                    MobileDetailForImage temp = item as MobileDetailForImage;
                                                    detailLocale.MobileDetail.Add(new ProductDetailNewForImge() { Images = temp.Images });
                                                }
                                                else if (item is MobileDetailForText)
                                                {
                                                    MobileDetailForText temp = item as MobileDetailForText;
                                                    detailLocale.MobileDetail.Add(new ProductDetailNewForText() { Content = temp.Content });
                                                }
                                            }
                                        }
                                        product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(new DeTailLocale[] { detailLocale });
                                    }
                                    // Dynamic web detail blocks are removed when their ModuleId is
                                    // not among the shop's online modules. They are collected
                                    // first and removed afterwards, because removing from
                                    // WebDetail while iterating it would break the loop.
                                    if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var item in product.DetailSourceList)
                                        {
                                            if (item.WebDetail.IsEmptyAndGreaterThanZero())
                                            {
                                                List<ProductDetailNewForDynamic> removeDynamic = new List<ProductDetailNewForDynamic>();
                                                foreach (var Detail in item.WebDetail)
                                                {
                                                    if (Detail is ProductDetailNewForDynamic)
                                                    {
                                                        ProductDetailNewForDynamic Detaildynamic = Detail as ProductDetailNewForDynamic;
                                                        if (productDetailModule.ProductDetailModuleInfos.FirstOrDefault(o => o.Id == Detaildynamic.ModuleId) == null)
                                                            removeDynamic.Add(Detaildynamic);
                                                    }
                                                }
                                                if (removeDynamic.IsEmptyAndGreaterThanZero())
                                                {
                                                    removeDynamic.ForEach(o => { item.WebDetail.Remove(o); });
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }

                                //不同语言的币种处理,发布的时候通过后台的本地化方法获取主图片作为产品主图
                                try
                                {
                                    if (dataRow[42] != null)
                                    {
                                        string cell = dataRow[42].ToString();
                                        // A currency that differs from the shop's currency is
                                        // passed to UpdateCurrency with both codes; otherwise the
                                        // cell value is stored as is. If anything here throws, the
                                        // product is updated from USD to the shop currency
                                        // instead.
                                        if (currentShop.Currency != null && cell != currentShop.Currency)
                                        {

                                            Product.EnsureInstance(currentShop).UpdateCurrency(product, cell, currentShop.Currency);
                                        }
                                        else
                                        {
                                            product.Currency = cell;
                                        }
                                    }
                                }
                                catch
                                {
                                    Product.EnsureInstance(currentShop).UpdateCurrency(product, "USD", currentShop.Currency);
                                }
                                //视频音频
                                try
                                {
                                    if (dataRow[43] != null && dataRow[44] != null)
                                    {
                                        string mediaId = dataRow[43].ToString();
                                        string posterUrl = dataRow[44].ToString();
                                        // A video entry is created only when both the media ID and
                                        // the poster URL are non-blank.
                                        if (!string.IsNullOrWhiteSpace(mediaId) && !string.IsNullOrWhiteSpace(posterUrl))
                                        {
                                            product.VideoInfos = new Entity.VideoInfo[] { new Entity.VideoInfo() { MediaId = mediaId, PosterUrl = posterUrl } };
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                try
                                {
                                    if (dataRow[46] != null)
                                    {
                                        string videoPath = dataRow[46].ToString();
                                        // A path to a local video file is uploaded and the
                                        // returned URL stored; any other text is stored as the
                                        // video URL directly.
                                        if (File.Exists(videoPath))
                                        {
                                            product.VideoUrl = _dataHelper.LocalUpload(videoPath, currentShop);
                                        }
                                        else
                                        {
                                            product.VideoUrl = dataRow[46].ToString();
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    if (dataRow[47] != null)
                                    {
                                        product.MsrEuId = dataRow[47].ToString();
                                    }
                                }
                                catch (Exception)
                                {
                                }
                                try
                                {
                                    if (dataRow[48] != null)
                                    {
                                        product.QualificationStruct = JsonConvert.DeserializeObject<CategoryQualification[]>(dataRow[48].ToString())?.ToList();
                                    }
                                }
                                catch
                                {
                                }

                                // Marking the product Changed before the save flags it as edited
                                // locally.
                                product.LocalState = Entity.LocalState.Changed;

                                // The online state and source list come from a local summary
                                // product with the same ID. Rows without an ID match nothing, so
                                // both stay null.
                                AliProductItem ali = Product.EnsureInstance(currentShop).SummaryProducts.Where(n => n.ProductId == product.ProductId && product.ProductId.HasValue).FirstOrDefault();
                                product.OnlineState = ali?.OnlineState;
                                product.SourceList = ali?.SourceList;
                                if (product.SourceList == null && product.Source != null)
                                {
                                    Uri url;
                                    string urlanswer = product.Source.ToString();
                                    List<AliProductSource> sources = new List<AliProductSource>();
                                    MatchCollection map = (new Regex("(http|https)://([\\w-]+\\.)+[\\w-]+(/?[\\w- ./?%&=]*)", RegexOptions.IgnoreCase)).Matches(urlanswer);
                                    for (int index2 = 0; index2 < map.Count; ++index2)
                                    {
                                        if (Uri.TryCreate(StringUtility.CompletionUri(map[index2].Groups[0].Value), UriKind.Absolute, out url))
                                        {
                                            sources.Add(new AliProductSource() { Title = url.Host, Uri = url.AbsoluteUri });
                                        }
                                        else
                                        {
                                            sources.Add(new AliProductSource() { Title = map[index2].Groups[0].Value, Uri = map[index2].Groups[0].Value });
                                        }
                                    }
                                    product.SourceList = sources.ToArray();
                                }

                                // Saves the product locally. Only products that reach this point
                                // are counted and later uploaded.
                                Product.EnsureInstance(currentShop).EnsureLocalLatest(product);
                                returnResult.Add(product);
                            }
                            catch (SaveProductImagesErrorException)
                            {
                                //继续导入下一个产品
                                continue;
                            }
                        }
                        //选择批量上传图片到OSS服务器
                        ThreadProxy.Execute(Product.EnsureInstance(currentShop).UploadProductImgByOss, returnResult.Select(p => { return p.ID; }).ToList());
                        task.Message = string.Format("已成功导入{0}个产品", returnResult.Count);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    // The unpacked packet is deleted in every case after unpacking was attempted,
                    // including cancel and rights-check returns.
                    Directory.Delete(tempPath, true);
                }
            }
        }
        /// <summary>
        /// 判断分组是否属于本店铺
        /// </summary>
        /// <param name="aliProductGroups"></param>
        /// <param name="GroupIds"></param>
        public bool IsGroup(ReadOnlyCollection<AliProductGroup> aliProductGroups, long GroupIds)
        {
            // Depth-first search of the group tree: a group matches by its own Id or through its
            // ChildGroups, which are searched the same way. Example: with group 1 holding child 7,
            // looking for 7 checks 1, then recurses and finds 7.
            if (aliProductGroups.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in aliProductGroups)
                {
                    if (item.Id == GroupIds || IsGroup(item.ChildGroups, GroupIds))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
