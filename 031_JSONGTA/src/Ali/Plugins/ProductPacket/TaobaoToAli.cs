/*
 * Saves Taobao products into an Ali shop as a plugin. It follows the same path as the eBay plugin:
 * a lazily created TaobaoToAliConverter turns each cross-platform product into an AliProduct, and
 * the target shop's Ali product BLL then stores it locally. A product is returned only when that
 * step reports true. Image-saving failures are rethrown as SavedButHasException, carrying the
 * saved product when it is an ICrossPlatform.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Exceptions;
using JSON.GTA.Plugins.Verification;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.Plugins.ProductPacket
{
    [Plugin("F7446E1A-9E87-4407-9D01-E0D80339AA28")]
    [JSON.GTA.Plugins.ShopCrossPlatformAttribute(3, 1)]
    public class TaobaoToAli : ContextBoundObject, IProductSavePlugin
    {

        /// <summary>
        /// Equals the GUID given to the Plugin attribute on this class.
        /// </summary>
        public const string ExtentId = "F7446E1A-9E87-4407-9D01-E0D80339AA28";
        private IProductConverter converter;

        /// <summary>
        /// 处理单个数据的转换操作
        /// </summary>
        [PluginVerify(typeof(DefaultVerifyProvider))]
        public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform sourceProduct, bool downloadImages)
        {
            try
            {
                var toProduct = this.Converter.ConvertFrom(sourceProduct);
                // A converter result that is not an AliProduct becomes null here and reaches
                // EnsureLocalLatest as null.
                var toAliProduct = toProduct as AliProduct;
                var bll = JSON.GTA.Ali.BLL.Product.EnsureInstance(toShop);
                bool created = bll.EnsureLocalLatest(toAliProduct, true, false, true, downloadImages);

                // Null signals that EnsureLocalLatest returned false for this product.
                return created ? toProduct : null;
            }
            catch (JSON.GTA.Exceptions.SaveProductImagesErrorException e)
            {
                ICrossPlatform cross = null;
                // Only an ICrossPlatform SaveProduct is carried into the wrapper; anything else
                // leaves cross null.
                if (e.SaveProduct != null)
                {
                    cross = e.SaveProduct as ICrossPlatform;
                }
                throw new SavedButHasException(cross, e);
            }
            catch
            {
                throw;
            }
        }

        public IEnumerable<ICrossPlatform> Save(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform[] sourceProducts, bool downloadImages, Action<string> callBack)
        {
            // Deferred: each source product is converted only as the caller enumerates, and a
            // thrown exception stops the sequence there.
            foreach (var s in sourceProducts)
            {
                yield return SaveOne(fromShop, toShop, s, downloadImages);
            }
        }

        /// <summary>
        /// 获取相应的属性转换器
        /// </summary>
        public IProductConverter Converter
        {
            get
            {
                // Built once on first access and cached for this plugin instance.
                if (this.converter == null)
                {
                    this.converter = new JSON.GTA.Ali.DataConverters.TaobaoToAliConverter();
                }
                return this.converter;
            }
        }

        public object Tag
        {
            get;
            set;
        }
    }
}
