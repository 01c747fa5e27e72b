/*
 * Caches eBay store details per shop and per site. EnsureInstances hands out one StoreBLL per
 * ShopId; RefreshStoreDetails fetches a site's store once through StoreAPI and sets Store, whose
 * setter raises a change notification for bound views.
 */
using System.Collections.Generic;
using JSON.GTA.Ebay.API;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.BLL
{
    /// <summary>
    /// 店铺的 eBay 店铺资料和自定义类目（刊登时选店铺类目用）；按站点读取一次，要求刷新时重新读取
    /// </summary>
    public class StoreBLL : BaseBLL
    {
        private static readonly Dictionary<int, StoreBLL> _instances = new Dictionary<int, StoreBLL>();
        private readonly Dictionary<int, EbayStoreDetails> _stores = new Dictionary<int, EbayStoreDetails>();
        private EbayStoreDetails _store;

        private StoreBLL(OnlineShop currentShop)
            : base(currentShop)
        {
        }

        public static StoreBLL EnsureInstances(OnlineShop currentShop)
        {
            lock (_instances)
            {
                StoreBLL bll;
                // Keyed by ShopId only, so a later call with another object for the same shop gets
                // the instance built with the first object.
                if (!_instances.TryGetValue(currentShop.ShopId, out bll))
                {
                    bll = new StoreBLL(currentShop);
                    _instances.Add(currentShop.ShopId, bll);
                }
                return bll;
            }
        }

        /// <summary>
        /// 最近读取的站点的店铺资料（卖家在该站点没有店铺时为空）
        /// </summary>
        public EbayStoreDetails Store
        {
            get { return _store; }
            private set
            {
                _store = value;
                OnPropertyChanged("Store");
            }
        }

        /// <summary>
        /// 读取站点的店铺资料；isRefresh 为 false 时已读过的站点不再请求 eBay
        /// </summary>
        public void RefreshStoreDetails(int siteId, bool isRefresh = false)
        {
            EbayStoreDetails store;
            // E.g. reading site 0 twice costs one StoreAPI call; passing isRefresh true calls
            // again and replaces the cached entry.
            if (isRefresh || !_stores.TryGetValue(siteId, out store))
            {
                store = new StoreAPI(CurrentShop).GetStore(siteId);
                _stores[siteId] = store;
            }
            // Set even on a cache hit, so Store always switches to the site just asked for and
            // listeners are notified.
            Store = store;
        }
    }
}
