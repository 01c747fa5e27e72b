using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento
{
    /// <summary>
    /// The members IShopContrller gained after this controller was written: Magento shops are added
    /// one at a time, and Magento has no cross-platform products, category mapping or logistics notices.
    /// </summary>
    public partial class MagentoShopContrller
    {
        public List<OnlineShop> AddV2()
        {
            return new List<OnlineShop> { Add() };
        }

        public System.Windows.Controls.Page CreateSelectProduct(OnlineShop currentShop, int[] productIds, bool IsSingle)
        {
            return CreateSelectProduct(currentShop, productIds);
        }

        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {
            throw new NotSupportedException();
        }

        public IPlatformProduct[] GetProducts(OnlineShop shop)
        {
            throw new NotSupportedException();
        }

        public List<CategoryMapClass> GetCategory(OnlineShop shop)
        {
            throw new NotSupportedException();
        }

        public List<Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            throw new NotSupportedException();
        }
    }
}
