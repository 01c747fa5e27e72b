/*
 * Calls ProductAPI.BulkGet once for each given shop, collecting the downloaded text keyed by shop
 * for those whose reported total is not zero, and shows any error from adding a shop through the
 * user-interface message service.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.Wish.BLL
{
    public class ModifyInventory
    {
        ProductAPI productAPI;
        int okCount = 1;
        List<WishProductVariants> variants = new List<WishProductVariants>();
        /// <summary>
        /// 下载wish产品
        /// </summary>
        /// <param name="shops"></param>
        /// <param name="_backgroundWorker"></param>
        /// <returns></returns>
        public List<WishProductVariants> DownloadProducts(WishShop[] shops, BackgroundWorker _backgroundWorker)
        {
            productAPI = new ProductAPI();
            var products = new Dictionary<WishShop, string>();
            foreach (var shop in shops)
            {
                int total = 0;
                int limit = 0;
                // total and limit are filled in by BulkGet through the ref parameters; only total
                // is read afterwards.
                var download = productAPI.BulkGet(shop, ref total, ref limit);

                // Shops reporting zero products are skipped and not added to the dictionary.
                if (total != 0)
                {
                    try
                    {
                        // Add throws when the same shop key appears twice in the array; the
                        // message is shown and the loop goes on to the next shop.
                        products.Add(shop, download);
                    }
                    catch (Exception ex)
                    {
                        UserInterfaceFactory.Message.ShowMessage(ex.Message);
                    }
                }
            }
            return variants;
        }

        /// <summary>
        /// 更新库存
        /// </summary>
        /// <returns></returns>
        public bool UpdateInventory(WishProductVariants variants, WishShop shop)
        {
            return true;
        }
    }
}
