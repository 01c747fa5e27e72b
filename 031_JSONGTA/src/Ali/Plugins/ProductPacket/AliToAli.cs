/*
 * Copies a product from one Ali shop into another Ali shop. SaveOne converts the source through a
 * lazily created AliToAliConverter and clears the source identity. It keeps only the group ids and
 * freight template the target shop knows, then hands the result to the target shop's
 * Product.EnsureLocalLatest. Save wraps SaveOne in a lazy iterator. Because SaveOne carries
 * PluginVerify, the context sink checks the license before each call made on it through the
 * plugin's proxy.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DataConverters;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Verification;
using JSON.GTA.Plugins.Exceptions;
using System;

namespace JSON.GTA.Ali.Plugins.ProductPacket
{
    /// <summary>
    /// The two shop types name the source and target platform pair this plugin serves; here both
    /// are Ali.
    /// </summary>
    [ShopCrossPlatform((int)ShopType.Ali, (int)ShopType.Ali)]
    [Plugin(ExtentId)]
    public class AliToAli : ContextBoundObject, IProductSavePlugin
    {
        public const string ExtentId = "F7446E1A-9E87-4407-9D01-E0D80339AA28";
        private IProductConverter converter;

        /// <summary>
        /// 保存一个产品
        /// </summary>
        /// <param name="fromShop">来源店铺的安全信息</param>
        /// <param name="toShop">目标店铺的安全信息</param>
        /// <param name="pinfo">产品信息</param>
        /// <returns>产品是否成功保存</returns>
        [PluginVerify(typeof(DefaultVerifyProvider))]
        public ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform pinfo, bool downloadImages)
        {
            try
            {
                ICrossPlatform TOITem = Converter.ConvertFrom(pinfo);
                AliProduct item = TOITem as AliProduct;
                // Clears the ids and online state taken from the source product so they are not
                // sent to the target shop.
                item.ProductId = null;
                item.ID = 0;
                item.OnlineState = null;
                if (item.GroupIds != null && item.GroupIds.Count > 0)
                {
                    // Group ids are checked against the target shop's ProductGroupBLL, and only
                    // the ones it contains are kept.
                    ProductGroupBLL pgb=ProductGroupBLL.EnsureInstance(toShop);
                    List<long> gids = new List<long>();
                    foreach (long l in item.GroupIds)
                    {
                        if (pgb.Contains(l))
                        {
                            gids.Add(l);
                        }
                        item.GroupIds = new SortReadOnlyCollection<long>(gids);
                    }
                }

                // A template id the target shop does not have, or any id when the shop has no
                // template data, is replaced by 1000; an id already equal to 1000 is kept without
                // a lookup.
                if (item.FreightTemplateId != 1000)
                {
                    FreightTemplateBLL bll = FreightTemplateBLL.EnsureInstance(toShop);
                    if (bll.Datas == null ||
                        !bll.Datas.Contains(d => d.ID == item.FreightTemplateId))
                    {
                        item.FreightTemplateId = 1000;
                    }
                }
                item.IsTaobao = false;

                Product Product = Product.EnsureInstance(toShop);
                //此处不可改动，只能修改ProductConverter使TOItem转为符合Save要求的格式
                if (Product.EnsureLocalLatest(item, downloadImages: downloadImages))
                {
                    // On success the converted object is returned, not anything produced by the
                    // save; null means EnsureLocalLatest reported false.
                    return TOITem;
                }
                else
                {
                    return null;
                }
            }
            catch (SaveProductImagesErrorException sex)
            {
                // An image failure raised after the product was saved is rethrown as
                // SavedButHasException, carrying the saved product when it is an ICrossPlatform
                // and null otherwise, with the original exception attached.
                ICrossPlatform savedObj = null;
                if (sex.SaveProduct != null)
                    savedObj = sex.SaveProduct as ICrossPlatform;

                throw new SavedButHasException(savedObj, sex);
            }
            catch
            {
                // Any other exception propagates unchanged.
                throw;
            }
        }

        /// <summary>
        /// 保存多个产品
        /// </summary>
        /// <param name="fromShop">来源店铺的安全信息</param>
        /// <param name="toShop">目标店铺的安全信息</param>
        /// <param name="pinfo">产品信息</param>
        /// <returns>产品是否成功保存</returns>
        public IEnumerable<ICrossPlatform> Save(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform[] pinfo, bool downloadImages, Action<string> callBack)
        {
            // Iterator: nothing is converted or saved until the caller enumerates, one SaveOne per
            // step; a null element is a product EnsureLocalLatest did not save, and an exception
            // ends the sequence at that product. Save has no PluginVerify attribute, so the plugin
            // sink passes it through without a license check.
            ICrossPlatform savingItem = null;

            foreach (ICrossPlatform item in pinfo)
            {
                savingItem = SaveOne(fromShop, toShop, item, downloadImages);
                yield return savingItem;
            }
        }

        public IProductConverter Converter
        {
            get
            {
                // Created on first access and reused for the life of this plugin instance.
                if (converter == null)
                {
                    converter = new AliToAliConverter();
                }
                return this.converter;
            }
        }

        public object Tag { get; set; }
    }
}
