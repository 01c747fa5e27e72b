/*
 * Builds report data from orders in one of two shapes, chosen by the print type. The four
 * product-list types sum order products into one table. Every other type emits package rows plus
 * product rows for each packet, picking a richer row class for the default and address types. Both
 * paths collect rows that carry pictures in a dictionary and fetch those pictures in one pass at
 * the end, reporting progress through the optional setMessage callback.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using JSON.DataTableConverter;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Print.Models;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Print
{
    /// <summary>
    /// Turns the orders to print into the DataSet a report template binds to (Helper.BuildData
    /// calls it with the type named in the template's connection): a "Package" table with one row
    /// per package of the orders and a "Product" table (the packages' products, or the products
    /// summed over all orders for the stocking lists).
    /// </summary>
    static class DataBuilder
    {
        public static DataSet GetPrintDatas(IEnumerable<AliOrder> orders, OrderPrintDataType type, Action<string> setMessage)
        {
            // The orders are enumerated once here; the array's length feeds the progress text.
            var orderList = orders.ToArray();
            switch (type)
            {
                case OrderPrintDataType.Product:
                case OrderPrintDataType.ProductSku:
                case OrderPrintDataType.ProductPicking:
                case OrderPrintDataType.ProductWithOrderIds:
                    // The product-list types pass a single builder item.
                    return Builder.Create(CollectProducts(orderList, type, setMessage));
                default:
                    return PackagesWithProducts(orderList, type, setMessage);
            }
        }

        private static IEnumerable<OrderPacketInfo> Packages(AliOrder order)
        {
            // A null packet list counts as no packets, so such an order adds no package rows.
            return order.OrderPacketInfoList ?? new OrderPacketInfo[0];
        }

        /// <summary>
        /// One Package row per package and one Product row per product in it, joined on
        /// PackageCode.
        /// </summary>
        private static DataSet PackagesWithProducts(AliOrder[] orders, OrderPrintDataType type, Action<string> setMessage)
        {
            // DefaultPackage and DefaultPackageNoImage share the default row classes; only
            // DefaultPackage adds product pictures.
            bool isDefault = type == OrderPrintDataType.DefaultPackage || type == OrderPrintDataType.DefaultPackageNoImage;
            bool withImage = type == OrderPrintDataType.DefaultPackage;
            var packages = new List<PackageItem>();
            var products = new List<ProductItem>();
            // Keyed by row object, so each picture row is fetched once; rows that are not
            // IImageItem never enter.
            var images = new Dictionary<IImageItem, string>();
            int index = 1;
            foreach (var order in orders)
            {
                if (setMessage != null)
                {
                    // Counts orders: the third of ten shows 3/10.
                    setMessage(string.Format("正在加载数据 {0}/{1}.....", index++, orders.Length));
                }
                // Looked up per order from its shop; a null address leaves the sender fields empty
                // in FillPackage.
                var sender = AddresserBLL.EnsureInstance().GetShopDefaultAddress(order.CurrentShop);
                foreach (var packet in Packages(order))
                {
                    // A packet with a null product list still gets a package row, with a summed
                    // quantity of zero.
                    var packetProducts = packet.PacketOrderProductList ?? new PacketOrderProduct[0];
                    PackageItem package;
                    // Picks the row class by print type. For PackageAddressWithSku, store code A
                    // with quantity 2 and B with quantity 1 give the Sku text "AX2 BX1". Types not
                    // named here use the base PackageItem.
                    if (isDefault)
                    {
                        package = NewDefaultPackage(order, packet, packetProducts);
                    }
                    else if (type == OrderPrintDataType.PackageAddressWithSku)
                    {
                        package = new PackageItemWithSenderAndSku
                        {
                            Sku = string.Join(" ", packetProducts.Select(p => string.Format("{0}X{1}", p.StoreCode, p.Quantity)))
                        };
                    }
                    else if (type == OrderPrintDataType.PackageAddress)
                    {
                        package = new PackageItemWithSender();
                    }
                    else
                    {
                        package = new PackageItem();
                    }
                    // Runs after the type-specific fields, so the shared address, buyer and sender
                    // fields are filled the same way for every row class.
                    FillPackage(package, order, packet, packetProducts, sender);
                    packages.Add(package);

                    // Numbering starts at 1 in each package, so the second product of any package
                    // has Identity 2.
                    int identity = 1;
                    foreach (var item in packetProducts)
                    {
                        // The product row class follows the package choice: default types get
                        // declaration fields, and only DefaultPackage adds the picture.
                        var product = isDefault ? (withImage ? new DefaultProductItemWithImage() : new DefaultProductItem()) : new ProductItem();
                        FillProduct(product, order, packet, item, identity++);
                        products.Add(product);
                        // A product without its Product record gets a row but no picture.
                        if (product is IImageItem && item.Product != null)
                        {
                            images[(IImageItem)product] = item.Product.ProductAbsoluteImagePath;
                        }
                    }
                }
            }
            // Pictures are fetched only after all orders are processed, so the progress text
            // switches from orders to pictures once.
            DownloadPictures(images, setMessage);
            return Builder.Create(NewBuilderItem(packages), NewBuilderItem(products));
        }

        /// <summary>
        /// Default package row that mixes the order's totals, dates and buyer with the packet's
        /// logistics, weight and declaration data. OrderIDs lists each distinct order id of the
        /// packet's products, Quantity sums their quantities, and a WarehouseOrderId of 0 or less
        /// becomes null rather than "0".
        /// </summary>
        private static PackageItem NewDefaultPackage(AliOrder order, OrderPacketInfo packet, PacketOrderProduct[] packetProducts)
        {
            // Only products with a Product record supply declaration names; blank names are
            // dropped and repeats removed, so Cup, Cup and Lid give "Cup,Lid".
            var declared = packetProducts.Where(p => p.Product != null).Select(p => p.Product).ToArray();
            return new DefaultPackageItem
            {
                OrderNo = order.OrderID,
                OrderIDs = string.Join(",", packetProducts.Select(p => p.OrderID).Distinct()),
                TotalPrice = order.OrderAmount,
                AdjustPrice = order.AdjustPrice,
                BeginDate = order.OrderBeginDate,
                PayDate = order.OrderPayTime,
                ExpiredDate = order.ExpiredDate,
                Buyer = order.BuyerInfo == null ? null : order.BuyerInfo.LoginId,
                CountryCode = order.CountryCode,
                Logistics = packet.Logistics == null ? null : packet.Logistics.ServiceName,
                TrackingNumber = packet.TrackingNumber,
                LogisticsOnlineDeliveryTime = packet.LogisticsOnlineDeliveryTime,
                SendOutLogistics = order.SellerLogisticsWays,
                Freight = packet.Freight,
                Weight = packet.Weight,
                LocalRemark = order.LocalRemark,
                ShippingCost = order.ShippingCost,
                TradeName = string.Join(",", declared.Select(p => p.ENDeclareName).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct()),
                TradeNameCN = string.Join(",", declared.Select(p => p.CHDeclareName).Where(n => !string.IsNullOrWhiteSpace(n)).Distinct()),
                Quantity = packetProducts.Sum(p => p.Quantity),
                DeclareValue = packet.DeclareValue,
                PostAccountId = packet.PostAccountId,
                PostAccountName = packet.PostAccountName,
                PostAccountAddress = packet.PostAccountAddress,
                ReturnPostOffice = packet.ReturnPostOffice,
                Seller = order.CurrentShop == null ? null : order.CurrentShop.Nickname,
                WarehouseOrderId = packet.WarehouseOrderId > 0 ? packet.WarehouseOrderId.ToString() : null,
                InlandTrackingNumber = packet.DomesticTrackingNo,
                HasBattery = packet.IsContainsBattery,
                HasAneroidMarkup = packet.IsAneroidMarkup,
                ChannelCode = packet.ChannelCode,
                LPNumber = packet.LPNumber,
                SkuToString = string.Join(" ", packetProducts.Select(p => string.Format("{0}X{1}", p.StoreCode, p.Quantity))),
                SellerOperator = order.SellerOperator
            };
        }

        /// <summary>
        /// Fills the fields every package row shares. Address and contact come from the order,
        /// codes and flags from the packet, and sender fields from the shop address only when one
        /// was found. IsRefund becomes "True" or "False", IsAEPlus becomes "PLUS" or empty, and
        /// SkuText joins the non-blank store codes with spaces, as in "A B".
        /// </summary>
        private static void FillPackage(PackageItem package, AliOrder order, OrderPacketInfo packet, PacketOrderProduct[] packetProducts, JSON.GTA.Entity.Addresser sender)
        {
            package.PackageID = packet.PackageID;
            package.PackageCode = packet.PackageCode;
            package.ContactName = order.ContactName;
            package.Country = order.Country;
            // A lookup that gives null leaves CountryCN null, while Country keeps the order's own
            // text.
            var country = CountryCodeBll.EnsureInstance()[order.CountryCode];
            package.CountryCN = country == null ? null : country.CnName;
            package.Province = order.Province;
            package.City = order.City;
            package.Street1 = order.DetailAddress;
            package.Street2 = order.DetailAddress1;
            package.Zip = order.ZIP;
            package.Tel = order.Tel;
            package.Mobile = order.Mobile;
            package.Fax = order.Fax;
            package.IsRefund = packet.IsRefund.ToString();
            package.TrackingExpirationTime = packet.TrackingExpirationTime;
            package.IsPickup = packet.IsPickup;
            package.BuyersID = order.BuyerInfo == null ? null : order.BuyerInfo.LoginId;
            package.SkuText = string.Join(" ", packetProducts.Select(p => p.StoreCode).Where(s => !string.IsNullOrWhiteSpace(s)));
            package.ProductAmount = order.ProductAmount;
            package.CurrentShop = order.CurrentShop == null ? null : order.CurrentShop.Nickname;
            package.CurrentShopDisplayName = order.CurrentShop == null ? null : order.CurrentShop.DisplayName;
            package.DeclareNumber = packetProducts.Sum(p => p.Quantity);
            package.DomesticTrackingNo = packet.DomesticTrackingNo;
            package.OrderMemo = order.Memo;
            package.ActualLogistics = order.SellerLogisticsWays;
            package.LogisticsCompany = order.LogisticsCompany;
            package.CpfNo = order.DutyCpf;
            package.IsAEPlus = order.IsAEPlus ? "PLUS" : string.Empty;
            package.NoTaxAmount = order.NoTaxAmount;
            if (sender != null)
            {
                package.SenderName = sender.Name;
                package.SenderAddress = sender.Address;
                package.SenderZip = sender.Zip;
                package.SenderTel = sender.Tel;
                package.SenderMobile = sender.Mobile;
                package.SenderCountry = sender.Country;
                package.SenderFax = sender.Fax;
                package.SenderProvince = sender.Province;
                package.SenderCity = sender.City;
                package.SenderStreet = sender.Street;
            }
            // Rows of the sender classes also get the packet's distinct order ids, the logistics
            // service name and the local remark.
            var withSender = package as PackageItemWithSender;
            if (withSender != null)
            {
                withSender.OrderIDs = string.Join(",", packetProducts.Select(p => p.OrderID).Distinct());
                withSender.Logistics = packet.Logistics == null ? null : packet.Logistics.ServiceName;
                withSender.LocalRemark = order.LocalRemark;
            }
        }

        private static void FillProduct(ProductItem product, AliOrder order, OrderPacketInfo packet, PacketOrderProduct item, int identity)
        {
            // Packet and quantity fields are always set; name, price, unit, remark and properties
            // need the Product record.
            var source = item.Product;
            product.PackageCode = packet.PackageCode;
            product.PackageID = packet.PackageID;
            product.OrderID = item.OrderID;
            product.ProductID = item.ProductID;
            product.Quantity = item.Quantity;
            product.StoreCode = item.StoreCode;
            product.Logistics = packet.Logistics == null ? null : packet.Logistics.ServiceName;
            product.Identity = identity;
            if (source != null)
            {
                product.Name = source.ProductName;
                product.Price = source.ProductUnitPrice;
                product.Unit = source.ShowProductUnit;
                product.Remark = source.Remark;
                if (source.AnalyzeSku != null)
                {
                    // One line per SKU attribute, preferring the custom value: PName Color with
                    // PValue Red and SelfDefineValue Navy gives "Color:Navy".
                    product.Properties = string.Join(Environment.NewLine, source.AnalyzeSku.Select(s => string.Format("{0}:{1}", s.PName, string.IsNullOrWhiteSpace(s.SelfDefineValue) ? s.PValue : s.SelfDefineValue)));
                }
            }
            // Declaration fields are filled only for default row classes, and only when the
            // Product record exists.
            var declared = product as DefaultProductItem;
            if (declared != null && source != null)
            {
                declared.TradeName = source.ENDeclareName;
                declared.TradeNameCN = source.CHDeclareName;
                declared.DeclareNumber = item.Quantity;
                declared.InventoryPositions = source.InventoryPositions;
                declared.InventoryName = source.InventoryName;
                declared.InventoryRemark = source.InventoryRemark;
                declared.SellerOperator = order.SellerOperator;
                // Name and quantity joined by an asterisk: declaration name Cup with quantity 2
                // gives "Cup*2".
                declared.TradeNameCNAndQuantity = string.Format("{0}*{1}", source.CHDeclareName, item.Quantity);
                declared.TradeNameAndQuantity = string.Format("{0}*{1}", source.ENDeclareName, item.Quantity);
                declared.Memo = order.Memo;
            }
        }

        /// <summary>
        /// The stocking and picking lists: the orders' products summed, one row per product (per
        /// store code for ProductSku), with the order ids for ProductWithOrderIds.
        /// </summary>
        private static IBuilderItem CollectProducts(AliOrder[] orders, OrderPrintDataType type, Action<string> setMessage)
        {
            // Rows are merged by a linear search over the rows built so far, so the work grows
            // with the square of the number of distinct products.
            var items = new List<CollectProductItem>();
            var images = new Dictionary<IImageItem, string>();
            foreach (var order in orders)
            {
                foreach (var product in order.OrderProducts ?? new AliOrderProduct[0])
                {
                    // ProductWithOrderIds needs the subclass that carries order ids; every other
                    // type uses the plain row.
                    var item = type == OrderPrintDataType.ProductWithOrderIds ? new CollectProductItemWithOrderIds(product) : new CollectProductItem(product);
                    // Product and ProductPicking use the plain CompareTo; ProductSku and
                    // ProductWithOrderIds pass the type to CompareTo, so what counts as the same
                    // product depends on the list.
                    var same = items.FirstOrDefault(i => type == OrderPrintDataType.Product || type == OrderPrintDataType.ProductPicking ? i.CompareTo(item) == 0 : i.CompareTo(item, type) == 0);
                    if (same == null)
                    {
                        // PackTotal comes from the order where the product first appears and is
                        // not added to when later orders merge in.
                        item.PackTotal = Packages(order).Count();
                        items.Add(item);
                        // Only the lists "with pictures" carry the product image.
                        if (type == OrderPrintDataType.ProductSku || type == OrderPrintDataType.ProductWithOrderIds)
                        {
                            // Only new rows register a picture; merged duplicates rely on the
                            // first row's.
                            images[item] = product.ProductAbsoluteImagePath;
                        }
                    }
                    else
                    {
                        // Merging adds the duplicate's quantity to the first row and, for the
                        // order-id list, its order ids too.
                        same.AddQuantity(item);
                        var withIds = same as CollectProductItemWithOrderIds;
                        if (withIds != null)
                        {
                            withIds.AddOrderIds((CollectProductItemWithOrderIds)item);
                        }
                    }
                }
            }
            // Totals are set after merging: SkuTotal is the number of rows, and SkuRepeaTotal
            // counts the rows sharing this row's store code, so rows A, A, B give 2, 2 and 1.
            foreach (var item in items)
            {
                item.SkuTotal = items.Count;
                item.SkuRepeaTotal = items.Count(i => i.StoreCode == item.StoreCode);
            }
            DownloadPictures(images, setMessage);
            // The cast holds because, with this type, every row was created as
            // CollectProductItemWithOrderIds.
            return type == OrderPrintDataType.ProductWithOrderIds
                ? (IBuilderItem)new BuilderItem<CollectProductItemWithOrderIds>(items.Cast<CollectProductItemWithOrderIds>())
                : new BuilderItem<CollectProductItem>(items);
        }

        /// <summary>
        /// The first row decides the table's row class. All rows of one call share a class, since
        /// the print type is fixed per call, and an empty list falls back to PackageItem.
        /// </summary>
        private static IBuilderItem NewBuilderItem(List<PackageItem> packages)
        {
            if (packages.Count > 0 && packages[0] is DefaultPackageItem)
                return new BuilderItem<DefaultPackageItem>(packages.Cast<DefaultPackageItem>());
            if (packages.Count > 0 && packages[0] is PackageItemWithSenderAndSku)
                return new BuilderItem<PackageItemWithSenderAndSku>(packages.Cast<PackageItemWithSenderAndSku>());
            if (packages.Count > 0 && packages[0] is PackageItemWithSender)
                return new BuilderItem<PackageItemWithSender>(packages.Cast<PackageItemWithSender>());
            return new BuilderItem<PackageItem>(packages);
        }

        private static IBuilderItem NewBuilderItem(List<ProductItem> products)
        {
            // Same rule for products: the first row's class is checked from the picture class
            // down, and no rows gives ProductItem.
            if (products.Count > 0 && products[0] is DefaultProductItemWithImage)
                return new BuilderItem<DefaultProductItemWithImage>(products.Cast<DefaultProductItemWithImage>());
            if (products.Count > 0 && products[0] is DefaultProductItem)
                return new BuilderItem<DefaultProductItem>(products.Cast<DefaultProductItem>());
            return new BuilderItem<ProductItem>(products);
        }

        /// <summary>
        /// Reads each row's picture (a local file or a web address); a picture that can't be read
        /// leaves the row without one.
        /// </summary>
        private static void DownloadPictures(Dictionary<IImageItem, string> images, Action<string> setMessage)
        {
            // Progress counts pictures, as in 2/5, and one WebClient serves every download.
            int index = 1;
            using (var client = new WebClient())
            {
                foreach (var pair in images)
                {
                    if (setMessage != null)
                    {
                        setMessage(string.Format("正在下载图片 {0}/{1}.....", index++, images.Count));
                    }
                    // Web, IO and argument errors are swallowed so one unreadable picture doesn't
                    // stop the rest; other exception types propagate out of GetPrintDatas.
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(pair.Value))
                        {
                            // An existing local file is read from disk and anything else is
                            // downloaded; a blank path is skipped and leaves Picture unset.
                            pair.Key.Picture = File.Exists(pair.Value) ? File.ReadAllBytes(pair.Value) : client.DownloadData(pair.Value);
                        }
                    }
                    catch (WebException)
                    {
                    }
                    catch (IOException)
                    {
                    }
                    catch (ArgumentException)
                    {
                    }
                    // Set after every attempt, including blank paths and failures, so it marks the
                    // picture as tried rather than fetched.
                    pair.Key.IsDownloaded = true;
                }
            }
        }
    }
}
