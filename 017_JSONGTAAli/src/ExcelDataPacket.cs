/*
 * Imports products from a spreadsheet file into the current shop's local product store.
 * ProductDataPacket.Import first calls CanImprot. It then calls Import with a null task, which
 * only queues a GTATask whose action is this same Import. On the run with a task, the user maps
 * sheet columns in a dialog fed by GetExcelMappingColumn. ImportExcelBLL then turns the same rows
 * into an AliProduct array and a CustomColumn array, which are read side by side by index. Plain
 * columns come straight from the AliProduct rows, while the CC columns are converted by
 * DataPacketHelper or inline code before each product is saved through EnsureLocalLatest.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using System.Windows;
using JSON.GTA.ComponentModel;
using JSON.DataTableConverter;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.Exceptions;
namespace JSON.GTA.Ali
{
    class ExcelDataPacket : ProductDataPacket
    {
        /// <summary>
        /// Shared by every row of one import; builds image, photo and property values from raw cell
        /// text.
        /// </summary>
        DataPacketHelper _dataHelper = new DataPacketHelper();

        /// <summary>
        /// Returns true only for a path whose extension is exactly ".xls" (a case-sensitive
        /// comparison) and whose content, read as text, is non-empty.
        /// </summary>
        protected override bool CanImprot(string packetFile)
        {
            string excelPath = "";

            // For any other extension excelPath stays empty, the StreamReader constructor throws
            // on the empty path, and the catch turns that into false.
            if (Path.GetExtension(packetFile) == ".xls")
            {
                excelPath = packetFile;
            }

            try
            {
                using (StreamReader sr = new StreamReader(excelPath))
                {
                    var excelContent = sr.ReadToEnd();

                    if (!string.IsNullOrEmpty(excelContent))
                    {
                        return true;
                    }
                }

                return false;
            }

            catch
            {
                // Also covers a missing or locked file, so a file in use reports false and the
                // caller moves on to the next packet type.
                return false; ;
            }
        }

        protected override void Export(string savePath, JSON.GTA.Ali.Entity.AliProductItem[] productList, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            // ProductDataPacket.Export only ever uses AliProductDataPacket, so this override is
            // not reached from there.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Receives the cells of the columns whose AttrName ends in CC, whose property names match
        /// these members; ImportExcelBLL fills this type from the same column list and data as
        /// AliProduct, and Import pairs row i of both arrays.
        /// </summary>
        class CustomColumn
        {
            public string ImagesCC { get; set; }
            public string GroupIdsCC { get; set; }
            public string PropertyListCC { get; set; }

            public string CustomPropertyListCC { get; set; }

            public string PackageTypeCC { get; set; }

            /// <summary>
            /// Read as a number, then clamped to 0..255 before it is stored in the byte
            /// DeliveryTime.
            /// </summary>
            public long DeliveryTimeCC { get; set; }

            public string MobileDetailCC { get; set; }
        }

        /// <summary>
        /// Builds the column list shown by the mapping dialog: DisplayName is the sheet header text
        /// and AttrName the property to fill on AliProduct or CustomColumn. Only ID and Subject are
        /// marked required.
        /// </summary>
        private List<ExcelMappingColumn> GetExcelMappingColumn() {

            List<ExcelMappingColumn> columns = new List<ExcelMappingColumn>();
            CustomColumn customColumn = new CustomColumn();
            AliProduct product = new AliProduct();

            // Kept first in the list: Import reads Item1[0].IsCheckBox as the update-existing
            // switch, and this is the only column created with IsCheckBox set to true.
            columns.Add(new ExcelMappingColumn { DisplayName = "产品序号", AttrName = "ID", IsRequired = true , IsCheckBox = true , IsShowCheckBox = false ,IsEnabled = true});
            columns.Add(new ExcelMappingColumn { DisplayName = "产品名称", AttrName = "Subject", IsRequired = true, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "商品图片", AttrName = "ImagesCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = true, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品分类", AttrName = "CategoryId", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品分组", AttrName = "GroupIdsCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品描述", AttrName = "Detail", IsRequired = false, IsCheckBox = false, IsShowCheckBox = true, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品手机描述", AttrName = "MobileDetailCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "系统属性", AttrName = "PropertyListCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "自定义属性", AttrName = "CustomPropertyListCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "计量单位", AttrName = "UnitID", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "销售方式", AttrName = "PackageTypeCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "每包数量", AttrName = "LotNum", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "零售价", AttrName = "ProductPrice", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "是否支持批发价", AttrName = "IsBulk", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "批发最小数量", AttrName = "BulkOrder", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "批发优惠百分比", AttrName = "BulkDiscount", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "交货时间", AttrName = "DeliveryTimeCC", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "商家编码", AttrName = "SkuCode", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品包装后的重量", AttrName = "GrossWeight", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品包装尺寸(长)", AttrName = "PackageLength", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品包装尺寸(宽)", AttrName = "PackageWidth", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "产品包装尺寸(高)", AttrName = "PackageHeight", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "运费模板", AttrName = "FreightTemplateId", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "有效期", AttrName = "WsValidNum", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "数据来源", AttrName = "Source", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });
            columns.Add(new ExcelMappingColumn { DisplayName = "库存", AttrName = "IpmSkuStock", IsRequired = false, IsCheckBox = false, IsShowCheckBox = false, IsEnabled = true });

            return columns;
        }

        /// <summary>
        /// Runs twice per import: first with a null task only to queue itself, then with the queued
        /// task, whose Message reports the outcome.
        /// </summary>
        protected override void Import(string packetFile, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task)
        {
            if (task == null)
            {
                // The task carries this method plus packetFile and currentShop as its parameters,
                // so no product work happens on this first call.
                task = new JSON.GTA.Tasks.GTATask(currentShop + " - 导入产品", new Action<string, JSON.GTA.Entity.OnlineShop, JSON.GTA.Tasks.GTATask>(this.Import), true, true);
                task.AddMethodParas(packetFile);
                task.AddMethodParas(currentShop);
                JSON.GTA.Tasks.TaskEngine.AddTask(task);
                return;
            }

            // When the dialog returns null nothing is imported and task.Message is left unchanged;
            // Item1 is the column list whose AttrValue and IsCheckBox drive the steps below.
            var data = JSON.GTA.ControlLibrary.ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportExcelData", packetFile);

            if (data != null)
            {
                IList<AliProduct> products = new List<AliProduct>();

                // The import is gated by a module check; when it fails, only the task message is
                // set and no product is touched.
                if (JSON.GTA.BLL.VerifyHelper.VerifyAli(JSON.GTA.API.Contract.Modules.BezierProduct, false, true))
                {

                    JSON.GTA.BLL.ImportExcelBLL importExcelBLL = new JSON.GTA.BLL.ImportExcelBLL();
                    AliProduct[] productList = importExcelBLL.GetTableSource<JSON.GTA.Ali.Entity.AliProduct>(data.Item1, data.Item2);
                    bool isUpdateProduct = data.Item1[0].IsCheckBox;
                    // Built from the same column list and data as productList, so
                    // customProductList[i] holds the CC values of the row that produced
                    // productList[i].
                    CustomColumn[] customProductList = importExcelBLL.GetTableSource<CustomColumn>(data.Item1, data.Item2);

                    for (int i = 0; i < productList.Count(); i++)
                    {
                        try
                        {
                            AliProduct newProduct = null;

                            // Update path: when updating is switched on and the row has a positive
                            // ID, the local product with that ID is loaded and the row's values
                            // are copied onto it through the column list. An ID of 0 or less, or
                            // one not found locally, falls through to the insert path.
                            if (isUpdateProduct && productList[i].ID > 0)
                            {
                                newProduct = JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop).GetLocalProductById(productList[i].ID);

                                if (newProduct != null)
                                {
                                    JSON.GTA.BLL.ImportExcelBLL.Clone<JSON.GTA.Ali.Entity.AliProduct>(productList[i], newProduct, data.Item1);
                                }
                            }


                            // Insert path: the parsed row itself becomes the product, with
                            // LocalState reset to None and OnlineState cleared, so no state read
                            // from the sheet is kept.
                            if (newProduct == null || !isUpdateProduct)
                            {
                                newProduct = productList[i];
                                newProduct.LocalState = JSON.GTA.Ali.Entity.LocalState.None;
                                newProduct.OnlineState = null;
                            }

                            CustomColumn customProduct = customProductList[i];

                            // Computed for every row, but only used when the image column's
                            // AttrValue is non-null.
                            string newImages = _dataHelper.GetImagesStr(customProduct.ImagesCC);


                            // Each CC block below runs only when that column's AttrValue is
                            // non-null; otherwise the product's current value is left as is, which
                            // keeps existing data on the update path.
                            if (data.Item1.FirstOrDefault(c => c.AttrName == "ImagesCC").AttrValue != null)
                            {
                                // Images are replaced, not merged, with photo entries built from
                                // the cell text.
                                newProduct.Images = null;
                                newProduct.Images = AliProductImage.Create(_dataHelper.GeneratePhotoInfo(newImages));
                            }


                            if (data.Item1.FirstOrDefault(c => c.AttrName == "GroupIdsCC").AttrValue != null)
                            {
                                // Cleared first, so an empty cell, or one with no numeric part,
                                // leaves the product with no groups.
                                newProduct.GroupIds = null;
                                var groupids = customProduct.GroupIdsCC;
                                if (!string.IsNullOrWhiteSpace(groupids))
                                {
                                    // Comma-separated IDs; parts that do not parse as long are
                                    // dropped, e.g. "12,abc,7" gives the groups 12 and 7.
                                    var ga = groupids.Split(',');
                                    List<long> gl = new List<long>();
                                    long gid = 0;
                                    foreach (var g in ga)
                                    {
                                        if (long.TryParse(g, out gid))
                                        {
                                            gl.Add(gid);
                                        }
                                    }

                                    if (gl.Count > 0)
                                    {
                                        newProduct.GroupIds = new SortReadOnlyCollection<long>(gl);
                                    }
                                }
                            }


                            if (data.Item1.FirstOrDefault(c => c.AttrName == "MobileDetailCC").AttrValue != null)
                            {
                                newProduct.MobileDetail = MobileDetail.CreateInstance(customProduct.MobileDetailCC);
                            }

                            if (data.Item1.FirstOrDefault(c => c.AttrName == "PropertyListCC").AttrValue != null)
                            {
                                // GenerateSystem receives productList[i], the row as parsed,
                                // together with the raw cell text.
                                newProduct.PropertyList = _dataHelper.GenerateSystem(productList[i], customProduct.PropertyListCC);
                            }

                            if (data.Item1.FirstOrDefault(c => c.AttrName == "CustomPropertyListCC").AttrValue != null)
                            {
                                newProduct.CustomPropertyList = _dataHelper.GenerateCustom(newProduct, customProduct.CustomPropertyListCC);
                            }

                            if (data.Item1.FirstOrDefault(c => c.AttrName == "PackageTypeCC").AttrValue != null)
                            {
                                // True only when the cell text exactly equals this literal; any
                                // other text, including an empty cell, gives false.
                                newProduct.PackageType = customProduct.PackageTypeCC == "打包出售";
                            }

                            if (data.Item1.FirstOrDefault(c => c.AttrName == "DeliveryTimeCC").AttrValue != null)
                            {
                                // DeliveryTime is a byte, so the value is clamped to 0..255: 300
                                // becomes 255, -3 becomes 0, and 7 stays 7.
                                long deliveryTime = customProduct.DeliveryTimeCC > 255 ? 255 : customProduct.DeliveryTimeCC;

                                if (deliveryTime > 255)
                                {
                                    newProduct.DeliveryTime = 255;
                                }
                                else if (deliveryTime < 0)
                                {
                                    newProduct.DeliveryTime = 0;
                                }
                                else
                                {
                                    newProduct.DeliveryTime = (byte)deliveryTime;
                                }
                            }

                            // Saved locally before it is counted. A
                            // SaveProductImagesErrorException anywhere in the row skips it, so the
                            // row is missing from products and from the final count, and the loop
                            // goes on; any other exception ends the import.
                            JSON.GTA.Ali.BLL.Product.EnsureInstance(currentShop).EnsureLocalLatest(newProduct);
                            products.Add(newProduct);
                        }
                        catch (SaveProductImagesErrorException)
                        {

                        }
                    }
                }
                else
                {
                    task.Message = "您没有开通该功能，请先购买后在使用。";
                    return;
                }

                // Counts only the rows that reached products, not every row in the sheet.
                task.Message = string.Format("已成功导入{0}个产品", products.Count);
            }
        }
    }
}
