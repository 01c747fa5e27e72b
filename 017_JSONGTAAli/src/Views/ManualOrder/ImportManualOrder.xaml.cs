/*
 * Lets the user save a copy of the bundled .xls order template, pick a filled-in sheet, and turn
 * its rows into AliOrder objects for the manual shop. Import_templateClick stores the chosen path
 * in FileName, and confirm_Click checks that path and passes it to GetImportManualOrder through
 * ThreadProxy.Execute. GetImportManualOrder reads every sheet row twice, once as OrderExcel and
 * once as ManualProduct. It groups the rows by order ID into ImportOrderResult objects and records
 * each problem as text instead of rejecting the row. The results are shown in ImportResult, and if
 * the user accepts, only the orders whose message is blank are exposed through Orders before the
 * window closes with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using Microsoft.Win32;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using System.IO;
namespace JSON.GTA.Ali.Views.ManualOrder
{
    /// <summary>
    /// 导入手工订单
    /// </summary>
    public partial class ImportManualOrder : BaseWindow
    {
        /// <summary>
        /// 导入的文件
        /// </summary>
        private string FileName;
        public ImportManualOrder()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 下载模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Download_templateClick(object sender, RoutedEventArgs e)
        {
            string fileName = string.Empty;
            string callName = "导入模版";
            // The template is copied only when the save dialog reports a chosen path in fileName.
            if (MessageBoxHelper.ShowSaveFileDialog("导出数据", "Excel 2003 文件(*.xls)|*.xls", out  fileName, callName))
            {
                // The source is the template kept in the application's ManualOrder folder;
                // ImportResult also takes its header layout from this same file when it exports
                // failed orders.
                string Path = System.IO.Path.Combine(AppUtility.ExecPath, "ManualOrder", "订单导入模板.xls");
                // File.Copy without the overwrite flag throws if the destination exists, so a file
                // already at the chosen path is deleted first.
                if (File.Exists(fileName))
                {
                    File.Delete(fileName);
                }
                File.Copy(Path, fileName);
                MessageBoxHelper.ShowMessage("下载成功");
            }

        }

        /// <summary>
        /// 获取ExcelMappingColumn
        /// </summary>
        /// <returns></returns>
        List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            // Each entry pairs a header text expected in the sheet with a property name. The first
            // fourteen name OrderExcel properties and the last ten name ManualProduct properties,
            // and this one list serves both GetTableSource calls in GetImportManualOrder.
            List<ExcelMappingColumn> ItemsSource = new List<ExcelMappingColumn>();
            var order = new OrderExcel();
            var product = new ManualProduct();
            ItemsSource.Add(new ExcelMappingColumn("订单号", "OrderID"));
            ItemsSource.Add(new ExcelMappingColumn("税号", "DutyCpf"));
            ItemsSource.Add(new ExcelMappingColumn("收件人", "ContactName"));
            ItemsSource.Add(new ExcelMappingColumn("电话", "Mobile"));
            ItemsSource.Add(new ExcelMappingColumn("手机", "PhoneNumber"));
            ItemsSource.Add(new ExcelMappingColumn("邮编", "ZIP"));
            ItemsSource.Add(new ExcelMappingColumn("国家编码", "CountryCode"));
            ItemsSource.Add(new ExcelMappingColumn("省/州", "Province"));
            ItemsSource.Add(new ExcelMappingColumn("城市", "City"));
            ItemsSource.Add(new ExcelMappingColumn("街道1", "DetailAddress"));
            ItemsSource.Add(new ExcelMappingColumn("街道2", "DetailAddress1"));
            ItemsSource.Add(new ExcelMappingColumn("币种", "Currency"));
            ItemsSource.Add(new ExcelMappingColumn("订单金额", "OrderAmount"));
            ItemsSource.Add(new ExcelMappingColumn("备注", "Remark"));
            ItemsSource.Add(new ExcelMappingColumn("SKU", "StoreCode"));
            ItemsSource.Add(new ExcelMappingColumn("数量", "Quantity"));
            ItemsSource.Add(new ExcelMappingColumn("产品单价", "ProductUnitPrice"));
            ItemsSource.Add(new ExcelMappingColumn("产品名称", "ProductTitle"));
            ItemsSource.Add(new ExcelMappingColumn("产品图片地址", "ProductImageUrl"));
            ItemsSource.Add(new ExcelMappingColumn("海关编码", "CustomsCode"));
            ItemsSource.Add(new ExcelMappingColumn("报关重量", "DeclaredWeight"));
            ItemsSource.Add(new ExcelMappingColumn("报关价格", "DeclaredValue"));
            ItemsSource.Add(new ExcelMappingColumn("报关中文品名", "CHDeclareName"));
            ItemsSource.Add(new ExcelMappingColumn("报关英文品名", "ENDeclareName"));
            return ItemsSource;
        }
        /// <summary>
        /// 导入模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Import_templateClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFile = new OpenFileDialog();
            openFile.DefaultExt = "*.csv;*.xls;*.xlsx";
            openFile.Filter = "Excel (*.csv;*.xlsx;*.xls)|*.csv;*.xlsx;*.xls";
            openFile.Multiselect = false;
            // ShowDialog returns bool?, so both false (cancel) and null leave the earlier FileName
            // and label untouched.
            if (openFile.ShowDialog() != true)
            {
                return;
            }
            _fileBlock.Visibility = System.Windows.Visibility.Visible;
            FileName = openFile.FileName;
            // Only the text after the last backslash is shown: for C:\orders\list.xls that is
            // list.xls. A path with no backslash gives -1, and Substring(0) then shows it whole.
            int layer = FileName.LastIndexOf("\\");
            _fileName.Text = FileName.Substring(layer + 1);
        }

        /// <summary>
        /// 获取需要导入的订单
        /// </summary>
        /// <returns></returns>
        public List<ImportOrderResult> GetImportManualOrder(string fileName)
        {
            var excelHelper = new ImportExcelBLL();
            // Both items of the mapping result are passed unchanged to both GetTableSource calls,
            // so OrderexcelOrder[i] and manualProducts[i] are read from the same inputs and are
            // treated as the order part and the product part of one sheet row.
            var mappings = ImportExeclMapping.AutomaticCorresponding(GetExcelMappingColumn(), fileName);
            OrderExcel[] OrderexcelOrder = excelHelper.GetTableSource<OrderExcel>(mappings.Item1, mappings.Item2);
            ManualProduct[] manualProducts = excelHelper.GetTableSource<ManualProduct>(mappings.Item1, mappings.Item2);
            List<ImportOrderResult> server = new List<ImportOrderResult>();
            // Used only for the duplicate check against orders that MSOrderDAL already reports for
            // the manual shop.
            var msBll = MSOrderDAL.Current;
            for (int i = 0; i < OrderexcelOrder.Length; i++)
            {
                var s = OrderexcelOrder[i];
                // Rows with a blank order ID, such as trailing empty rows, are skipped and produce
                // no result and no message.
                if (string.IsNullOrWhiteSpace(s.OrderID)) continue;
                try
                {
                    var osex = OrderexcelOrder[i];
                    var mp = manualProducts[i];
                    // The state and the "USD" default are set here; CurrencyCode is then
                    // overwritten from the sheet's currency column when this row starts a new
                    // order.
                    AliOrder order = new AliOrder(StaticConfiguration.ManualOnlineShop)
                    {
                        OrderState = AliOrderState.WAIT_SELLER_SEND_GOODS,
                        CurrencyCode = "USD"
                    };
                    long orderID = 0;
                    List<string> Messages = new List<string>();
                    // The ID must parse as a long and be positive. "0", "-5" and "12A" all add the
                    // same message and leave OrderID unset by this code.
                    if (long.TryParse(osex.OrderID, out orderID) && orderID > 0)
                    {
                        order.OrderID = orderID;
                    }
                    else
                    {
                        Messages.Add("订单号不能小于零且只能为数字");
                    }
                    // Only a valid ID is checked against existing orders; a repeated ID inside the
                    // same file is not an error and is merged below instead.
                    if (order.OrderID > 0 && msBll.Exist(StaticConfiguration.ManualOnlineShop, order.OrderID))
                    {
                        Messages.Add("订单号重复！");
                    }
                    // The first row with a given ID creates the result; any later row with the
                    // same ID goes to the else branch and contributes only its product.
                    if (server.FirstOrDefault(o => o.Order.OrderID == order.OrderID) == null)
                    {
                        order.PhoneNumber = osex.PhoneNumber;
                        order.Mobile = osex.Mobile;
                        // At least one of the two phone columns must be filled; if both are blank,
                        // one message is added.
                        if (String.IsNullOrWhiteSpace(order.PhoneNumber) && String.IsNullOrWhiteSpace(order.Mobile))
                        {
                            Messages.Add("手机和电话不能同时为空");
                        }
                        order.ContactName = osex.ContactName;
                        order.CurrencyCode = osex.Currency;
                        double orderAmount = 0;
                        // An unparsable, zero or negative amount leaves PayAmount unset without
                        // adding a message, unlike the other numeric columns.
                        if (double.TryParse(osex.OrderAmount, out orderAmount) && orderAmount > 0)
                        {
                            order.PayAmount = orderAmount;
                        }

                        order.DetailAddress = osex.DetailAddress;
                        order.DetailAddress1 = osex.DetailAddress1;
                        order.ZIP = osex.ZIP;
                        order.CountryCode = osex.CountryCode;
                        order.LocalRemark = osex.Remark;
                        order.Province = osex.Province;
                        order.City = osex.City;
                        // Each blank required field adds "<name>为空"; DetailAddress1, Remark and
                        // the currency column are not checked.
                        IsNullEmpty(order.ContactName, "收件人", Messages);
                        IsNullEmpty(order.DetailAddress, "街道1", Messages);
                        IsNullEmpty(order.ZIP, "邮编", Messages);
                        IsNullEmpty(order.CountryCode, "国家编码", Messages);
                        IsNullEmpty(order.Province, "省/州", Messages);
                        IsNullEmpty(order.City, "城市", Messages);
                        List<AliOrderProduct> products = new List<AliOrderProduct>();
                        // GetProduct appends its product-level messages to the same list, so one
                        // Message can mix order problems and product problems.
                        products.Add(GetProduct(mp, order, Messages));
                        order.OrderProducts = products.ToArray();
                        // The messages are joined with commas; an empty string marks the order as
                        // valid, and that is what confirm_Click and ImportResult test.
                        var result = new ImportOrderResult(order, string.Join(",", Messages), osex);
                        // The raw product strings are kept beside the built order so ImportResult
                        // can write them back out when it exports failed orders.
                        result.ManualProduct.Add(mp);
                        server.Add(result);
                    }
                    else
                    {
                        // A fresh list drops the order-ID messages gathered above for this row,
                        // because the first row with the same ID already carries them; this row's
                        // order-level columns are ignored.
                        Messages = new List<string>();
                        var serversingle = server.FirstOrDefault(o => o.Order.OrderID == order.OrderID);
                        List<AliOrderProduct> products = new List<AliOrderProduct>();
                        products.Add(GetProduct(mp, order, Messages));
                        // The new product goes in front of the earlier ones. For rows 2, 3 and 4
                        // sharing an ID, the products end up as row 4, row 3, row 2, while
                        // ManualProduct keeps sheet order.
                        products.AddRange(serversingle.Order.OrderProducts);
                        serversingle.Order.OrderProducts = products.ToArray();
                        serversingle.ManualProduct.Add(mp);
                        // The new row's product messages come first, then the earlier text:
                        // "产品数量小于零" added to an existing "收件人为空" gives "产品数量小于零,收件人为空".
                        if (!string.IsNullOrWhiteSpace(serversingle.Message))
                        {
                            Messages.Add(serversingle.Message);
                        }
                        serversingle.Message = string.Join(",", Messages);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the whole loop and returns no partial result. i+2 turns
                    // the zero-based index into a sheet row number, so i = 0 is reported as row 2,
                    // the first row under the header.
                    throw new Exception(string.Format("第{0}行数据异常:{1}",i+2, ex.Message));
                }
            }
            return server;
        }

        /// <summary>
        /// 为空时记录错误
        /// </summary>
        /// <param name="value"></param>
        /// <param name="name"></param>
        /// <param name="errors"></param>
        public void IsNullEmpty(string value, string name, List<string> errors)
        {
            // Whitespace-only text counts as empty, so a cell holding only spaces is reported too.
            if (string.IsNullOrWhiteSpace(value))
            {
                errors.Add($"{name}为空");
            }
        }

        /// <summary>
        /// 不是正数时记录错误并返回0
        /// </summary>
        /// <param name="value"></param>
        /// <param name="name"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public double IsDoule(string value, string name, List<string> errors)
        {
            double rs = 0.00;
            // Unparsable, zero and negative values all add the same "<name>小于零" message and return
            // 0; for example, "abc" and "0" both give 0 plus a message. double.TryParse reads
            // numbers in the current culture's format.
            if (double.TryParse(value, out rs) && rs > 0)
            {
                return rs;
            }
            else
            {
                errors.Add($"{name}小于零");
            }
            return 0;
        }

        /// <summary>
        /// 获取订单明细
        /// </summary>
        /// <param name="product"></param>
        /// <param name="order"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        public AliOrderProduct GetProduct(ManualProduct product, AliOrder order, List<string> errors)
        {
            AliOrderProduct orderProduct = new AliOrderProduct(StaticConfiguration.ManualOnlineShop, order, 0, 0, 0, null, false);
            orderProduct.ProductImageUrl = product.ProductImageUrl;
            orderProduct.InventoryName = product.ProductTitle;
            orderProduct.ProductUnitPrice = IsDoule(product.ProductUnitPrice, "产品单价", errors);
            int quantity = 0;
            // Quantity must be a positive whole number. "2.5" or "0" adds a message and leaves
            // Quantity as the constructor set it.
            if (int.TryParse(product.Quantity, out quantity) && quantity > 0)
            {
                orderProduct.Quantity = quantity;
            }
            else
            {
                errors.Add($"产品数量小于零");
            }
            orderProduct.StoreCode = product.StoreCode;
            orderProduct.DeclaredValue = IsDoule(product.DeclaredValue, "报关价格", errors);
            orderProduct.DeclaredWeight = IsDoule(product.DeclaredWeight, "报关重量", errors);
            orderProduct.CHDeclareName = product.CHDeclareName;
            orderProduct.ENDeclareName = product.ENDeclareName;
            orderProduct.CustomsCode = product.CustomsCode;
            // Only the SKU and the two declaration names are checked for blanks; the title, image
            // URL and customs code are copied without checks.
            IsNullEmpty(orderProduct.StoreCode, "SKU", errors);
            IsNullEmpty(orderProduct.CHDeclareName, "报关中文品名", errors);
            IsNullEmpty(orderProduct.ENDeclareName, "报关英文品名", errors);
            return orderProduct;
        }


        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns false to its
            // caller.
            this.DialogResult = false;
        }

        /// <summary>
        /// 导入后的订单
        /// </summary>
        public List<AliOrder> Orders { get; set; }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            // FileName stays null until a file is picked in Import_templateClick.
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                // The file may have been moved or deleted since it was picked.
                if (System.IO.File.Exists(FileName))
                {
                    // GetImportManualOrder and FileName are handed to ThreadProxy.Execute; the
                    // callback reads HasError, Error and Result from the object it receives.
                    ThreadProxy.Execute<string, List<ImportOrderResult>>(GetImportManualOrder, FileName,
                        (obj) =>
                        {
                            // When HasError is set, the error text is shown and this window stays
                            // open for another try.
                            if (obj.HasError)
                            {
                                MessageBoxHelper.ShowMessage(obj.Error.Message);
                                return;
                            }
                            List<ImportOrderResult> server = obj.Result as List<ImportOrderResult>;
                            ImportResult product = new ImportResult(server);
                            // The import goes on only if ImportResult closes with DialogResult
                            // true, which its Confirm_Click sets.
                            if (product.ShowDialog() == true)
                            {
                                // Error holds the results whose Message is blank, that is, the
                                // orders that passed every check.
                                var Error = server.Where(o => string.IsNullOrWhiteSpace(o.Message));
                                if (Error.IsEmptyAndGreaterThanZero())
                                {
                                    // Orders that have messages are left out here, so the caller
                                    // gets only the valid ones.
                                    Orders = Error.Select(o => o.Order).ToList();
                                    this.DialogResult = true;
                                    return;
                                }
                                else
                                {
                                    MessageBoxHelper.ShowMessage("全部导入失败");
                                    return;
                                }
                            }
                            // Reached when the preview is closed without confirming; nothing is
                            // imported and FileName is kept.
                            MessageBoxHelper.ShowMessage("已取消导入");
                        }, null);
                    return;
                }
                MessageBoxHelper.ShowMessage("导入的excel文件不存在");
                return;
            }
            MessageBoxHelper.ShowMessage("导入的excel为空");

        }


        #region 导入模板

        /// <summary>
        /// The order columns of one spreadsheet row, filled by GetTableSource; every property is a
        /// string, and the numeric columns are parsed later with TryParse so bad values turn into
        /// messages.
        /// </summary>
        public class OrderExcel
        {
            /// <summary>
            ///  订单号 必填  不能为空 最大，最小限制 最大，最小限制
            /// </summary>
            public string OrderID { get; set; }

            /// <summary>
            /// 税号
            /// </summary>
            public string DutyCpf { get; set; }

            /// <summary>
            /// 税号
            /// </summary>
            public string IOSSTax { get; set; }

            /// <summary>
            /// 订单币种  必填
            /// </summary>
            public string Currency { get; set; }

            /// <summary>
            /// 收件人 必填
            /// </summary>
            public string ContactName { get; set; }

            /// <summary>
            /// 手机 必填
            /// </summary>
            public string Mobile { get; set; }

            /// <summary>
            /// 座机 必填
            /// </summary>
            public string PhoneNumber { get; set; }

            /// <summary>
            /// 详细地址1 必填
            /// </summary>
            public string DetailAddress { get; set; }

            /// <summary>
            /// 详细地址2
            /// </summary>
            public string DetailAddress1 { get; set; }

            /// <summary>
            /// 城市
            /// </summary>
            public string City { get; set; }

            /// <summary>
            /// 省/州
            /// </summary>
            public string Province { get; set; }

            /// <summary>
            /// 国家编码 必填
            /// </summary>
            public string CountryCode { get; set; }

            /// <summary>
            /// 订单总额  必填
            /// </summary>
            public string OrderAmount { get; set; }

            /// <summary>
            /// 备注
            /// </summary>
            public string Remark { get; set; }

            /// <summary>
            /// 邮编  必填
            /// </summary>
            public string ZIP { get; set; }

            /// <summary>
            /// 明细集合
            /// </summary>
            public List<ManualProduct> Products { get; set; }
        }

        /// <summary>
        /// The product columns of the same row; GetProduct turns each instance into one
        /// AliOrderProduct, and the instance itself is kept in ImportOrderResult.ManualProduct.
        /// </summary>
        public class ManualProduct
        {
            /// <summary>
            /// SKU  必填
            /// </summary>
            public string StoreCode { get; set; }
            /// <summary>
            /// 产品图片地址 必填
            /// </summary>
            public string ProductImageUrl { get; set; }

            /// <summary>
            /// 产品名称 必填
            /// </summary>
            public string ProductTitle { get; set; }

            /// <summary>
            /// 数量  必填
            /// </summary>
            public string Quantity { get; set; }

            /// <summary>
            /// 产品单价  必填
            /// </summary>
            public string ProductUnitPrice { get; set; }

            /// <summary>
            /// 报关中文品名  必填
            /// </summary>
            public string CHDeclareName { get; set; }

            /// <summary>
            /// 报关英文品名  必填
            /// </summary>
            public string ENDeclareName { get; set; }

            /// <summary>
            /// 报关价格 必填
            /// </summary>
            public string DeclaredValue { get; set; }

            /// <summary>
            /// 报关重量 必填
            /// </summary>
            public string DeclaredWeight { get; set; }

            /// <summary>
            /// 海关编码
            /// </summary>
            public string CustomsCode { get; set; }
        }
        #endregion

    }
}
