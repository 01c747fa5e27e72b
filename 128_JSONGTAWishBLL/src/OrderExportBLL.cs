/*
 * Builds the Excel export of Wish orders as two sheets: one of invoices (WishInvoice) and one of
 * the single orders inside them (WishOrder). GetSheets offers the columns named in the two static
 * field arrays. The caller chooses columns and passes the sheets back to Export. Export hands the
 * sheets to ExportSheet.ExportBook, which calls back once per sheet. The callback picks the row
 * source from the sheet's data source and passes the matching column factory, which turns each
 * chosen column id into a function that reads a cell value from one row object. Both factories
 * throw for any id they have no case for.
 */
using System;
using System.Linq;
using JSON.GTA.Excel;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// Wish 订单导出（126 OrderManage 的 Excel 模板导出）：订单表一行一张发货单，商品表一行一个订单（商品）。
    /// 可选的列为 Wish 发货单有值的字段。
    /// </summary>
    public class OrderExportBLL
    {
        /// <summary>
        /// The invoice-sheet columns offered for selection. Each entry needs a matching case in
        /// GetColumnForInvoice, or exporting that column throws.
        /// </summary>
        private static readonly ExportOrderFields[] InvoiceFields =
        {
            ExportOrderFields.OrderId, ExportOrderFields.NickName, ExportOrderFields.OrderStart, ExportOrderFields.OrderStatus,
            ExportOrderFields.OrderAmount, ExportOrderFields.LogisticsFee, ExportOrderFields.GoodsQuantity, ExportOrderFields.SKU,
            ExportOrderFields.Consignee, ExportOrderFields.DetailAddress, ExportOrderFields.COUNTRY, ExportOrderFields.COUNTRYCODE,
            ExportOrderFields.Province, ExportOrderFields.City, ExportOrderFields.Zipcode, ExportOrderFields.Telphone,
            ExportOrderFields.TrackingNo, ExportOrderFields.Logistics, ExportOrderFields.Remark,
        };

        /// <summary>
        /// The product-sheet columns offered for selection. Each entry needs a matching case in
        /// GetColumnForOrder, or exporting that column throws.
        /// </summary>
        private static readonly ExportOrderProductFields[] ProductFields =
        {
            ExportOrderProductFields.OrderId, ExportOrderProductFields.ShopProductId, ExportOrderProductFields.ThirdPartySKU,
            ExportOrderProductFields.ProdcutName, ExportOrderProductFields.SkuInfo, ExportOrderProductFields.UnitCost,
            ExportOrderProductFields.ProductQty, ExportOrderProductFields.PayAmount, ExportOrderProductFields.Url,
        };

        /// <summary>
        /// 获取可支持导出的工作表
        /// </summary>
        public ExportSheet[] GetSheets()
        {
            // Each call builds new sheet objects, so a selection made on one set does not carry
            // over to the next call.
            return new[]
            {
                new ExportSheet(ExportDataSource.OrderInvoice, ExportColumn.CreateItems(InvoiceFields)),
                new ExportSheet(ExportDataSource.OrderProduct, ExportColumn.CreateItems(ProductFields)),
            };
        }

        /// <summary>
        /// Writes the sheets that have selected columns into the file (format by its extension).
        /// </summary>
        public void Export(ExportSheet[] sheets, string saveFile, WishInvoice[] invoices)
        {
            ExportSheet.ExportBook(sheets, saveFile, (sheet, book, sheetNames) =>
            {
                switch (sheet.DataSouece)
                {
                    case ExportDataSource.OrderInvoice:
                        // One row per invoice, in the order the invoices array holds them.
                        sheet.Export(book, invoices, ref sheetNames, GetColumnForInvoice, false);
                        break;
                    case ExportDataSource.OrderProduct:
                        // Orders from all invoices are flattened into a single row list in invoice
                        // order, and an invoice with a null OrderList adds no rows. For example,
                        // invoices holding 2 and 3 orders give 5 product rows.
                        sheet.Export(book, invoices.SelectMany(i => i.OrderList ?? new WishOrder[0]).ToArray(), ref sheetNames, GetColumnForOrder, false);
                        break;
                    default:
                        // Reached only for a data source other than the two that GetSheets
                        // creates.
                        throw new ArgumentOutOfRangeException("DataSouece");
                }
            });
        }

        /// <summary>
        /// Maps one chosen invoice column to its value reader. Readers guard against a null order
        /// list or receiver, so such an invoice yields empty cells instead of an exception.
        /// </summary>
        private static ExcelColumn<WishInvoice> GetColumnForInvoice(ExportColumn column)
        {
            switch ((ExportOrderFields)column.Id)
            {
                case ExportOrderFields.OrderId:
                    // An invoice can hold several orders, so their ids are joined with commas:
                    // orders A1 and A2 give "A1,A2". A null list gives an empty string.
                    return new ExcelColumn<WishInvoice>(column, o => string.Join(",", (o.OrderList ?? new WishOrder[0]).Select(t => t.OrderID)));
                case ExportOrderFields.NickName:
                    return new ExcelColumn<WishInvoice>(column, o => o.ShopName);
                case ExportOrderFields.OrderStart:
                    // The earliest order time stands for the whole invoice. Min is only reached
                    // when at least one order exists, and otherwise the cell is null.
                    return new ExcelColumn<WishInvoice>(column, o => o.OrderList == null || o.OrderList.Length == 0 ? (object)null : o.OrderList.Min(t => t.OrderTime));
                case ExportOrderFields.OrderStatus:
                    // Written as the enum member's name, not its number.
                    return new ExcelColumn<WishInvoice>(column, o => o.OnlineState.ToString());
                case ExportOrderFields.OrderAmount:
                    return new ExcelColumn<WishInvoice>(column, o => o.TotalAmount);
                case ExportOrderFields.LogisticsFee:
                    return new ExcelColumn<WishInvoice>(column, o => o.Shipping);
                case ExportOrderFields.GoodsQuantity:
                    return new ExcelColumn<WishInvoice>(column, o => o.Quantity);
                case ExportOrderFields.SKU:
                    return new ExcelColumn<WishInvoice>(column, o => o.Skus);
                case ExportOrderFields.Consignee:
                    // This and the following address columns each test Receiver for null, so an
                    // invoice without a receiver leaves all of them blank.
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.ReceiverName);
                case ExportOrderFields.DetailAddress:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.Address);
                case ExportOrderFields.COUNTRY:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.CountryName);
                case ExportOrderFields.COUNTRYCODE:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.Country);
                case ExportOrderFields.Province:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.State);
                case ExportOrderFields.City:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.City);
                case ExportOrderFields.Zipcode:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.ZipCode);
                case ExportOrderFields.Telphone:
                    return new ExcelColumn<WishInvoice>(column, o => o.Receiver == null ? null : o.Receiver.PhoneNumber);
                case ExportOrderFields.TrackingNo:
                    return new ExcelColumn<WishInvoice>(column, o => o.TrackingNumber);
                case ExportOrderFields.Logistics:
                    return new ExcelColumn<WishInvoice>(column, o => o.ShippingProvider);
                case ExportOrderFields.Remark:
                    return new ExcelColumn<WishInvoice>(column, o => o.LocalRemark);
                default:
                    // Thrown for any column id not listed in InvoiceFields.
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Maps one chosen product column to its value reader for a single WishOrder row.
        /// </summary>
        private static ExcelColumn<WishOrder> GetColumnForOrder(ExportColumn column)
        {
            switch ((ExportOrderProductFields)column.Id)
            {
                case ExportOrderProductFields.OrderId:
                    // Repeats the order id on every product row so that rows can be matched to
                    // invoices.
                    return new ExcelColumn<WishOrder>(column, o => o.OrderID);
                case ExportOrderProductFields.ShopProductId:
                    return new ExcelColumn<WishOrder>(column, o => o.ProductID);
                case ExportOrderProductFields.ThirdPartySKU:
                    return new ExcelColumn<WishOrder>(column, o => o.SKU);
                case ExportOrderProductFields.ProdcutName:
                    return new ExcelColumn<WishOrder>(column, o => o.ProductName);
                case ExportOrderProductFields.SkuInfo:
                    return new ExcelColumn<WishOrder>(column, o => o.SkuDisplayText);
                case ExportOrderProductFields.UnitCost:
                    return new ExcelColumn<WishOrder>(column, o => o.Price);
                case ExportOrderProductFields.ProductQty:
                    return new ExcelColumn<WishOrder>(column, o => o.Quantity);
                case ExportOrderProductFields.PayAmount:
                    // The paid amount column reads the order's total.
                    return new ExcelColumn<WishOrder>(column, o => o.OrderTotal);
                case ExportOrderProductFields.Url:
                    return new ExcelColumn<WishOrder>(column, o => o.ProductUrl);
                default:
                    // Thrown for any column id not listed in ProductFields.
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
    }
}
