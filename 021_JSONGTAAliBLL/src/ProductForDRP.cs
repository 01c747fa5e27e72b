/*
 * Converts between DRP distribution product models and Ali product entities, and relays DRP
 * operations (product validation, distributor product upload, order upload, logistics lookup and
 * recharge URL) through one FindProductBLL held in the static bll field. DRPForAli maps a DRP
 * model's fields and collects each specification's SKU properties and prices. It then calls
 * SkuPrice to add placeholder SKUs for attribute combinations that no specification covers.
 * AliForDRP goes the other way, reducing an Ali product to SKU codes and sale prices. For orders,
 * AddOrder splits an Ali order into one DRP order per package, AddAddress supplies the shared
 * buyer and address data, and AddDRPOrder submits each order and writes the outcome onto the
 * matching package.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    public class ProductForDRP
    {
        /// <summary>
        /// Returns null only when o is null; a non-null value that does not parse as a long yields
        /// 0, because TryParse leaves l at 0 on failure. For example, "12a" gives 0 while a null Id
        /// gives null, and callers depend on this difference.
        /// </summary>
        private static long? ConvterLong(object o)
        {
            if (o != null)
            {
                long l;
                long.TryParse(o.ToString(), out l);
                return l;
            }
            return null;
        }

        /// <summary>
        /// Starts as null; the methods that call it assign it on first use. The single-model
        /// DRPForAli reads it without assigning it, so it depends on an earlier call having set it.
        /// </summary>
        private static JSON.GTA.BLL.FindProductBLL bll;

        public static AliProduct[] DRPForAli(DRPProductModel[] parms)
        {
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            // A null array returns null rather than an empty array; each element is converted in
            // order by the single-model overload.
            if (parms != null)
            {
                List<AliProduct> products = new List<AliProduct>();
                for (int i = 0; i < parms.Length; i++)
                {
                    products.Add(DRPForAli(parms[i]));
                }
                return products.ToArray();
            }
            else
                return null;
        }

        /// <summary>
        /// Builds an Ali product from one DRP model: copies scalar fields, builds images and custom
        /// properties, derives SKU lists and prices from the specifications, then applies fixed
        /// listing defaults.
        /// </summary>
        public static AliProduct DRPForAli(DRPProductModel entity)
        {
            AliProduct product = new AliProduct();
            product.DRPId = entity.ProductId;
            product.Subject = entity.Subject;
            product.CategoryId = entity.CategoryId;
            product.ProductPrice = Convert.ToDouble(entity.MaxPrice);
            product.Detail = entity.detail;
            product.UnitID = entity.Unit;
            product.PackageHeight = entity.PackageHeight;
            product.PackageLength = entity.PackageLength;
            product.PackageWidth = entity.PackageWidth;
            product.GrossWeight = (entity.GrossWeight).ToDouble(0);
            if (!string.IsNullOrWhiteSpace(entity.Image))
            {
                // The image string holds several URLs separated by the '丨' character; each piece
                // becomes one product image.
                product.Images = AliProductImage.Create(entity.Image.Split('丨'));
            }
            // Custom properties are copied by name and value only when the array is present;
            // otherwise CustomPropertyList is left as the new product had it.
            if (entity.CustomProperties != null)
            {
                List<AliProductCustomProperty> customProperyList = new List<AliProductCustomProperty>();
                for (int i = 0; i < entity.CustomProperties.Length; i++)
                {
                    customProperyList.Add(new AliProductCustomProperty() { Name = entity.CustomProperties[i].Name, Value = entity.CustomProperties[i].Value });
                }
                product.CustomPropertyList = customProperyList.AsReadOnly();
            }
            //设置属性
            List<AliProductSkuPrice> skuPrices = new List<AliProductSkuPrice>();
            List<AliProductSkuProperty> skuPropers = new List<AliProductSkuProperty>();
            // Maps each attribute id to the distinct value ids seen across all specifications;
            // SkuPrice later consumes it to enumerate combinations.
            Dictionary<string, List<string>> dicPropers = new Dictionary<string, List<string>>();
            // minPrice treats 0 as not yet set; maxPrice starts at 0, so any positive purchase
            // price replaces it.
            decimal maxPrice = 0.00m;
            decimal minPrice = 0.00m;
            long stock = 0;

            foreach (JSON.GTA.Entity.ProductSpecification spec in entity.ProductSpecifications)
            {
                // Holds the properties of this specification alone; together they become one SKU
                // price entry below.
                List<AliProductSkuProperty> skuPropertyList = new List<AliProductSkuProperty>();
                if (spec.SpecificationPropertyList != null && spec.SpecificationPropertyList.Length > 0)
                {
                    foreach (SpecificationProperty sp in spec.SpecificationPropertyList)
                    {
                        for (int i = 0; i < sp.Values.Length; i++)
                        {
                            // Records the value id under its attribute id and skips duplicates, so
                            // after the loop Color maps to [Red, Blue] even when several specs
                            // reuse Red.
                            if (dicPropers.Keys.Contains(sp.Id))
                            {
                                if (!dicPropers[sp.Id].Contains(sp.Values[i].Id))
                                    dicPropers[sp.Id].Add(sp.Values[i].Id);
                            }
                            else
                                dicPropers.Add(sp.Id, new List<string>() { sp.Values[i].Id });
                            // Ids go through ConvterLong, so a non-numeric id becomes 0; every
                            // property of the spec carries the spec's ImageUrl as its custom
                            // image.
                            skuPropertyList.Add(
                            new AliProductSkuProperty(ConvterLong(sp.Id).GetValueOrDefault(), ConvterLong(sp.Values[i].Id).GetValueOrDefault())
                            {
                                CustomAttrValue = sp.Values[i].CustomName,
                                CustomImage = AliProductImage.Create(spec.ImageUrl)
                            });
                        }
                    }
                }
                // Adds one SKU price per specification, even one with no properties, carrying that
                // specification's code, sale price and stock.
                skuPrices.Add(new AliProductSkuPrice(skuPropertyList)
                {
                    SkuCode = spec.SkuCode,
                    SkuPrice = Convert.ToDouble(spec.SalePrice),
                    IpmSkuStock = (long)spec.IpmSkuStock
                });
                // Adds this spec's properties to the product-wide list only when no entry already
                // has the same AttrId and AttrValueId.
                for (int i = 0; i < skuPropertyList.Count; i++)
                {
                    if (!skuPropers.Contains(m => m.AttrId == skuPropertyList[i].AttrId && m.AttrValueId == skuPropertyList[i].AttrValueId))
                    {
                        skuPropers.Add(skuPropertyList[i]);
                    }
                }

                // Tracks the lowest stock with 0 meaning unset: stocks 5, 3, 8 give 3.
                if (stock == 0 || stock > spec.IpmSkuStock)
                    stock = (long)spec.IpmSkuStock;

                // Takes the lowest DistributorMinSalePrice and the highest PurchasePrice across
                // specs. Because 0 means unset, a spec priced 0 is replaced by the next one: 0, 4,
                // 6 gives 4.
                if (minPrice == decimal.Zero || minPrice > spec.DistributorMinSalePrice) minPrice = spec.DistributorMinSalePrice;
                if (maxPrice < spec.PurchasePrice) maxPrice = spec.PurchasePrice;
            }
            //允许重复内容加入
            //公倍数生成 sku
            if (dicPropers.Count > 0)
            {
                // Runs only when at least one spec had properties; SkuPrice removes entries from
                // dicPropers as it goes.
                SkuPrice(skuPrices, dicPropers, null);
            }

            product.SkuPropertyList = skuPropers.AsReadOnly();
            product.SkuPriceList = skuPrices.AsReadOnly();
            product.SkuCode = entity.SkuCode;
            // Cost price is the highest purchase price seen across the specifications.
            product.ProductRefrence.CostPrice = maxPrice;
            product.IpmSkuStock = 0;
            // Replaces the MaxPrice-based price set at the start with the lowest distributor sale
            // price, or 0 when there are no specifications.
            product.ProductPrice = Convert.ToDouble(minPrice);
            if (entity.ProductPropertyList != null && entity.ProductPropertyList.Length > 0)
            {
                List<AliProductProperty> proList = new List<AliProductProperty>();
                foreach (JSON.GTA.Entity.ProductPropertyDRP pro in entity.ProductPropertyList)
                {
                    for (int i = 0; i < pro.Values.Length; i++)
                    {
                        // A value with a null Id and non-blank text is sent as text; otherwise the
                        // Id is parsed, so a null Id with blank text, or a non-numeric Id, becomes
                        // value id 0.
                        if (ConvterLong(pro.Values[i].Id) == null && !string.IsNullOrWhiteSpace(pro.Values[i].Value))
                            proList.Add(new AliProductProperty(ConvterLong(pro.Id).GetValueOrDefault(), pro.Values[i].Value));
                        else
                            proList.Add(new AliProductProperty(ConvterLong(pro.Id).GetValueOrDefault(), ConvterLong(pro.Values[i].Id).GetValueOrDefault()));
                    }
                }
                product.PropertyList = proList.AsReadOnly();
            }

            product.LocalState = LocalState.Other;
            // Each conversion gets a new Guid for its source entry, and the URL comes from bll,
            // which must already be assigned.
            product.SourceList = new AliProductSource[] { new AliProductSource() { Title = "DRP分销系统", Uri = bll.GetProductWebUrl(entity.ProductId), Id = Guid.NewGuid() } };
            product.Brand = entity.BrandName;
            product.ProductPlace = entity.ProductPlaceName;
            // Fixed listing defaults: a placeholder category name, a 7-day delivery time, 30 for
            // WsValidNum and freight template 1000.
            product.CategoryName = "类目名称";
            product.DeliveryTime = 7;
            product.WsValidNum = 30;
            product.FreightTemplateId = 1000;
            product.FreightTemplateId = 1000;
            product.IsTaobao = false;
            // Platform-side identifiers and state are cleared to 0 or null on the new product.
            product.ID = 0;
            product.ProductId = null;
            product.OnlineState = null;
            product.MediaId = null;
            product.GroupIds = null;
            // Called last, once SkuPropertyList and SkuPriceList are in place.
            product.ResetSkuPropertyAndPrice();
            return product;
        }

        /// <summary>
        /// 操作属性方法
        /// </summary>
        /// <param name="skuPrices"></param>
        /// <param name="dicPropers"></param>
        /// <param name="skuPropers"></param>
        private static void SkuPrice(List<AliProductSkuPrice> skuPrices, Dictionary<string, List<string>> dicPropers, List<AliProductSkuProperty> skuPropers)
        {
            //从字典取属性 和属性值
            var dicpropery = dicPropers.First();
            // Takes the first attribute off the dictionary and loops over its values; skuPropers
            // carries the properties chosen at outer levels, so the recursion walks every
            // combination. Example: Color {R, B} and Size {S, M} with existing specs R-S and B-M
            // find those two and add placeholders R-M and B-S. On the top-level call, this Remove
            // changes the caller's dictionary.
            dicPropers.Remove(dicpropery.Key);
            foreach (var pvalue in dicpropery.Value)
            {
                // A fresh list per value, so sibling combinations do not share one prefix list.
                List<AliProductSkuProperty> skuList = new List<AliProductSkuProperty>();
                if (skuPropers != null)
                    skuList.AddRange(skuPropers);
                skuList.Add(new AliProductSkuProperty(ConvterLong(dicpropery.Key).GetValueOrDefault(), ConvterLong(pvalue).GetValueOrDefault()));
                //属性字典内还有属性，则替归循环
                if (dicPropers.Count > 0)
                {
                    // Passes a copy of the remaining attributes because the callee removes its
                    // first key. Passing dicPropers itself would leave the later values of this
                    // attribute without the attributes already consumed.
                    SkuPrice(skuPrices, new Dictionary<string, List<string>>(dicPropers), skuList);
                }
                else if (dicpropery.Value.Count > 1)//允许重复内容加入
                {
                    // Reached only at the last attribute, and only when that attribute has more
                    // than one value; a single-valued last attribute adds no placeholders. A
                    // combination counts as existing when some SKU price holds every property in
                    // skuList, even if it holds more.
                    bool isno = true;
                    foreach (AliProductSkuPrice price in skuPrices)
                    {
                        bool isContrinue = true;
                        foreach (AliProductSkuProperty itemThisProper in skuList)
                        {
                            if (!price.SkuPropertyList.Contains(sku => sku.AttrId == itemThisProper.AttrId && sku.AttrValueId == itemThisProper.AttrValueId))
                            {
                                isContrinue = false; break;
                            }
                        }
                        if (isContrinue)
                        {
                            isno = false; break;
                        }
                    }
                    if (isno)
                    {
                        // Missing combinations are added with zero stock, zero price and an empty
                        // SKU code.
                        skuPrices.Add(new AliProductSkuPrice(skuList)
                        {
                            IpmSkuStock = 0,
                            SkuPrice = 0,
                            SkuCode = "",
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Maps an Ali product back to a DRP model holding only the DRP id, one specification per
        /// SKU price (code and price), the platform type and the online id.
        /// </summary>
        public static DRPProductModel AliForDRP(AliProduct entity)
        {
            DRPProductModel drp = new DRPProductModel();
            drp.ProductId = entity.DRPId;
            List<ProductSpecification> specList = new List<ProductSpecification>();
            // Without a SKU price list, a single specification is built from the product's own
            // SkuCode and MaxPrice.
            if (entity.SkuPriceList != null)
                foreach (AliProductSkuPrice price in entity.SkuPriceList)
                {
                    specList.Add(
                    new ProductSpecification()
                    {
                        SkuCode = price.SkuCode,
                        SalePrice = Convert.ToDecimal(price.SkuPrice)
                    });
                }
            else
                specList.Add(
                    new ProductSpecification()
                    {
                        SkuCode = entity.SkuCode,
                        SalePrice = Convert.ToDecimal(entity.MaxPrice)
                    });
            drp.ProductSpecifications = specList.ToArray();
            drp.PlatformType = PlatformType.Alibaba;
            drp.OnlineId = entity.ProductId.ToString();
            return drp;
        }

        /// <summary>
        /// 验证商品是否有分销商品
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public static bool ValidateProduct(string productId)
        {
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            return bll.ValidateProduct(productId);
        }

        /// <summary>
        /// Runs the same check as ValidateProduct, but a caught DRPException is shown to the user
        /// and turns into false. A 401 code first shows the authorization prompt and then the
        /// exception message too. Other exception types still propagate.
        /// </summary>
        public static bool ValidateProductSetToken(string productId)
        {
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            try
            {
                return ValidateProduct(productId);
            }
            catch (DRPException ex)
            {
                if (ex.MessageCode == "401")
                {
                    UserInterfaceFactory.Message.ShowMessage("请先获取DRP授权。");
                }
                UserInterfaceFactory.Message.ShowMessage(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 商品上传
        /// </summary>
        /// <param name="entity"></param>
        public static void AddDistributorProduct(AliProduct entity)
        {
            // Products without a DRP id are not uploaded.
            if (string.IsNullOrWhiteSpace(entity.DRPId))
            {
                return;
            }
            try
            {
                if (bll == null)
                {
                    bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
                }
                DRPProductModel drp = AliForDRP(entity);
                bll.AddDistributorProduct(drp);
            }
            catch (Exception ex)
            {

                // On a 401, the token dialog is shown; if it returns true, the upload is retried
                // through a recursive call, which can show the dialog again. Any other failure is
                // only shown as a message, so callers get no error back.
                var dex = ex as DRPException;
                if (dex != null && dex.MessageCode == "401")
                {
                    var task = new Findtoken(null);
                    var dialogResult = task.ShowDialog();
                    if (dialogResult == true)
                    {
                        AddDistributorProduct(entity);
                        return;
                    }
                    else
                    {
                        UserInterfaceFactory.Message.ShowMessage("请先获取DRP授权。");
                    }
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage(ex.Message);
                }

            }
        }

        /// <summary>
        /// 将关联的drp商品ids放入缓存
        /// </summary>
        /// <param name="ids"></param>
        public static void AddDrpIds(List<string> ids)
        {
            // Tags each id with the current shop's identity before the batch is stored for that
            // shop; an empty list still makes the call.
            var list = new List<DRPProductIds>();
            ids.ForEach(id =>
            {
                list.Add(new DRPProductIds(AppContext.CurrentShop.ShopIdentity) { DRPProductId = id });
            });
            FindProductBLL.AddIds(AppContext.CurrentShop.ShopIdentity, list);
        }

        /// <summary>
        /// Builds one DRP order per package of the Ali order, keyed by PackageCode, with one line
        /// per packaged product.
        /// </summary>
        private static DRPOrder[] AddOrder(JSON.GTA.Ali.Entity.AliOrder order)
        {
            var dic = new Dictionary<string, List<SODtl>>();

            if (order.OrderPacketInfoList != null)
                foreach (var listPack in order.OrderPacketInfoList)
                {
                    if (listPack.PacketOrderProductList != null)
                    {
                        var list = new List<SODtl>();
                        foreach (var product in listPack.PacketOrderProductList)
                        {
                            // Logistics come from the first order product with the same ProductID;
                            // when none matches, both logistics fields are empty strings.
                            var pro = order.OrderProducts.FirstOrDefault(i => i.ProductID == product.ProductID);
                            //当前 物流 商品级和包裹内商品物流一致
                            list.Add(new SODtl()
                            {
                                LogisticsName = pro?.Logistics?.DisplayName ?? "",//平台物流名称
                                LogisticsCode = pro?.Logistics?.ServiceName ?? "",//物流方式
                                UnitPrice = new decimal(product.Product.ProductUnitPrice),
                                OnlineId = product.OrderID.ToString(),//OrderId
                                ProductName = product.Product.ProductName,
                                Quantity = product.Quantity,
                                SkuCode = product.StoreCode,//SKU编码
                                ConversionRatio = product.Product.LotNum < 1 ? 1 : product.Product.LotNum,//最小包装数（amount）该字段表示商品的可再批发的属性
                                SkuProperty = product.Product.SkuDisplayText,//SKU属性值（amount）
                                ProductImage = product.Product.ProductImageUrl,//商品图片url（amount）
                                Comment = product.Product.Remark,//销售备注（amount）
                            });
                        }
                        // Packages whose code contains "DRP" anywhere are left out. A PackageCode
                        // repeated within one order makes Dictionary.Add throw ArgumentException.
                        if (listPack.PackageCode.IndexOf("DRP") == -1)
                            dic.Add(listPack.PackageCode, list);
                    }
                }
            var orders = new List<DRPOrder>();

            foreach (var single in dic)
            {
                // Every package order starts from the same buyer and address data, then takes the
                // package code as its OrderNumber; AddDRPOrder relies on this to find the package
                // again.
                var drpOrder = AddAddress(order);
                drpOrder.OrderNumber = single.Key.ToString();//PackageCode
                drpOrder.SODtls = single.Value;
                drpOrder.EShopIdentity = AppContext.CurrentShop.ShopIdentity;
                orders.Add(drpOrder);
            }
            return orders.ToArray();
        }

        private static DRPOrder AddAddress(JSON.GTA.Ali.Entity.AliOrder order)
        {
            // CurrencyCode is fixed to USD, and without ExpiredDate the delivery deadline is seven
            // days after OrderBeginDate.
            var model = new DRPOrder()
            {
                Address1 = order.DetailAddress,
                Address2 = order.DetailAddress1,
                Tel = order.Tel,
                City = order.City,
                Contact = order.ContactName,
                CountryCode = order.CountryCode,//国际物流码
                CurrencyCode = "USD",//货币类型
                MobilePhone = order.Mobile,
                OrderNumber = order.OrderID.ToString(),
                StateProvince = order.Province,
                ZipPostalCode = order.ZIP,
                TotalAmount = Convert.ToDecimal(order.OrderAmount),//订单总计 人民币 
                OrderDate = order.OrderBeginDate,
                DeliveryDate = order.ExpiredDate ?? order.OrderBeginDate.AddDays(7),//发货有效期截止日期 
                PlatformType = PlatformType.Alibaba,
            };
            return model;
        }


        /// <summary>
        /// 上传
        /// </summary>
        /// <param name="order"></param>
        public static bool AddDRPOrder(JSON.GTA.Ali.Entity.AliOrder order, ref int index, ref int sucIndex)
        {
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            var addList = AddOrder(order);
            // Becomes false only for a DRPException whose code is not 401, N003 or N001. Other
            // exception types are recorded on the package and counted but leave the result true.
            bool suc = true;
            foreach (var item in addList)
            {
                try
                {
                    bll.AddOrder(item);
                    // index counts successful submissions; each success writes a message on the
                    // package whose code equals the order number.
                    index += 1;
                    order.OrderPacketInfoList.FirstOrDefault
                        (p => p.PackageCode == item.OrderNumber).DRPErrorMessage = "提交成功";
                }
                catch (Exception ex)
                {
                    var dex = ex as DRPException;
                    if (dex != null)
                    {
                        if (dex.MessageCode == "401")
                        {
                            // A 401 ends the loop and reaches the caller, so later packages are
                            // not submitted.
                            throw ex;
                        }
                        else if (dex.MessageCode.ToLower() == DRPExceptionCode.N003.ToString().ToLower())
                        {
                            // N003 is recorded and counted in index like a success; codes are
                            // compared case-insensitively by lowering both sides.
                            order.OrderPacketInfoList.FirstOrDefault
                                        (p => p.PackageCode == item.OrderNumber).DRPErrorMessage = dex.Message;
                            index += 1;
                            continue;
                        }
                        else if (dex.MessageCode.ToLower() == DRPExceptionCode.N001.ToString().ToLower())//订单已经存在
                        {
                            // N001 is recorded but counted in neither index nor sucIndex, and it
                            // does not change the result.
                            order.OrderPacketInfoList.FirstOrDefault
                                       (p => p.PackageCode == item.OrderNumber).DRPErrorMessage = dex.Message;
                            continue;
                        }
                        else
                        {
                            suc = false;
                        }
                    }
                    // Every failure not handled above writes its message on the package and
                    // increments sucIndex.
                    order.OrderPacketInfoList.FirstOrDefault
                        (p => p.PackageCode == item.OrderNumber).DRPErrorMessage = ex.Message;
                    sucIndex += 1;
                }
            }
            return suc;
        }

        /// <summary>
        /// 根据订单查询物流
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public static DRPLogisics[] FindLogistics(string orderId)
        {
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            // Ids beginning with "DRP" are looked up through the DRP query after their first four
            // characters are dropped (for example, "DRP_1001" becomes "1001"), and the single
            // result is wrapped in an array. Other ids go to FindLogistics unchanged.
            if (orderId.IndexOf("DRP") == 0)
            {
                return new DRPLogisics[] { bll.FindLogisticsByDRP(orderId.Substring(4)) };
            }
            return bll.FindLogistics(orderId);
        }

        /// <summary>
        /// 获取充值地址
        /// </summary>
        public static string GetRechargeUrl()
        {
            // Ensures bll exists, then returns the URL it supplies.
            if (bll == null)
            {
                bll = JSON.GTA.BLL.FindProductBLL.CreateFindProductBLL;
            }
            return bll.GetRechargeUrl();
        }
    }
}
