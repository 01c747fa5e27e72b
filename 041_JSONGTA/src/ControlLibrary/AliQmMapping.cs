/*
 * Converts AliExpress API responses into the program's own entities as extension methods.
 * Logistics order details become LogisticsInfo records, print fields are copied onto an existing
 * LogisticsInfo, and a product lookup becomes one ProductInfo per SKU. The logistics path picks
 * one fee and currency per order, falling back from CNY to USD to the order's own fee object
 * through AmountConver. The product path reads product-level values once, copies them into every
 * SKU row, and ends each row with SetBcakup. The two array-returning methods give an empty array
 * for a null response or null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using QimenCloud.Api.scene6h9hgk3463.Response;
using QimenCloud.Api.sceneqimen.Response;

namespace JSON.GTA.ControlLibrary
{
    public static class AliQmMapping
    {
        /// <summary>
        /// Builds one LogisticsInfo per result entry. The fee and currency are chosen by the
        /// fallback chain below, so each record carries exactly one amount with its currency code.
        /// </summary>
        public static LogisticsInfo[] Mapping(
            this AliexpressLogisticsQuerylogisticsorderdetailResponse response)
        {
            var lst = new List<LogisticsInfo>();

            if (response == null) return lst.ToArray();

            // Entries are read only when the result list exists and has items; otherwise the
            // still-empty list is returned.
            if (response.Result?.ResultList?.Any() == true)
            {
                foreach (var dto in response.Result.ResultList)
                {
                    // Defaults are 0 and CNY. An amount that is still 0 after the fee-list checks
                    // sends the order to the LogisticsFee fallback further down.
                    double amount = 0;
                    string currencyCode = "CNY";

                    if (dto.LogisticsFeeList != null &&
                        dto.LogisticsFeeList.Any())
                    {
                        // A CNY entry is preferred. double.Parse throws on an Amount that is not a
                        // number, and that exception leaves Mapping.
                        var amountObj = dto.LogisticsFeeList.FirstOrDefault(f => f.CurrencyCode == "CNY");

                        if (amountObj != null)
                        {
                            amount = double.Parse(amountObj.Amount);

                            // A negative CNY amount is not used: a USD entry replaces it, or the
                            // amount is reset to 0 so the LogisticsFee fallback runs. Example: CNY
                            // "-1" and USD "3.5" give 3.5 with USD.
                            if (amount < 0)
                            {
                                var amountObj2 = dto.LogisticsFeeList.FirstOrDefault(f => f.CurrencyCode == "USD");
                                if (amountObj2 != null)
                                {
                                    amount = double.Parse(amountObj2.Amount);
                                    currencyCode = amountObj2.CurrencyCode;
                                }
                                else
                                {
                                    amount = 0;
                                }
                            }
                        }
                        else
                        {
                            // With no CNY entry, a USD entry is taken if one is present; otherwise
                            // the amount stays 0.
                            var amountObj2 = dto.LogisticsFeeList.FirstOrDefault(f => f.CurrencyCode == "USD");
                            if (amountObj2 != null)
                            {
                                amount = double.Parse(amountObj2.Amount);
                                currencyCode =amountObj2.CurrencyCode;
                            }
                        }
                    }

                    // Also reached when the chosen entry is exactly 0 or there is no fee list. The
                    // currency then comes from LogisticsFee and overrides any earlier choice.
                    if (amount == 0)
                    {
                        amount = dto.LogisticsFee.AmountConver(0);
                        currencyCode = dto.LogisticsFee.CurrencyCode;
                    }

                    // An unrecognised LogisticsStatus maps to LogisticsInfoStatus.unknown.
                    // TradeOrderId is passed in two argument positions, and the flag argument is
                    // false.
                    lst.Add(new LogisticsInfo(dto.LogisticsOrderId,
                                              dto.TradeOrderId,
                                              dto.LogisticsStatus.ToEmun(LogisticsInfoStatus.unknown),
                                              dto.InternationalLogisticsType,
                                              dto.InternationalLogisticsNum,
                                              dto.OutOrderCode,
                                              dto.ChannelCode,
                                              amount,
                                              dto.TradeOrderId,
                                              false,
                        
                        currencyCode: currencyCode));
                }
            }

            return lst.ToArray();
        }

        /// <summary>
        /// Uses Amount when it converts to a positive number. Otherwise it reads Cent as
        /// hundredths, so a Cent of 1250 gives 12.5. A null money object returns defaultAmount.
        /// </summary>
        private static double AmountConver(
            this AliexpressLogisticsQuerylogisticsorderdetailResponse.MoneyDomain money,
            double defaultAmount = 0)
        {
            if (money == null)
            {
                return defaultAmount;
            }

            if (money.Amount.ToDouble() > 0)
            {
                return money.Amount.ToDouble(0);
            }
            else
            {
                return money.Cent.ToInt32(1) / 100.0;
            }
        }

        /// <summary>
        /// Copies the presort and zoning fields from the print-info result onto an existing
        /// LogisticsInfo. Expects both response and its Result to be non-null.
        /// </summary>
        public static void Mapping(
            this AliexpressLogisticsGetfieldinfoforprintResponse response,
            LogisticsInfo info)
        {
            info.PresortingCode = response.Result.PresortingCode;
            info.PrintPresorting = response.Result.PrintPresorting;
            info.ZoningCode = response.Result.ZoningCode;
        }

        /// <summary>
        /// Turns one product into SKU rows that share the product-level values computed first. A
        /// lone SKU without properties becomes a single plain row. Any other product gets one row
        /// per SKU that has a code, each carrying its attributes.
        /// </summary>
        public static ProductInfo[] Mapping(
            this AliexpressPostproductFindaeproductbyidResponse response)
        {
            if (response?.Result == null) return new ProductInfo[0];

            var product = response.Result;

            List<ProductInfo> listProduct = new List<ProductInfo>();

            // Both declare names stay empty here. They are still written into every row and its
            // backup.
            string CHDeclareName = string.Empty;
            var ENDeclareName = string.Empty;
            var ProudctId = product.ProductId.ToString();

            // A ProductStatusType that cannot be converted defaults to onSelling, so such products
            // also count as on sale.
            ProductStatus? productStatus = ConvertExt.ToEmun(product.ProductStatusType, ProductStatus.onSelling);
            bool IsSale = false;
            if (productStatus == ProductStatus.onSelling)
            {
                IsSale = true;
            }

            var CategoryId = ConvertExt.ToInt32(product.CategoryId, 0);
            var Title = product.Subject;
            // Keeps only the first ';'-separated main image and drops its query string:
            // "a.jpg?w=1;b.jpg" gives "a.jpg". This is the image used for any SKU without its own.
            var ImageUrl = RemoveUrlQueryString(product.ImageURLs.Split(';')[0]);
            var LotNum = (int)product.LotNum;
            var OwnerMemberId = ConvertExt.ToInt32(product.OwnerMemberId, 0);
            decimal? Weight = System.Convert.ToDecimal(product.GrossWeight);
            var GroupIds = new List<long>();
            // Every row gets the same group ids. A product with no groups gets the single id 0.
            if (product.GroupIds?.Any() == true)
                GroupIds.AddRange(product.GroupIds.Select(g => g.ToInt64(0)));
            else
                GroupIds.Add(0);

            if (product.AeopAeProductSKUs != null)
            {
                bool HasKInAttr = false;


                // A lone SKU with no property list is the plain case. It gets price, stock and
                // code, and HasKInAttr is set so the per-SKU loop is skipped.
                if (product.AeopAeProductSKUs.Count() == 1)
                {
                    ProductInfo info = new ProductInfo();
                    info.GroupIds = new ComponentModel.SortReadOnlyCollection<long>(GroupIds);
                    var sku = product.AeopAeProductSKUs[0];
                    if (sku.AeopSKUPropertyList?.Any() != true)
                    {
                        info.DeclaredValue = sku.SkuPrice.ToDecimal();
                        info.Quantity = (int)sku.IpmSkuStock;
                        info.UnitCost = sku.SkuPrice.ToDecimal(0);
                        info.Sku = sku.SkuCode;
                        HasKInAttr = true;
                    }

                    // A plain SKU with a blank code is dropped, and because HasKInAttr is already
                    // true the product yields no rows. A lone SKU with properties leaves Sku
                    // empty, so it is skipped here and handled by the loop instead.
                    if (!string.IsNullOrWhiteSpace(info.Sku))
                    {
                        info.ProductStatus = productStatus;
                        info.CategoryId = CategoryId;
                        info.Name = Title;

                        info.LotNum = LotNum;
                        info.ImageUrl = ImageUrl;
                        info.Weight = Weight;
                        info.MemberId = OwnerMemberId;
                        info.ProudctID = ProudctId;
                        info.CHDeclareName = CHDeclareName;
                        info.ENDeclareName = ENDeclareName;
                        info.OnSale = IsSale;
                        SetBcakup(info);
                        listProduct.Add(info);
                    }
                }

                // Runs for several SKUs, or for a lone SKU that has properties.
                if (!HasKInAttr)
                {
                    for (int i = 0; i < product.AeopAeProductSKUs.Count(); i++)
                    {
                        ProductInfo info = new ProductInfo();
                        info.GroupIds = new ComponentModel.SortReadOnlyCollection<long>(GroupIds);
                        var AttDict = product.AeopAeProductSKUs[i].AeopSKUPropertyList;


                        string SkuImage = null;
                        var attrs = new List<Attribute>();
                        // Each property becomes an Attribute holding the property id, the value id
                        // and the custom value name. When several properties carry an image, the
                        // last non-empty one wins.
                        for (int j = 0; j < AttDict.Count(); j++)
                        {
                            var valueid = AttDict[j].PropertyValueId;
                            var keyid = AttDict[j].SkuPropertyId;
                            var Name = AttDict[j].PropertyValueDefinitionName;

                            var attr = new Attribute();
                            attr.Id = keyid;
                            attr.ValueId = valueid;
                            attr.CustuomAttrValue = Name;
                            attrs.Add(attr);

                            if (!string.IsNullOrEmpty(AttDict[j].SkuImage))
                                SkuImage = AttDict[j].SkuImage;
                        }

                        info.Sku = product.AeopAeProductSKUs[i].SkuCode;
                        // SKUs with a blank code are skipped, and the attributes just built for
                        // them are discarded.
                        if (string.IsNullOrWhiteSpace(info.Sku)) continue;
                        info.OriginalProductName = Title;
                        info.Attributes = attrs.ToArray();
                        info.DeclaredValue = product.AeopAeProductSKUs[i].SkuPrice.ToDecimal();
                        info.Quantity = (int)product.AeopAeProductSKUs[i].IpmSkuStock;
                        info.ProductStatus = productStatus;
                        info.CategoryId = CategoryId;
                        info.Name = Title;

                        info.LotNum = LotNum;

                        // A SKU's own property image takes precedence over the product's cleaned
                        // main image.
                        if (SkuImage == null)
                            info.ImageUrl = ImageUrl;
                        else info.ImageUrl = SkuImage;
                        info.Weight = Weight;
                        info.MemberId = OwnerMemberId;
                        info.ProudctID = ProudctId;
                        info.CHDeclareName = CHDeclareName;
                        info.ENDeclareName = ENDeclareName;
                        info.OnSale = IsSale;


                        info.UnitCost = product.AeopAeProductSKUs[i].SkuPrice.ToDecimal(0);
                        // SetBcakup must run after every field is set, because it copies the
                        // values as they stand at the time of the call.
                        SetBcakup(info);
                        listProduct.Add(info);
                    }
                }

            }
            return listProduct.ToArray();
        }

        /// <summary>
        /// Cuts at the last '?'. Null, blank or query-free URLs are returned unchanged.
        /// </summary>
        private static string RemoveUrlQueryString(string imageUrl)
        {
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                int index = imageUrl.LastIndexOf('?');
                if (index != -1)
                {
                    return imageUrl.Substring(0, index);
                }
            }
            return imageUrl;
        }

        /// <summary>
        /// Copies name, declared value, unit cost, weight, quantity and both declare names into the
        /// matching backup fields. The copy reflects the row only as it stands when this is called.
        /// </summary>
        private static void SetBcakup(ProductInfo product)
        {
            product.ProductNameBackup = product.Name;
            product.ProductDeclareValueBackup = product.DeclaredValue;
            product.ProductUnitCostBackup = product.UnitCost;
            product.ProductWeightBackup = product.Weight;
            product.ProductQuantityBackup = product.Quantity;

            product.ProductDeclareCnBackup = product.CHDeclareName;
            product.ProductDeclareEnBackup = product.ENDeclareName;
        }
    }
}
