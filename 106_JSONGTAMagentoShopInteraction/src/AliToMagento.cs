/*
 * Converts a product from an Ali shop into a Magento product and saves it to the target shop. Save
 * walks the source array lazily and hands each item to SaveOne, which converts it, assigns the
 * target shop's website ids and saves it.
 */
using JSON.GTA.Entity;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.DataConverters;
using JSON.GTA.Magento.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Verification;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Magento.ShopInteraction
{
    [PluginAttribute(ExtentId)]
    [ShopCrossPlatform((int)JSON.GTA.API.Contract.ShopType.Ali, (int)JSON.GTA.API.Contract.ShopType.Magento)]
    public class AliToMagento : ContextBoundObject, IProductSavePlugin
    {
        public const string ExtentId = "03AFCB51-E044-4CD2-A50F-8630DF34F1E6";

        private IProductConverter converter;

        public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform sourceProduct, bool downloadImages)
        {
            var convertedSource = Converter.ConvertFrom(sourceProduct);
            var targetProduct = convertedSource as MgtProduct;
            var targetBll = MgtProductBll.CreateInstance((OnlineShop)toShop);
            if (MgtWebsiteBll.CreateInstance((OnlineShop)toShop).Items != null)
            {
                // When the target shop lists websites, the product is assigned to every one of
                // them; otherwise WebsiteIds keeps whatever the converter set.
                targetProduct.WebsiteIds =
                        MgtWebsiteBll.CreateInstance((OnlineShop)toShop).Items.Select(tmp => { return tmp.WebsiteId; }).ToArray();

            }
            targetBll.Save(targetProduct);
            return targetProduct;
        }

        public IEnumerable<ICrossPlatform> Save(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform[] sourceProducts, bool downloadImages, Action<string> callBack)
        {
            foreach (var e in sourceProducts)
            {
                // Because this is an iterator, nothing is saved until the caller enumerates the
                // result, and each step saves one product.
                yield return SaveOne(fromShop, toShop, e, downloadImages);
            }
        }

        /// <summary>
        /// Built on first access and reused for later calls.
        /// </summary>
        public IProductConverter Converter { get { return converter ?? (converter = new AliToMagentoConverter()); } }

        public dynamic Tag { get; set; }
    }
}
