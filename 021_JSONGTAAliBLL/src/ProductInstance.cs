/*
 * Keeps one Product object per shop, cached in a static dictionary keyed by ShopId. EnsureInstance
 * returns the cached object, or builds and stores a new one when none exists or the cached one
 * holds a shop that is not == to the one passed in. Each Product takes its product DAL from
 * DALFactory when it is built. Relisting calls the online API first and changes the local store
 * only after that succeeds.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 店铺的商品业务对象：每个店铺一个实例，经 DALFactory 的商品库与 ProductQmApi 的线上商品工作
    /// </summary>
    public partial class Product : JSON.GTA.BLL.BaseBll
    {
        /// <summary>
        /// Both EnsureInstance and Exetit lock on this dictionary, so a lookup and any replacement
        /// of an entry happen as one step.
        /// </summary>
        private static readonly Dictionary<int, Product> _instances = new Dictionary<int, Product>();

        private readonly IProductDAL _productDAL;

        private Product(OnlineShop shop)
        {
            CurrentShop = shop;
            _productDAL = DALFactory.EnsureInstance.CreateProductDAL(shop);
            // Each new Product adds its own handler to the Skipped event.
            _webClient.Skipped += _webClient_Skipped;
        }

        public static Product EnsureInstance(OnlineShop shop)
        {
            lock (_instances)
            {
                Product instance;
                // Example: shop 7 is cached with shop object A and the caller passes B, where B !=
                // A. A new Product(B) replaces the entry, and later calls with A also rebuild.
                if (!_instances.TryGetValue(shop.ShopId, out instance) || instance.CurrentShop != shop)
                    _instances[shop.ShopId] = instance = new Product(shop);
                return instance;
            }
        }

        /// <summary>
        /// 库存扣减方式的可选项（下单减库存、付款减库存）
        /// </summary>
        public static IEnumerable<JSON.GTA.Ali.Entity.AliReduceStrategy> ReduceStrategyList
        {
            // Enum.GetValues returns an array of the enum's own type, so the cast succeeds. Values
            // come in order of their underlying numbers.
            get { return (JSON.GTA.Ali.Entity.AliReduceStrategy[])System.Enum.GetValues(typeof(JSON.GTA.Ali.Entity.AliReduceStrategy)); }
        }

        /// <summary>
        /// 店铺的商品业务对象已经建过
        /// </summary>
        public static bool Exetit(OnlineShop shop)
        {
            lock (_instances)
            {
                Product instance;
                // This is true only when the ShopId is cached and the cached shop is == to the one
                // given. It does not create anything.
                return _instances.TryGetValue(shop.ShopId, out instance) && instance.CurrentShop == shop;
            }
        }

        /// <summary>
        /// 旧平台模块（ONLINE_SHOP）的店铺
        /// </summary>
        public static Product EnsureInstance(ONLINE_SHOP shop)
        {
            // The shop goes through the conversion to OnlineShop and then uses the same cache and
            // lock.
            return EnsureInstance((OnlineShop)shop);
        }

        /// <summary>
        /// 商品重新上架：先在线上上架，成功后本地记为在售
        /// </summary>
        public void OnlineAeProducts(long[] productIds)
        {
            // A null or empty list returns before any API call.
            if (productIds == null || productIds.Length == 0)
                return;
            // When the API returns false, the local store is left as it was.
            if (ProductQmApi.EnsureInstance(CurrentShop).OnlineAeProducts(productIds))
                _productDAL.OnlineAeProducts(productIds);
        }
    }
}
