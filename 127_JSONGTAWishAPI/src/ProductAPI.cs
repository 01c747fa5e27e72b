/*
 * Translates products between the application's WishProduct entity and the Wish V3 API models, and
 * calls the API to create and update products, add variations, read one product, run the bulk
 * product report, and load categories and category attributes. ProductConvert builds the request
 * body for both CreateProduct and UpdateProduct, and GetWishProduct maps API responses back for
 * GetOneProduct and GetProducts. The static Warehouses dictionary caches each merchant's warehouse
 * ID for all instances; CreateProduct and UpdateProduct use it to fill blank warehouse IDs before
 * converting. Bulk retrieval runs in order: BulkGet returns a report ID, BulkGetStatus is polled
 * until it yields file URLs, and GetProducts downloads and parses those files. Most API calls
 * repeat while Helper.HandAuth returns true for the response code and message, then go through
 * Exception, which throws on failure.
 */
using JSON.GTA.Wish.Entity;
using MS.Wish.V3.API;
using MS.Wish.V3.Model.Enum.Product;
using MS.Wish.V3.Model.Request.Product;
using MS.Wish.V3.Model.Response;
using MS.Wish.V3.Model.Response.Merchant;
using MS.Wish.V3.Model.Response.Product;
using MS.Wish.V3.Model.Response.ProductJob;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using static MS.Wish.V3.Model.Enum.Product.ProductSkuOptionNameEnum;
using ProductCondition1 = MS.Wish.V3.Model.Enum.Product.ProductConditionEnum;
using ProductConditionEnum1 = JSON.GTA.Wish.Entity.ProductConditionEnum;
using UsageType = JSON.GTA.Wish.Entity.UsageType;

namespace JSON.GTA.Wish.API
{
    /// <summary>
    /// 产品
    /// </summary>
    public class ProductAPI : IAPI.IProductAPI
    {
        /// <summary>
        /// A single static instance shared by every ProductAPI object.
        /// </summary>
        private static readonly ShippingAPI _shippingAPI = new ShippingAPI();

        /// <summary>
        /// 异常
        /// </summary>
        /// <typeparam name="t"></typeparam>
        /// <param name="productData"></param>
        /// <param name="shop"></param>
        public void Exception<t>(BaseResponse<t> productData, WishShop shop = null)
        {
            // Throws when IsSuccess is false and returns quietly otherwise. The text is
            // "code:message", prefixed with the shop name when a shop is passed. Code 1008 gets a
            // fixed re-authorization message, which is shown only if the response also failed.
            int codeInt = productData.Code;
            string msg = productData.Message;
            // Code 1008 replaces the server message with a notice that the authorization token has
            // expired and the shop must be re-authorized.
            if (codeInt == 1008)
            {
                msg = "授权令牌已失效,请重新授权";
            }
            // This check is independent of the code rewrite above, so a successful response with
            // code 1008 still returns normally.
            if (productData.IsSuccess == false)
            {
                if (shop == null)
                {
                    throw new Exception($"{codeInt}:{msg}");
                }
                throw new Exception($"店铺 {shop.ShopName}:{codeInt}:{msg}");
            }
        }
        /// <summary>
        /// 提交产品价格转换
        /// </summary>
        /// <param name="price"></param>
        /// <param name="currencyCode"></param>
        /// <returns></returns>
        public CurrencyPrice CurrencyPriceConvert(double? price, String currencyCode)
        {
            // A null price makes the lifted comparison false, so null and negative prices both
            // return null and the field is left out of the request. For example, 12.5 with "USD"
            // gives Amount 12.5 and CurrencyCode "USD". Zero is kept as a zero amount.
            if (price >= 0)
            {
                // If ToDecimal yields no value, GetValueOrDefault turns the amount into 0 instead
                // of failing.
                return new CurrencyPrice()
                {
                    Amount = ((object)price).ToDecimal().GetValueOrDefault(),
                    CurrencyCode = currencyCode
                };
            }
            return null;
        }

        /// <summary>
        /// 产品转换为管理类
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        private CreateProductReq ProductConvert(WishProduct product)
        {
            // Builds the create/update request field by field. Optional fields are set only when
            // the source has a usable value, so anything skipped stays at the request's default
            // and is not sent. The result is used unchanged by both CreateProduct and
            // UpdateProduct.
            var createProduct = new CreateProductReq();
            // This makes a live shipping-settings call for the product's own shop on every
            // conversion. It returns the country codes the merchant has enabled, which filter the
            // shipping destinations below.
            var contextCountry = Countrys(product.Shop);
            // Every price in this request uses the product's currency code, except the customs
            // declared value, which is set to USD further down.
            var currencyCode = product.Currency;

            #region 默认运费
            // Each default shipping price keeps its warehouse ID. A null or negative price becomes
            // a null price through CurrencyPriceConvert.
            if (product.DefaultShippingPrices.IsEmptyAndGreaterThanZero())
            {
                List<MS.Wish.V3.Model.Response.Product.DefaultShippingPrices> defaultShippingPrices = new List<MS.Wish.V3.Model.Response.Product.DefaultShippingPrices>();
                foreach (var item in product.DefaultShippingPrices)
                {
                    defaultShippingPrices.Add(new MS.Wish.V3.Model.Response.Product.DefaultShippingPrices
                    {
                        WarehouseId = item.WarehouseId,
                        DefaultShippingPrice = CurrencyPriceConvert(item.DefaultShippingPrice, currencyCode)
                    });
                }
                createProduct.DefaultShippingPrices = defaultShippingPrices;
            }
            #endregion 默认运费
            #region 子类品类
            // A CategoryId of zero or less leaves SubcategoryId unset.
            if (product.CategoryId > 0)
            {
                createProduct.SubcategoryId = product.CategoryId;
            }
            #endregion
            #region 商品属性
            if (product.Attributes.IsEmptyAndGreaterThanZero())
            {
                List<MS.Wish.V3.Model.Response.Product.WishAttribute> attributes = new List<MS.Wish.V3.Model.Response.Product.WishAttribute>();
                foreach (var item in product.Attributes)
                {
                    // An attribute whose value list is empty is dropped instead of being sent with
                    // no values.
                    if (item.AttributeValues.IsEmptyAndGreaterThanZero())
                    {
                        attributes.Add(new MS.Wish.V3.Model.Response.Product.WishAttribute()
                        {
                            Name = item.AttributeName,
                            Value = item.AttributeValues.ToList()
                        });
                    }
                }
                createProduct.Attributes = attributes;
            }

            // Description, Unit, BrandId, Name and the image and video URLs all pass through
            // ProductApiV3Convert.ToNull before they are sent.
            createProduct.Description = ProductApiV3Convert.ToNull(product.Description);
            // Tags are stored as one comma-separated string, for example "a,b" becomes ["a","b"].
            // An empty tag string sets Tags explicitly to null. GetWishProduct joins them back
            // with commas.
            if (product.Tags.IsEmpty() == false)
            {
                createProduct.Tags = product.Tags.SplitExt(",").ToList();
            }
            else
                createProduct.Tags = null;
            // MaxQuantity and ReferenceValue are sent only when positive; zero leaves them unset.
            if (product.MaxQuantity > 0)
            {
                createProduct.MaxQuantity = product.MaxQuantity;
            }
            if (product.ReferenceValue > 0)
            {
                createProduct.ReferenceValue = product.ReferenceValue;
            }
            #endregion
            #region 国家运输
            // One request entry is produced for every source warehouse. When shipping details are
            // not shown or not present, the entry still goes out with an empty ShippingDetails
            // list.
            if (product.WarehouseToShippings.IsEmptyAndGreaterThanZero())
            {
                var shippings = new List<MS.Wish.V3.Model.Response.Product.WarehouseToShipping>();
                foreach (var item in product.WarehouseToShippings)
                {
                    List<ShippingDetail> shipping = new List<ShippingDetail>();

                    // IsShowShipping is set by GetWishProduct when the API returned warehouse
                    // shippings. When it is false, no destination details are sent at all.
                    if (product.IsShowShipping && item.ShippingDetails.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item2 in item.ShippingDetails)
                        {
                            // Destinations not enabled in the merchant's shipping settings are
                            // dropped. For example, if only US and CA are enabled, a GB detail is
                            // left out even if it is marked enabled.
                            if (contextCountry.Contains(item2.ApiCode))
                            {

                                var overrides = new List<Overrides>();
                                if (item2.Warehouses.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var item3 in item2.Warehouses)
                                    {
                                        // A per-region override with no price falls back to the
                                        // first default shipping price of the product, converted
                                        // in the product currency.
                                        overrides.Add(new Overrides { Destination = item3.RegionalCode, IsEnabled = item3.IsEnabled, MaxDeliveryDays = item3.MaxDeliveryDays, Price = CurrencyPriceConvert(item3.Price == null ? product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice : item3.Price, currencyCode) });
                                    }
                                }
                                // Overrides is always a list here, empty when the destination has
                                // no regional warehouses.
                                shipping.Add(new ShippingDetail
                                {
                                    Destination = item2.ApiCode,
                                    IsEnabled = item2.IsEnabled,
                                    MaxDeliveryDays = item2.MaxDeliveryDays,
                                    Overrides=overrides,
                                    Price = CurrencyPriceConvert(item2.Price == null ? product.DefaultShippingPrices.FirstOrDefault().DefaultShippingPrice : item2.Price, currencyCode)
                                });
                            }
                        }

                    }
                    shippings.Add(new MS.Wish.V3.Model.Response.Product.WarehouseToShipping
                    {
                        WarehouseId = item.WarehouseId,
                        ShippingDetails = shipping
                    });
                }
                createProduct.WarehouseToShippings = shippings;
            }
            #endregion 国家运输
            #region 产品单位
            createProduct.Unit = ProductApiV3Convert.ToNull(product.Unit);
            #endregion 产品单位
            #region 品牌ID
            createProduct.BrandId = ProductApiV3Convert.ToNull(product.Brand);
            #endregion 
            #region 零售价

            // A negative Msrp still produces null through CurrencyPriceConvert, so only a
            // non-negative value is sent.
            if (product.Msrp != null)
            {
                createProduct.Msrp = CurrencyPriceConvert(product.Msrp, currencyCode);
            }
            #endregion 零售价
            #region 视频
            // Only the URL is carried over from the product's video.
            if (product.VideoUrl != null)
            {
                createProduct.Video = new MS.Wish.V3.Model.Response.Product.Video { Url = ProductApiV3Convert.ToNull(product.VideoUrl.Url) };
            }
            #endregion 视频
            #region 父sku
            if (string.IsNullOrWhiteSpace(product.ParentSku) == false)
            {
                createProduct.ParentSku = product.ParentSku;
            }
            #endregion
            #region 商品新旧程度
            // Maps between the entity enum and the API enum. Any other value leaves Condition
            // unset, so the request carries no condition.
            switch (product.Condition)
            {
                case ProductConditionEnum1.New:
                    createProduct.Condition = ProductCondition1.New;
                    break;
                case ProductConditionEnum1.Refurbished:
                    createProduct.Condition = ProductCondition1.Refurbished;
                    break;
                case ProductConditionEnum1.Used:
                    createProduct.Condition = ProductCondition1.Used;
                    break;
                default:
                    break;
            }
            #endregion 
            #region 产品标题
            createProduct.Name = ProductApiV3Convert.ToNull(product.Name);
            #endregion
            #region 产品主图
            if (product.MainImage != null)
            {
                // VaariationSkus is the request model's property name. It takes the SKUs this
                // image is tied to.
                createProduct.MainImage = new ProductImage
                {
                    Url = ProductApiV3Convert.ToNull(product.MainImage.ImageUri),
                    IsCleanImage = product.MainImage.IsCleanImage,
                    VaariationSkus = product.MainImage.VariationSkus
                };
            }
            #endregion 产品主图
            #region 产品附加图

            if (product.ExtraImage.IsEmptyAndGreaterThanZero())
            {
                List<ProductImage> images = new List<ProductImage>();
                foreach (var item in product.ExtraImage)
                {
                    images.Add(
                        new ProductImage
                        {
                            Url = ProductApiV3Convert.ToNull(item.ImageUri),
                            IsCleanImage = item.IsCleanImage,
                            VaariationSkus = item.VariationSkus
                        });
                }
                createProduct.ExtraImages = images;
            }
            #endregion
            #region 产品多属性

            // Each source variant becomes one request variation. A variant with an ID updates that
            // variation, and one without is created. UpdateProduct creates blank-ID variants
            // first, so they already carry IDs when this runs.
            if (product.Variants.IsEmptyAndGreaterThanZero())
            {
                var variants = new List<CreateProductVariation>();
                foreach (var item in product.Variants)
                {
                    // Enabled maps to the Enabled status and anything else to Disabled. The
                    // request has no other status from this path.
                    ProductSkuStatusEnum status = ProductSkuStatusEnum.Disabled;
                    if (item.Enabled)
                        status = ProductSkuStatusEnum.Enabled;
                    else
                        status = ProductSkuStatusEnum.Disabled;

                    #region 物流
                    // The variation's logistics stay null when the source has none, so the field
                    // is omitted.
                    MS.Wish.V3.Model.Response.Product.LogisticsDetails logisticsDetails = null;
                    if (item.LogisticsDetails != null)
                    {
                        logisticsDetails = new MS.Wish.V3.Model.Response.Product.LogisticsDetails();
                        // The declared value is always sent in USD here, whatever the product
                        // currency. CreateProductVariation uses the product currency for the same
                        // field.
                        logisticsDetails.CustomsDeclaredValue = CurrencyPriceConvert(item.LogisticsDetails.CustomsDeclaredValue, "USD");
                        logisticsDetails.CustomsHsCode = ProductApiV3Convert.ToNull(item.LogisticsDetails.CustomsHsCode);
                        logisticsDetails.DeclaredLocalName = ProductApiV3Convert.ToNull(item.LogisticsDetails.DeclaredLocalName);
                        logisticsDetails.DeclaredName = ProductApiV3Convert.ToNull(item.LogisticsDetails.DeclaredName);
                        // Dimensions and weight are converted through object to decimal with
                        // ToDecimal, so their nullability follows that helper.
                        logisticsDetails.Height = ((object)item.LogisticsDetails.Height).ToDecimal();
                        logisticsDetails.Length = ((object)item.LogisticsDetails.Length).ToDecimal();
                        logisticsDetails.OriginCountry = ProductApiV3Convert.ToNull(item.LogisticsDetails.OriginCountry);
                        logisticsDetails.Pieces = item.LogisticsDetails.Pieces;
                        if (item.LogisticsDetails.RestrictedFlags.IsEmptyAndGreaterThanZero())
                        {
                            List<MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum> restrictedFlags = new List<MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum>();
                            foreach (var o in item.LogisticsDetails.RestrictedFlags)
                            {
                                // Only LithiumBattery, Food, Liquid and Powder are translated. Any
                                // other flag value is skipped and not sent.
                                switch (o)
                                {
                                    case Entity.RestrictedFlagsEnum.LithiumBattery:
                                        restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.LithiumBattery);
                                        break;
                                    case Entity.RestrictedFlagsEnum.Food:
                                        restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Food);
                                        break;
                                    case Entity.RestrictedFlagsEnum.Liquid:
                                        restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Liquid);
                                        break;
                                    case Entity.RestrictedFlagsEnum.Powder:
                                        restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Powder);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            logisticsDetails.RestrictedFlags = restrictedFlags.ToArray();
                        }
                        logisticsDetails.Weight = ((object)item.LogisticsDetails.Weight).ToDecimal();
                        logisticsDetails.Width = ((object)item.LogisticsDetails.Width).ToDecimal();
                    }
                    #endregion
                    #region 库存
                    // Inventories is always a list, empty when the variant has none, rather than
                    // null.
                    List<MS.Wish.V3.Model.Response.Product.Inventories> invent = new List<MS.Wish.V3.Model.Response.Product.Inventories>();
                    if (item.Inventories.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var o in item.Inventories)
                        {
                            invent.Add(new MS.Wish.V3.Model.Response.Product.Inventories { Inventory = o.Inventory, WarehouseId = o.WarehouseId });
                        }
                    }
                    #endregion
                    #region 属性值
                    // Options are built in the order Color, then Size. Blank values are omitted,
                    // so a variation can carry zero, one or two options.
                    List<MS.Wish.V3.Model.Response.Product.Option> val = new List<MS.Wish.V3.Model.Response.Product.Option>();
                    if (string.IsNullOrWhiteSpace(item.Color) == false)
                    {
                        // Color and Size here are the option-name constants from the statically
                        // imported ProductSkuOptionNameEnum, not the variant's properties.
                        val.Add(new MS.Wish.V3.Model.Response.Product.Option { Name = Color, Value = item.Color });
                    }
                    if (string.IsNullOrWhiteSpace(item.Size) == false)
                    {
                        val.Add(new MS.Wish.V3.Model.Response.Product.Option { Name = Size, Value = item.Size });
                    }
                    #endregion
                    variants.Add(new CreateProductVariation
                    {
                        Id = item.VariantsID,
                        Cost = CurrencyPriceConvert(item.Cost, currencyCode),
                        LogisticsDetails = logisticsDetails,
                        Sku = ProductApiV3Convert.ToNull(item.SKU),
                        Gtin = ProductApiV3Convert.ToNull(item.GTIN),
                        QuantityValue = ((object)item.QuantityValue).ToDecimal(),
                        Price = CurrencyPriceConvert(item.Price, currencyCode),
                        Options = val,
                        Inventories = invent,
                        Status = status
                    });
                }
                createProduct.Variations = variants;

            }
            #endregion

            return createProduct;
        }
        /// <summary>
        /// 管理产品转换
        /// </summary>
        /// <param name="getProduct"></param>
        /// <returns></returns>
        public WishProduct GetWishProduct(GetProductRes getProduct)
        {
            // Builds a WishProduct from an API product. GetOneProduct uses it for one product and
            // GetProducts uses it for each line of the bulk report. Collections are filled only
            // when the response has entries, so on an empty response they keep whatever
            // WishProduct initializes them to.
            WishProduct product = new WishProduct();
            // A missing subcategory becomes 0, which ProductConvert treats as "not set" when
            // sending back.
            product.CategoryId = getProduct.SubcategoryId.GetValueOrDefault();
            #region 获取属性

            if (getProduct.Attributes.IsEmptyAndGreaterThanZero())
            {
                List<Entity.WishAttribute> attributes = new List<Entity.WishAttribute>();
                foreach (var item in getProduct.Attributes)
                {
                    // Attribute values are copied into an array on the entity.
                    attributes.Add(new Entity.WishAttribute { AttributeName = item.Name, AttributeValues = item.Value.ToArray() });
                }
                product.Attributes = attributes.ToArray();
            }
            #endregion

            #region 主图

            if (getProduct.MainImage != null)
            {
                // The image object comes from WishProductImage.Create with the URL, and the
                // clean-image flag and variation SKUs are copied afterward.
                product.MainImage = WishProductImage.Create(getProduct.MainImage.Url);
                product.MainImage.IsCleanImage = getProduct.MainImage.IsCleanImage;
                product.MainImage.VariationSkus = getProduct.MainImage.VaariationSkus;
            }
            #endregion
            #region 附加图
            if (getProduct.ExtraImages.IsEmptyAndGreaterThanZero())
            {
                List<WishProductImage> extraImgs = new List<WishProductImage>();
                foreach (var img in getProduct.ExtraImages)
                {
                    var item = WishProductImage.Create(img.Url);
                    item.IsCleanImage = img.IsCleanImage;
                    item.VariationSkus = img.VaariationSkus;
                    extraImgs.Add(item);
                }
                product.ExtraImage = extraImgs.ToArray();
            }
            #endregion
            #region 多属性
            // Variations marked Deleted are skipped. When the product has more than one variation,
            // any variation without options is also skipped, so a lone variation is kept even with
            // no options. The count used here includes deleted variations.
            if (getProduct.Variations.IsEmptyAndGreaterThanZero())
            {
                List<WishProductVariants> variants = new List<WishProductVariants>();
                foreach (var item in getProduct.Variations)
                {
                    //过滤掉已删除的变种
                    if (item.Status == MS.Wish.V3.Model.Enum.Product.ProductSkuStatusEnum.Deleted)
                        continue;
                    //过滤掉单变种
                    if (getProduct.Variations.Count > 1 && item.Options.Count() == 0)
                        continue;
                    // Each variant is constructed with its parent product.
                    WishProductVariants variant = new WishProductVariants(product);
                    variant.VariantsID = item.Id;
                    variant.QuantityValue = item.QuantityValue.ToDouble();
                    if (item.Options.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var op in item.Options)
                        {
                            // Only options named Size or Color are kept, matched against the
                            // imported option-name constants. Other option names are ignored, so
                            // they are not sent back by ProductConvert.
                            switch (op.Name)
                            {
                                case Size:
                                    variant.Size = op.Value;
                                    break;

                                case Color:
                                    variant.Color = op.Value;
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    #region 成本
                    variant.Cost = item.Cost.CurrencyPriceConvert();
                    #endregion
                    #region 价格
                    variant.Price = item.Price.CurrencyPriceConvert();
                    // The product currency is taken from every priced variation in turn, so the
                    // last one wins. A non-null Msrp later overrides it.
                    if(item.Price!=null)
                        product.Currency =item.Price.CurrencyCode;
                    #endregion
                    #region SKU
                    variant.SKU = item.Sku;
                    #endregion
                    #region GTIN
                    variant.GTIN = item.Gtin;
                    #endregion
                    #region 物流信息
                    // When the API gives no logistics details, the variant keeps its default
                    // LogisticsDetails.
                    if (item.LogisticsDetails != null)
                    {
                        Entity.LogisticsDetails logisticsDetails = new Entity.LogisticsDetails();
                        logisticsDetails.CustomsDeclaredValue = item.LogisticsDetails.CustomsDeclaredValue.CurrencyPriceConvert();
                        logisticsDetails.CustomsHsCode = item.LogisticsDetails.CustomsHsCode;
                        logisticsDetails.DeclaredLocalName = item.LogisticsDetails.DeclaredLocalName;
                        logisticsDetails.DeclaredName = item.LogisticsDetails.DeclaredName;
                        logisticsDetails.Height = ((object)item.LogisticsDetails.Height).ToDouble();
                        logisticsDetails.Length = ((object)item.LogisticsDetails.Length).ToDouble();
                        logisticsDetails.OriginCountry = item.LogisticsDetails.OriginCountry;
                        logisticsDetails.Pieces = item.LogisticsDetails.Pieces;
                        if (item.LogisticsDetails.RestrictedFlags.IsEmptyAndGreaterThanZero())
                        {
                            // Each restricted flag is converted with ToEmun, passing Liquid as the
                            // fallback value.
                            logisticsDetails.RestrictedFlags = item.LogisticsDetails.RestrictedFlags.Select(o => ((object)o).ToEmun(Entity.RestrictedFlagsEnum.Liquid)).ToArray();
                        }
                        logisticsDetails.Weight = ((object)item.LogisticsDetails.Weight).ToDouble();
                        logisticsDetails.Width = ((object)item.LogisticsDetails.Width).ToDouble();
                        variant.LogisticsDetails = logisticsDetails;
                    }
                    #endregion
                    #region 变种状态
                    // Only Enabled and Disabled set the flag. Any other status leaves Enabled at
                    // the variant's default.
                    switch (item.Status)
                    {
                        case ProductSkuStatusEnum.Enabled:
                            variant.Enabled = true;
                            break;

                        case ProductSkuStatusEnum.Disabled:
                            variant.Enabled = false;
                            break;

                        default:
                            break;
                    }
                    #endregion
                    #region 仓库库存数量
                    // Each inventory is built through Inventories.Create with the quantity and
                    // warehouse ID.
                    if (item.Inventories.IsEmptyAndGreaterThanZero())
                    {
                        List<Entity.Inventories> invent = new List<Entity.Inventories>();
                        foreach (var o in item.Inventories)
                        {
                            invent.Add(Entity.Inventories.Create(o.Inventory, o.WarehouseId));
                        }
                        variant.Inventories = invent;
                    }
                    #endregion
                    variants.Add(variant);
                }
                product.Variants = variants.ToArray();
            }
            #endregion
            // This is the reverse of the comma split in ProductConvert. For example, ["a","b"]
            // becomes "a,b".
            product.Tags = string.Join(",", getProduct.Tags);
            product.Name = getProduct.Name;
            product.ParentSku = getProduct.ParentSku;

            product.Brand = getProduct.BrandId;

            if (getProduct.Condition.HasValue)
                product.Condition = ((object)getProduct.Condition).ToEmun(ProductConditionEnum1.New);
            product.Category = getProduct.Category;
            #region 单位数量
            product.Unit = getProduct.Unit;
            product.ReferenceValue = getProduct.ReferenceValue;
            // The unit section counts as enabled when either a unit name or a positive reference
            // value is present.
            if (string.IsNullOrWhiteSpace(product.Unit) == false || product.ReferenceValue > 0)
                product.IsEnabledUnit = true;
            #endregion 单位数量
            product.NumSold = getProduct.NumSold;
            product.NumSaves = getProduct.NumSaves;
            #region 运费
            if (getProduct.DefaultShippingPrices.IsEmptyAndGreaterThanZero())
            {
                List<Entity.DefaultShippingPrices> list = new List<Entity.DefaultShippingPrices>();
                foreach (var item in getProduct.DefaultShippingPrices)
                {
                    Entity.DefaultShippingPrices o = new Entity.DefaultShippingPrices();
                    o.WarehouseId = item.WarehouseId;
                    o.DefaultShippingPrice = item.DefaultShippingPrice.CurrencyPriceConvert();
                    list.Add(o);
                }
                product.DefaultShippingPrices = list;
            }
            #endregion 运费
            // The MSRP's currency overrides the one taken from the variation prices.
            product.Msrp = getProduct.Msrp.CurrencyPriceConvert();
            if (getProduct.Msrp != null)
                product.Currency = getProduct.Msrp.CurrencyCode;
            product.MaxQuantity = getProduct.MaxQuantity;
            // First-mile shipping is only read into the entity here. ProductConvert does not send
            // it back.
            if (getProduct.FirstMileShippings.IsEmptyAndGreaterThanZero())
            {
                List<Entity.FirstMileShippingRes> list = new List<Entity.FirstMileShippingRes>();
                foreach (var item in getProduct.FirstMileShippings)
                {
                    var firstMileShipping = new Entity.FirstMileShippingRes();
                    firstMileShipping.CalculatedFirstMileShipping = item.CalculatedFirstMileShipping.CurrencyPriceConvert();
                    firstMileShipping.EffectiveFirstMileShipping = item.EffectiveFirstMileShipping.CurrencyPriceConvert();
                    firstMileShipping.EffectiveDate = item.EffectiveDate;
                    firstMileShipping.Enabled = item.Enabled;
                    firstMileShipping.WarehouseId = item.WarehouseId;
                    list.Add(firstMileShipping);

                }
                product.FirstMileShippingRes = list;
            }
            #region 国家运费
            // After this block IsShowShipping is true whenever warehouse shippings came back.
            // ProductConvert relies on that flag to send destinations again.
            if (getProduct.WarehouseToShippings.IsEmptyAndGreaterThanZero())
            {
                List<Entity.WarehouseToShipping> whShippingList = new List<Entity.WarehouseToShipping>();
                foreach (var item in getProduct.WarehouseToShippings)
                {
                    Entity.WarehouseToShipping whshipping = new Entity.WarehouseToShipping();
                    whshipping.WarehouseId = item.WarehouseId;
                    #region 匹配物流
                    // A warehouse with no shipping details keeps ShippingDetails unset rather than
                    // an empty list.
                    if (item.ShippingDetails.IsEmptyAndGreaterThanZero())
                    {
                        whshipping.ShippingDetails = new List<CountryShipping>();
                        // The list of countries from WishConvertCountry.Load() is walked, and
                        // every loaded country is added to the warehouse. Only countries the API
                        // returned get their enabled flag, delivery days, price and regional
                        // overrides replaced. The others keep the values Load produced.
                        foreach (var ShippingDetail in (WishConvertCountry.Load()))
                        {

                            // The API destination code is matched against the country's ApiCode.
                            // The first match is used if codes repeat.
                            if (item.ShippingDetails.FirstOrDefault(i => i.Destination == ShippingDetail.ApiCode) != null)
                            {
                                var wishShipping = item.ShippingDetails.FirstOrDefault(i => i.Destination == ShippingDetail.ApiCode);
                                ShippingDetail.IsEnabled = wishShipping.IsEnabled;
                                ShippingDetail.MaxDeliveryDays = wishShipping.MaxDeliveryDays;
                                #region 指定仓库
                                // Regional overrides apply only when both the API destination and
                                // the loaded country have regional warehouse lists.
                                if (wishShipping.Overrides.IsEmptyAndGreaterThanZero() && ShippingDetail.Warehouses.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var Override in wishShipping.Overrides)
                                    {
                                        // An override is applied only to a regional warehouse
                                        // already listed under the country with the same ApiCode.
                                        // Overrides for other regions are dropped.
                                        if (ShippingDetail.Warehouses.Contains(o => o.ApiCode == Override.Destination))
                                        {
                                            ShippingDetail.Warehouses.FirstOrDefault(o => o.ApiCode == Override.Destination).IsEnabled = Override.IsEnabled;
                                            ShippingDetail.Warehouses.FirstOrDefault(o => o.ApiCode == Override.Destination).MaxDeliveryDays = Override.MaxDeliveryDays;
                                            ShippingDetail.Warehouses.FirstOrDefault(o => o.ApiCode == Override.Destination).Price = Override.Price.CurrencyPriceConvert();
                                        }
                                    }
                                }
                                #endregion
                                // The country price is replaced even when the API price is null,
                                // through the extension CurrencyPriceConvert.
                                ShippingDetail.Price = wishShipping.Price.CurrencyPriceConvert();
                            }
                            whshipping.ShippingDetails.Add(ShippingDetail);
                        }


                    }
                    #endregion
                    whShippingList.Add(whshipping);
                }
                product.WarehouseToShippings = whShippingList.ToArray();
                // This flag is what later lets ProductConvert send the destination details back.
                product.IsShowShipping = true;
            }
            #endregion
            #region 推荐
            product.IsPromoted = getProduct.IsPromoted;
            #endregion
            product.ProductID = getProduct.Id;
            #region 是否有
            // The product counts as enabled if at least one kept variant is enabled.
            if (product.Variants.FirstOrDefault(i => i.Enabled) != null)
            {
                product.IsEnable = true;
            }
            #endregion
            product.Description = ProductApiV3Convert.ToNull(getProduct.Description);
            #region 视频
            if (getProduct.Video != null)
            {
                product.VideoUrl = new Entity.Video { Url = getProduct.Video.Url };
            }
            #endregion 视频
            #region 产品状态
            // The API status maps to a review status, with Area mapped to None. Any other status
            // leaves ReviewStatus at its default.
            switch (getProduct.Status)
            {
                case ProductStatusEnum.Area:
                    product.ReviewStatus = ReviewStatusEnum.None;
                    break;
                case ProductStatusEnum.Pending:
                    product.ReviewStatus = ReviewStatusEnum.Pending;
                    break;
                case ProductStatusEnum.Approved:
                    product.ReviewStatus = ReviewStatusEnum.Approved;
                    break;
                case ProductStatusEnum.Rejected:
                    product.ReviewStatus = ReviewStatusEnum.Rejected;
                    break;
                default:
                    break;
            }
            #endregion 产品状态
            return product;
        }


        /// <summary>
        /// A cache from merchant ID to chosen warehouse ID. It is static, so it is shared by every
        /// instance for the life of the process, and the shown code never removes or refreshes an
        /// entry.
        /// </summary>
        public static Dictionary<String, String> Warehouses = new Dictionary<String, String>();

        /// <summary>
        /// 获取仓库
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        private String GetMerchantWarehouses(WishShop shop)
        {
            // On a cache hit no API call is made, so a warehouse change on the merchant side is
            // not seen until the process restarts.
            if (Warehouses.ContainsKey(shop.ShopMerchantId))
                return Warehouses[shop.ShopMerchantId];
            BaseResponse<List<GetWarehouseInfoRes>> response = null;
            // The call repeats while HandAuth returns true for the failed response. When it
            // returns false the loop ends and the last message is thrown.
            do
            {
                response = new MerchantAPI(shop.ShopToken).GetMerchantWarehouses();
                Helper.Logger(shop, shop.ShopToken, response);
                // A success needs both IsSuccess and an empty message. A successful response that
                // carries a message counts as a failure here.
                if (response.IsSuccess && string.IsNullOrWhiteSpace(response.Message))
                {
                    // A warehouse whose shipping type is SelfDelivery is preferred. Otherwise the
                    // first warehouse returned is used. For example, with [A (other type), B
                    // (SelfDelivery)] the result is B.
                    String warehouse = response.Data.FirstOrDefault(i => i.ShippingType == MS.Wish.V3.Model.Enum.Merchant.ShippingTypeEnum.SelfDelivery)?.Id;
                    if (string.IsNullOrWhiteSpace(warehouse))
                        warehouse = response.Data.FirstOrDefault().Id;
                    // Only a successful lookup is cached, so later calls for this merchant skip
                    // the API.
                    Warehouses.Add(shop.ShopMerchantId, warehouse);
                    return warehouse;
                }
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            throw new Exception(response.Message);
        }
        /// <summary>
        /// 获取产品变种明细
        /// </summary>
        /// <param name="product"></param>
        /// <param name="shop"></param>
        /// <returns></returns>
        public WishProduct GetOneProduct(WishProduct product, WishShop shop)
        {
            // Only ProductID and Shop are read from the product argument; the returned object is a
            // new WishProduct built by GetWishProduct.
            BaseResponse<GetProductRes> response = null;
            do
            {
                response = new ProductsAPI(shop.ShopToken).GetProduct(product.ProductID);
                Helper.Logger(product.Shop, product.ProductID, response);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            // Throws on a failed response, so GetWishProduct only ever sees a successful result.
            Exception(response);
            return GetWishProduct(response.Data);
        }
        /// <summary>
        /// 更新产品
        /// </summary>
        /// <param name="product"></param>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool UpdateProduct(WishProduct product, WishShop shop)
        {
            // The warehouse ID is resolved first because blank warehouse IDs on the first default
            // shipping price, the first warehouse shipping and each variant's first inventory are
            // filled with it. This fill happens only when DefaultShippingPrices is not null.
            var wh = GetMerchantWarehouses(shop);
            if (product.DefaultShippingPrices != null)
            {
                if (string.IsNullOrWhiteSpace(product.DefaultShippingPrices.FirstOrDefault().WarehouseId))
                {
                    product.DefaultShippingPrices.FirstOrDefault().WarehouseId = wh;
                }
                if (string.IsNullOrWhiteSpace(product.WarehouseToShippings.FirstOrDefault().WarehouseId))
                {
                    product.WarehouseToShippings.FirstOrDefault().WarehouseId = wh;
                }
                if (product.Variants.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in product.Variants)
                    {
                        if (string.IsNullOrWhiteSpace(item.Inventories.FirstOrDefault().WarehouseId))
                        {
                            item.Inventories.FirstOrDefault().WarehouseId = wh;
                        }
                    }
                }
            }

            //如果新增规格料号就将新增的规格新增到产品中
            if (product.Variants.FirstOrDefault(o => string.IsNullOrWhiteSpace(o.VariantsID)) != null)
            {
                foreach (var item in product.Variants.Where(o => string.IsNullOrWhiteSpace(o.VariantsID)))
                {
                    CreateProductVariation(product, shop, item);
                }
            }


            // The conversion runs after new variation IDs are assigned, so those variations go
            // into the update as existing ones.
            var createProduct = ProductConvert(product);


            BaseResponse<GetProductRes> response = null;
            do
            {
                response = new ProductsAPI(shop.ShopToken).UpdateProduct(product.ProductID, createProduct);
                Helper.Logger(product.Shop, createProduct, response);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            // A failed update throws, so the method returns true only on success.
            Exception(response);
            return true;


        }
        /// <summary>
        /// 批量创建产品变种
        /// </summary>
        /// <param name="product"></param>
        public void CreateProductVariation(WishProduct product, WishShop shop, WishProductVariants item)
        {
            #region 解析产品

            // Enabled maps to Enabled and anything else to Disabled.
            ProductSkuStatusEnum status = ProductSkuStatusEnum.Disabled;
            if (item.Enabled)
                status = ProductSkuStatusEnum.Enabled;
            else
                status = ProductSkuStatusEnum.Disabled;
            // A non-blank ColorAndSize always forces the new variation to Disabled, whatever
            // Enabled says.
            if (string.IsNullOrWhiteSpace(item.ColorAndSize) == false)
                status = ProductSkuStatusEnum.Disabled;
            #region 物流

            // Unlike ProductConvert, a logistics object is always sent here, left empty when the
            // variant has none.
            MS.Wish.V3.Model.Response.Product.LogisticsDetails logisticsDetails = new MS.Wish.V3.Model.Response.Product.LogisticsDetails();

            if (item.LogisticsDetails != null)
            {
                // The declared value uses the product currency here.
                logisticsDetails.CustomsDeclaredValue = CurrencyPriceConvert(item.LogisticsDetails.CustomsDeclaredValue, product.Currency);
                logisticsDetails.CustomsHsCode = ProductApiV3Convert.ToNull(item.LogisticsDetails.CustomsHsCode);
                logisticsDetails.DeclaredLocalName = ProductApiV3Convert.ToNull(item.LogisticsDetails.DeclaredLocalName);
                logisticsDetails.DeclaredName = ProductApiV3Convert.ToNull(item.LogisticsDetails.DeclaredName);
                logisticsDetails.Height = ((object)item.LogisticsDetails.Height).ToDecimal();
                logisticsDetails.Length = ((object)item.LogisticsDetails.Length).ToDecimal();
                logisticsDetails.OriginCountry = ProductApiV3Convert.ToNull(item.LogisticsDetails.OriginCountry);
                logisticsDetails.Pieces = item.LogisticsDetails.Pieces;
                if (item.LogisticsDetails.RestrictedFlags.IsEmptyAndGreaterThanZero())
                {
                    List<MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum> restrictedFlags = new List<MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum>();
                    foreach (var o in item.LogisticsDetails.RestrictedFlags)
                    {
                        // Only the four known restricted flags are translated; any other value is
                        // skipped.
                        switch (o)
                        {
                            case Entity.RestrictedFlagsEnum.LithiumBattery:
                                restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.LithiumBattery);
                                break;
                            case Entity.RestrictedFlagsEnum.Food:
                                restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Food);
                                break;
                            case Entity.RestrictedFlagsEnum.Liquid:
                                restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Liquid);
                                break;
                            case Entity.RestrictedFlagsEnum.Powder:
                                restrictedFlags.Add(MS.Wish.V3.Model.Enum.Product.RestrictedFlagsEnum.Powder);
                                break;
                            default:
                                break;
                        }
                    }
                    logisticsDetails.RestrictedFlags = restrictedFlags.ToArray();
                }
                logisticsDetails.Weight = ((object)item.LogisticsDetails.Weight).ToDecimal();
                logisticsDetails.Width = ((object)item.LogisticsDetails.Width).ToDecimal();
            }

            #endregion
            #region 库存
            List<MS.Wish.V3.Model.Response.Product.Inventories> invent = new List<MS.Wish.V3.Model.Response.Product.Inventories>();
            if (item.Inventories.IsEmptyAndGreaterThanZero())
            {
                foreach (var o in item.Inventories)
                {
                    invent.Add(new MS.Wish.V3.Model.Response.Product.Inventories { Inventory = o.Inventory, WarehouseId = o.WarehouseId });
                }
            }
            #endregion
            #region 属性值
            // Options follow the same order as in ProductConvert, Color first and then Size, each
            // left out when blank.
            List<MS.Wish.V3.Model.Response.Product.Option> val = new List<MS.Wish.V3.Model.Response.Product.Option>();

            if (string.IsNullOrWhiteSpace(item.Color) == false)
            {
                val.Add(new MS.Wish.V3.Model.Response.Product.Option { Name = Color, Value = item.Color });
            }
            if (string.IsNullOrWhiteSpace(item.Size) == false)
            {
                val.Add(new MS.Wish.V3.Model.Response.Product.Option { Name = Size, Value = item.Size });
            }

            #endregion
            // Id is the variant's current ID, which is blank for variations that UpdateProduct is
            // creating.
            var createVariationReq = new CreateVariationReq
            {
                Id = item.VariantsID,
                Cost = CurrencyPriceConvert(item.Cost, product.Currency),
                LogisticsDetails = logisticsDetails,
                Sku = ProductApiV3Convert.ToNull(item.SKU),
                Gtin = ProductApiV3Convert.ToNull(item.GTIN),
                QuantityValue = ((object)item.QuantityValue).ToDecimal(),
                Price = CurrencyPriceConvert(item.Price, product.Currency),
                Options = val,
                Inventories = invent,
                Status = status
            };
            #endregion

            #region 提交产品变种
            BaseResponse<CreateVariationRes> response = null;
            do
            {
                // No log call is made for this request, unlike the create and update product
                // calls.
                response = new ProductsAPI(shop.ShopToken).CreateProductVariation(product.ProductID, createVariationReq);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            Exception(response);
            #endregion

            #region  更新产品变种ID
            // The new variation ID is written onto the caller's variant. UpdateProduct depends on
            // this so the following full update includes it.
            item.VariantsID = response.Data.Id;
            #endregion 更新产品变种ID
        }
        /// <summary>
        /// 最新产品信息
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="total_count"></param>
        /// <param name="processed_count"></param>
        /// <returns></returns>
        public String BulkGet(WishShop shop, ref int total_count, ref int processed_count)
        {
            // Asks the product-job API for the bulk product report. Only a Completed status is
            // accepted: it returns the report ID and reports the counts through the ref
            // parameters. Any other status throws with the shop name.
            BaseResponse<ProductReportResponse> response = null;
            do
            {
                response = new ProductJobAPI(shop.ShopToken).BulkGet();
                Helper.Logger(shop, shop.ShopToken, response);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            Exception(response);
            if (response.Data.Status == MS.Wish.V3.Model.Enum.ProductJob.ProductReportStatusEnum.Completed)
            {
                // The counts are read as doubles and cast to int, so any fractional part is
                // truncated.
                total_count = (int)((object)response.Data.TotalCount).ToDouble().Value;
                processed_count = (int)((object)response.Data.ProcessedCount).ToDouble().Value;
                return response.Data.Id;
            }
            throw new Exception($"店铺:{shop.ShopName}获取到产品异常");
        }
        /// <summary>
        /// 获取最新产品信息状态
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="fileUrls"></param>
        /// <returns></returns>
        public Boolean BulkGetStatus(WishShop shop, string reportId, ref String[] fileUrls)
        {
            // Checks the report once. It returns true and sets fileUrls only when the status is
            // Processed; otherwise it returns false and leaves fileUrls as passed. A caller polls
            // this until true before calling GetProducts.
            BaseResponse<ProductReportResponse> response = null;
            do
            {
                response = new ProductJobAPI(shop.ShopToken).BulkGetStatus(reportId);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            Exception(response);
            if (response.Data.Status == MS.Wish.V3.Model.Enum.ProductJob.ProductReportStatusEnum.Processed)
            {
                fileUrls = response.Data.FileUrls;
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取产品
        /// </summary>
        /// <param name="fileUrls"></param>
        /// <returns></returns>
        public WishProduct[] GetProducts(String[] fileUrls, WishShop shop)
        {
            // Downloads each report file in order through one WebClient. Each line holds one
            // product as JSON. All lines are parsed first and then each is converted through
            // GetWishProduct, so the result keeps file and line order.
            using (WebClient webClient = new WebClient())
            {
                //Create a stream for the file
                List<WishProduct> products = new List<WishProduct>();
                List<GetProductRes> getProductRes = new List<GetProductRes>();
                foreach (var fileUrl in fileUrls)
                {
                    using (Stream stream = webClient.OpenRead(fileUrl))
                    {
                        using (StreamReader streamReader = new StreamReader(stream))
                        {
                            String str = null;
                            // Reading a file stops at its end or at the first blank or
                            // whitespace-only line, whichever comes first.
                            while (string.IsNullOrWhiteSpace((str = streamReader.ReadLine())) == false)
                            {
                                // Each line is deserialized on its own with Json.NET into
                                // GetProductRes.
                                getProductRes.Add(JsonConvert.DeserializeObject<GetProductRes>(str));
                            }
                        }

                    }
                }
                if (getProductRes.IsEmptyAndGreaterThanZero())
                {

                    foreach (var item in getProductRes)
                    {
                        products.Add(GetWishProduct(item));
                    }

                }
                return products.ToArray();

            }

        }


        /// <summary>
        /// 提交产品
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public Boolean CreateProduct(WishProduct product, WishShop shop)
        {
            // The merchant warehouse is resolved first, and when DefaultShippingPrices is present
            // it is written onto the first default shipping price, the first warehouse shipping
            // and each variant's first inventory. Unlike UpdateProduct, existing IDs are
            // overwritten here.
            var wh = GetMerchantWarehouses(shop);
            if (product.DefaultShippingPrices != null)
            {
                product.DefaultShippingPrices.FirstOrDefault().WarehouseId = wh;
                product.WarehouseToShippings.FirstOrDefault().WarehouseId = wh;
                if (product.Variants.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in product.Variants)
                    {
                        item.Inventories.FirstOrDefault().WarehouseId = wh;
                    }
                }
            }
            #region 白底图

            // At least one image must be flagged clean. If neither the main image nor any extra
            // image is, the main image is flagged. For example, a main image with the flag false
            // and two unflagged extras leads to the main image being set to true.
            if (product.MainImage?.IsCleanImage != true && product.ExtraImage?.FirstOrDefault(i => i?.IsCleanImage == true) == null)
            {
                product.MainImage.IsCleanImage = true;
            }
            #endregion
            // The request is built after the warehouse IDs and clean-image flag are set, so it
            // carries them.
            var resuest = ProductConvert(product);
            BaseResponse<GetProductRes> response = null;
            do
            {
                response = new ProductsAPI(shop.ShopToken).CreateProduct(resuest);
                Helper.Logger(shop, resuest, response);
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            Exception(response);
            // The server-assigned ID is stored on the caller's product. The product is then read
            // back so the server's variation IDs and images can be copied onto it.
            product.ProductID = response.Data.Id;
            var wishProduct = GetOneProduct(product, shop);
            #region 获取变种ID
            if (product.Variants.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in product.Variants)
                {
                    // Variation IDs are matched by SKU, so a variant whose SKU is not found on the
                    // server keeps no ID. With duplicate SKUs the first server match is used.
                    if (wishProduct.Variants.FirstOrDefault(o => o.SKU == item.SKU) != null)
                        item.VariantsID = wishProduct.Variants.FirstOrDefault(o => o.SKU == item.SKU).VariantsID;
                }
            }
            #endregion
            #region 获取图片

            // The local images are replaced with the server's copies: URL, clean-image flag and
            // variation SKUs.
            if (wishProduct.MainImage != null)
            {
                product.MainImage = WishProductImage.Create(wishProduct.MainImage.ImageUri);
                product.MainImage.IsCleanImage = wishProduct.MainImage.IsCleanImage;
                product.MainImage.VariationSkus = wishProduct.MainImage.VariationSkus;
            }
            if (wishProduct.ExtraImage.IsEmptyAndGreaterThanZero())
            {
                List<WishProductImage> extraImgs = new List<WishProductImage>();
                foreach (var img in wishProduct.ExtraImage)
                {
                    var item = WishProductImage.Create(img.ImageUri);
                    item.IsCleanImage = img.IsCleanImage;
                    item.VariationSkus = img.VariationSkus;
                    extraImgs.Add(item);
                }
                product.ExtraImage = extraImgs.ToArray();
            }
            #endregion
            return true;
        }

        /// <summary>
        /// 获取收货国家
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public String[] Countrys(WishShop shop)
        {
            // Reads the merchant's shipping settings and returns the country codes of enabled
            // entries only. ProductConvert uses these codes to filter destinations.
            BaseResponse<List<GetShippingSettingsRes>> response = null;
            do
            {
                response = new MerchantAPI(shop.ShopToken).GetShippingSettings();
            } while (Helper.HandAuth(shop, response.Code, response.Message));
            Exception(response);
            return response.Data.Where(o => o.Enabled == true).Select(p => p.CountryCode)?.ToArray();
        }

        /// <summary>
        /// 获取产品分类
        /// </summary>
        /// <returns></returns>
        public ProductCategory[] GetProductCategories(WishShop shop)
        {

            // Unlike the other calls, this request is made once with no HandAuth retry. A failure
            // throws through Exception.
            var res = new ProductsAPI(shop.ShopToken).GetCategoriesList();
            Exception(res);
            List<ProductCategory> categorys = new List<ProductCategory>();
            if (res.Data != null)
            {
                // The response's root category itself is not returned. Its direct subcategories
                // become the top-level entries, each with the root's ID as ParentId and its own
                // descendants built by getChild.
                foreach (var item in res.Data.Subcategories)
                {
                    categorys.Add(new ProductCategory
                    {
                        CategoryId = item.Id,
                        CategroyName = item.Name,
                        IsLeaf = item.IsLeaf,
                        ParentId = res.Data.Id,
                        Child = getChild(item.Subcategories, item.Id, item.IsLeaf)
                    });
                }
            }
            return categorys.ToArray();
        }

        private ProductCategory[] getChild(List<GetCategoriesRes> categoriesRes, long parentId, bool isleaf)
        {
            // Builds child categories recursively, each pointing to parentId. For a leaf, the
            // result is an empty array and its Subcategories are not read.
            List<ProductCategory> categorys = new List<ProductCategory>();
            if (isleaf == false)
            {
                foreach (var item in categoriesRes)
                {
                    categorys.Add(new ProductCategory
                    {
                        CategoryId = item.Id,
                        CategroyName = item.Name,
                        IsLeaf = item.IsLeaf,
                        ParentId = parentId,
                        Child = getChild(item.Subcategories, item.Id, item.IsLeaf)
                    });
                }

            }
            return categorys.ToArray();

        }
        /// <summary>
        /// 研发属性
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public ProductAttr[] GetCategoryAttrs(WishShop shop, long categoryId,bool isRefresh)
        {
            // Attributes for a category are cached as the serialized API response in a
            // per-category JSON file. The cache is reused while it is at most 10 days old, unless
            // isRefresh forces a new fetch.
            var api = new ProductsAPI(shop.ShopToken);
            #region 数据路劲
            string filePath = GetDataPath(categoryId);
            #endregion
            #region 是否获取新信息
            // A missing file reports a very old LastWriteTime, so it always counts as stale and a
            // first call fetches from the API.
            FileInfo fileInfo = new FileInfo(filePath);

            // For example, a file written 3 days ago with isRefresh false is read from disk, while
            // one written 11 days ago is fetched again.
            if ((DateTime.Now-fileInfo.LastWriteTime).TotalDays>10 | isRefresh)
            {
                var res = api.GetAttributes(new MS.Wish.V3.Model.Request.Product.GetAttributesReq { CategoryId = categoryId });
                Exception(res);
                if (res.IsSuccess)
                {
                    // The whole response, not just the attributes, is written. That lets the
                    // cached branch deserialize it as the same BaseResponse type.
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(res));
                    return GetAttrMapping(res.Data);
                }
                else
                {
                    throw new Exception("获取属性失败！");
                }
            }
            else
            {
                // If the cached file cannot be read or parsed, the method calls itself with
                // isRefresh true, which fetches from the API and rewrites the file.
                try
                {
                   var res= JsonConvert.DeserializeObject<BaseResponse<GetAttributesRes>>(File.ReadAllText(filePath));
                    return GetAttrMapping(res.Data);
                }
                catch (Exception)
                {
                   return GetCategoryAttrs(shop, categoryId, true);

                }
            }
 
            #endregion
        }

        private string GetDataPath(long categoryId)
        {
            // Each category gets its own folder under the executable path, for example
            // Platforms/Wish/Data/CategoryAttrInfo/123. The folder is created if needed so the
            // later file write succeeds.
            string dataDir = Path.Combine(AppUtility.ExecPath, "Platforms", "Wish", "Data", "CategoryAttrInfo", categoryId.ToString());
            if (Directory.Exists(dataDir) == false)
                Directory.CreateDirectory(dataDir);
            return Path.Combine(dataDir, "CategoryAttrInfo.json");
        }

        /// <summary>
        /// 转换属性
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private ProductAttr[] GetAttrMapping(GetAttributesRes result)
        {
            // Turns API attributes into editable product attributes. Attributes that are variation
            // attributes are skipped, since variation options are carried by Color and Size on the
            // variants.
            var attrs = new List<ProductAttr>();
            if (result.Attributes.IsEmptyAndGreaterThanZero())
            {
                foreach (MS.Wish.V3.Model.Response.Product.Attribute attribute in result.Attributes)
                {
                    if (attribute.Constraint.IsVariationAttribute)
                        continue;

                    // Each constraint field is converted with ToEmun, with None passed as the
                    // fallback value.
                    var inputType = ((object)attribute.Constraint.EntryMode).ToEmun(Entity.AttributeInputType.None);
                    var dataType = ((object)attribute.Constraint.DataType).ToEmun(Entity.DataType.None);
                    var dataFormatType = ((object)attribute.Constraint.DataTypeFormat).ToEmun(Entity.DataTypeFormat.None);
                    var usageType = ((object)attribute.Constraint.Usage).ToEmun(UsageType.None);
                    // The entry mode picks the attribute class: TextBox gives a free-input
                    // attribute with data type and format, SuggestBox a single selection, and
                    // MultiSelect a multi selection, both taking the accepted values as choices.
                    // Any other mode, including None, is dropped.
                    switch (inputType)
                    {
                        case Entity.AttributeInputType.None:
                            break;

                        case Entity.AttributeInputType.TextBox:
                            attrs.Add(new ProductAttrNameForInput(attribute.Name, usageType, dataType, dataFormatType));

                            break;

                        case Entity.AttributeInputType.SuggestBox:

                            attrs.Add(new ProductAttrNameForSingleSelection(attribute.Name, usageType) { Children = attribute.AcceptedValues });

                            break;

                        case Entity.AttributeInputType.MultiSelect:
                            attrs.Add(new ProductAttrNameForMultiSelection(attribute.Name, usageType) { Children = attribute.AcceptedValues });

                            break;

                        default:
                            break;
                    }
                }

            }
            return attrs?.ToArray();

        }
    }
}
