/*
 * Shipping-settings lookups for a Wish shop that return per-country shipping arrays. As written,
 * both methods return null from the try block, and GetMerchantShippingSettings documents null as
 * meaning that the shop relies on Wish's own freight calculation.
 */
using Newtonsoft.Json.Linq;
using System;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Wish.API
{
    public class ShippingAPI
    {
        /// <summary>
        /// 获取商户运费设置
        /// </summary>
        /// <returns>不为空表示店铺自定义运费设置，为空则表示已经使用Wish官方计算运费</returns>
        public CountryShipping[] GetMerchantShippingSettings(WishShop shop)
        {
            try
            {
                return null;
            }
            catch (ApiException)
            {
                // An ApiException yields null, the same value the caller gets from the try path.
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取商户某单个产品的全部物流方式与价格
        /// </summary>
        /// <param name="productId">商户平台产品编号</param>
        /// <param name="shop">商户</param>
        /// <returns>物流方式与价格对象</returns>
        public CountryShipping[] GetProductAllShipping(string productId, WishShop shop)
        {
            try
            {
                return null;
            }
            catch (ApiException)
            {
                return null;
            }
            catch (Exception)
            {
                // Unlike GetMerchantShippingSettings, this method also turns any other exception
                // into null instead of letting it propagate.
                return null;
            }
        }
    }
}
