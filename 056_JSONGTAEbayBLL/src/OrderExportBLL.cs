/*
 * Turns eBay invoices into an Excel workbook with up to three sheets, one each for orders,
 * packages and package products. GetSheets builds the default sheet layouts from the field enums.
 * Export walks the chosen sheets and, for each one with selected columns, flattens the invoices
 * into rows of the matching type. It pairs those rows with a column factory that maps each
 * selected field id to a value getter. All sheets go into one workbook, which is written to the
 * target file at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Excel;
using NPOI.SS.UserModel;

namespace JSON.GTA.Ebay.BLL
{
    public class OrderExportBLL
    {
        /// <summary>
        /// Builds the three sheet definitions in a fixed order (Order, OrderPackage, OrderProduct).
        /// Each holds every value of its field enum turned into an ExportColumn by CreateItems,
        /// keeping only the columns whose IsEbay flag is set.
        /// </summary>
        public ExportSheet[] GetSheets()
        {
            // Enum.GetValues returns an untyped Array, so Cast and ToArray turn it into a typed
            // array before it is handed to CreateItems.
            List<ExportColumn> list1 = new List<ExportColumn>(from t in ExportColumn.CreateItems((ExportOrderFields[])Enum.GetValues(typeof(ExportOrderFields)).Cast<ExportOrderFields>().ToArray()) where t.IsEbay select t);
            List<ExportColumn> list2 = new List<ExportColumn>(from t in ExportColumn.CreateItems((ExportOrderPackageFields[])Enum.GetValues(typeof(ExportOrderPackageFields)).Cast<ExportOrderPackageFields>().ToArray()) where t.IsEbay select t);
            List<ExportColumn> list3 = new List<ExportColumn>(from t in ExportColumn.CreateItems((ExportOrderProductFields[])Enum.GetValues(typeof(ExportOrderProductFields)).Cast<ExportOrderProductFields>().ToArray()) where t.IsEbay select t);

            return new ExportSheet[]
            {
                new ExportSheet(ExportDataSource.Order,list1.ToArray()),
                new ExportSheet(ExportDataSource.OrderPackage,list2.ToArray()),
                new ExportSheet(ExportDataSource.OrderProduct,list3.ToArray()),
            };
        }

        /// <summary>
        /// Writes one workbook holding each sheet that has selected columns, with rows taken from
        /// the given invoices. The sheets are built in the order of the array.
        /// </summary>
        public void Export(ExportSheet[] sheets, string saveFile, EbayInvoice[] orders)
        {
            // FileMode.Create truncates an existing file at this path or creates a new one.
            // Opening the file here means it is replaced even if building a sheet later throws.
            using (FileStream output = new FileStream(saveFile, FileMode.Create))
            {
                // The workbook is created from the save file's extension, so the extension the
                // caller picks matters.
                IWorkbook wb = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));

                // This one dictionary is passed by reference to every sheet export, so it is
                // shared across all the sheets written into this workbook.
                Dictionary<string, int> newsheet = new Dictionary<string, int>();

                foreach (var s in sheets)
                {
                    // A sheet whose SelectedColumns is null or empty is skipped and adds nothing
                    // to the workbook.
                    if (s.SelectedColumns != null && s.SelectedColumns.Length > 0)
                    {
                        switch (s.DataSouece)
                        {
                            // Each case pairs a row source with the column factory for the same
                            // row type. The two must match, since each factory builds getters only
                            // for its own entity type.
                            case ExportDataSource.Order:
                                // The rows are flattened again for each sheet, so two sheets with
                                // the same source each rebuild their row array.
                                s.Export(wb, GetOrder(orders), ref newsheet, GetExcelColumnForOrder);
                                break;
                            case ExportDataSource.OrderPackage:
                                s.Export(wb, GetOrderPackage(orders), ref newsheet, GetExcelColumnForOrderPackage);
                                break;
                            case ExportDataSource.OrderProduct:
                                s.Export(wb, GetOrderProduct(orders), ref newsheet, GetExcelColumnForOrderProduct);
                                break;
                            default:
                                // An unknown data source aborts the export after the output file
                                // has already been created.
                                throw new ArgumentOutOfRangeException("DataSouece");
                        }
                    }
                }

                // The workbook must be written before Close, and both happen inside the using
                // block so the stream is still open.
                wb.Write(output);
                wb.Close();
            }
        }

        /// <summary>
        /// Maps an order-sheet column to a getter on EbayOrder by casting column.Id to
        /// ExportOrderFields. An id with no case here throws ArgumentOutOfRangeException.
        /// </summary>
        private ExcelColumn<EbayOrder> GetExcelColumnForOrder(ExportColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            switch ((ExportOrderFields)column.Id)
            {
                case ExportOrderFields.OrderId: return new ExcelColumn<EbayOrder>(column, o => o.OrderID);
                case ExportOrderFields.TransactionCreatedTime: return new ExcelColumn<EbayOrder>(column, o => o.CreatedTime);
                case ExportOrderFields.TransactionPaidTime: return new ExcelColumn<EbayOrder>(column, o => o.PaidTime);
                case ExportOrderFields.TransactionShippedTime: return new ExcelColumn<EbayOrder>(column, o => o.ShippedTime);
                case ExportOrderFields.FreightCost: return new ExcelColumn<EbayOrder>(column, o => o.ShippingServiceCost);
                case ExportOrderFields.TotalAmount: return new ExcelColumn<EbayOrder>(column, o => o.Total);
                // This and the other item totals sum across all items in the order. For example,
                // items priced 3 and 4.5 give 7.5 for the row.
                case ExportOrderFields.ItemPrice: return new ExcelColumn<EbayOrder>(column, o => o.ItemArray.Sum(n => n.CurrentPrice));
                case ExportOrderFields.ItemWeight: return new ExcelColumn<Entity.EbayOrder>(column, o => o.ItemArray.Sum(n => n.Weight));
                case ExportOrderFields.ItemNumber: return new ExcelColumn<EbayOrder>(column, o => o.ItemNumber);
                case ExportOrderFields.ItemDeclaredValue: return new ExcelColumn<EbayOrder>(column, o => o.ItemArray.Sum(n => n.DeclaredValue));
                case ExportOrderFields.ItemDeclaredWeight: return new ExcelColumn<EbayOrder>(column, o => o.ItemArray.Sum(n => n.DeclaredWeight));
                case ExportOrderFields.ReceiverName: return new ExcelColumn<EbayOrder>(column, o => o.Address.Name);
                // Joins the two street lines with a comma even when the second is empty, so "Main
                // St" and "" give "Main St,".
                case ExportOrderFields.RecieverAddress: return new ExcelColumn<EbayOrder>(column, o => o.Address.Street1 + "," + o.Address.Street2);
                case ExportOrderFields.ReceiverFullAddress: return new ExcelColumn<EbayOrder>(column, o => o.Address.Address);
                case ExportOrderFields.ReceiverCountry: return new ExcelColumn<EbayOrder>(column, o => o.Address.CountryName);
                case ExportOrderFields.ReceiverProvince: return new ExcelColumn<EbayOrder>(column, o => o.Address.StateOrProvince);
                case ExportOrderFields.ReceiverCity: return new ExcelColumn<EbayOrder>(column, o => o.Address.CityName);
                case ExportOrderFields.ReceiverZipCode: return new ExcelColumn<EbayOrder>(column, o => o.Address.PostalCode);
                case ExportOrderFields.ReceiverPhone: return new ExcelColumn<EbayOrder>(column, o => o.Address.Phone);
                case ExportOrderFields.ShippingService: return new ExcelColumn<EbayOrder>(column, o => o.ShippingService);
                case ExportOrderFields.OrderRemark: return new ExcelColumn<EbayOrder>(column, o => o.Remark);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
        /// <summary>
        /// Flattens every invoice's ContainOrders into one array, in invoice order and then in the
        /// order within each invoice. An empty invoice array gives an empty array.
        /// </summary>
        private EbayOrder[] GetOrder(EbayInvoice[] orders)
        {
            List<EbayOrder> list = new List<EbayOrder>();

            foreach (var order in orders)
            {
                list.AddRange(order.ContainOrders);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Maps a package-sheet column to a getter on EbayPackage via ExportOrderPackageFields.
        /// Unmatched ids throw ArgumentOutOfRangeException.
        /// </summary>
        private ExcelColumn<EbayPackage> GetExcelColumnForOrderPackage(ExportColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            switch ((ExportOrderPackageFields)column.Id)
            {
                // A package has no order id of its own, so this reads the id of the first order in
                // the invoice that owns the package.
                case ExportOrderPackageFields.OrderId: return new ExcelColumn<EbayPackage>(column, o => o.OwnerInvoice.ContainOrders[0].OrderID);
                case ExportOrderPackageFields.PackageId: return new ExcelColumn<EbayPackage>(column, o => o.PackageId);
                case ExportOrderPackageFields.PackageTrackingNumber: return new ExcelColumn<EbayPackage>(column, o => o.TrackingNumber);

                case ExportOrderPackageFields.PackageGrossWeight: return new ExcelColumn<EbayPackage>(column, o => o.GrossWeight);

                case ExportOrderPackageFields.PackageLogisticsCompany: return new ExcelColumn<EbayPackage>(column, o => o.LogisticsCompany);
                case ExportOrderPackageFields.PackageLogisticsType: return new ExcelColumn<EbayPackage>(column, o => o.ShippingCarrierUsed);
                case ExportOrderPackageFields.PackageShippingStatus: return new ExcelColumn<EbayPackage>(column, o => o.ShippingStatus);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
        /// <summary>
        /// Collects every package from each invoice's ContainPackage into one flat array, keeping
        /// invoice order.
        /// </summary>
        private EbayPackage[] GetOrderPackage(EbayInvoice[] orders)
        {
            List<EbayPackage> list = new List<EbayPackage>();

            foreach (var order in orders)
            {
                list.AddRange(order.ContainPackage);
            }

            return list.ToArray();
        }

        /// <summary>
        /// Maps a product-sheet column to a getter that reads from the product's EbayItem via
        /// ExportOrderProductFields. Several field ids share a getter here. Unmatched ids throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private ExcelColumn<EbayPackageProduct> GetExcelColumnForOrderProduct(ExportColumn column)
        {
            if (column == null)
                throw new ArgumentNullException("column");

            switch ((ExportOrderProductFields)column.Id)
            {
                case ExportOrderProductFields.OrderId: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.OrderID);
                case ExportOrderProductFields.PackageId: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.ItemID);
                case ExportOrderProductFields.ProductCode: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.PictureURL);
                case ExportOrderProductFields.ProductDeclaredCNName: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.PictureURL);
                case ExportOrderProductFields.ProductDeclaredENName: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.PictureURL);
                case ExportOrderProductFields.ProductDeclaredRUName: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.PictureURL);
                case ExportOrderProductFields.ProductCnName: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.Title);
                case ExportOrderProductFields.ProductPrice: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.CurrentPrice);
                case ExportOrderProductFields.ProductQuantity: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.QuantityPurchased);
                case ExportOrderProductFields.ProductSku: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.SKU);
                case ExportOrderProductFields.ProductRemark: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.LoadRemark);
                case ExportOrderProductFields.ProductAmount: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.TotalPrice);
                case ExportOrderProductFields.ProductCategoryCN: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.CategoryNameCN);
                case ExportOrderProductFields.ProductCategoryEN: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.CategoryName);
                case ExportOrderProductFields.ProductWeight: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.DeclaredWeight);
                case ExportOrderProductFields.ProductDeclaredValue: return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.DeclaredValue);
                case ExportOrderProductFields.ProductEBayPositions:return new ExcelColumn<EbayPackageProduct>(column, o => o.EbayItem.InventoryPositions);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
        /// <summary>
        /// Flattens two levels, invoices to packages and packages to products, so a product row
        /// appears once for each package entry that holds it. The order is by invoice, then
        /// package, then product.
        /// </summary>
        private EbayPackageProduct[] GetOrderProduct(EbayInvoice[] orders)
        {
            List<EbayPackageProduct> list = new List<EbayPackageProduct>();
            foreach (var order in orders)
            {
                foreach (var pak in order.ContainPackage)
                {
                    list.AddRange(pak.PackageProduct);
                }
            }

            return list.ToArray();
        }
    }
}
