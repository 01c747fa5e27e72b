/*
 * Keeps one WishShopBLL per shop ID, each holding the country list fetched through ProductAPI when
 * it is built; instantiation does its cache lookup and creation under a lock on the cache.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.API;

namespace JSON.GTA.Wish.BLL
{
    public class WishShopBLL
    {        
        public string[] Countrys { get; set; }

        private static Dictionary<int, WishShopBLL> Initialize = new Dictionary<int, WishShopBLL>();

        private WishShopBLL(WishShop wishShop)
        {
            // A failed fetch leaves Countrys null, yet the object is still cached, so that shop is
            // not queried again.
            try
            {
                Countrys = new ProductAPI().Countrys(wishShop);
            }
            catch (Exception)
            {
            }
        }

        public static WishShopBLL instantiation(WishShop wishShop)
        {
            lock (Initialize)
            {
                WishShopBLL wishShopBLL;
                if (wishShop != null && Initialize.TryGetValue(wishShop.ShopSeqID, out wishShopBLL))
                {
                    return wishShopBLL;
                }

                // A null shop still gets a new instance, but it is never cached.
                wishShopBLL = new WishShopBLL(wishShop);
                if (wishShop != null)
                {
                    Initialize[wishShop.ShopSeqID] = wishShopBLL;
                }
                return wishShopBLL;
            }
        }
    }
}
