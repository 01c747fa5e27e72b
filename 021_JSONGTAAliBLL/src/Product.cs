/*
 * Turns a captured marketplace product into an AliProduct and hands it to EnsureLocalLatest. First
 * the category id is resolved by English name and the description is built, passing through the
 * marketing module when a shop setting is China. Next the captured properties are matched against
 * the category's attributes to give standard or custom properties. The SKU rows become shared SKU
 * properties and per-SKU prices. Last come the unit, price and currency, and the bool from
 * EnsureLocalLatest is returned.
 */
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Collect.Model.CollectBox;
using JSON.Trackers;
using JSON.GTA.Ali.API;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// The length, width, height and weight arguments go straight into the package fields. The
        /// priceSet argument only decides whether activity prices replace regular ones.
        /// </summary>
        public bool CaptureSmtConverte(CaptureProduct pro, SmtPriceSetEnum? priceSet, int lenght, int width, int height, double weight, List<AliProductCategory> categories)
        {
            // Runs only when the capture has no category id but does have a name. The first
            // category whose EnName equals the name exactly supplies the id. With no match,
            // CategoryId stays 0.
            if (pro.CategoryId == 0 && !string.IsNullOrWhiteSpace(pro.CategoryName))
            {
                if (categories.Contains(o => o.EnName == pro.CategoryName))
                {
                    pro.CategoryId = categories.FirstOrDefault(o => o.EnName == pro.CategoryName).ID;
                }
            }
            DeTailLocale dTailM = new DeTailLocale();
            dTailM.LocaleType = Locale.en_US;
            dTailM.WebDetail = new List<ProductDetailNew>();
            // Reads the ships-from setting, passing China as the default to ToEmun. Only the China
            // case rewrites the description.
            if (SettingBLL.CreateInstance().GetSetting(SettingKeys.SmtShipsFromSet).ToEmun(ShipsFromEnum.China) == ShipsFromEnum.China)
            {
                var marketingModule = MarketingModuleBLL.CreateInstances(CurrentShop);
                // The two marketing passes run in order, and the second works on the output of the
                // first.
                pro.ProductDeteil = marketingModule.ReaderAllConten(pro.ProductDeteil);
                pro.ProductDeteil = marketingModule.ReaderAllContenNew(pro.ProductDeteil);
            }
            // The whole captured description becomes a single HTML web detail. The mobile
            // description is converted on its own.
            dTailM.WebDetail.Add(new ProductDetailNewForHtml { Contents = pro.ProductDeteil });
            dTailM.MobileDetail = DeTailLocale.mobileDescribeConvert(pro.ProductMobileDeteil);

            // A single source entry records the captured URL under a fixed title.
            var Source = new AliProductSource[] {
                    new AliProductSource(){
                        Title="速卖通",
                        Uri=pro.CaptureUrl
                    }
                };
            List<AliProductCustomProperty> customs = new List<AliProductCustomProperty>();
            List<AliProductProperty> attrs = new List<AliProductProperty>();
            // These are the attributes of the category resolved above. Every name and id lookup
            // below searches this list.
            var attributes = CategoryBLL.GetProductAttributes(pro.CategoryId, false, true);
            var brandVal = string.Empty;
            var productPlCaVal = string.Empty;
            if (pro.CagegoryProperty != null)
            {
                foreach (var item in pro.CagegoryProperty)
                {
                    // A property with no positive id whose name matches no attribute's English
                    // name becomes a plain name/value custom property. If the name does match, it
                    // falls through to the standard matching below.
                    if (item.PropertyId == null || item.PropertyId <= 0)
                    {
                        if (attributes.FirstOrDefault(o => o.Names.NameEn == item.PropertyName) == null)
                        {
                            customs.Add(new AliProductCustomProperty
                            {
                                Name = item.PropertyName,
                                Value = item.PropertyValueName
                            });
                            continue;
                        }
                    }
                    // Items are matched to an attribute by English property name first, even when
                    // they carry a property id.
                    var attr = attributes.FirstOrDefault(o => o.Names.NameEn == item.PropertyName);
                    if (attr != null)
                    {
                        long attrValueId = 0;
                        var showType = attr.AttributeShowTypeValue;
                        // A value name may match either the Chinese or the English name of an
                        // attribute value. When nothing matches, or the show type is not handled
                        // here, the value id stays 0.
                        switch (showType)
                        {
                            case AliProductAttributeShowTypes.check_box:
                            case AliProductAttributeShowTypes.radio:
                                attrValueId = ((AliProductAttribute2ForCheckBox)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == item.PropertyValueName || o?.Names?.NameEn == item.PropertyValueName)?.Id ?? 0;
                                break;
                            case AliProductAttributeShowTypes.list_box:
                                if (attr is AliProductAttribute2ForListBox)
                                    attrValueId = ((AliProductAttribute2ForListBox)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == item.PropertyValueName || o?.Names?.NameEn == item.PropertyValueName)?.Id ?? 0;
                                else if (attr is AliProductAttribute2ForSku)
                                    attrValueId = ((AliProductAttribute2ForSku)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == item.PropertyValueName || o?.Names?.NameEn == item.PropertyValueName)?.Id ?? 0;
                                break;
                        }
                        // Three cases are tried in order: a single matched value id, then a comma
                        // list, then free text for input attributes. For example, "Cotton,Linen"
                        // splits into two lookups, and each found value adds its own property
                        // under the same attribute id.
                        if (attr.Id > 0 && attrValueId > 0)
                        {
                            attrs.Add(new AliProductProperty(attr.Id, attrValueId));
                        }
                        else if (item.PropertyValueName?.Contains(",") ?? false)
                        {
                            foreach (var propertyValueName in item.PropertyValueName.Split(','))
                            {
                                switch (showType)
                                {
                                    case AliProductAttributeShowTypes.check_box:
                                    case AliProductAttributeShowTypes.radio:
                                        attrValueId = ((AliProductAttribute2ForCheckBox)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == propertyValueName || o?.Names?.NameEn == propertyValueName)?.Id ?? 0;
                                        break;
                                    case AliProductAttributeShowTypes.list_box:
                                        if (attr is AliProductAttribute2ForListBox)
                                            attrValueId = ((AliProductAttribute2ForListBox)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == propertyValueName || o?.Names?.NameEn == propertyValueName)?.Id ?? 0;
                                        else if (attr is AliProductAttribute2ForSku)
                                            attrValueId = ((AliProductAttribute2ForSku)attr).Values.FirstOrDefault(o => o?.Names?.NameCn == propertyValueName || o?.Names?.NameEn == propertyValueName)?.Id ?? 0;
                                        break;
                                }
                                if (attr.Id > 0 && attrValueId > 0)
                                {
                                    attrs.Add(new AliProductProperty(attr.Id, attrValueId));
                                }
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(item.PropertyValueName) && showType == AliProductAttributeShowTypes.input)
                        {
                            attrs.Add(new AliProductProperty(attr.Id, item.PropertyValueName));
                        }
                    }
                    else
                    {
                        // add common properties
                        if (item.PropertyId == 2)
                            brandVal = item.PropertyValueName;
                        if (item.PropertyId == ProductPlaceId)
                            productPlCaVal = item.PropertyValueName;

                        // A negative value id is resolved by the item's value name against the
                        // attribute found by property id. If that lookup fails it becomes 0, and
                        // the text value is sent instead.
                        var attrValueId = item.PropertyValueId.ToInt64(0);
                        var attrValue = item.PropertyValueName;
                        if (attrValueId < 0)
                        {
                            var tAttr = attributes.FirstOrDefault(o => o.Id == item.PropertyId);
                            if (tAttr != null)
                            {
                                switch (tAttr.AttributeShowTypeValue)
                                {
                                    case AliProductAttributeShowTypes.check_box:
                                    case AliProductAttributeShowTypes.radio:
                                        attrValueId = ((AliProductAttribute2ForCheckBox)tAttr).Values.FirstOrDefault(o => o?.Names?.NameCn == attrValue || o?.Names?.NameEn == attrValue)?.Id ?? 0;
                                        break;
                                    case AliProductAttributeShowTypes.list_box:
                                        attrValueId = ((AliProductAttribute2ForListBox)tAttr).Values.FirstOrDefault(o => o?.Names?.NameCn == attrValue || o?.Names?.NameEn == attrValue)?.Id ?? 0;
                                        break;
                                }
                            }
                        }
                        var propertyId = item.PropertyId.ToInt64(0);
                        // A positive value id is sent as an id pair. Otherwise, including a 0 from
                        // the conversion fallback, the raw value text is sent.
                        attrs.Add(attrValueId > 0 ? new AliProductProperty(propertyId, attrValueId) : new AliProductProperty(propertyId, attrValue));
                    }
                }
            }
            var attrSkus = new List<AliProductSkuProperty>();
            var priceSkus = new List<AliProductSkuPrice>();
            if (pro.PriceSkuList != null)
            {
                // Maps negative value ids to resolved ones. It is shared across every price SKU,
                // so each such id is resolved against the attributes only once.
                Dictionary<long, long> dic = new Dictionary<long, long>();
                foreach (var priceSku in pro.PriceSkuList)
                {
                    var sku = new List<AliProductSkuProperty>();
                    var spainValue = SettingBLL.CreateInstance().GetSetting(SettingKeys.SmtSpainSkuIdToAfricaFromRussia).ToEmun(ShipsFromEnum.China);
                    foreach (var item in priceSku.SkuPropertyList)
                    {
                        // Property 200007763 is skipped unless the setting read just above is
                        // Russia.
                        if (item.PropertyId.ToInt64(0) != 200007763 || spainValue == ShipsFromEnum.Russia)
                        {
                            var attrValueId = item.PropertyValueId.ToInt64(0);
                            var attrId = item.PropertyId.ToInt64(0);
                            // A negative value id is resolved by substring. The first SKU
                            // attribute value whose English name appears inside the captured value
                            // name wins, for example "Dark Red" containing "Red". With no match
                            // the negative id is kept as it is.
                            if (attrValueId < 0)
                            {
                                if (dic.ContainsKey(attrValueId))
                                {
                                    attrValueId = dic[attrValueId];
                                }
                                else
                                {
                                    var tAttr = attributes.FirstOrDefault(o => o.Id == attrId);
                                    if (tAttr is AliProductAttribute2ForSku)
                                    {
                                        var values = (tAttr as AliProductAttribute2ForSku).Values;
                                        if (values.FirstOrDefault(p => item.PropertyValueName.Contains(p.Names.NameEn)) != null)
                                        {
                                            var __attrValueId = values.FirstOrDefault(p => item.PropertyValueName.Contains(p.Names.NameEn)).Id;
                                            dic.Add(attrValueId, __attrValueId);
                                            attrValueId = __attrValueId;
                                        }
                                    }

                                }
                            }
                            // SKU property objects are shared by (attribute id, value id), so
                            // attrSkus holds each pair once. A later item with the same pair
                            // overwrites the custom name and image.
                            AliProductSkuProperty skuP = attrSkus.FirstOrDefault(p => p.AttrId == attrId && p.AttrValueId == attrValueId);
                            if (skuP == null)
                            {
                                skuP = new AliProductSkuProperty(attrId, attrValueId);
                                attrSkus.Add(skuP);
                            }
                            sku.Add(skuP);
                            skuP.CustomAttrValue = item.DefinitionName;
                            skuP.CustomImage = AliProductImage.Create(item.AttrValueImage);
                        }
                        // A price entry is made from the sku list as it stands after this item.
                        // Its price is the activity price only when activity pricing is chosen and
                        // that price is positive.
                        var skuPrice = new AliProductSkuPrice(sku);
                        priceSkus.Add(skuPrice);

                        if (priceSet != null && priceSet == SmtPriceSetEnum.ActivityPriceSet && priceSku.ActivityPrice > 0)
                            skuPrice.SkuPrice = priceSku.ActivityPrice;
                        else
                            skuPrice.SkuPrice = priceSku.Price;
                    }
                }
            }
            // Delivery time is fixed at 7. Bulk is set when the minimum quantity exceeds 1, and
            // that quantity is cast to uint for LotNum.
            var product = new AliProduct
            {
                CategoryId = pro.CategoryId,
                DetailSourceList = new System.Collections.ObjectModel.ReadOnlyCollection<DeTailLocale>(
                    new DeTailLocale[] { dTailM }),
                Images = AliProductImage.Create(pro.ProductImg),
                Subject = pro.Subject,
                Brand = brandVal,
                ProductPlace = productPlCaVal,
                DeliveryTime = 7,
                SourceList = Source,
                IsBulk = pro.BulkMinQuautity > 1,
                LotNum = (uint)pro.BulkMinQuautity,
                CustomPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(customs),
                PropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductProperty>(attrs),
                SkuPropertyList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuProperty>(attrSkus),
                PackageWidth = width,
                PackageHeight = height,
                PackageLength = lenght,
                GrossWeight = weight,
                VideoUrl = pro.VideoUrl
            };
            if (pro.ProductUnit != null)
            {
                // The unit is compared in lower case against EnName or EnNames. When there is no
                // match a fixed id is used, and when ProductUnit is null UnitID is left unset.
                var unit = UnitBLL.Instance.Units.FirstOrDefault(o => o.EnName == pro.ProductUnit.ToLower() || o.EnNames == pro.ProductUnit.ToLower());
                if (unit != null)
                {
                    product.UnitID = unit.Id;
                }
                else
                {
                    product.UnitID = 100000015;
                }
            }
            // With activity pricing chosen, a zero activity price falls back to the regular
            // product price.
            if (priceSet != null && priceSet == SmtPriceSetEnum.ActivityPriceSet)
                product.ProductPrice = pro.ActivityPrice == 0 ? pro.ProductPrice : pro.ActivityPrice;
            else
                product.ProductPrice = pro.ProductPrice;
            // Keeps the first price entry for each comma-joined sequence of value ids. For
            // example, two entries with ids [1,5] share the key "1,5" and only the first survives.
            if (priceSkus.Count() > 0)
                product.SkuPriceList = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductSkuPrice>(priceSkus.DistinctBy(o => string.Join(",", o.SkuPropertyList.Select(s => s.AttrValueId))).ToList());
            // Prices are taken as USD. For any other shop currency the product goes to
            // UpdateCurrency with USD and the shop currency, and otherwise it is simply labelled
            // USD.
            if (CurrentShop.Currency != "USD")
            {
                UpdateCurrency(product, "USD", CurrentShop.Currency);
            }
            else
            {
                product.Currency = "USD";
            }
            // The method's result is whatever EnsureLocalLatest returns for the built product,
            // called with false and true.
            return EnsureLocalLatest(product, false, true);
        }

        /// <summary>
        /// The body is empty, so calling it does nothing with the given ids.
        /// </summary>
        public void UploadProductImgByOss(List<int> productLocaIds)
        {
        }
    }
}
