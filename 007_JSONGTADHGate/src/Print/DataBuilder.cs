/*
 * Turns a set of invoices into a two-table DataSet for the print templates: one Package row per
 * shipped package and one Product row per product line inside it, linked by package ID.
 * GetPrintDatas passes the invoices to PrintPackage.Builder. Builder copies receiver, country and
 * postal partition data onto each package and creates a PrintProduct for every product line. It
 * also totals the declared names, weights, values and counts through the shop's declare settings.
 * Each PrintProduct starts an image download in its constructor, and Builder blocks until every
 * download callback has finished before both arrays are turned into tables by the attribute-driven
 * DataTableConverter.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Caching;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.Print
{
    /// <summary>
    /// Holds the row types and the single entry point that builds the print DataSet. The nested row
    /// classes are private, so callers only ever see the resulting DataSet and never the entity
    /// objects.
    /// </summary>
    internal static class DataBuilder
    {
        /// <summary>
        /// Runs synchronously on the calling thread and can block for a while, because Builder
        /// waits for product images to download. setMessage may be null, and then no progress is
        /// reported.
        /// </summary>
        public static DataSet GetPrintDatas(GTA.Entity.OnlineShop currentShop, IEnumerable<Entity.DHInvoice> datas, Action<string> setMessage)
        {
            // Filled through the out parameter of Builder and only valid after that call returns.
            // The package array and the product array come back together from one pass over the
            // invoices.
            PrintProduct[] products;
            // Builder returns only after every product image callback has run, so by this point
            // each Product row already carries its picture bytes or null.
            PrintPackage[] packages = PrintPackage.Builder(currentShop, datas, setMessage, out products);
            // Packages are passed before products. The Product type declares a relation whose
            // parent table is Package, so the converter needs both tables in the set for that
            // relation to resolve.
            return ControlLibrary.PrintHelperBase.CreateDataSet(
                new DataTableConverter.BuilderItem<PrintPackage>(packages),
                new DataTableConverter.BuilderItem<PrintProduct>(products)
                );
        }

        /// <summary>
        /// Entity that defined the columns in 'Package' table
        /// </summary>
        [DataTableConverter.DataTable("Package")]
        private class PrintPackage
        {
            /// <summary>
            /// 构建打印数据集中的所有包裹数据
            /// </summary>
            /// <param name="printProducts">打印的货品数据列表</param>
            public static PrintPackage[] Builder(GTA.Entity.OnlineShop currentShop, IEnumerable<DHInvoice> invoices, Action<string> setMessage, out PrintProduct[] printProducts)
            {
                // Read once per build and shared by all packages. It supplies the optional
                // per-line quantity cap and the final trade name, value and weight rules that are
                // applied at the end of each package.
                GTA.Entity.DeclareSetterInfo declareSetter = GTA.BLL.SettingBLL.CreateInstance().GetDeclareSetter(currentShop);
                // Used only to look up catalogue product details for each product line. The result
                // is passed into the PrintProduct constructor, which may receive null.
                OrderBLL orderBLL = OrderBLL.CreateInstance(currentShop);
                List<PrintPackage> packages = new List<PrintPackage>();
                List<PrintProduct> products = new List<PrintProduct>();

                // The counter is one-based so the progress text reads "1/3", "2/3", "3/3" for
                // three invoices. It only advances when a message callback exists, since the
                // message is its only use.
                int invoiceIndex = 1;
                // Count() walks the sequence once before the foreach walks it again. A lazily
                // built sequence therefore does its underlying work twice.
                int invoiceCount = invoices.Count();
                foreach (DHInvoice item in invoices)
                {
                    if (setMessage != null)
                    {
                        setMessage(string.Format("正在加载数据 {0}/{1}.....", invoiceIndex, invoiceCount));
                        invoiceIndex++;
                    }

                    // An invoice yields one Package row per contained package. An invoice with no
                    // packages adds nothing to either table, although it is still counted in the
                    // progress text.
                    foreach (DHPackage package in item.ContainPackages)
                    {
                        PrintPackage di = new PrintPackage();

                        //初始化收件人地址数据
                        di.PacketId = package.PackageId;
                        // The package code is the package ID prefixed with "D". For example,
                        // package 12345 becomes "D12345", and that same value is reused below as
                        // OrderIDs.
                        di.PackageCode = string.Format("D{0}", package.PackageId);

                        di.FirstName = item.Receiver.FirstName;
                        di.LastName = item.Receiver.LastName;

                        di.AddressLine1 = item.Receiver.AddressLine1;
                        di.AddressLine2 = item.Receiver.AddressLine2;

                        di.City = item.Receiver.City;
                        di.State = item.Receiver.State;

                        // Resolves the receiver's country through the country list. When the
                        // lookup returns null, the raw receiver country text is written into the
                        // code, English name and Chinese name alike.
                        Entity.DHCountry country = BLL.CountryBLL.Instance[item.Receiver.Country];
                        if (country != null)
                        {
                            di.CountryCode = country.CountryId;
                            di.Country = country.Name;
                            di.CountryCN = country.Description;
                        }
                        else
                        {
                            di.CountryCode = item.Receiver.Country;
                            di.Country = item.Receiver.Country;
                            di.CountryCN = item.Receiver.Country;
                        }

                        // Looks up the postal partitions by the country code chosen just above,
                        // which is either the resolved country ID or the raw receiver text. If
                        // nothing matches, both partition columns stay null.
                        GTA.Entity.CountryCode countryCodeInfo = GTA.BLL.CountryCodeBll.EnsureInstance()[di.CountryCode];
                        if (countryCodeInfo != null)
                        {
                            di.PostNormalPartition = countryCodeInfo.EmsNormalPartition.ToString();
                            di.PostRegisteredPartition = countryCodeInfo.EmsRegisteredPartition.ToString();
                        }

                        di.PostalCode = item.Receiver.PostalCode;
                        di.Tel = item.Receiver.Tel;
                        di.Email = item.Receiver.Email;

                        //初始化包裹数据
                        di.TrackingNumber = package.TrackingNumber;
                        di.ShippingType = package.ShippingType;
                        di.GrossWeight = package.GrossWeight;
                        di.LocalRemark = package.LocalRemark;

                        di.PostAccountId = package.PostAccountId;
                        di.PostAccountName = package.PostAccountName;
                        di.PostAccountAddress = package.PostAccountAddress;
                        di.ReturnPostOffice = package.ReturnPostOffice;

                        // This is the invoice total, not a per-package amount. An invoice split
                        // into two packages shows the same TotalPrice on both Package rows.
                        di.TotalPrice = item.TotalPrice;

                        // This block fills the generic columns shared with other print sources.
                        // The values are either mirrors of fields set above or fixed empty, zero
                        // or null defaults. ContactName joins first and last name with one space,
                        // so "Ann" and "Lee" give "Ann Lee".
                        di.PackageID = di.PacketId;
                        di.OrderIDs = di.PackageCode;
                        di.OrderNo = 0;
                        di.BeginDate = null;
                        di.PayDate = null;
                        di.ContactName = di.FirstName + " " + di.LastName;
                        di.Zip = di.PostalCode;
                        di.Mobile = string.Empty;
                        di.Fax = string.Empty;
                        di.Logistics = di.ShippingType;
                        di.SendOutLogistics = string.Empty;
                        di.ExpiredDate = null;
                        di.Buyer = string.Empty;
                        di.Freight = 0;
                        di.ShippingCost = 0;
                        di.Seller = string.Empty;
                        di.SellerPhone = string.Empty;
                        di.IntlShippingWayName = string.Empty;
                        di.IntlWarehouse = string.Empty;
                        di.InlandTrackingNumber = string.Empty;
                        di.HasBattery = false;
                        di.AdjustPrice = 0;

                        // The row is added before its declare fields are known. That works because
                        // the list holds this same instance, so the assignments after the product
                        // loop still show up in the final array.
                        packages.Add(di);

                        // These collect, across all product lines of this package, the names,
                        // weight, value and counts that the declare setter turns into the
                        // package-level declaration.
                        List<string> tradeNames = new List<string>();
                        List<string> tradeCNNames = new List<string>();
                        double declareWeight = 0;
                        double declarePrice = 0;
                        int quantity = 0, declareNumber = 0;
                        // Passed by ref into every PrintProduct constructor of this package, so
                        // each line appends its own "SKU * qty ; " segment to one shared string.
                        var SkuToString = string.Empty;

                        foreach (DHPackageProduct pp in package.ContainProducts)
                        {
                            // Creating the product also starts its asynchronous image download.
                            // The product therefore must be kept in the products list, because the
                            // wait loop after all invoices checks that list.
                            PrintProduct p = new PrintProduct(package.PackageId, pp, orderBLL.GetProduct(pp.OrderProduct.ProductId), ref SkuToString);
                            products.Add(p);

                            // This is a separate inventory lookup by SKU from the one done inside
                            // the PrintProduct constructor. Its result decides which source feeds
                            // the package declaration totals.
                            var invProduct = GTA.BLL.InventoryDeclareBLL.EnsureInstance().GetDelareProduct(pp.OrderProduct.SkuCode);

                            int packageQty = 0;

                            // An empty or blank MaxProductNumber means no cap. A non-numeric value
                            // makes int.Parse throw FormatException, which aborts the whole build.
                            if (!string.IsNullOrWhiteSpace(declareSetter.MaxProductNumber))
                            {
                                int maxNumber = int.Parse(declareSetter.MaxProductNumber);
                                // The line quantity is capped at the configured maximum. With the
                                // setting "3", a line of 5 declares 3 and a line of 2 declares 2.
                                packageQty = (maxNumber > pp.Quantity) ? pp.Quantity : maxNumber;
                            }

                            // A zero result, from no setting or a setting of "0", falls back to
                            // the full line quantity. The declared count is then the actual count.
                            if (packageQty == 0)
                            {
                                packageQty = pp.Quantity;
                            }
                            declareNumber += packageQty;
                            // When an inventory declaration exists, its names are used, and its
                            // weight and value are each added once for the line without
                            // multiplying by packageQty.
                            if (invProduct != null)
                            {
                                tradeNames.Add(invProduct.DeclaredNameEn);
                                tradeCNNames.Add(invProduct.DeclaredNameCn);
                                if (invProduct.Weight.HasValue)
                                {
                                    declareWeight = declareWeight + (double)invProduct.Weight.Value;
                                }
                                if (invProduct.DeclaredValue.HasValue)
                                {
                                    declarePrice = declarePrice + (double)invProduct.DeclaredValue.Value;
                                }
                            }
                            else
                            {
                                // Without an inventory declaration, the product's own trade names
                                // are used. Weight and price are multiplied by the capped
                                // quantity; for example, a weight of 0.1 with packageQty 3 adds
                                // 0.3.
                                tradeNames.Add(p.TradeName);
                                tradeCNNames.Add(p.TradeNameCN);
                                declareWeight += p.Weight * packageQty;
                                declarePrice += p.Price * packageQty;
                            }
                            // Quantity counts the real line quantities, uncapped. DeclareNumber
                            // counts the capped ones, so the two differ whenever the cap applies.
                            quantity = quantity + p.Quantity;
                        }
                        di.SkuToString = SkuToString;
                        // The declare setter reduces the collected lists and totals to the final
                        // printed values. Its rules decide how several names are combined and how
                        // value and weight are adjusted.
                        di.TradeName = declareSetter.GetTradeName(tradeNames);
                        di.TradeNameCN = declareSetter.GetTradeNameCN(tradeCNNames);
                        di.DeclareValue = declareSetter.GetDeclareValue(declarePrice);
                        di.DeclareWeight = declareSetter.GetDeclareWeight(declareWeight);
                        di.Quantity = quantity;
                        di.DeclareNumber = declareNumber;
                    }
                }

                // Polls every 300 ms until no product is left with IsDownloaded false. Each
                // product's download callback sets that flag in a finally block, so a failed
                // download still ends the wait. A callback that never runs would keep this loop
                // going forever.
                while (products.Contains(p => !p.IsDownloaded))
                {
                    System.Threading.Thread.Sleep(300);
                }

                printProducts = products.ToArray();
                return packages.ToArray();
            }

            /// <summary>
            /// 包裹 ID
            /// </summary>
            [DataTableConverter.DataColumn("PackageID")]
            public  long PackageID { get; set; }

            /// <summary>
            /// 打印物流的匹配订单号（“D”加包裹 ID）
            /// </summary>
            [DataTableConverter.DataColumn("OrderIDs")]
            public  string OrderIDs { get; set; }

            /// <summary>
            /// Builder always sets this to 0. It exists only to fill the shared template column.
            /// </summary>
            [DataTableConverter.DataColumn("OrderNo")]
            public long OrderNo { get; set; }

            [DataTableConverter.DataColumn("BeginDate")]
            public DateTime? BeginDate { get; set; }

            [DataTableConverter.DataColumn("PayDate")]
            public DateTime? PayDate { get; set; }

            [DataTableConverter.DataColumn("ContactName")]
            public string ContactName { get; set; }

            [DataTableConverter.DataColumn("Zip")]
            public string Zip { get; set; }

            [DataTableConverter.DataColumn("Mobile")]
            public string Mobile { get; set; }

            [DataTableConverter.DataColumn("Fax")]
            public string Fax { get; set; }

            [DataTableConverter.DataColumn("Logistics")]
            public string Logistics { get; set; }

            [DataTableConverter.DataColumn("ExpiredDate")]
            public DateTime? ExpiredDate { get; set; }

            [DataTableConverter.DataColumn("Buyer")]
            public string Buyer { get; set; }

            [DataTableConverter.DataColumn("SendOutLogistics")]
            public string SendOutLogistics { get; set; }

            /// <summary>
            /// Declared nullable but always set to 0 by Builder. The same holds for ShippingCost.
            /// </summary>
            [DataTableConverter.DataColumn("Freight")]
            public double? Freight { get; set; }

            [DataTableConverter.DataColumn("ShippingCost")]
            public double? ShippingCost { get; set; }

            [DataTableConverter.DataColumn("Seller")]
            public string Seller { get; set; }

            [DataTableConverter.DataColumn("SellerPhone")]
            public string SellerPhone { get; set; }

            [DataTableConverter.DataColumn("IntlShippingWayName")]
            public string IntlShippingWayName { get; set; }

            [DataTableConverter.DataColumn("IntlWarehouse")]
            public string IntlWarehouse { get; set; }

            [DataTableConverter.DataColumn("InlandTrackingNumber")]
            public string InlandTrackingNumber { get; set; }

            [DataTableConverter.DataColumn("HasBattery")]
            public bool HasBattery { get; set; }

            [DataTableConverter.DataColumn("AdjustPrice")]
            public double AdjustPrice { get; set; }

            /// <summary>
            /// The sum of the uncapped quantities of all product lines in the package.
            /// </summary>
            [DataTableConverter.DataColumn("Quantity")]
            public int Quantity { get; set; }

            /// <summary>
            /// Concatenation of every line's "SKU * qty ; " segment. For example, lines A1×2 and
            /// B7×1 give "A1 * 2 ; B7 * 1 ; ".
            /// </summary>
            [DataTableConverter.DataColumn("SkuToString")]
            public string SkuToString { get;   set; }


            /////////////////////////////////////////////////////////////////////////////////////////
            //以下字段是从数据库中读取的
            /// <summary>
            /// 包裹 ID
            /// </summary>
            [DataTableConverter.DataColumn("PackageId", true)]
            public  long PacketId { get; private set; }

            // <summary>
            // 包裹单证
            // </summary>
            [DataTableConverter.DataColumn("PackageCode")]
            public  string PackageCode { get; private set; }

            /// <summary>
            /// 收件人名 （段 Firstname）
            /// </summary>
            [DataTableConverter.DataColumn("FirstName")]
            public  string FirstName { get; private set; }

            /// <summary>
            /// 收件人姓
            /// </summary>
            [DataTableConverter.DataColumn("LastName")]
            public  string LastName { get; private set; }

            /// <summary>
            /// 收件地址第一行
            /// </summary>
            [DataTableConverter.DataColumn("Street1")]
            public  string AddressLine1 { get; private set; }

            /// <summary>
            /// 收件地址第二行
            /// </summary>
            [DataTableConverter.DataColumn("Street2")]
            public  string AddressLine2 { get; private set; }

            /// <summary>
            /// 收件省（州）
            /// </summary>
            [DataTableConverter.DataColumn("Province")]
            public  string State { get; private set; }

            /// <summary>
            /// 收件人城市
            /// </summary>
            [DataTableConverter.DataColumn("City")]
            public  string City { get; private set; }

            /// <summary>
            /// 收件地区码
            /// </summary>
            [DataTableConverter.DataColumn("CountryCode")]
            public  string CountryCode { get; private set; }

            /// <summary>
            /// 收件地区码（EMS普通物品分区）
            /// </summary>
            [DataTableConverter.DataColumn("PostNormalPartition")]
            public  string PostNormalPartition { get; set; }

            /// <summary>
            /// 收件地区码（EMS快件分区）
            /// </summary>
            [DataTableConverter.DataColumn("PostRegisteredPartition")]
            public  string PostRegisteredPartition { get; set; }

            /// <summary>
            /// 收件地区名
            /// </summary>
            [DataTableConverter.DataColumn("Country")]
            public  string Country { get; private set; }

            /// <summary>
            /// 收件地区名（中文）
            /// </summary>
            [DataTableConverter.DataColumn("CountryCN")]
            public  string CountryCN { get; private set; }

            /// <summary>
            /// 收件邮编
            /// </summary>
            [DataTableConverter.DataColumn("Postcode")]
            public  string PostalCode { get; private set; }

            /// <summary>
            /// 收件电话
            /// </summary>
            [DataTableConverter.DataColumn("Tel")]
            public  string Tel { get; private set; }

            /// <summary>
            /// 收件电邮 eMail
            /// </summary>
            [DataTableConverter.DataColumn("Email")]
            public  string Email { get; private set; }

            /// <summary>
            /// 正式跟踪号
            /// </summary>
            [DataTableConverter.DataColumn("TrackingNumber")]
            public  string TrackingNumber { get; private set; }

            // <summary>
            // 物流运输方式：Post/ Express
            // </summary>
            [DataTableConverter.DataColumn("ShippingType")]
            public  string ShippingType { get; private set; }

            // <summary>
            // 包裹毛重
            // </summary>
            [DataTableConverter.DataColumn("Weight")]
            public  double? GrossWeight { get; private set; }

            /// <summary>
            /// 包裹附注
            /// </summary>
            [DataTableConverter.DataColumn("LocalRemark")]
            public  string LocalRemark { get; private set; }

            /// <summary>
            /// 申报品名
            /// </summary>
            [DataTableConverter.DataColumn("TradeName")]
            public  string TradeName { get; private set; }

            /// <summary>
            /// 申报品名（中文）
            /// </summary>
            [DataTableConverter.DataColumn("TradeNameCN")]
            public  string TradeNameCN { get; private set; }

            /// <summary>
            /// 申报价格（美元）
            /// </summary>
            [DataTableConverter.DataColumn("DeclareValue")]
            public  double DeclareValue { get; private set; }

            /// <summary>
            /// 申报重量（kg）
            /// </summary>
            [DataTableConverter.DataColumn("DeclareWeight")]
            public  double DeclareWeight { get; private set; }

            /// <summary>
            /// 申报件数
            /// </summary>
            [DataTableConverter.DataColumn("DeclareNumber")]
            public  double DeclareNumber { get; private set; }

            /// <summary>
            /// The postal account fields and ReturnPostOffice are copied unchanged from the
            /// package.
            /// </summary>
            [DataTableConverter.DataColumn("PostAccountId")]
            public string PostAccountId { get; private set; }

            [DataTableConverter.DataColumn("PostAccountName")]
            public string PostAccountName { get; private set; }

            [DataTableConverter.DataColumn("PostAccountAddress")]
            public string PostAccountAddress { get; private set; }

            [DataTableConverter.DataColumn("ReturnPostOffice")]
            public string ReturnPostOffice { get; private set; }

            /// <summary>
            /// Copied from the owning invoice, so every package of one invoice carries the same
            /// value.
            /// </summary>
            [DataTableConverter.DataColumn("TotalPrice")]
            public double TotalPrice { get; private set; }
        }

        /// <summary>
        /// The relation links the PackageId column of this table to the PackageId column of the
        /// Package table. On the package side, that column comes from PacketId.
        /// </summary>
        [DataTableConverter.DataTable("Product")]
        [DataTableConverter.DataRelation("ProductRefPackage", "Package", "PackageId", "PackageId")]
        private class PrintProduct
        {
            /// <summary>
            /// Fills the row from the order line and the inventory declaration, appends this line
            /// to the shared SKU summary, and then starts the image download. product is the
            /// catalogue entry and may be null.
            /// </summary>
            public PrintProduct(long packageId, DHPackageProduct packageProduct, DHProduct product, ref string SkuToString)
            {
                ProductId = packageProduct.OrderProduct.ProductId;
                PackageId = packageId;
                ProductName = packageProduct.OrderProduct.ProductName;
                SkuCode = packageProduct.OrderProduct.SkuCode;
                Property = Converter.ProductAttributeConverter.ConvertTo(packageProduct.OrderProduct.ProAttrDTOLst);
                ShippingType = packageProduct.OrderProduct.ShippingType;
                Specification = packageProduct.OrderProduct.Specification;
                Price = packageProduct.OrderProduct.SupplierPrice;
                Unit = Converter.MeasureConverter.ConvertTo(packageProduct.OrderProduct.MeasureId, packageProduct.OrderProduct.Lots);
                Quantity = packageProduct.Quantity;

                // These generic columns repeat values that are already set above. OrderID and
                // OrderIDs both hold the bare package ID, without the "D" prefix used on the
                // Package row.
                PackageID = packageId;
                OrderID = packageId;
                OrderIDs = packageId.ToString();
                ProductID = ProductId;
                StoreCode = SkuCode;
                Properties = Property;
                Logistics = ShippingType;
                Remark = Specification;

                // This inventory record by SKU decides where the declared values come from. When
                // it exists, Weight is never set and stays 0.
                GTA.Entity.InventoryDeclareProduct invProduct = GTA.BLL.InventoryDeclareBLL.EnsureInstance().GetProductBySku(packageProduct.OrderProduct.SkuCode);
                if (invProduct != null)
                {
                    TradeName = invProduct.DeclaredNameEn;
                    TradeNameCN = invProduct.DeclaredNameCn;
                    if (invProduct.Weight.HasValue)
                    {
                        DeclareWeight = (double)invProduct.Weight.Value;
                    }
                    // If the inventory record has no declared value, DeclarePrice stays null
                    // rather than 0. DeclareWeight behaves the same way.
                    if (invProduct.DeclaredValue.HasValue)
                    {
                        DeclarePrice = (double)invProduct.DeclaredValue.Value;
                    }
                    InventoryPositions = invProduct.Positions;
                    InventoryRemark = invProduct.Remark;
                    InventoryProperties = invProduct.Property;
                    InventoryName = invProduct.Name;
                }
                else
                {
                    // Without an inventory record, both declared amounts are 0. Weight comes from
                    // the catalogue product, or from the fixed 0.1 when that lookup returned null.
                    DeclarePrice = 0;
                    DeclareWeight = 0;
                    // Both trade names start from the order line default. They are replaced by the
                    // category's English and Chinese names only when both the product and its
                    // category are present.
                    TradeName = TradeNameCN = packageProduct.OrderProduct.GetDefaultTradeName();
                    if (product != null)
                    {
                        Weight = product.Weight;
                        if (product.Category != null)
                        {
                            TradeName = product.Category.Name;
                            TradeNameCN = product.Category.NameCN;
                        }
                    }
                    else
                    {
                        Weight = 0.1;
                    }
                }
                // Appends to the caller's accumulator. For example, SKU "A1" with quantity 2 adds
                // "A1 * 2 ; " to whatever earlier lines wrote.
                SkuToString = SkuToString + SkuCode + " * " + this.Quantity.ToString() + " ; ";
                // The flag is cleared before the download starts. That way a callback that runs
                // synchronously inside Download still leaves the flag set to true instead of being
                // overwritten afterwards.
                IsDownloaded = false;
                ImageDownloader.Download(packageProduct.OrderProduct.ImageFullUrl, DownloadCallback, null);
            }

            /// <summary>
            /// Called by the downloader when it finishes. Image bytes are read only when there is
            /// no error, the path is non-empty and the file exists; otherwise both image columns
            /// stay null.
            /// </summary>
            private void DownloadCallback(ImageDownlaodResult result)
            {
                try
                {
                    if (result.Error == null && !string.IsNullOrEmpty(result.LocalFile) && System.IO.File.Exists(result.LocalFile))
                    {
                        // The same byte array is exposed through both the "Image" and "Picture"
                        // columns.
                        ProductImage = System.IO.File.ReadAllBytes(result.LocalFile);
                        Picture = ProductImage;
                    }
                }
                finally
                {
                    // This runs even if reading the file throws, so the wait loop in Builder can
                    // finish. The exception itself still propagates out of the callback.
                    IsDownloaded = true;
                }
            }

            /// <summary>
            /// 包裹 ID
            /// </summary>
            [DataTableConverter.DataColumn("PackageID")]
            public long PackageID { get; set; }

            /// <summary>
            /// 打印物流的匹配订单号（包裹 ID）
            /// </summary>
            [DataTableConverter.DataColumn("OrderIDs")]
            public string OrderIDs { get; set; }

            /// <summary>
            /// Holds the package ID, the same value as PackageID and PackageId.
            /// </summary>
            [DataTableConverter.DataColumn("OrderID")]
            public long OrderID { get; set; }

            [DataTableConverter.DataColumn("ProductID")]
            public long ProductID { get; set; }

            [DataTableConverter.DataColumn("StoreCode")]
            public string StoreCode { get; set; }

            [DataTableConverter.DataColumn("Properties")]
            public string Properties { get; set; }

            [DataTableConverter.DataColumn("Logistics")]
            public string Logistics { get; set; }

            [DataTableConverter.DataColumn("Remark")]
            public string Remark { get; set; }

            /// <summary>
            /// Null when the download failed or produced no file.
            /// </summary>
            [DataTableConverter.DataColumn("Picture")]
            public byte[] Picture { get; set; }

            /// <summary>
            /// Null only when an inventory record exists without a declared value. It is 0 when
            /// there is no inventory record.
            /// </summary>
            [DataTableConverter.DataColumn("DeclarePrice")]
            public double? DeclarePrice { get; set; }

            /// <summary>
            /// Null only when an inventory record exists without a weight. It is 0 when there is no
            /// inventory record.
            /// </summary>
            [DataTableConverter.DataColumn("DeclareWeight")]
            public double? DeclareWeight { get; set; }

            /// <summary>
            /// 产品信息的 ID
            /// </summary>
            [DataTableConverter.DataColumn("ProductId")]
            public long ProductId { get; private set; }

            /// <summary>
            /// 包裹 ID
            /// </summary>
            [DataTableConverter.DataColumn("PackageId")]
            public long PackageId { get; private set; }

            /// <summary>
            /// 缩略图
            /// </summary>
            [DataTableConverter.DataColumn("Image")]
            public byte[] ProductImage { get; private set; }

            /// <summary>
            /// 物品名
            /// </summary>
            [DataTableConverter.DataColumn("Name")]
            public string ProductName { get; private set; }

            /// <summary>
            /// SKU
            /// </summary>
            [DataTableConverter.DataColumn("SkuCode")]
            public string SkuCode { get; private set; }

            /// <summary>
            /// 物品属性
            /// </summary>
            [DataTableConverter.DataColumn("Property")]
            public string Property { get; private set; }

            /// <summary>
            /// 买家选择的配送方式
            /// </summary>
            [DataTableConverter.DataColumn("BuyerShippingType")]
            public string ShippingType { get; private set; }

            /// <summary>
            /// 买家备注
            /// </summary>
            [DataTableConverter.DataColumn("BuyerRemark")]
            public string Specification { get; private set; }

            /// <summary>
            /// 单价
            /// </summary>
            [DataTableConverter.DataColumn("Price")]
            public double Price { get; private set; }

            /// <summary>
            /// 计数单位；要求传入中文值
            /// </summary>
            [DataTableConverter.DataColumn("Unit")]
            public string Unit { get; private set; }

            /// <summary>
            /// 是否下载
            /// </summary>
            public bool IsDownloaded { get; private set; }

            /// <summary>
            /// 物品总数量
            /// </summary>
            [DataTableConverter.DataColumn()]
            public int Quantity { get; private set; }


            /// <summary>
            /// 申报品名
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string TradeName { get; private set; }

            /// <summary>
            /// 申报品名（中文）
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string TradeNameCN { get; private set; }

            /// <summary>
            /// 单件重量kg
            /// </summary>
            [DataTableConverter.DataColumn()]
            public double Weight { get; private set; }

            /// <summary>
            /// 库位
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string InventoryPositions { get; set; }

            /// <summary>
            /// 货品名称
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string InventoryName { get; set; }

            /// <summary>
            /// 规格
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string InventoryProperties { get; set; }

            /// <summary>
            /// 备注
            /// </summary>
            [DataTableConverter.DataColumn()]
            public string InventoryRemark { get; set; }
        }
    }
}
