/*
 * Builds Excel workbooks of marketplace orders, with up to three sheets: one for orders, one for
 * shipping packages and one for order products. GetSheets and GetSheets_product build the column
 * sets the caller can choose from. Export then walks the sheets in order and builds each sheet's
 * rows: orders optionally have their products merged by store code, packages are flattened out of
 * every order, and products are flattened across orders and optionally merged the same way. Each
 * sheet maps its selected column ids to cell getters through one of the three GetExcelColumnFor
 * methods. The tax-number map handed to Export is kept in IossTaxs so that GetOrderTax can read it
 * while the cells are filled.
 */
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{

    /// <summary>
    /// Holds no state between exports other than IossTaxs, which each call of the six-argument
    /// Export overwrites.
    /// </summary>
    public class OrderExportBLL
    {
        /// <summary>
        /// Maps a shop to the IOSS tax number to print for it. Only GetOrderTax reads this field,
        /// and only for orders that carry the mark with SeqId 268362. Because it is public and
        /// replaced on every export, calling GetOrderTax outside an export reads whatever map the
        /// last export left here.
        /// </summary>
        public Dictionary<OnlineShop, string> IossTaxs = new Dictionary<OnlineShop, string>();
        /// <summary>
        /// 获取Sheet列表
        /// </summary>
        /// <returns></returns>
        public ExportSheet[] GetSheets()
        {
            // Each list holds one ExportColumn for every value of the field enum, kept only where
            // IsAli is set, so the enum's order fixes the column order on the sheet.
            List<ExportColumn> orderColumns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ExportOrderFields)).Cast<ExportOrderFields>().ToArray()).Where(t => t.IsAli));
            List<ExportColumn> orderPackageColumns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ExportOrderPackageFields)).Cast<ExportOrderPackageFields>().ToArray()).Where(t => t.IsAli));
            List<ExportColumn> orderProductColumns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ExportOrderProductFields)).Cast<ExportOrderProductFields>().ToArray()).Where(t => t.IsAli));

            // The sheets are returned as order, package, product; Export reads the third entry as
            // the product sheet when it clears column 140, so this order must be kept.
            ExportSheet orderSheet = new ExportSheet(ExportDataSource.Order, orderColumns.ToArray());
            ExportSheet orderPackageSheet = new ExportSheet(ExportDataSource.OrderPack, orderPackageColumns.ToArray());
            ExportSheet orderProductsSheet = new ExportSheet(ExportDataSource.OrderProduct, orderProductColumns.ToArray());

            return new ExportSheet[] { orderSheet, orderPackageSheet, orderProductsSheet };
        }
        /// <summary>
        /// 获取Sheet列表
        /// </summary>
        /// <returns></returns>
        public ExportSheet[] GetSheets_product()
        {
            // Every value of ProductExcelColumn becomes a column, with no IsAli filter here.
            List<ExportColumn> StoreColumns = new List<ExportColumn>(ExportColumn.CreateItems(Enum.GetValues(typeof(ProductExcelColumn)).Cast<ProductExcelColumn>().ToArray()));
            // Insert adds the same column object found by its title a second time at index 23,
            // which shifts every later column one place to the right.
            StoreColumns.Insert(23, StoreColumns.Find(o => o.Title == "诊断结果"));
            // After that shift, this removes whichever column now sits at index 31. The two steps
            // together rearrange the list, so any change to the enum's order or length changes
            // which column is moved and which is dropped.
            StoreColumns.RemoveAt(31);
            // A sheet with the Store data source hits the default branch in Export and throws, so
            // this sheet must be written by other code.
            ExportSheet productsheet = new ExportSheet(ExportDataSource.Store, StoreColumns.ToArray());
            return new ExportSheet[] { productsheet };
        }
        /// <summary>
        /// isConfig is passed on as the params array. Its first element is the merge flag that
        /// GetOrder and GetOrderProduct compare with "True".
        /// </summary>
        public void Export(ExportSheet[] sheets, string saveFile, AliOrder[] orders, string[] isConfig)
        {
            // The older order page's form: cells not merged, no IOSS tax numbers.
            Export(sheets, saveFile, orders, false, new Dictionary<OnlineShop, string>(), isConfig);
        }

        /// <summary>
        /// 导出到Excel
        /// </summary>
        /// <param name="sheets"></param>
        /// <param name="saveFile"></param>
        /// <param name="orders"></param>
        /// <param name="isNew"></param>
        public void Export(ExportSheet[] sheets, string saveFile, AliOrder[] orders, bool isNew, Dictionary<OnlineShop, string> keys, params string[] isConfig)
        {
            // Set before any sheet is built, because GetOrderTax runs inside the cell getters
            // during sheet.Export.
            IossTaxs = keys;
            // FileMode.Create overwrites an existing file. The stream stays open until the
            // workbook has been written and closed.
            using (FileStream fileStream = new FileStream(saveFile, FileMode.Create))
            {
                // Needs at least three sheets, and the third must contain a column with Id 140;
                // FirstOrDefault returning null there would throw on IsSelected. Clearing the flag
                // changes the caller's sheet object, so that column stays deselected for later
                // exports too.
                if (sheets[2].Columns.FirstOrDefault(o => o.Id == 140).IsSelected)
                {
                    sheets[2].Columns.FirstOrDefault(o => o.Id == 140).IsSelected = false;
                }
                // The workbook format is picked from the file extension of saveFile.
                IWorkbook wb = ExcelUtility.CreateWorkbook(Path.GetExtension(saveFile));
                // One dictionary is passed by ref to every sheet's Export, so whatever one sheet
                // records in it is visible to the sheets after it.
                Dictionary<string, int> dsTypes = new Dictionary<string, int>();
                foreach (ExportSheet sheet in sheets)
                {
                    // A sheet with no selected columns is skipped entirely, so neither its rows
                    // nor its column getters are built.
                    if (sheet.SelectedColumns != null && sheet.SelectedColumns.Length > 0)
                    {
                        switch (sheet.DataSouece)
                        {
                            case ExportDataSource.Order:
                                // isConfig[0] is read here and for the product sheet, so isConfig
                                // must have at least one element whenever either of those sheets
                                // has selected columns.
                                sheet.Export<AliOrder>(wb, GetOrder(orders, isConfig[0]), ref dsTypes, GetExcelColumnForOrder, isNew);
                                break;
                            case ExportDataSource.OrderPack:
                                // Packages ignore the merge flag; GetOrderPackage also fills
                                // PreferredChannelName on each order before this sheet's cells are
                                // read.
                                sheet.Export<OrderPacketInfo>(wb, GetOrderPackage(orders), ref dsTypes, GetExcelColumnForOrderPackage, isNew);
                                break;
                            case ExportDataSource.OrderProduct:
                                sheet.Export<AliOrderProduct>(wb, GetOrderProduct(orders, isConfig[0]), ref dsTypes, GetExcelColumnForOrderProduct, isNew);
                                break;
                            // Any other data source, including the Store source from
                            // GetSheets_product, ends the export with this exception after the
                            // file has already been created.
                            default:
                                throw new ArgumentOutOfRangeException("DataSouece");
                        }

                    }
                }
                // Write must come before Close, and both must run inside the using block while the
                // stream is still open.
                wb.Write(fileStream);
                wb.Close();
            }
        }


        /// <summary>
        /// With the flag "True", returns copies of the orders in which products sharing a non-blank
        /// StoreCode are folded into one row. With any other value, including null, the caller's
        /// own array is returned unchanged.
        /// </summary>
        private AliOrder[] GetOrder(AliOrder[] orders, string isCoale)
        {
            List<AliOrder> orderserrlist = new List<AliOrder>();

            if (isCoale != "True")
            {
                return orders;
            }
            // Every order is copied first, so the merge below replaces OrderProducts on the copies
            // and not on the caller's order objects.
            foreach (AliOrder order in orders)
            {
                AliOrder orderbuy = new AliOrder(order.CurrentShop);
                AliOrder.Copy(orderbuy, order);
                orderserrlist.Add(orderbuy);
            }
            foreach (AliOrder order in orderserrlist)
            {
                List<AliOrderProduct> productlists = new List<AliOrderProduct>();
                foreach (AliOrderProduct product in order.OrderProducts)
                {
                    // The new product keeps product.Order, the order object it came from, as its
                    // owner rather than the copy being built.
                    AliOrderProduct list = new AliOrderProduct(product.OwnShop, product.Order, product.ProductUnitPrice, product.TotalAmount, product.Quantity, product.ProductImageUrl, false);

                    // The blank test is made on the incoming product, so products with an empty or
                    // whitespace StoreCode never match and each stays its own row.
                    AliOrderProduct orderpro = productlists.FirstOrDefault(t => t.StoreCode == product.StoreCode && !string.IsNullOrWhiteSpace(product.StoreCode));
                    if (orderpro != null)
                    {
                        // Only Quantity is added up; the kept row keeps the first product's unit
                        // price, total amount and other fields. For example, products with code X
                        // and quantity 2, code X and quantity 3, and a blank code with quantity 1
                        // end up as two rows: X with 5, and the blank one with 1.
                        orderpro.Quantity += product.Quantity;
                    }
                    else
                    {
                        AliOrderProduct.Copy(product, list);
                        productlists.Add(list);
                    }
                }
                // Products are merged only within one order here; GetOrderProduct is the method
                // that merges across orders.
                order.OrderProducts = productlists.ToArray();

            }
            return orderserrlist.ToArray();
        }

        /// <summary>
        /// Maps one selected column of the product sheet to a getter over a single AliOrderProduct.
        /// Ids with no case throw, so every enum value marked IsAli needs a branch.
        /// </summary>
        private ExcelColumn<AliOrderProduct> GetExcelColumnForOrderProduct(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderProductFields)column.Id)
            {
                case ExportOrderProductFields.ChildOrder:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ChildId);
                case ExportOrderProductFields.OrderId:
                    // Unlike the currency columns below, this uses i.Order without a null check,
                    // so every product needs an owning order.
                    return new ExcelColumn<AliOrderProduct>(column, i => i.Order.OrderID.ToString());
                case ExportOrderProductFields.ShopProductId:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.ProductID.ToString()));
                case ExportOrderProductFields.JsonSKU:
                    // JsonSKU, ThirdPartySKU and ProductMain all read an image URL field;
                    // ThirdPartySKU2 reads the 200 variant.
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ProductImageUrl);
                case ExportOrderProductFields.ThirdPartySKU:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ProductImageUrl);
                case ExportOrderProductFields.ThirdPartySKU2:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ProductImageUrlFor200);
                case ExportOrderProductFields.ProductMain:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ProductImageUrl);
                case ExportOrderProductFields.ProdcutName:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.ProductName));
                case ExportOrderProductFields.UnitCost:
                    // Converts the unit price from the order's currency into USD; the next case
                    // does the same into CNY.
                    return new ExcelColumn<AliOrderProduct>(column, (i => RateHelper.Current.GetRateConverPrice(i.ProductUnitPrice, i.Order?.CurrencyCode, "USD")));
                case ExportOrderProductFields.UnitCostRmb:
                    return new ExcelColumn<AliOrderProduct>(column, (i => RateHelper.Current.GetRateConverPrice(i.ProductUnitPrice, i.Order?.CurrencyCode, "CNY")));
                case ExportOrderProductFields.ProductQty:
                    // Gives text such as "3 pcs" when Quantity is 3 and ShowProductUnit is "pcs".
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.Quantity + " " + i.ShowProductUnit));
                case ExportOrderProductFields.TotalQty:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.Quantity));
                case ExportOrderProductFields.UnitName:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.ShowProductUnit));
                case ExportOrderProductFields.LotNum:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.LotNum);
                case ExportOrderProductFields.SCode:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.StoreCode));
                case ExportOrderProductFields.SkuInfo:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.SkuDisplayText));
                case ExportOrderProductFields.Logistics:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.Logistics?.ToString()));
                case ExportOrderProductFields.Remark:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.Remark));
                case ExportOrderProductFields.PayAmount:
                    // The order's whole PayAmount is printed on every product row of that order,
                    // so summing this column over several rows counts one order more than once.
                    return new ExcelColumn<AliOrderProduct>(column, i => RateHelper.Current.GetRateConverPrice(i.Order.PayAmount, i.Order?.CurrencyCode, "USD"));
                case ExportOrderProductFields.PayAmountRmb:
                    return new ExcelColumn<AliOrderProduct>(column, i => RateHelper.Current.GetRateConverPrice(i.Order.PayAmount, i.Order?.CurrencyCode, "CNY"));
                case ExportOrderProductFields.CnName:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.CHDeclareName));
                case ExportOrderProductFields.EnName:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.ENDeclareName));
                case ExportOrderProductFields.DWeight:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.DeclaredWeight));
                case ExportOrderProductFields.BaoUnitCost:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.DeclaredValue));
                case ExportOrderProductFields.Withinwarehouse:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.InventoryName));
                case ExportOrderProductFields.InventoryPositions:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.InventoryPositions));
                case ExportOrderProductFields.BaoZValue:
                    // Declared value times quantity, in the declared value's own currency: 3 units
                    // at 2.5 give 7.5.
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.Quantity * i.DeclaredValue));
                case ExportOrderProductFields.BaoYValue:
                    return new ExcelColumn<AliOrderProduct>(column, (i => i.FreightCommitDay));
                case ExportOrderProductFields.Url1:
                    // Url1 lists the source titles and Url lists the source URIs. Each cell runs a
                    // DAL query through GetProdcutSourceByProductId.
                    return new ExcelColumn<AliOrderProduct>(column, (p => GetProdcutSourceByProductId(p.Order.CurrentShop, p.ProductID, 0)));
                case ExportOrderProductFields.Url:
                    return new ExcelColumn<AliOrderProduct>(column, (p => GetProdcutSourceByProductId(p.Order.CurrentShop, p.ProductID, 1)));
                case ExportOrderProductFields.BaoRAmountmb:
                    // The unit's declared value is converted first and then multiplied by
                    // Quantity.
                    return new ExcelColumn<AliOrderProduct>(column, (i => RateHelper.Current.GetRateConverPrice(i.DeclaredValue, i.Order?.CurrencyCode, "CNY") * i.Quantity));
                case ExportOrderProductFields.BaoRAmount:
                    return new ExcelColumn<AliOrderProduct>(column, (i => RateHelper.Current.GetRateConverPrice(i.DeclaredValue, i.Order?.CurrencyCode, "USD") * i.Quantity));
                case ExportOrderProductFields.Postage:
                    // Splits the order's shipping cost by each product's share of the declared
                    // value, then converts it to CNY and formats it with two decimals. With
                    // shipping 10, an order declared value of 50, a product declared value of 20
                    // and quantity 2, the share is 10 / 50 * 20 * 2 = 8 before conversion.
                    return new ExcelColumn<AliOrderProduct>(column, (i => (RateHelper.Current.GetRateConverPrice(i.Order.ShippingCost / i.Order.DeclaredValue * i.DeclaredValue * i.Quantity, i.Order?.CurrencyCode, "CNY")).ToString("f2")));
                case ExportOrderProductFields.PostageUnit:
                    // Same share as Postage, but converted with the two-argument overload of
                    // GetRateConverPrice, which takes no target currency.
                    return new ExcelColumn<AliOrderProduct>(column, (i => (RateHelper.Current.GetRateConverPrice(i.Order.ShippingCost / i.Order.DeclaredValue * i.DeclaredValue * i.Quantity, i.Order?.CurrencyCode).ToString("f2"))));
                case ExportOrderProductFields.COUNTRY:
                    // Looks up the order's country code and prints the Chinese name, or empty when
                    // the lookup gives null.
                    return new ExcelColumn<AliOrderProduct>(column, (i => CountryCodeBll.EnsureInstance()[i.Order.CountryCode]?.CnName));
                case ExportOrderProductFields.CName:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.Order.CurrentShop.Nickname);
                case ExportOrderProductFields.Duty10:
                    // Uses the same mark rules and IossTaxs lookup as the order sheet's NTaxCode
                    // column.
                    return new ExcelColumn<AliOrderProduct>(column, (i => GetOrderTax(i.Order)));
                case ExportOrderProductFields.ProductUrl:
                    return new ExcelColumn<AliOrderProduct>(column, i => i.ProductFrontDetailsUrl);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Chooses the tax number for an order from its marks. An order with the mark of SeqId
        /// 268362 gets its shop's entry in IossTaxs, falling back to DutyCpf when the shop has
        /// none. Otherwise an order with the mark of SeqId 268366 gets null. Every other order,
        /// including one with no marks, gets DutyCpf.
        /// </summary>
        public string GetOrderTax(AliOrder aliOrder)
        {
            if (aliOrder.Marks.IsEmptyAndGreaterThanZero())
            {
                if (aliOrder.Marks.IsEmptyAndGreaterThanZero())
                {
                    // This check comes before the 268366 one, so an order carrying both marks gets
                    // the IOSS branch.
                    if (aliOrder.Marks.Contains(o => o.SeqId == 268362))
                    {
                        string result;
                        // The dictionary key is the OnlineShop object, so the match follows
                        // OnlineShop's own equality.
                        if (IossTaxs.TryGetValue(aliOrder.CurrentShop, out result))
                        {
                            return result;
                        }
                        return aliOrder.DutyCpf;
                    }
                }
                if (aliOrder.Marks.Contains(o => o.SeqId == 268366))
                {
                    return null;
                }
            }
            return aliOrder.DutyCpf;
        }

        /// <summary>
        /// Splits str on the '、' character and returns the part at the 1-based index. For "Red、XL",
        /// index 2 gives "XL" and index 3 gives null; blank input gives null.
        /// </summary>
        public string SkuDisplayTextConvert(string str, int index)
        {
            if (!string.IsNullOrWhiteSpace(str))
            {
                string[] strs = str.Split('、');
                // The test allows index values up to the part count; the lowest index that can be
                // read is 1.
                if (strs.Count() >= index)
                {
                    return strs[index - 1];
                }
            }

            return null;
        }
        /// <summary>
        /// Flattens the products of every order into new product objects, each owned by the order
        /// it came from. When isCoale is "True", rows are then merged across all orders by
        /// non-blank StoreCode.
        /// </summary>
        private AliOrderProduct[] GetOrderProduct(AliOrder[] orders, string isCoale)
        {

            List<AliOrderProduct> productlists = new List<AliOrderProduct>();
            foreach (AliOrder order in orders)
            {
                foreach (AliOrderProduct product in order.OrderProducts)
                {
                    // order.CurrentShop and order itself become the new product's shop and owner,
                    // so the order-based columns read the order each product was listed under.
                    AliOrderProduct _product = new AliOrderProduct(order.CurrentShop, order, product.ProductUnitPrice, product.TotalAmount, product.Quantity, product.ProductImageUrl, false);
                    AliOrderProduct.Copy(product, _product);
                    productlists.Add(_product);
                }
            }

            // Any value other than the exact string "True" leaves one row per product.
            if (isCoale == "True")
            {
                List<AliOrderProduct> productlist = new List<AliOrderProduct>();
                foreach (AliOrderProduct product in productlists)
                {


                    // The first product seen for a store code is kept, so a merged row shows that
                    // product's order id and other fields even when its quantity includes products
                    // from other orders.
                    AliOrderProduct orderpro = productlist.FirstOrDefault(t => t.StoreCode == product.StoreCode && !string.IsNullOrWhiteSpace(product.StoreCode));
                    if (orderpro != null)
                    {
                        // Adds to the kept product object itself, which is one of the copies built
                        // above.
                        orderpro.Quantity += product.Quantity;
                    }
                    else
                    {
                        productlist.Add(product);
                    }
                }
                return productlist.ToArray();
            }
            return productlists.ToArray();
        }

        /// <summary>
        /// Joins the name onto AppUtility.ExecPath to give a path in the program's run directory.
        /// </summary>
        private static string GetFullPath(string assemblyName)
        {
            return Path.Combine(AppUtility.ExecPath, assemblyName);
        }

        /// <summary>
        /// Maps one selected column of the package sheet to a getter over an OrderPacketInfo,
        /// reaching order data through ShipOrder.
        /// </summary>
        private ExcelColumn<OrderPacketInfo> GetExcelColumnForOrderPackage(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderPackageFields)column.Id)
            {
                case ExportOrderPackageFields.OrderId:
                    // When the shipped order has child orders, their ids are joined with commas,
                    // such as "101,102"; otherwise the order's own id is used.
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.ChildOrders == null ? o.ShipOrder.OrderID.ToString() : string.Join(",", o.ShipOrder.ChildOrders.Select(t => t.OrderID))));
                case ExportOrderPackageFields.PackageCode:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.PackageCode.ToString()));
                case ExportOrderPackageFields.TrackingNo:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.TrackingNumber));
                case ExportOrderPackageFields.BasicWeight:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.Weight));
                case ExportOrderPackageFields.DeclaredValue:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.DeclareValue));
                case ExportOrderPackageFields.FreightUnit:
                    // A null Freight counts as 0 before being converted from FreightCurrency.
                    return new ExcelColumn<OrderPacketInfo>(column, (o => RateHelper.Current.GetRateConverPrice(o.Freight.GetValueOrDefault(), o.FreightCurrency, "USD")));
                case ExportOrderPackageFields.Freight:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => RateHelper.Current.GetRateConverPrice(o.Freight.GetValueOrDefault(), o.FreightCurrency, "CNY")));
                case ExportOrderPackageFields.PayAmount:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => RateHelper.Current.GetRateConverPrice(o.ShipOrder.PayAmount, o.ShipOrder.CurrencyCode, "USD")));
                case ExportOrderPackageFields.PayAmountCny:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => RateHelper.Current.GetRateConverPrice(o.ShipOrder.PayAmount, o.ShipOrder.CurrencyCode, "CNY")));
                case ExportOrderPackageFields.LogisticsClass:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.LogisticsNames));
                case ExportOrderPackageFields.PreferredChannelName:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.PreferredChannelName));
                case ExportOrderPackageFields.SellerLogisticsWays:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.SellerLogisticsWays));
                case ExportOrderPackageFields.CountryCode:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => (CountryCodeBll.EnsureInstance()[o.ShipOrder.CountryCode]).CnName));
                case ExportOrderPackageFields.COUNTRY:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.Country));
                case ExportOrderPackageFields.Zipcode:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.ZIP));
                case ExportOrderPackageFields.ContactName:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.ContactName));
                case ExportOrderPackageFields.Account:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ShipOrder.CurrentShop.Nickname));
                case ExportOrderPackageFields.Name:

                    // All product names of the shipped order, one per line.
                    return new ExcelColumn<OrderPacketInfo>(column, (o => GetHocodeName(o.ShipOrder.OrderProducts)));
                case ExportOrderPackageFields.ThirdPartyLogisticsName:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.ThirdpartyLogistics));
                case ExportOrderPackageFields.SendChanneFromClass:
                    // With no Logistics object, both parts are null and the cell shows just "-".
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.Logistics?.CategoryName + "-" + o.Logistics?.DisplayName));
                case ExportOrderPackageFields.OutOfStock:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.OutOfStock));
                case ExportOrderPackageFields.PostageNo:
                    return new ExcelColumn<OrderPacketInfo>(column, (o => o.PostAccountId));
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }
        /// <summary>
        /// Joins the product names with CRLF so that each name takes its own line in the cell. A
        /// null or empty array gives null and not an empty string. A null name adds an empty line.
        /// </summary>
        private string GetHocodeName(AliOrderProduct[] orderProducts)
        {
            var lst = new List<string>();
            if (orderProducts != null && orderProducts.Count() > 0)
            {
                foreach (var order in orderProducts)
                {
                    lst.Add(order.ProductName);
                }
            }
            if (lst.Count() == 0) return null;
            return string.Join("\r\n", lst);
        }
        /// <summary>
        /// Collects every package of every order into one array in the order given. As a side
        /// effect it writes PreferredChannelName on each order passed in, which the package sheet's
        /// PreferredChannelName column then reads.
        /// </summary>
        private OrderPacketInfo[] GetOrderPackage(AliOrder[] orders)
        {
            List<OrderPacketInfo> data = new List<OrderPacketInfo>();
            foreach (AliOrder item in orders)
            {
                // Finds the logistics service whose id equals PreferredChannel; with no match, the
                // name is set to null.
                item.PreferredChannelName = BasicDataBLL.OnlineLogistics.FirstOrDefault(l => l.LogisticsServiceId == item.PreferredChannel)?.LogisticsServiceName;
                // AddRange needs OrderPacketInfoList to be non-null for every order.
                data.AddRange(item.OrderPacketInfoList);
            }
            return data.ToArray();
        }

        /// <summary>
        /// Maps one selected column of the order sheet to a getter. The two-argument cases give one
        /// value per order. The three-argument cases pass the order's OrderProducts or
        /// OrderPacketInfoList together with a getter for each item, and cast that item with as to
        /// the expected type, so those lists must hold only that type.
        /// </summary>
        private ExcelColumn<AliOrder> GetExcelColumnForOrder(ExportColumn column)
        {
            if (column == null) throw new ArgumentNullException("column");
            switch ((ExportOrderFields)column.Id)
            {
                case ExportOrderFields.OrderId:
                    // Gives the same comma-joined child ids as the package sheet's OrderId column.
                    return new ExcelColumn<AliOrder>(column, (o => o.ChildOrders == null ? o.OrderID.ToString() : string.Join(",", o.ChildOrders.Select(t => t.OrderID))));
                case ExportOrderFields.BuyID:
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.LoginId));
                case ExportOrderFields.BuyName:
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.Name));
                case ExportOrderFields.BuyCountry:
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.CountryCode));
                case ExportOrderFields.CountryCn:
                    // CountryCn and CountryEn turn the buyer's country code into a name and give
                    // null when there is no buyer info or code.
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.CountryCode?.ToCountryCn()));
                case ExportOrderFields.CountryEn:
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.CountryCode?.ToCountryEn()));

                case ExportOrderFields.BuyEmail:
                    return new ExcelColumn<AliOrder>(column, (o => o.BuyerInfo?.Email));
                case ExportOrderFields.OrderStart:
                    return new ExcelColumn<AliOrder>(column, o => o.OrderBeginDate);
                case ExportOrderFields.OrderEnd:
                    // The format string keeps its spaces and dashes literally, and hh is the
                    // 12-hour hour with no AM/PM marker. A null end time gives an empty cell.
                    return new ExcelColumn<AliOrder>(column, (o => o.GmtTradeEnd?.ToString("yyyy - MM - dd hh: mm:ss")));

                case ExportOrderFields.OrderPayTime:
                    return new ExcelColumn<AliOrder>(column, o => o.OrderPayTime);
                case ExportOrderFields.SendOrderTime:
                    return new ExcelColumn<AliOrder>(column, o => o.SendGoodsTime);
                case ExportOrderFields.NickName:
                    return new ExcelColumn<AliOrder>(column, o => o.CurrentShop.Nickname);
                case ExportOrderFields.OrderStatus:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderStatusDisplayName));
                case ExportOrderFields.OrderAmount:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.PayAmount, o.CurrencyCode, "CNY")));
                case ExportOrderFields.OrderAmountUsd:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.PayAmount, o.CurrencyCode, "USD")));
                case ExportOrderFields.LogisticsFee:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.ShippingCost, o.CurrencyCode, "CNY")));
                case ExportOrderFields.LogisticsFeeUsd:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.ShippingCost, o.CurrencyCode, "USD")));
                case ExportOrderFields.Goods:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.ProductAmount, o.CurrencyCode, "CNY")));
                case ExportOrderFields.GoodsUsd:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.ProductAmount, o.CurrencyCode, "USD")));
                case ExportOrderFields.GoodsQuantity:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProductQuantity));
                case ExportOrderFields.ApplyValue:
                    return new ExcelColumn<AliOrder>(column, (o => o.DeclaredValue));
                case ExportOrderFields.ApplyWeight:
                    return new ExcelColumn<AliOrder>(column, (o => o.DeclaredWeight));
                case ExportOrderFields.Consignee:
                    return new ExcelColumn<AliOrder>(column, (o => o.ContactName));
                case ExportOrderFields.DetailAddress:
                    return new ExcelColumn<AliOrder>(column, (o => o.Street1));
                case ExportOrderFields.Address:
                    return new ExcelColumn<AliOrder>(column, (o => o.Address));
                case ExportOrderFields.COUNTRY:
                    return new ExcelColumn<AliOrder>(column, (o => o.Country));
                case ExportOrderFields.COUNTRYCODE:
                    return new ExcelColumn<AliOrder>(column, (o => CountryCodeBll.EnsureInstance()[o.CountryCode]?.CnName));
                case ExportOrderFields.COUNTRYCN:
                    return new ExcelColumn<AliOrder>(column, (o => o.CountryCode));
                case ExportOrderFields.Province:
                    return new ExcelColumn<AliOrder>(column, (o => o.Province));
                case ExportOrderFields.City:
                    return new ExcelColumn<AliOrder>(column, (o => o.City));
                case ExportOrderFields.Zipcode:
                    return new ExcelColumn<AliOrder>(column, (o => o.ZIP));
                case ExportOrderFields.Telphone:
                    return new ExcelColumn<AliOrder>(column, (o => o.Tel));
                case ExportOrderFields.Mobile:
                    // Prefixes the mobile number with PhoneCountry and a space; Telphone and
                    // TelAndMobile read Tel without that prefix.
                    return new ExcelColumn<AliOrder>(column, (o => o.PhoneCountry + " " + o.Mobile));
                case ExportOrderFields.TelAndMobile:
                    return new ExcelColumn<AliOrder>(column, (o => o.Mobile + "/" + o.Tel));
                case ExportOrderFields.TrackingNo:
                    // Puts every package tracking number in one cell, separated by spaces.
                    return new ExcelColumn<AliOrder>(column, (o => string.Join(" ", o.OrderPacketInfoList?.Select(t => t.TrackingNumber).ToArray())));
                case ExportOrderFields.Logistics:
                    return new ExcelColumn<AliOrder>(column, (o => o.SellerLogisticsWays));
                case ExportOrderFields.ShippingClass:
                    return new ExcelColumn<AliOrder>(column, (o => o.LogisticsNames));

                case ExportOrderFields.OrderAttribute:
                    return new ExcelColumn<AliOrder>(column, (o => o.LocalRemark));
                case ExportOrderFields.LogisticsFeeRmb:
                    return new ExcelColumn<AliOrder>(column, (o => o.PackageTotalFreight));
                case ExportOrderFields.LogisticsUnitCost:
                    return new ExcelColumn<AliOrder>(column, (o => o.UnitCost));
                case ExportOrderFields.Remark:
                    return new ExcelColumn<AliOrder>(column, (o => o.Memo));
                case ExportOrderFields.FixedExpensesRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.EscrowFee, o.CurrencyCode, "CNY")));
                case ExportOrderFields.FixedExpenses:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.EscrowFee, o.CurrencyCode, "USD")));
                case ExportOrderFields.Earnings:
                    return new ExcelColumn<AliOrder>(column, (o => o.ActualProfit));
                case ExportOrderFields.ServiceFee:
                    return new ExcelColumn<AliOrder>(column, (o => o.Freight));
                case ExportOrderFields.AlipayAmountRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.PayToYou, o.CurrencyCode, "CNY")));
                case ExportOrderFields.AlipayAmount:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.PayToYou, o.CurrencyCode, "USD")));
                case ExportOrderFields.AffiliateConmoneyRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.AfflicateFeeRatePrice, o.CurrencyCode, "CNY")));
                case ExportOrderFields.AffiliateConmoney:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.AfflicateFeeRatePrice, o.CurrencyCode, "USD")));
                case ExportOrderFields.Cancelremark:
                    // Where never returns null, so the empty string is used only when Marks itself
                    // is null. Otherwise the cancel marks are joined one per line through their
                    // ToString, and this is empty when there are none.
                    return new ExcelColumn<AliOrder>(column, (o => o.Marks?.Where(s => s.IsCancel)==null?"": string.Join("\r\n", o.Marks?.Where(s => s.IsCancel))));
                case ExportOrderFields.Grossmargin:
                    return new ExcelColumn<AliOrder>(column, (o=>o.Profit));
                case ExportOrderFields.Estimatefreight:
                    return new ExcelColumn<AliOrder>(column, (o => o.EstimateFreight));
                case ExportOrderFields.OrderExpirationTime:
                    return new ExcelColumn<AliOrder>(column, (o => o.ExpiredDate));
                case ExportOrderFields.OrderType:
                    return new ExcelColumn<AliOrder>(column, (o => o.PaymentMethod));
                case ExportOrderFields.Provider:
                    // Mirrors Cancelremark for the marks whose IsCancel is false.
                    return new ExcelColumn<AliOrder>(column, (o => o.Marks?.Where(s => s.IsCancel==false)==null?"": string.Join("\r\n", o.Marks?.Where(s => !s.IsCancel))));

                case ExportOrderFields.NTaxCode:
                    // Reads IossTaxs, so this cell depends on the map given to the Export call
                    // that is running.
                    return new ExcelColumn<AliOrder>(column, (o => GetOrderTax(o)));
                case ExportOrderFields.TaxationRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.TaxAmount, o.CurrencyCode, "CNY")));
                 case ExportOrderFields.Taxation:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.TaxAmount, o.CurrencyCode, "USD")));
                    case ExportOrderFields.VATtax:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.NoTaxAmount, o.CurrencyCode, "USD")));
                    case ExportOrderFields.substitutionRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.NoTaxAmount, o.CurrencyCode, "CNY")));
                case ExportOrderFields.VatRemark:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.EuVat, o.CurrencyCode, "USD")));
                case ExportOrderFields.VatRemarkRmb:
                    return new ExcelColumn<AliOrder>(column, (o => RateHelper.Current.GetRateConverPrice(o.EuVat, o.CurrencyCode, "CNY")));
                case ExportOrderFields.SKU:
                    // From here on, each column holds one value per product of the order, read
                    // from its OrderProducts.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductName);
                case ExportOrderFields.UnitCost:
                    // Uses the product's owning order for the currency and the two-argument
                    // GetRateConverPrice, with no target currency given.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => RateHelper.Current.GetRateConverPrice((p as AliOrderProduct).ProductUnitPrice, (p as AliOrderProduct).Order.CurrencyCode));
                case ExportOrderFields.ChildOrder:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ChildId);
                case ExportOrderFields.ShopProductId:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductID.ToString());
                case ExportOrderFields.Image:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductImageUrl);
                case ExportOrderFields.JsonSKU:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductImageUrl);
                case ExportOrderFields.ThirdPartySKU:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductImageUrlFor200);
                case ExportOrderFields.ProductMain:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductImageUrl);
                case ExportOrderFields.Num:
                    // Gives the same "quantity unit" text as ProductQty on the product sheet.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).Quantity + " " + (p as AliOrderProduct).ShowProductUnit);
                case ExportOrderFields.GoodsQuantity9:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).Quantity);
                case ExportOrderFields.UnitName:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ShowProductUnit);
                case ExportOrderFields.LotNum:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).LotNum);
                case ExportOrderFields.SCode:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).StoreCode);
                case ExportOrderFields.SkuInfo:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).SkuDisplayText);
                case ExportOrderFields.Logistics7:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).Logistics?.ToString());
                case ExportOrderFields.Remark1:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).Remark);
                case ExportOrderFields.CnName:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).CHDeclareName);
                case ExportOrderFields.EnName:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ENDeclareName);
                case ExportOrderFields.DWeight:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).DeclaredWeight);
                case ExportOrderFields.BaoUnitCost:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).DeclaredValue);
                case ExportOrderFields.Withinwarehouse:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).InventoryName);
                case ExportOrderFields.InventoryPositions:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).InventoryPositions);
                case ExportOrderFields.BaoZValue:
                    // In the order sheet, BaoZValue gives the product's source titles and
                    // BaoYValue its source URIs; on the product sheet these two ids mean other
                    // values.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => GetProdcutSourceByProductId((p as AliOrderProduct).Order.CurrentShop, (p as AliOrderProduct).ProductID, 0));
                case ExportOrderFields.BaoYValue:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => GetProdcutSourceByProductId((p as AliOrderProduct).Order.CurrentShop, (p as AliOrderProduct).ProductID, 1));
                case ExportOrderFields.ProductUrl:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderProducts), p => (p as AliOrderProduct).ProductFrontDetailsUrl);
                case ExportOrderFields.OrderPackageCode:
                    // From here on, each column holds one value per package, read from
                    // OrderPacketInfoList.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).PackageCode.ToString());
                case ExportOrderFields.OrderPackageTrackingNumber:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).TrackingNumber);
                case ExportOrderFields.OrderPackageWeight:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).Weight);
                case ExportOrderFields.OrderPackageDeclareValue:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).DeclareValue);
                case ExportOrderFields.OrderPackageFreight:
                    // Freight goes through GetFreight instead of GetRateConverPrice, so only USD
                    // amounts are multiplied by a rate.
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => GetFreight((p as OrderPacketInfo)));
                case ExportOrderFields.OrderPackageLogisticsClass:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).LogisticsNames);
                case ExportOrderFields.OrderPackageRemark:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).Memo);
                case ExportOrderFields.OrderPackageThirdpartyLogisticsName:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).ThirdpartyLogistics);
                case ExportOrderFields.OrderPackageReceiveStatus:
                    return new ExcelColumn<AliOrder>(column, (o => o.OrderPacketInfoList), p => (p as OrderPacketInfo).ReceiveStatus);
                default:
                    throw new ArgumentOutOfRangeException("Id");
            }
        }

        /// <summary>
        /// Gives the package freight, multiplied by the rate RateHelper gives for "USD" when
        /// FreightCurrency is "USD", and left as it is for every other currency. For example,
        /// freight 10 in USD with a rate of 7 gives 70, while 10 in any other currency gives 10.
        /// </summary>
        private double? GetFreight(OrderPacketInfo data)
        {
            double? rtstring = 0;
            // Starting from 0 means a null Freight gives 0 and the result is never null.
            // GetRate("USD") must return a value, since .Value is read without a check.
            rtstring = rtstring + ((data.FreightCurrency == "USD" ? data.Freight.GetValueOrDefault() * (double)RateHelper.Current.GetRate("USD").Value : data.Freight.GetValueOrDefault()));
            return rtstring;
        }
        /// <summary>
        /// Reads the product sources stored for a product in the given shop's product DAL. Index 0
        /// gives their titles and index 1 their URIs, one per line, with blank entries left out.
        /// Any other index, or no sources, gives null.
        /// </summary>
        public string GetProdcutSourceByProductId(OnlineShop currentShop, long productId, int index)
        {
            // A new product DAL is made and queried on every call, and the export calls this once
            // for each cell of the source columns.
            var sources = DALFactory.EnsureInstance.CreateProductDAL(currentShop).GetProdcutSourceByProductId(productId);
            if (sources.IsEmptyAndGreaterThanZero())
            {
                // If every title or URI is blank, Join of an empty sequence gives an empty string,
                // not null.
                switch (index)
                {
                    case 0:
                        return (string.Join("\r\n", sources.Where(o => !string.IsNullOrWhiteSpace(o.Title)).Select(o => o.Title)));

                    case 1:
                        return (string.Join("\r\n", sources.Where(o => !string.IsNullOrWhiteSpace(o.Uri)).Select(o => o.Uri)));

                }
            }
            return null;
        }

    }
}
