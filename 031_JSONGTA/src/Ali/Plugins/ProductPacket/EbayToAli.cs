/*
 * Saves eBay products into an Ali shop as a plugin. SaveOne converts one cross-platform product
 * with a lazily created EbayToAliConverter, then hands the resulting AliProduct to the target
 * shop's Ali product BLL to be brought up to date locally. Save runs an array through SaveOne.
 * Image-saving failures are rethrown as SavedButHasException, carrying the product from the
 * original exception.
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
    [JSON.GTA.Plugins.ShopCrossPlatformAttribute(2, 1)]
    public class EbayToAli : ContextBoundObject, IProductSavePlugin
    {
        /// <summary>
        /// Same GUID as the Plugin attribute above.
        /// </summary>
        public const string ExtentId = "F7446E1A-9E87-4407-9D01-E0D80339AA28";
        private IProductConverter converter;

        /// <summary>
        /// 处理单个数据的转换操作
        /// </summary>
        [PluginVerify(typeof(DefaultVerifyProvider))]
        public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform pinfo, bool downloadImages)
        {
            try
            {
                var toProduct = this.Converter.ConvertFrom(pinfo);
                // The as cast yields null when the converter returns something other than an
                // AliProduct, and that null is passed on to the BLL.
                var toAliProduct = toProduct as AliProduct;
                var bll = JSON.GTA.Ali.BLL.Product.EnsureInstance(toShop);
                bool created = bll.EnsureLocalLatest(toAliProduct, true, false, true, downloadImages);

                // The converted product is returned only when EnsureLocalLatest reports true;
                // otherwise null, so Save yields null entries for products it did not create.
                return created ? toProduct : null;
            }
            catch (JSON.GTA.Exceptions.SaveProductImagesErrorException e)
            {
                ICrossPlatform cross = null;
                // SaveProduct may be null or may not be an ICrossPlatform; either way cross stays
                // null and the wrapper is still thrown.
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

        /// <summary>
        /// 处理多条数据的转换处理
        /// </summary>
        public IEnumerable<ICrossPlatform> Save(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform[] pinfo, bool downloadImages, Action<string> callBack)
        {
            // Lazy iterator: nothing is converted until the result is enumerated, and an exception
            // from SaveOne ends the enumeration at that item.
            foreach (var i in pinfo)
            {
                yield return SaveOne(fromShop, toShop, i, downloadImages);
            }
        }

        /// <summary>
        /// 获取相应的属性转换器
        /// </summary>
        public IProductConverter Converter
        {
            get
            {
                // Created on first use and reused for every later call on this instance.
                if (this.converter == null)
                {
                    this.converter = new JSON.GTA.Ali.DataConverters.EbayToAliConverter();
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
