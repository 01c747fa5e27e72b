/*
 * Converts Aliexpress product prices between currencies, uploads and size-checks main images, maps
 * PMS products into CaptureProduct objects, and reads category attributes and photo-bank capacity.
 * Both UpdateCurrency overloads scale the main price, every SKU price and the national quote
 * prices of an AliProduct by one factor, and change it in place. UpdateCurrencyUnit runs the
 * second overload over a batch of local products and saves each one. UploadProductImages calls
 * VerifyImageSize before it uploads anything, and it can share an upload cache with its caller.
 * ProductConvers builds each CaptureProduct's SKU summary with FilterProperty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// 根据汇率币种转换价格
        /// </summary>
        /// <param name="value"></param>
        /// <param name="rate"></param>
        public void UpdateCurrency(AliProduct value, double rate = 0)
        {
            // The source currency comes from the product and the target from the current shop. A
            // blank value on either side falls back to "USD", so a product with no currency is
            // treated as dollars.
            string oldCurrency = value.Currency;
            string newCurrency = CurrentShop.Currency;
            if (string.IsNullOrWhiteSpace(oldCurrency))
            {
                oldCurrency = "USD";
            }
            if (string.IsNullOrWhiteSpace(newCurrency))
            {
                newCurrency = "USD";
            }
            // A nonzero rate passed in is used as it is, with no lookup. Only 0 makes the method
            // compute the factor from the rate table.
            if (rate == 0)
            {
                //转成美元价格
                decimal oldCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == oldCurrency).Rate;
                //线上汇率为空则取实时汇率数据
                if (oldCurrencyToDollar == 0)
                {
                    // If the table's Rate for the source currency is 0, the RealTimeCurrency of
                    // the same entry is used. The target currency gets the same fallback below.
                    oldCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == oldCurrency).RealTimeCurrency;
                }
                //转成美元价格
                decimal newCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == newCurrency).Rate;
                //线上汇率为空则取实时汇率数据
                if (newCurrencyToDollar == 0)
                {
                    newCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == newCurrency).RealTimeCurrency;
                }
                // The factor is the source entry divided by the target entry. For example, a
                // source of 0.14 and a target of 1.1 give about 0.127, so a price of 100 becomes
                // about 12.73. The same currency on both sides gives 1 and leaves the prices
                // unchanged.
                rate = (double)oldCurrencyToDollar / (double)newCurrencyToDollar;
            }
            // The main price and every SKU price get the same factor, so after this call all
            // prices on the product are in the new currency.
            value.Currency = newCurrency;
            value.ProductPrice = value.ProductPrice * rate;
            //把SKU价格一起改了
            if (value.SkuPriceList.IsEmptyAndGreaterThanZero())
            {
                foreach (AliProductSkuPrice item in value.SkuPriceList)
                {
                    item.SkuPrice = item.SkuPrice * rate;
                }
            }

            //备份
            if (value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Multiple || value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Single)
            {
                // Only Multiple and Single configurations are touched. Under any other
                // configuration type the national quotes keep their values, even though the
                // product prices were scaled.
                if (value.SelectNationalQuoteType == NationalQuoteType.New)
                {
                    foreach (NewNationalQuoteConfigurationItem item in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        if (value.SkuPriceList != null)
                        {
                            // A quote matches the SKU whose "AttrId:AttrValueId" pairs, sorted,
                            // joined with Environment.NewLine and ending in "\r\n", equal the
                            // quote's SkuPropertyIds. For example, pairs 5:10 and 14:200 sort to
                            // "14:200" then "5:10".
                            var defaultSku = value.SkuPriceList.FirstOrDefault(o =>
                                               string.Join(Environment.NewLine, o.SkuPropertyList.Select(t => t.AttrId + ":" + t.AttrValueId).OrderBy(i => i)) + "\r\n" ==
                                               item.SkuPropertyIds);
                            if (defaultSku != null)
                            {
                                // This reads the SKU price after it was already scaled, so
                                // OldPrice is in the new currency. If no SKU matches, OldPrice
                                // keeps its earlier value.
                                item.OldPrice = defaultSku.SkuPrice;
                            }
                        }
                        else
                        {
                            // When there is no SKU list, the converted main price becomes the
                            // reference price.
                            item.OldPrice = value.ProductPrice;
                        }
                        item.QuotePrice = (item.QuotePrice.ToDouble() * rate).ToString();
                    }
                }
                else if (value.SelectNationalQuoteType == NationalQuoteType.Old)
                {
                    foreach (NewNationalQuoteConfigurationItem item in value.NationalQuoteConfiguration.OldNationalQuotes)
                    {
                        // For the Old quote list only QuotePrice is scaled. OldPrice is not set.
                        item.QuotePrice = (item.QuotePrice.ToDouble() * rate).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 按币种转
        /// </summary>
        /// <param name="value"></param>
        /// <param name="oldCurrency"></param>
        /// <param name="newCurrency"></param>
        /// <param name="rate"></param>
        public void UpdateCurrency(AliProduct value, string oldCurrency, string newCurrency, double rate = 0)
        {
            // The steps match the overload above, but both currencies come from the arguments
            // instead of the product and the current shop. Blank ones still fall back to "USD".
            if (string.IsNullOrWhiteSpace(oldCurrency))
            {
                oldCurrency = "USD";
            }
            if (string.IsNullOrWhiteSpace(newCurrency))
            {
                newCurrency = "USD";
            }
            if (rate == 0)
            {
                //转成美元价格
                decimal oldCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == oldCurrency).Rate;
                //线上汇率为空则取实时汇率数据
                if (oldCurrencyToDollar == 0)
                {
                    oldCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == oldCurrency).RealTimeCurrency;
                }
                //转成美元价格
                decimal newCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == newCurrency).Rate;
                //线上汇率为空则取实时汇率数据
                if (newCurrencyToDollar == 0)
                {
                    newCurrencyToDollar = RateHelper.Current.AllRates.FirstOrDefault(o => o.EnName == newCurrency).RealTimeCurrency;
                }
                // As above, the factor is the source entry over the target entry, unless the
                // caller supplied a nonzero rate.
                rate = (double)oldCurrencyToDollar / (double)newCurrencyToDollar;
            }
            // The product's own Currency is not used as the source here and is overwritten with
            // newCurrency.
            value.Currency = newCurrency;
            value.ProductPrice = value.ProductPrice * rate;
            //把SKU价格一起改了
            if (value.SkuPriceList.IsEmptyAndGreaterThanZero())
            {
                foreach (AliProductSkuPrice item in value.SkuPriceList)
                {
                    item.SkuPrice = item.SkuPrice * rate;
                }
            }

            //备份
            if (value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Multiple || value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Single)
            {
                if (value.SelectNationalQuoteType == NationalQuoteType.New)
                {
                    foreach (NewNationalQuoteConfigurationItem item in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        if (value.SkuPriceList != null)
                        {
                            var defaultSku = value.SkuPriceList.FirstOrDefault(o =>
                                               string.Join(Environment.NewLine, o.SkuPropertyList.Select(t => t.AttrId + ":" + t.AttrValueId).OrderBy(i => i)) + "\r\n" ==
                                               item.SkuPropertyIds);
                            if (defaultSku != null)
                            {
                                item.OldPrice = defaultSku.SkuPrice;
                            }
                        }
                        else
                        {
                            item.OldPrice = value.ProductPrice;
                        }
                        item.QuotePrice = (item.QuotePrice.ToDouble() * rate).ToString();
                    }
                }
                else if (value.SelectNationalQuoteType == NationalQuoteType.Old)
                {
                    foreach (NewNationalQuoteConfigurationItem item in value.NationalQuoteConfiguration.OldNationalQuotes)
                    {
                        item.QuotePrice = (item.QuotePrice.ToDouble() * rate).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Each item's local product is reloaded, converted to the shop currency with arg1 as the
        /// factor, and saved one at a time. A failed save is only counted and does not stop the
        /// loop.
        /// </summary>
        public void UpdateCurrencyUnit(double arg1, AliProductItem[] arg2, GTATask task)
        {
            task.Message = "正在执行更新币种单位";
            int successCount = 0, failCount = 0;
            foreach (var aliProductItem in arg2)
            {
                var localProductById = this.GetLocalProductById(aliProductItem.ID, false);
                // A null source becomes "USD". That only matters when arg1 is 0 and the factor has
                // to be looked up; a nonzero arg1 is applied directly.
                this.UpdateCurrency(localProductById, null, CurrentShop.Currency, arg1);
                if (this._productDAL.Save(localProductById))
                {
                    successCount++;
                }
                else
                {
                    failCount++;
                }
                // The progress text is refreshed after every product, so the task shows running
                // success and failure counts against the batch total.
                task.Message = string.Format(string.Format("{0} 正在执行更新币种单位任务{1}个产品数据,成功{2}，失败{3}", CurrentShop.Nickname, arg2.Length, successCount, failCount));
            }

        }

        #region 上传图片
        /// <summary>
        /// 上传新图片
        /// </summary>
        private void UploadProductImages(AliProduct product, Dictionary<string, string> imageDicy = null, OssBucketName bucketName = OssBucketName.aliexpressbusiness, bool isUpToOss = false, string folder = "", bool isUploadWebImgByOss = true)
        {
            // The new images go into a fresh array, and product.Images is replaced only after
            // every image has been handled.
            try
            {
                var imgUris = product.Images.Select(s => s.ImageUri)?.ToList();
                // VerifyImageSize either returns true or throws, so this branch runs whenever the
                // call returns. An oversize local file ends up in the outer catch.
                if (VerifyImageSize(imgUris))
                {
                    var newImgObj = new AliProductImage[product.Images.Length];
                    for (var i = 0; i < newImgObj.Length; i++)
                    {
                        try
                        {
                            // The key from GetImageKey is the cache key in imageDicy, so products
                            // that share an image reuse a single upload.
                            var newImgFilter = GetImageKey(product.Images[i].ImageUri);
                            if (imageDicy != null)
                            {
                                string imgUploadPath;
                                // On a cache hit the stored path is reused and UploadTempImage is
                                // not called.
                                if (imageDicy.TryGetValue(newImgFilter, out imgUploadPath))
                                {
                                    newImgObj[i] = AliProductImage.Create(imgUploadPath);
                                }
                                else
                                {
                                    var newImgPath = UploadTempImage(product.Images[i].ImageUri, product.ProductId, i + 1, string.Format("ProductImage_{0}_{1}", product.ID, i), newImgFilter, isUpToOss, folder, isUploadWebImgByOss, bucketName);
                                    newImgObj[i] = AliProductImage.Create(newImgPath);
                                    // The new path is added to the caller's dictionary, so later
                                    // calls that share the dictionary find it.
                                    imageDicy.Add(newImgFilter, newImgPath);
                                }
                            }
                            else
                            {
                                // Without a dictionary every image is uploaded each time. The name
                                // uses the zero-based index, while the position argument is
                                // one-based.
                                newImgObj[i] = AliProductImage.Create(UploadTempImage(product.Images[i].ImageUri, product.ProductId, i + 1, string.Format("ProductImage_{0}_{1}", product.ID, i), newImgFilter, isUpToOss, folder, isUploadWebImgByOss, bucketName));
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // The first failing image is flagged and ends the loop. The exception
                            // message names its one-based position among the main images.
                            product.Images[i].IsUploadFail = true;
                            throw new UploadImageException(product.Images[i].ImageUri, string.Format("第{0}张主图", i + 1), ex);
                        }
                    }
                    // Reached only when every image produced a new path.
                    product.Images = newImgObj;
                }
            }
            catch (System.Exception ex)
            {
                // Every failure lands here, including the UploadImageException above and size
                // errors from VerifyImageSize. Each image whose URI appears in the message is
                // flagged, then a new Exception carrying only the prefixed message text is thrown.
                foreach (var img in product.Images)
                {
                    if (ex.Message.Contains(img.ImageUri))
                    {
                        img.IsUploadFail = true;
                    }
                }
                throw new Exception("主图错误:" + ex.Message);
            }

        }
        #endregion

        /// <summary>
        /// Null or empty input returns an empty list; otherwise there is one CaptureProduct per PMS
        /// product, in the same order.
        /// </summary>
        public List<CaptureProduct> ProductConvers(PMSProduct[] products, OnlineShop shop)
        {
            var result = new List<CaptureProduct>();
            if (products == null || !products.Any())
                return result;
            foreach (var pmsProduct in products)
            {
                var skuPropertys = new List<SkuPriceProperty>();
                // Each SKU becomes a SkuPriceProperty, with its price converted from the product
                // currency to USD and null property ids replaced by 0.
                if (pmsProduct.PriceSkuList != null && pmsProduct.PriceSkuList.Any())
                {
                    foreach (var pmsSkuPriceProperty in pmsProduct.PriceSkuList)
                    {
                        List<ProductProperty> tmpPropertys = new List<ProductProperty>();
                        if (pmsSkuPriceProperty.SkuPropertyList != null && pmsSkuPriceProperty.SkuPropertyList.Any())
                        {
                            foreach (var item in pmsSkuPriceProperty.SkuPropertyList)
                            {
                                tmpPropertys.Add(new ProductProperty()
                                {
                                    PropertyId = item.PropertyId ?? 0,
                                    PropertyName = item.PropertyName,
                                    PropertyValueId = item.PropertyValueId ?? 0,
                                    PropertyValueName = item.PropertyValueName,
                                    AttrValueImage = item.PropertyValueImage
                                });
                            }
                        }
                        skuPropertys.Add(new SkuPriceProperty()
                        {
                            Price = (double)RateHelper.Current.GetRateConverPrice(pmsSkuPriceProperty.Price, pmsProduct.Currency, "USD", false),
                            StoreCode = pmsSkuPriceProperty.StoreCode,
                            Stock = pmsSkuPriceProperty.Stock,
                            SkuPropertyList = tmpPropertys.ToArray()
                        });
                    }
                }

                var cagegoryProperty = new List<ProductProperty>();
                if (pmsProduct.CagegoryProperty != null && pmsProduct.CagegoryProperty.Any())
                {
                    foreach (var pmsProperty in pmsProduct.CagegoryProperty)
                    {
                        // Category properties with a blank name are dropped.
                        if (string.IsNullOrWhiteSpace(pmsProperty.PropertyName)) continue;
                        cagegoryProperty.Add(new ProductProperty()
                        {
                            PropertyId = pmsProperty.PropertyId ?? 0,
                            PropertyName = pmsProperty.PropertyName,
                            PropertyValueId = pmsProperty.PropertyValueId ?? 0,
                            PropertyValueName = pmsProperty.PropertyValueName
                        });
                    }
                }
                // A missing or non-numeric CategoryId makes long.Parse throw. The exception is
                // swallowed and the id stays 0.
                long categoryId = 0;
                try
                {
                    categoryId = long.Parse(pmsProduct.CategoryId);
                }
                catch (Exception)
                {

                }


                // The main price is converted to USD, with a null price treated as 0. Missing
                // images become an empty array, and FilterSkuPropertys holds the per-name summary
                // built from the SKU properties.
                var shouldCaptureProduct = new CaptureProduct
                {
                    CaptureType = global::GTA.Collect.Model.Enum.ImportType.Import,
                    CaptureUrlType = ShopTypeToPlatFormType(pmsProduct.ImportSoure),
                    PackageHeigth = Convert.ToDouble(pmsProduct.PackageHeight),
                    PackageLength = Convert.ToDouble(pmsProduct.PackageLength),
                    PackageWidth = Convert.ToDouble(pmsProduct.PackageWidth),
                    ProductWeight = Convert.ToDouble(pmsProduct.PackageWeight),
                    CaptureUrl = "",
                    ProductDeteil = pmsProduct.Detail,
                    ProductImg = pmsProduct.Images ?? new string[0],
                    ProductPrice = (double)RateHelper.Current.GetRateConverPrice(pmsProduct.Price.GetValueOrDefault(), pmsProduct.Currency, "USD", false),
                    Subject = pmsProduct.Subject,
                    PriceSkuList = skuPropertys.ToArray(),
                    CagegoryProperty = cagegoryProperty.ToArray(),
                    FilterSkuPropertys = FilterProperty(skuPropertys.ToArray()),
                    CategoryId = categoryId,
                    CategoryName = pmsProduct.CategoryNameEn

                };

                // Ebay and ZhenDao take Expand7 and Gome takes Expand1. The second if is separate,
                // but for Ebay neither later branch matches, so Expand7 stays. Other sources leave
                // Productmorekeyword1 unset.
                if (pmsProduct.ImportSoure == ShopType.Ebay)
                {
                    shouldCaptureProduct.Productmorekeyword1 = pmsProduct.Expand7;
                }
                if (pmsProduct.ImportSoure == ShopType.ZhenDao)
                {
                    shouldCaptureProduct.Productmorekeyword1 = pmsProduct.Expand7;
                }
                else if (pmsProduct.ImportSoure == ShopType.Gome)
                {
                    shouldCaptureProduct.Productmorekeyword1 = pmsProduct.Expand1;
                }

                result.Add(shouldCaptureProduct);
            }

            return result;
        }

        /// <summary>
        /// 根据属性过滤
        /// </summary>
        /// <param name="priceSkuList"></param>
        /// <returns></returns>
        public ProductProperty[] FilterProperty(SkuPriceProperty[] priceSkuList)
        {
            // SKU properties are grouped by PropertyName into one entry per name, with the values
            // comma-joined. The result is null when the input is null or empty or when no property
            // is found.
            if (priceSkuList != null && priceSkuList.Count() != 0)
            {
                List<ProductProperty> skuPropertys = new List<ProductProperty>();
                foreach (var item in priceSkuList)
                {
                    foreach (var product in item.SkuPropertyList)
                    {

                        // The first non-null property seeds the list. Later ones are compared by
                        // name against every entry collected so far.
                        if (skuPropertys.Count != 0)
                        {
                            bool isAdd = false;
                            if (product != null)
                            {
                                foreach (var skuProperty in skuPropertys)
                                {
                                    //过滤相同属性
                                    if (skuProperty.PropertyName == product.PropertyName)
                                    {
                                        // While the list is being built, values stay wrapped in
                                        // commas so Contains matches whole values only. For
                                        // example, ",Red,Blue," contains ",Red," but ",Reddish,"
                                        // does not.
                                        if (!skuProperty.PropertyValueName.Contains("," + product.PropertyValueName + ","))
                                        {
                                            skuProperty.PropertyValueName += product.PropertyValueName + ",";
                                        }
                                        // isAdd is set whenever an entry with the same name
                                        // exists, even if the value was already listed, so no
                                        // second entry is created for that name.
                                        isAdd = true;
                                    }
                                }
                                if (!isAdd)
                                {
                                    ProductProperty skuProperty = new ProductProperty();
                                    skuProperty.PropertyName = product.PropertyName;
                                    skuProperty.PropertyValueName = "," + product.PropertyValueName + ",";
                                    skuPropertys.Add(skuProperty);
                                }
                            }
                        }
                        else
                        {
                            if (product != null)
                            {
                                ProductProperty skuProperty = new ProductProperty();
                                skuProperty.PropertyName = product.PropertyName;
                                skuProperty.PropertyValueName = "," + product.PropertyValueName + ",";
                                skuPropertys.Add(skuProperty);
                            }
                        }
                    }
                }
                if (skuPropertys.Count != 0)
                {
                    foreach (var item in skuPropertys)
                    {
                        // The outer commas are trimmed, so ",Red,Blue," becomes "Red,Blue". SKUs
                        // (Red,S), (Red,M) and (Blue,S) give Color "Red,Blue" and Size "S,M". Only
                        // names and values are set; ids stay at their defaults.
                        item.PropertyValueName = item.PropertyValueName.Trim(',');
                    }
                    return skuPropertys?.ToArray();
                }
            }
            return null;
        }

        #region 属性
        /// <summary>
        /// 获取类目属性
        /// </summary>
        /// <returns></returns>
        public AliProductAttribute2[] GetAttrs(long category)
        {
            // Delegates to the category API for the current shop and the given category id, with
            // fixed values for the remaining arguments.
            return ProductCategoryQmApi.CreaceInstance(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(category, null, false, true);
        }
        #endregion




        #region 图片

        /// <summary>
        /// 图片银行是否快要满了
        /// </summary>
        /// <returns></returns>
        public bool VerifyImageBank()
        {
            long capacity;
            long capacityUsed = 0;
            // Returns true only when the info call succeeds and the remaining capacity is under
            // 1024*1024 in the units it reports. A failed call returns false.
            if (_imageAPI.GetPhotoBankInfo(out capacity, out capacityUsed))
            {
                if (capacity - capacityUsed < 1024 * 1024)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 验证图片大小
        /// </summary>
        /// <param name="imgUrls"></param>
        /// <returns></returns>
        private bool VerifyImageSize(List<string> imgUrls)
        {
            if (imgUrls != null && imgUrls.Any())
            {
                var localImgs = imgUrls.Where(m => !string.IsNullOrWhiteSpace(m) && !(m.Contains("http://") || m.Contains("https://")))?.ToList();

                if (localImgs.Count() == 0)
                {
                    return true;
                }
                var greaterThanOverImgs = new List<string>();
                foreach (var img in localImgs)
                {
                    Uri imgUri;
                    // Entries that don't become an absolute file URI after CompletionUri are
                    // skipped.
                    if (Uri.TryCreate(StringUtility.CompletionUri(img), UriKind.Absolute, out imgUri))
                    {
                        if (imgUri.IsFile)
                        {
                            var bt = File.ReadAllBytes(imgUri.LocalPath);
                            // The limit is 3 × 1024 KB. A 3,200,000-byte file is 3125 KB, which is
                            // over 3072, so it is flagged; 3,145,728 bytes is exactly 3072 and
                            // passes.
                            if ((bt.Length / (double)1024) > (3 * 1024))
                            {
                                greaterThanOverImgs.Add(img);
                            }

                        }
                    }
                }
                // All oversize files are collected first, so the exception lists each one on its
                // own line.
                if (greaterThanOverImgs != null && greaterThanOverImgs.Any())
                {
                    throw new Exception("图片大小超过3M,图片地址如下:" + string.Join("\r\n", greaterThanOverImgs));
                }
            }
            return true;
        }
        #endregion
    }
}
