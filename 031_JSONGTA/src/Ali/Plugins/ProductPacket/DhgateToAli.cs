/*
 * Saves products from a DHgate shop into an Ali shop. SaveOne converts the source with a lazily
 * created DhgateToAliConverter and passes the AliProduct straight to the target shop's
 * Product.EnsureLocalLatest. It skips the id clearing and the group and freight filtering that
 * AliToAli does. Save runs SaveOne lazily for each element, and license checks apply to SaveOne
 * through its PluginVerify attribute.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DataConverters;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Verification;
using JSON.GTA.Plugins.Exceptions;
using System;

namespace JSON.GTA.Ali.Plugins.ProductPacket
{
    [Plugin(ExtentId)]
    [ShopCrossPlatform((int)ShopType.DhGate, (int)ShopType.Ali)]
    public class DhgateToAli : ContextBoundObject, IProductSavePlugin
    {
        /// <summary>
        /// Holds the same value as AliToAli.ExtentId, so both plugins verify against the same
        /// module id and open the same purchase link.
        /// </summary>
        public const string ExtentId = "F7446E1A-9E87-4407-9D01-E0D80339AA28";

        private IProductConverter converter;

        /// <summary>
        /// 保存一个产品
        /// </summary>
        /// <param name="fromShop">来源店铺的安全信息</param>
        /// <param name="toShop">目标店铺的安全信息</param>
        /// <param name="sourceProduct">产品信息</param>
        /// <returns>产品是否成功保存</returns>
        [PluginVerify(typeof(DefaultVerifyProvider))]
        public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform sourceProduct, bool downloadImages)
        {
            try
            {
                ICrossPlatform TItem = Converter.ConvertFrom(sourceProduct);
                // If the converter returns something other than an AliProduct, TOItem is null and
                // that null is what EnsureLocalLatest receives.
                AliProduct TOItem = TItem as AliProduct;

                Product Product = Product.EnsureInstance(toShop);
                //此处不可改动，只能修改ProductConverter使TOItem转为符合Save要求的格式
                if (Product.EnsureLocalLatest(TOItem, downloadImages: downloadImages))
                {
                    // Returns the converted object on success, null when EnsureLocalLatest reports
                    // false.
                    return TItem;
                }
                else
                {
                    return null;
                }
            }
            catch (SaveProductImagesErrorException sex)
            {
                // Image failures after a save become SavedButHasException holding the saved
                // product when it is an ICrossPlatform; other exceptions pass through unchanged.
                ICrossPlatform savedObj = null;
                if (sex.SaveProduct != null)
                    savedObj = sex.SaveProduct as ICrossPlatform;

                throw new SavedButHasException(savedObj, sex);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 保存多个产品
        /// </summary>
        /// <param name="fromShop">来源店铺的安全信息</param>
        /// <param name="toShop">目标店铺的安全信息</param>
        /// <param name="sourceProducts">产品信息</param>
        /// <returns>产品是否成功保存</returns>
        public IEnumerable<ICrossPlatform> Save(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform[] sourceProducts, bool downloadImages,
            Action<string> callBack)
        {
            ICrossPlatform savingItem = null;
            // Lazy: each enumeration step converts and saves one product, and the loop stops at
            // the first exception.
            foreach (ICrossPlatform sourceProduct in sourceProducts)
            {
                savingItem = SaveOne(fromShop, toShop, sourceProduct, downloadImages);
                yield return savingItem;
            }
        }

        public IProductConverter Converter
        {
            get
            {
                // Built once on first use.
                if (converter == null)
                {
                    converter = new DhgateToAliConverter();
                }
                return this.converter;
            }
        }

        public object Tag { get; set; }
    }
}
