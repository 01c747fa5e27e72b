/*
 * Turns eBay invoices into two flat row arrays, one row per shipment package and one per product
 * in each package, and hands them to PrintHelperBase.CreateDataSet to build a DataSet.
 * GetPrintDatas calls PrintPackage.Builder, which walks every invoice and every package in it. For
 * each package it copies the buyer address, order data, country lookups and the shop's default
 * sender address, then works out per-product declared names, values and weights through the shop's
 * declare setting. Each PrintProduct starts an image download in its constructor, and Builder
 * returns only after every product's callback has run, so the rows carry their picture bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using System.Data;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Ebay.Converter;
using JSON.GTA.ControlLibrary;
using System.Threading;
using JSON.GTA.Caching;
using JSON.DataTableConverter;
using System.IO;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ebay.Print
{
    /// <summary>
    /// Both row classes are nested without an access modifier, which makes them private, so rows
    /// are only created inside this class, through Builder.
    /// </summary>
    static class DataBuilder
    {
        /// <summary>
        /// Blocks the calling thread until every product image download has finished, because
        /// Builder waits on the callbacks before returning; setMessage may be null, in which case
        /// no progress text is reported.
        /// </summary>
        public static DataSet GetPrintDatas(OnlineShop CurrentShop, IEnumerable<EbayInvoice> datas, Action<string> setMessage)
        {
            PrintProduct[] printProducts;
            // Builder returns the package rows and passes the product rows out. Products for all
            // invoices sit in one flat array and are tied to their package only through the
            // package id columns.
            PrintPackage[] printPackages= PrintPackage.Builder(datas, setMessage, out printProducts);
            // Package items come first and product items second; the Product class's DataRelation
            // attribute names "Package" as the parent table, linked on the "PackageId" columns of
            // both.
            return PrintHelperBase.CreateDataSet(new IBuilderItem[] { new BuilderItem<PrintPackage>(printPackages), new BuilderItem<PrintProduct>(printProducts) });
        }

        [DataTable("Package")]
        class PrintPackage
        {
            /// <summary>
            /// PacketID maps to column "PackageID" and PacketId maps to column "PackageId"; Builder
            /// fills both from the same package id, and the relation on PrintProduct uses the
            /// "PackageId" spelling.
            /// </summary>
            [DataColumn("PackageID",false)]
            public string PacketID { get; private set; }
            [DataColumn("PackageCode", false)]
            public string PackageCode { get; set; }
            [DataColumn("OrderNo", false)]
            public string OrderNo { get; private set; }
            /// <summary>
            /// Comma-joined IDs of all orders in the invoice, for example "A,B" for two orders.
            /// </summary>
            [DataColumn("OrderIDs", false)]
            public string OrderIDs { get; set; }
            [DataColumn("BeginDate", false)]
            public DateTime? BeginDate { get; private set; }
            [DataColumn("PayDate", false)]
            public DateTime? PayDate { get; private set; }
            [DataColumn("ContactName", false)]
            public string ContactName { get; private set; }
            [DataColumn("City", false)]
            public string City { get; private set; }
            [DataColumn("Province", false)]
            public string Province { get; private set; }
            [DataColumn("Zip", false)]
            public string Zip { get; private set; }
            [DataColumn("Tel", false)]
            public string Tel { get; private set; }
            [DataColumn("Mobile", false)]
            public string Mobile { get; private set; }
            [DataColumn("Fax", false)]
            public string Fax { get; private set; }
            [DataColumn("Logistics", false)]
            public string Logistics { get; private set; }
            [DataColumn("ExpiredDate", false)]
            public DateTime ExpiredDate { get; private set; }
            /// <summary>
            /// Holds the same text as Country, the string form of the address country.
            /// </summary>
            [DataColumn("CountryCode", false)]
            public string CountryCode { get; private set; }
            [DataColumn("Buyer", false)]
            public string Buyer { get; private set; }
            [DataColumn("TotalPrice", false)]
            public double TotalPrice { get; private set; }
            [DataColumn("Email", false)]
            public string Email { get; private set; }
            /// <summary>
            /// Filled only when a CountryCode is found for the address country; otherwise both
            /// partition columns stay null.
            /// </summary>
            [DataColumn("PostNormalPartition", false)]
            public string PostNormalPartition { get; private set; }
            [DataColumn("PostRegisteredPartition", false)]
            public string PostRegisteredPartition { get; private set; }
            [DataColumn("SenderOutLogistics", false)]
            public string SenderOutLogistics { get; set; }
            [DataColumn("Freaght", false)]
            public double Freaght { get; set; }
            /// <summary>
            /// Copied from the package gross weight, so it can be null, unlike DeclareWeight.
            /// </summary>
            [DataColumn("Weight", false)]
            public double? Weight { get; set; }
            [DataColumn("ShippingCost", false)]
            public double ShippingCost { get; set; }
            /// <summary>
            /// Builder first sets this to the invoice ItemNumber, then overwrites it with the sum
            /// of the package products' quantities.
            /// </summary>
            [DataColumn("Quantity", false)]
            public int Quantity { get; set; }
            [DataColumn("PostAccountId", false)]
            public string PostAccountId { get; set; }
            [DataColumn("PostAccountName", false)]
            public string PostAccountName { get; set; }
            [DataColumn("PostAccountAddress", false)]
            public string PostAccountAddress { get; set; }
            [DataColumn("Seller", false)]
            public string Seller { get; set; }
            [DataColumn("SellerPhone", false)]
            public string SellerPhone { get; set; }
            [DataColumn("IntShippingWayName", false)]
            public string IntShippingWayName { get; set; }
            [DataColumn("IntlWarehouse", false)]
            public string IntlWarehouse { get; set; }
            [DataColumn("InlandTrackingNumber", false)]
            public string InlandTrackingNumber { get; set; }
            [DataColumn("AdjustPrice", false)]
            public double AdjustPrice { get; set; }
            [DataColumn("HasBattery", false)]
            public bool HasBattery { get; set; }
            [DataColumn("Sku", false)]
            public string Sku { get; set; }
            [DataColumn("PackageId", false)]
            public string PacketId { get; private set; }
            [DataColumn("LocalOrderRemark",false)]
            public string LocalOrderRemark { get; private set; }


            [DataColumn("PostalCode",false)]
            public string PostalCode { get; private set; }
            [DataColumn("CityName",false)]
            public string CityName { get; private set; }
            [DataColumn("Country",false)]
            public string Country { get; private set; }
            [DataColumn("BuyerEmail",false)]
            public string BuyerEmail { get; private set; }
            [DataColumn("CountryName",false)]
            public string CountryName { get; private set; }
            [DataColumn("Name",false)]
            public string Name { get; private set; }
            [DataColumn("UserID",false)]
            public string UserID { get; private set; }
            [DataColumn("Phone",false)]
            public string Phone { get; private set; }
            [DataColumn("StateOrProvince",false)]
            public string StateOrPRovince { get; private set; }
            [DataColumn("Street",false)]
            public string Street { get; private set; }
            [DataColumn("Street1",false)]
            public string Street1 { get; private set; }
            [DataColumn("Street2",false)]
            public string Street2 { get; private set; }
            [DataColumn("Currency",false)]
            public string Currency { get; private set; }
            [DataColumn("UpdateTime",false)]
            public DateTime UpdateTime { get; private set; }
            [DataColumn("TrackingNumber",false)]
            public string TrackingNumber { get; private set; }
            [DataColumn("ShippingType",false)]
            public string ShippingType { get; private set; }
            [DataColumn("GrossWeight",false)]
            public double? GrossWeight { get; private set; }

            [DataColumn("TradeName", false)]
            public string TradeName { get; set; }
            [DataColumn("TradeNameCN", false)]
            public string TradeNameCN { get; set; }

            [DataColumn("TradePrice", false)]
            public double TradePrice { get; set; }
            [DataColumn("DeclareValue", false)]
            public double DeclareValue { get; set; }
            /// <summary>
            /// Starts as the sum of each product's declared weight times its number; when the
            /// package has a positive gross weight it is replaced by the value the declare setting
            /// derives from that gross weight.
            /// </summary>
            [DataColumn("DeclareWeight", false)]
            public double DeclareWeight { get; set; }
            [DataColumn("DeclareNumber", false)]
            public double DeclareNumber { get; set; }

            [DataColumn("LocalRemark", false)]
            public string LocalRemark { get; private set; }
            [DataColumn("AccountID", false)]
            public string AccountID { get; private set; }
            [DataColumn("AccountName",false)]
            public string AccountName { get; private set; }
            [DataColumn("AccountAddress", false)]
            public string AccountAddress { get; private set; }
            [DataColumn("ReturnPostOffice", false)]
            public string ReturnPostOffice { get; private set; }
            [DataColumn("CountryCN", false)]
            public string CountryCN { get; private set; }
            /// <summary>
            /// When the shop has no default sender address this holds a prompt text, and the other
            /// sender columns stay null.
            /// </summary>
            [DataColumn("SenderName", false)]
            public string SenderName { get; set; }
            [DataColumn("SenderAddress", false)]
            public string SenderAddress { get; set; }
            [DataColumn("SenderZip", false)]
            public string SenderZip { get; set; }
            [DataColumn("SenderTel", false)]
            public string SenderTel { get; set; }
            [DataColumn("SenderMobile", false)]
            public string SenderMobile { get; set; }
            [DataColumn("SenderCountry", false)]
            public string SenderCountry { get; set; }
            [DataColumn("SenderFax", false)]
            public string SenderFax { get; set; }
            [DataColumn("SenderProvince", false)]
            public string SenderProvince { get; set; }
            [DataColumn("SenderCity", false)]
            public string SenderCity { get; set; }
            [DataColumn("SenderStreet", false)]
            public string SenderStreet { get; set; }
            /// <summary>
            /// Taken from the package's ItemNumber, which is kept apart from Quantity, the summed
            /// product quantity.
            /// </summary>
            [DataColumn("ProductQuantity", false)]
            public int ProductQuantity { get; set; }
            [DataColumn("SalesRecordNumber", false)]
            public int SalesRecordNumber { get; set; }
            /// <summary>
            /// With a single order this is that order's ID; with several it is the same
            /// comma-joined list as OrderIDs.
            /// </summary>
            [DataColumn("OrderID", false)]
            public string OrderID { get; set; }
            /// <summary>
            /// One "code * qty ; " fragment per product in the package, appended in product order
            /// by the PrintProduct constructor.
            /// </summary>
            [DataColumn("SkuToString", false)]
            public string SkuToString { get; set; }


            /// <summary>
            /// Produces one PrintPackage per EbayPackage of every invoice, plus one PrintProduct
            /// per product of those packages. It then polls until each product image download has
            /// signalled completion and returns both arrays.
            /// </summary>
            public static PrintPackage[] Builder(IEnumerable<EbayInvoice> invoices, Action<string> setMessage, out PrintProduct[] printProducts)
            {
                // The country lookups, the declare setting and the sender address are fetched
                // once, before the loop, and shared by every package built in this call.
                CountryBLL bll = CountryBLL.EnsureInstance();
                CountryCodeBll countryCodes = CountryCodeBll.EnsureInstance();
                // The declare setting comes from AppContext.CurrentShop, not from the shop passed
                // to GetPrintDatas, and it supplies the declare values, trade names and declared
                // weight used for each package.
                var prefixSetting = SettingBLL.CreateInstance().GetDeclareSetter(AppContext.CurrentShop);
                // May be null when the shop has no default sender address; each package then gets
                // the prompt text in SenderName instead.
                var SenderAddress = AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);

                List<PrintPackage> packages = new List<PrintPackage>();
                List<PrintProduct> products = new List<PrintProduct>();
                // Counts invoices, not packages, for the progress text; with 3 invoices the
                // messages read 1/3, 2/3 and 3/3.
                int index = 1;
                // Enumerates the invoices once here and again in the loop below, so the source
                // must yield the same sequence twice.
                int count = invoices.Count();
                foreach (EbayInvoice item in invoices)
                {
                    // The counter only advances when a message callback is supplied, since it is
                    // used for nothing else.
                    if (setMessage != null)
                    {
                        setMessage(string.Format("正在加载数据 {0}/{1}.....", index, count));
                        index++;
                    }
                    // An invoice may hold several packages; each one becomes its own row, and the
                    // invoice-level fields (address, order numbers, total) are repeated on each
                    // row.
                    foreach (EbayPackage package in item.ContainPackage)
                    {
                        PrintPackage pkg = new PrintPackage();
                        pkg.PacketId = package.PackageId;
                        pkg.BuyerEmail = item.Address.Email;
                        pkg.CityName = item.Address.CityName;
                        pkg.Country = item.Address.Country.ToString();
                        pkg.CountryName = item.Address.CountryName;
                        pkg.Name = item.Address.Name.ToString();
                        pkg.PostalCode = item.Address.PostalCode;
                        pkg.Phone = item.Address.Phone;
                        pkg.Currency = item.Address.Currency;
                        pkg.StateOrPRovince = item.Address.StateOrProvince;
                        pkg.Street = item.Address.Street;
                        pkg.Street1 = item.Address.Street1;
                        pkg.Street2 = item.Address.Street2;
                        pkg.UpdateTime = item.UpdateTime;
                        pkg.TrackingNumber = package.TrackingNumber;
                        pkg.ShippingType = package.ShippingType;
                        pkg.GrossWeight = package.GrossWeight;
                        pkg.LocalRemark = package.LocalShippingRemark;
                        pkg.AccountID = package.AccountID;
                        pkg.AccountName = package.AccountName;
                        pkg.AccountAddress = package.AccountAddress;
                        pkg.ReturnPostOffice = package.ReturnPostOffice;
                        pkg.ProductQuantity = package.ItemNumber;
                        pkg.SalesRecordNumber = item.SellingManagerSalesRecordNumber;
                        pkg.UserID = item.Address.BuyerUserID;
                        pkg.TradePrice = package.TradePrice;
                        pkg.LocalOrderRemark = item.LocalRemark;
                        pkg.PacketID = package.PackageId;
                        pkg.PackageCode = package.PackageId;
                        // The order number and begin date come from the first order of the
                        // invoice, while OrderIDs and OrderID below cover all of them.
                        pkg.OrderNo = item.ContainOrders[0].OrderID;
                        pkg.BeginDate = item.ContainOrders[0].CreatedTime;
                        pkg.PayDate = item.PaidTime;
                        pkg.ContactName = item.Address.Name;
                        pkg.City = item.Address.CityName;
                        pkg.Zip = item.Address.PostalCode;
                        pkg.Tel = item.Address.Phone;
                        // Tel and Mobile both receive the address's single Phone value.
                        pkg.Mobile = item.Address.Phone;
                        pkg.Logistics = package.ShippingType;
                        pkg.CountryCode = item.Address.Country.ToString();
                        pkg.Buyer = item.Address.Name;
                        pkg.TotalPrice = item.Total;
                        pkg.Email = item.Address.Email;
                        // Joins order IDs with commas in their stored order.
                        pkg.OrderIDs = string.Join(",", item.ContainOrders.Select(s => s.OrderID));
                        pkg.Weight = package.GrossWeight;
                        pkg.ShippingCost = package.ShippingServiceCost;
                        pkg.Quantity = item.ItemNumber;
                        pkg.PostAccountId = package.AccountID;
                        pkg.PostAccountName = package.AccountName;
                        pkg.PostAccountAddress = package.AccountAddress;
                        pkg.Province = item.Address.StateOrProvince;
                        // For one order the loop leaves that order's ID; for more than one the IDs
                        // are joined, giving the same text as OrderIDs.
                        if (item.ContainOrders.Count() <= 1)
                        {
                            foreach (EbayOrder order in item.ContainOrders)
                            {
                                pkg.OrderID = order.OrderID;
                            }
                        }
                        else
                        {
                            pkg.OrderID = string.Join(",", item.ContainOrders.Select(o => o.OrderID));
                        }

                        // GB, RS and CN are built inline instead of being looked up; every other
                        // country string goes through the CountryCodeBll indexer, whose result is
                        // checked for null below.
                        CountryCode code;
                        if (item.Address.Country.ToString() == "GB")
                            code = new CountryCode("GB", "Great Britain", "英国", "GB");
                        else if (item.Address.Country.ToString() == "RS")
                            code = new CountryCode("RS", "The Republic of Serbia", "塞尔维亚", "RS");
                        else if (item.Address.Country.ToString() == "CN")
                            code = new CountryCode("CN", "China", "中国", "CN");
                        else
                            code = countryCodes[item.Address.Country.ToString()];
                        if (code != null)
                        {
                            pkg.PostNormalPartition = code.EmsNormalPartition.ToString();
                            pkg.PostRegisteredPartition = code.EmsRegisteredPartition.ToString();
                        }

                        // The Chinese country name comes from a separate lookup by the same
                        // country string; when it finds nothing, CountryCN stays null.
                        Country country = bll[item.Address.Country.ToString()];
                        if (country != null)
                        {
                            pkg.CountryCN = country.CountryCnName;
                        }

                        // Sender fields are copied from the one address fetched before the loop;
                        // both SenderAddress and SenderStreet receive its Address text.
                        if (SenderAddress == null)
                        {
                            pkg.SenderName = "请先设置寄件人信息";
                        }
                        else
                        {
                            pkg.SenderName = SenderAddress.Name;
                            pkg.SenderAddress = SenderAddress.Address;
                            pkg.SenderMobile = SenderAddress.Mobile;
                            pkg.SenderTel = SenderAddress.Tel;
                            pkg.SenderZip = SenderAddress.Zip;
                            pkg.SenderCity = SenderAddress.City;
                            pkg.SenderCountry = SenderAddress.Country;
                            pkg.SenderFax = SenderAddress.Fax;
                            pkg.SenderProvince = SenderAddress.Province;
                            pkg.SenderStreet = SenderAddress.Address;
                        }

                        // Per-package accumulators, reset for each package so totals never carry
                        // over between packages.
                        List<string> ENTradeNameList = new List<string>();
                        List<string> CNTradeNameList = new List<string>();
                        double DeclareValue = 0;
                        double DeclareWeight = 0;
                        int DeclareNumber = 0;
                        int Quantity = 0;

                        string SkuToString = string.Empty;




                        // Each product is wrapped with default declare data before the shop
                        // setting is applied. The Chinese name falls back to the English category
                        // name when blank, and the value falls back to the current price when the
                        // declared value is 0. The weight falls back to the item weight, or to 0.1
                        // when that is also 0; for example, declared 0 and weight 0 give 0.1.
                        List<DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>> productDeclares = new List<DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>>();
                        foreach (EbayPackageProduct product in package.PackageProduct)
                        {
                            productDeclares.Add(new DeclareSetterInfo.CalculationDeclare<EbayPackageProduct>()
                            {
                                Parameter = product,
                                CHDeclareName = string.IsNullOrWhiteSpace(product.EbayItem.CategoryNameCN) ? product.EbayItem.CategoryName : product.EbayItem.CategoryNameCN,
                                ENDeclareName = product.EbayItem.CategoryName,
                                DeclaredValue = product.EbayItem.DeclaredValue == 0 ? product.EbayItem.CurrentPrice : product.EbayItem.DeclaredValue,
                                DeclaredWeight = product.EbayItem.DeclaredWeight == 0 ? (product.EbayItem.Weight == 0 ? 0.1 : product.EbayItem.Weight) : product.EbayItem.DeclaredWeight,
                                Number = product.Quantity,
                                Sku = product.EbayItem.SKU
                            });
                        }

                        // The loop below reads names, values, weights and numbers from these
                        // entries only after this call, so whatever the setting applies to the
                        // list is what ends up in the rows and totals.
                        prefixSetting.GetDeclareValue(productDeclares, true);

                        // Keeps this package's product rows apart from the shared products list,
                        // so only they are rescaled when the gross weight is applied.
                        List<PrintProduct> packageProducts = new List<PrintProduct>();
                        foreach (var product in productDeclares)
                        {
                            // Passing SkuToString by ref lets each constructor append its own
                            // fragment to the package's running text.
                            PrintProduct productPrint = new PrintProduct(package.PackageId, product.Parameter, ref SkuToString);
                            productPrint.TradeName = product.ENDeclareName;
                            productPrint.TradeNameCN = product.CHDeclareName;
                            productPrint.InventoryName = product.Parameter.EbayItem.InventoryName;
                            productPrint.InventoryPositions = product.Parameter.EbayItem.InventoryPositions;
                            productPrint.InventoryProperties = product.Parameter.EbayItem.InventoryProperties;
                            productPrint.InventoryRemark = product.Parameter.EbayItem.InventoryRemark;
                            // The declared number, price and weight set here replace nothing in
                            // the constructor; they come straight from the declare entry.
                            productPrint.DeclareNumber = product.Number;
                            productPrint.DeclarePrice = product.DeclaredValue;
                            productPrint.DeclareWeight = product.DeclaredWeight;
                            products.Add(productPrint);
                            packageProducts.Add(productPrint);
                            var name = product.ENDeclareName;
                            var cnname = product.CHDeclareName;
                            // Totals are per unit times number; for example, a value of 2.5 with
                            // number 4 adds 10 to DeclareValue.
                            var value = (product.DeclaredValue) * product.Number;
                            var weight = (product.DeclaredWeight) * product.Number;
                            DeclareNumber += product.Number;
                            ENTradeNameList.Add(name);
                            CNTradeNameList.Add(cnname);
                            DeclareWeight += weight;
                            DeclareValue += value;
                            // Quantity sums the package product quantities, while DeclareNumber
                            // sums the declare entries' numbers; the two can differ if the declare
                            // setting changes a number.
                            Quantity += product.Parameter.Quantity;
                        }
                        pkg.SkuToString = SkuToString;
                        // The setting combines the per-product names into one package-level name
                        // for each language.
                        pkg.TradeName = prefixSetting.GetTradeName(ENTradeNameList);
                        pkg.TradeNameCN = prefixSetting.GetTradeNameCN(CNTradeNameList);
                        pkg.DeclareValue = DeclareValue;
                        pkg.DeclareWeight = DeclareWeight;
                        pkg.Quantity = Quantity;
                        pkg.DeclareNumber = DeclareNumber;
                        bool exeGrossWeight = false;
                        // Only a positive gross weight replaces the summed declared weight; null
                        // or 0 keeps the sum.
                        if (package.GrossWeight.HasValue && package.GrossWeight > 0)
                        {
                            exeGrossWeight = true;
                            pkg.DeclareWeight = prefixSetting.GetDeclareWeight(package.GrossWeight.Value);
                        }

                        if (exeGrossWeight)
                        {
                            // Spreads the gross-weight-based total over the products in proportion
                            // to their share. For example, products declaring 0.1 and 0.2 (sum
                            // 0.3) and a new total of 0.6 give a ratio of 2, so they become 0.2
                            // and 0.4.
                            double value = pkg.DeclareWeight / DeclareWeight;
                            foreach (PrintProduct product in packageProducts)
                            {
                                product.DeclareWeight *= value;
                            }
                        }

                        // The package row is added only after its products, so both lists follow
                        // invoice and package order.
                        packages.Add(pkg);
                    }
                }
                // Polls every 300 ms until each PrintProduct's download callback has set
                // IsDownloaded; the callback sets it even on failure, so an error does not keep
                // this loop running.
                while (products.Contains(p => !p.IsDownloaded))
                {
                    Thread.Sleep(300);
                }
                // Both arrays are taken only after the wait, so the products' Picture and Image
                // bytes are already filled wherever a download succeeded.
                printProducts = products.ToArray();
                return packages.ToArray();
            }
        }

        /// <summary>
        /// The relation makes Product a child of Package, matching this class's PackageId column to
        /// the Package table's PackageId column.
        /// </summary>
        [DataTable("Product")]
        [DataRelation("ProductRefPackage", "Package", "PackageId", "PackageId")]
        class PrintProduct
        {
            /// <summary>
            /// Copies item, order and package data from the package product, appends this product's
            /// SKU fragment to SkuToString, and starts the image download whose callback later sets
            /// IsDownloaded. Builder overwrites the trade names and declare fields after
            /// construction.
            /// </summary>
            public PrintProduct(string packageId, EbayPackageProduct packageProduct, ref string SkuToString)
            {
                this.ProductId = packageProduct.EbayItem.ItemID;
                this.PackageId = packageId;
                this.ProductName = packageProduct.EbayItem.Title;
                this.SKU = packageProduct.EbayItem.SKU;
                // Property and Properties hold the same converted variation text.
                this.Property = ProductAttributeConverter.ConvertTo(packageProduct.EbayItem.Variation);
                this.Properties = Property;
                this.BuyerCheckoutMessage = packageProduct.EbayItem.OwnerOrder.BuyerCheckoutMessage;
                this.SellingManagerSalesRecordNumber = packageProduct.EbayItem.SellingManagerSalesRecordNumber;
                this.Quantity = packageProduct.EbayItem.QuantityPurchased;
                this.LotSize = packageProduct.EbayItem.LotSize;
                // Unit stays null unless the item is sold in lots; a lot size of 5 gives " lots (5
                // per/lot)".
                if (packageProduct.EbayItem.LotSize > 0)
                {
                    this.Unit = string.Format(" lots ({0} per/lot)", packageProduct.EbayItem.LotSize);
                }
                this.Weight = packageProduct.EbayItem.Weight;
                this.ProductRemark = packageProduct.EbayItem.Specification;
                this.PackageID = this.PackageId;
                this.OrderID = packageProduct.EbayItem.OrderID;
                this.ProductID = packageProduct.EbayItem.ItemID;
                this.StoreCode = packageProduct.EbayItem.SKU;
                this.Logistics = packageProduct.OwnerPackage.ShippingCarrierUsed;
                this.Remark = packageProduct.OwnerPackage.LocalShippingRemark;
                this.Price = packageProduct.EbayItem.CurrentPrice;
                // A weight of 0 or below is replaced by 0.01, so the Weight column is always
                // positive.
                if (this.Weight <= 0)
                {
                    this.Weight = packageProduct.EbayItem.Weight <= 0 ? 0.01 : packageProduct.EbayItem.Weight;
                }
                // Price falls back to the item's current price when it is not positive.
                if (this.Price <= 0)
                {
                    this.Price = packageProduct.EbayItem.CurrentPrice;
                }
                // At this point no trade name has been set in this constructor, so both names get
                // the item's default trade name; Builder then replaces them with the declare
                // names.
                if (string.IsNullOrEmpty(this.TradeName))
                {
                    this.TradeName = this.TradeNameCN = packageProduct.EbayItem.GetDefaultTradeName();
                }

                // Uses StoreCode, which is the SKU, and Quantity, the purchased quantity; SKU "A1"
                // with quantity 2 appends "A1 * 2 ; ".
                SkuToString = SkuToString + this.StoreCode + " * " + this.Quantity.ToString() + " ; ";


                // Cleared before the download starts, so Builder's wait loop holds until the
                // callback sets it again.
                IsDownloaded = false;
                // Passes this instance's DownloadCallback, so the result is written back to the
                // same row.
                ImageDownloader.Download(packageProduct.EbayItem.PictureURL, DownloadCallback, null);


            }
            /// <summary>
            /// Reads the downloaded file into both image columns when the download reported no
            /// error and the local file exists. The finally block marks the product as done
            /// whatever the outcome, including an exception while reading.
            /// </summary>
            private void DownloadCallback(ImageDownlaodResult result)
            {
                try
                {
                    if (result.Error == null && !string.IsNullOrEmpty(result.LocalFile) && File.Exists(result.LocalFile))
                    {
                        // Each column gets its own byte array from a separate read of the same
                        // file.
                        this.ProductImage = File.ReadAllBytes(result.LocalFile);
                        this.Picture = File.ReadAllBytes(result.LocalFile);
                    }
                }
                finally
                {
                    // Without this, a failed or missing download would leave Builder polling
                    // forever.
                    this.IsDownloaded = true;
                }
            }

            [DataColumn("Picture", false)]
            public byte[] Picture
            {
                get;
                set;
            }

            /// <summary>
            /// PackageId and PackageID both hold the package id; the relation uses the "PackageId"
            /// column.
            /// </summary>
            [DataColumn("PackageId", false)]
            public string PackageId { get; private set; }

            [DataColumn("PackageID", false)]
            public string PackageID { get; private set; }

            [DataColumn("OrderID", false)]
            public string OrderID { get; private set; }

            [DataColumn("ProductID", false)]
            public string ProductID { get; private set; }

            [DataColumn("StoreCode", false)]
            public string StoreCode { get; private set; }

            [DataColumn("Unit", false)]
            public string Unit { get; private set; }

            [DataColumn("Properties", false)]
            public string Properties { get; private set; }

            [DataColumn("Logistics", false)]
            public string Logistics { get; private set; }

            [DataColumn("Remark", false)]
            public string Remark { get; private set; }

            [DataColumn("DeclareNumber", false)]
            public int DeclareNumber { get; set; }

            [DataColumn("DeclarePrice", false)]
            public double DeclarePrice { get; set; }

            [DataColumn("DeclareWeight", false)]
            public double DeclareWeight { get; set; }


            [DataColumn("ProductId", false)]
            public string ProductId { get; private set; }

            /// <summary>
            /// Stays null when the download fails or its file is missing; Picture holds the same
            /// bytes.
            /// </summary>
            [DataColumn("Image", false)]
            public byte[] ProductImage { get; private set; }

            [DataColumn("Name", false)]
            public string ProductName { get; private set; }

            [DataColumn("SellingManagerSalesRecordNumber", false)]
            public int SellingManagerSalesRecordNumber { get; private set; }

            [DataColumn("SkuCode", false)]
            public string SKU { get; private set; }

            [DataColumn("Property", false)]
            public string Property { get; private set; }

            [DataColumn("BuyerCheckoutMessage", false)]
            public string BuyerCheckoutMessage { get; private set; }

            [DataColumn("Price", false)]
            public double Price { get; private set; }

            /// <summary>
            /// Has no DataColumn attribute and is used only to let Builder wait for the image
            /// callback.
            /// </summary>
            public bool IsDownloaded { get; private set; }


            /// <summary>
            /// This is the item's purchased quantity, not the package product's Quantity that
            /// Builder sums into the package row.
            /// </summary>
            [DataColumn("Quantity", false)]
            public int Quantity { get; private set; }
            [DataColumn("LotSize",false)]
            public int LotSize
            { get; private set; }
            /// <summary>
            /// Always above 0 after construction, because the constructor replaces non-positive
            /// weights with 0.01.
            /// </summary>
            [DataColumn("Weight",false)]
            public double Weight { get; private set; }

            /// <summary>
            /// Set in the constructor to the item's default trade name, then replaced by Builder
            /// with the English declare name.
            /// </summary>
            [DataColumn("TradeName", false)]
            public string TradeName { get; set; }
            [DataColumn("TradeNameCN", false)]
            public string TradeNameCN { get; set; }

            [DataColumn("ProductRemark", false)]
            public string ProductRemark { get; set; }

            [DataColumn("InventoryPositions", false)]
            public string InventoryPositions { get; set; }

            [DataColumn("InventoryName", false)]
            public string InventoryName { get; set; }

            [DataColumn("InventoryProperties", false)]
            public string InventoryProperties { get; set; }

            [DataColumn("InventoryRemark", false)]
            public string InventoryRemark { get; set; }



        }



    }
}
