/*
 * Builds an Excel export of DHgate invoices. GetSheets offers three sheet definitions (invoice,
 * package, product), whose columns are the DH-flagged values of the matching field enums. Export
 * writes each sheet that has selected columns into one workbook and saves it to disk. For each
 * sheet, Export picks a row source and a column factory by the sheet's data source: invoices are
 * used as given, while packages and products are flattened out of every invoice first. Each
 * factory turns a selected ExportColumn into an ExcelColumn whose lambda reads one cell value from
 * a row object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Excel;
using JSON.GTA.DHGate.Entity;
using NPOI.SS.UserModel;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 导出业务逻辑类
    /// </summary>
    public class OrderExportBLL
    {
        /// <summary>
        /// 获取可支持导出的工作表
        /// </summary>
        /// <returns>工作表</returns>
        public ExportSheet[] GetSheets()
        {
            // Enum.GetValues lists every field in declared order, and CreateItems wraps them as
            // ExportColumns. Only those with IsDH set are kept, so an enum member without that
            // flag never appears as a choice.
            var invoiceSheet =
                new List<ExportColumn>(
                    ExportColumn.CreateItems((from ExportOrderFields item in Enum.GetValues(typeof (ExportOrderFields))
                        select item).ToArray()).Where(t => t.IsDH));

            var packageSheet = new List<ExportColumn>(
                ExportColumn.CreateItems
                    ((from ExportOrderPackageFields item in Enum.GetValues(typeof (ExportOrderPackageFields))
                        select item).ToArray()).Where(t => t.IsDH));

            var productSheet = new List<ExportColumn>(
                ExportColumn.CreateItems
                    ((from ExportOrderProductFields item in Enum.GetValues(typeof (ExportOrderProductFields))
                        select item).ToArray()).Where(t => t.IsDH));
            // Sheets come back in the fixed order invoice, package, product. Export later switches
            // on each sheet's DataSouece, so any source listed here needs a matching case there.
            return new[]
            {
                new ExportSheet(ExportDataSource.OrderInvoice, invoiceSheet.ToArray()),
                new ExportSheet(ExportDataSource.OrderPackageInvoice, packageSheet.ToArray()),
                new ExportSheet(ExportDataSource.OrderProduct, productSheet.ToArray()),
            };
        }

        /// <summary>
        /// Writes the selected sheets for the given orders to saveFile, handling sheets in array
        /// order. A sheet whose DataSouece has no case throws ArgumentOutOfRangeException; because
        /// the stream is already open, the target file then exists but the workbook is never
        /// written into it.
        /// </summary>
        public void Export(ExportSheet[] sheets, string saveFile, DHInvoice[] orders)
        {
            // FileMode.Create makes a new file or truncates an existing one, and this happens
            // before any sheet is built.
            using (var fileStream = new FileStream(saveFile, FileMode.Create))
            {
                // Only the extension of saveFile, such as ".xlsx", is passed to CreateWorkbook.
                var book = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                // One dictionary serves the whole workbook. It is passed by ref to every sheet's
                // Export, so counts recorded by an earlier sheet are visible to later ones.
                var nameCounts = new Dictionary<string, int>();
                foreach (var sheet in sheets)
                {
                    // A sheet with null or zero selected columns is skipped entirely. If every
                    // sheet is skipped, the workbook is still written, with none of them in it.
                    if (sheet.SelectedColumns == null || sheet.SelectedColumns.Length <= 0) continue;
                    switch (sheet.DataSouece)
                    {
                        case ExportDataSource.OrderInvoice:
                            sheet.Export(book, orders, ref nameCounts, GetExcelColumnForOrder, false);
                            break;
                        case ExportDataSource.OrderPackageInvoice:
                            // Packages are flattened from all invoices before export, giving one
                            // row per package rather than one per invoice.
                            sheet.Export(book, GetOrderPackage(orders), ref nameCounts, GetExcelColumnForOrderPackage, false);
                            break;
                        case ExportDataSource.OrderProduct:
                            // Products are flattened the same way, giving one row per product
                            // across all invoices.
                            sheet.Export(book, GetOrderProduct(orders), ref nameCounts, GetExcelColumnForOrderProduct, false);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("DataSouece");
                    }
                }
                // Write must come after all sheets are added. The workbook goes into the stream,
                // which the using block then disposes.
                book.Write(fileStream);
                book.Close();
            }

        }

        #region 具体字段

        /// <summary>
        /// Maps an invoice-sheet column to a cell reader by casting column.Id to ExportOrderFields.
        /// A null column throws ArgumentNullException, and an Id without a case throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ExcelColumn<DHInvoice> GetExcelColumnForOrder(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderFields)column.Id)
            {
                case ExportOrderFields.OrderId:                   //订单ID
                    // The order id comes from the first entry of ContainOrders, so an invoice
                    // holding several orders shows only the first one's id.
                    return new ExcelColumn<DHInvoice>(column, o => o.ContainOrders[0].OrderId.ToString());
                case ExportOrderFields.StartedDate:               //下单时间
                    return new ExcelColumn<DHInvoice>(column, o => o.StartedDate);
                case ExportOrderFields.PayDate:                   //付款时间
                    return new ExcelColumn<DHInvoice>(column, o => o.PayDate);
                case ExportOrderFields.DeliverTime:               //履约时间
                    return new ExcelColumn<DHInvoice>(column, o => o.DeliverTime);
                case ExportOrderFields.DisplayTotalStatus:        //订单状态
                    return new ExcelColumn<DHInvoice>(column, o => o.DisplayTotalStatus);
                case ExportOrderFields.TotalPrice:                //订单金额
                    return new ExcelColumn<DHInvoice>(column, o => o.TotalPrice);
                case ExportOrderFields.TotalGrossWeight:          //订单总重量
                    // This and the next three totals are summed over each invoice's
                    // ContainProducts, and an invoice with no products gives 0. For example, two
                    // products with gross weights 0.2 and 0.3 give 0.5.
                    return new ExcelColumn<DHInvoice>(column, o => o.ContainProducts.Sum(n => n.GrossWeight));
                case ExportOrderFields.TotalQuantity:             //商品数量
                    return new ExcelColumn<DHInvoice>(column, o => o.ContainProducts.Sum(n => n.Quantity));
                case ExportOrderFields.TotalDeclareValue:         //商品申报总价
                    return new ExcelColumn<DHInvoice>(column, o => o.ContainProducts.Sum(n => n.DeclareValue));
                case ExportOrderFields.TotalDeclareWeight:        //商品申报重量
                    return new ExcelColumn<DHInvoice>(column, o => o.ContainProducts.Sum(n => n.DeclareWeight));
                case ExportOrderFields.ReceiverName:              //收件人姓名
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.Name);
                case ExportOrderFields.ReceiverAddressLine:       //收件人地址
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.AddressLine);
                case ExportOrderFields.ReceiverAddressAll:        //收件人整体地址
                    // Joins four receiver fields with commas: line L, city C, state S and country
                    // N give "L,C,S,N". Concatenation turns a null field into empty text, so a
                    // missing city gives "L,,S,N".
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.AddressLine + "," + o.Receiver.City + "," + o.Receiver.State + "," + o.Receiver.Country);
                case ExportOrderFields.ReceiverCountry:           //收货国家
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.Country);
                case ExportOrderFields.ReceiverState:             //收货州/省
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.State);
                case ExportOrderFields.ReceiverCity:              //收货城市
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.City);
                case ExportOrderFields.ReceiverPostalCode:        //邮编
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.PostalCode);
                case ExportOrderFields.ReceiverTelphone:          //收货人联系电话
                    return new ExcelColumn<DHInvoice>(column, o => o.Receiver.Tel);
                case ExportOrderFields.ShippingType:              //物流服务
                    return new ExcelColumn<DHInvoice>(column, o => o.ShippingType);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Follows the same pattern as GetExcelColumnForOrder but for package rows, casting
        /// column.Id to ExportOrderPackageFields. Null and unknown columns throw the same way.
        /// </summary>
        private ExcelColumn<DHPackage> GetExcelColumnForOrderPackage(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderPackageFields)column.Id)
            {
                case ExportOrderPackageFields.GTInvoiceId:            //GTInvoice
                    // A package reaches its invoice through OwnerInvoice and shows that invoice's
                    // first contained order id. This is the same value as the invoice sheet's
                    // OrderId column, so package rows carry the invoice sheet's key.
                    return new ExcelColumn<DHPackage>(column, o => o.OwnerInvoice.ContainOrders[0].OrderId.ToString());
                case ExportOrderPackageFields.WlbPackageId:           //物流宝包裹ID
                    return new ExcelColumn<DHPackage>(column, o => o.PackageId.ToString());
                case ExportOrderPackageFields.TrackingNumber:         //国际物流跟踪号
                    return new ExcelColumn<DHPackage>(column, o => o.TrackingNumber);
                case ExportOrderPackageFields.GrossWeight:            // 包裹称重重量
                    return new ExcelColumn<DHPackage>(column, o => o.GrossWeight);
                case ExportOrderPackageFields.ShippingType:           // 渠道名称
                    return new ExcelColumn<DHPackage>(column, o => o.ShippingType);
                case ExportOrderPackageFields.ShippingRemark:         // 物流备注
                    return new ExcelColumn<DHPackage>(column, o => o.ShippingRemark);
                case ExportOrderPackageFields.LogisticsCompany:       //物流公司
                    return new ExcelColumn<DHPackage>(column, o => o.LogisticsCompany);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Flattens the packages of every invoice into one array, keeping invoices in input order
        /// and each invoice's packages in their own order. For example, invoices with 2 and 1
        /// packages give 3 rows. An invoice listed twice contributes its packages twice.
        /// </summary>
        private DHPackage[] GetOrderPackage(DHInvoice[] orders)
        {
            var temp = new List<DHPackage>();
            foreach (var order in orders)
            {
                temp.AddRange(order.ContainPackages);
            }
            return temp.ToArray();
        }

        /// <summary>
        /// This is the product-sheet counterpart, casting column.Id to ExportOrderProductFields.
        /// Null and unknown columns throw as in the other two factories.
        /// </summary>
        private ExcelColumn<DHOrderProduct> GetExcelColumnForOrderProduct(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderProductFields)column.Id)
            {
                case ExportOrderProductFields.GTInvoiceId:            //GT物流系统Invoice_Id
                    // Unlike the package sheet, this id comes straight from the product's
                    // OwnerOrder, not from the first order of an invoice.
                    return new ExcelColumn<DHOrderProduct>(column, o => o.OwnerOrder.OrderId.ToString());
                case ExportOrderProductFields.DHProductId:            //DHgate产品id
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ProductId);
                case ExportOrderProductFields.ReFISprodCode:          //REF币ISP平台产品编码
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ImageFullUrl);
                case ExportOrderProductFields.SkuId:                  //产品skuID
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ImageFullUrl);
                case ExportOrderProductFields.SkuCode:                //产品SKU编码
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ImageFullUrl);
                case ExportOrderProductFields.ProductUrl:             //商品外链
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ImageUrl);
                case ExportOrderProductFields.ProductName:            //产品名称
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ProductName);
                case ExportOrderProductFields.PurchasePriceCNY:       //产品采购价
                    return new ExcelColumn<DHOrderProduct>(column, o => o.TargetPrice);
                case ExportOrderProductFields.Amount:                 //购买数量以及单位
                    // Joins quantity and unit with a slash: a quantity of 3 gives "3/" followed by
                    // the MeasureId text.
                    return new ExcelColumn<DHOrderProduct>(column, o => o.Quantity + "/" + o.MeasureId);
                case ExportOrderProductFields.Quantity:               //产品数量
                    return new ExcelColumn<DHOrderProduct>(column, o => o.Quantity);
                case ExportOrderProductFields.MeasureId:              //产品单位
                    return new ExcelColumn<DHOrderProduct>(column, o => o.MeasureId);
                case ExportOrderProductFields.PackingQuantity:        //包装数量
                    return new ExcelColumn<DHOrderProduct>(column, o => o.PackingQuantity);
                case ExportOrderProductFields.SkuCode2:               //产品SKU编码
                    return new ExcelColumn<DHOrderProduct>(column, o => o.SkuCode);
                case ExportOrderProductFields.ProAttrDTOLst:          //产品属性
                    return new ExcelColumn<DHOrderProduct>(column, o => o.ProAttrDTOLst);
                case ExportOrderProductFields.ShippingType:           //贸易条款
                    // This case and the next two read order-level values through OwnerOrder, so
                    // the same value repeats on every product row of one order.
                    return new ExcelColumn<DHOrderProduct>(column, o => o.OwnerOrder.ShippingType);
                case ExportOrderProductFields.ShippingPreReference:   //订单备注
                    return new ExcelColumn<DHOrderProduct>(column, o => o.OwnerOrder.Remark);
                case ExportOrderProductFields.TotalPrice:             //订单总价
                    return new ExcelColumn<DHOrderProduct>(column, o => o.OwnerOrder.TotalPrice);
                case ExportOrderProductFields.DeclaredNameCN:         //申报名(中文)
                    return new ExcelColumn<DHOrderProduct>(column, o => o.DeclaredNameCn);
                case ExportOrderProductFields.DeclaredNameEN:         //申报名(英文)
                    return new ExcelColumn<DHOrderProduct>(column, o => o.DeclaredNameEn);
                case ExportOrderProductFields.DeclaredValue:          //申报价值
                    return new ExcelColumn<DHOrderProduct>(column, o => o.DeclareWeight);
                case ExportOrderProductFields.DeclaredNameEN2:        //申报品名(英文)
                    return new ExcelColumn<DHOrderProduct>(column, o => o.DeclaredNameEn);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Flattens ContainProducts of every invoice in input order, one row per product. For
        /// example, invoices with 3 and 2 products give 5 rows, and the export order matches the
        /// invoice order.
        /// </summary>
        private DHOrderProduct[] GetOrderProduct(DHInvoice[] orders)
        {
            var temp = new List<DHOrderProduct>();
            foreach (var order in orders)
            {
                temp.AddRange(order.ContainProducts);
            }
            return temp.ToArray();
        }

        #endregion
    }
}
