/*
 * Creates data-access objects for one shop: each static method passes the given ONLINE_SHOP to a
 * new implementation's constructor and returns it typed as an IDAL interface.
 */
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Ebay.SqliteDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.DAL {
    public static class DALFactory {
        public static IEbayOrderDAL CreateOrderDAL(ONLINE_SHOP currentShop) {
            return new OrderDAL(currentShop);
        }
        public static ICategoryDAL CategoryDAL(ONLINE_SHOP currentShop) {
            // Namespace-qualified because inside this class the bare name CategoryDAL would
            // resolve to this method, not the class.
            return new JSON.GTA.Ebay.SqliteDAL.CategoryDAL(currentShop);
        }
        public static IEbayProductDAL ProductDAL(ONLINE_SHOP currentShop) {
            return new EbayProductDAL(currentShop);
        }
        public static IEbayImageDAL ImageDAL(ONLINE_SHOP currentShop) {
            return new EbayImageDAL(currentShop);
        }
        public static IStoreDAL StoreDAL(ONLINE_SHOP currentShop) {
            return new JSON.GTA.Ebay.SqliteDAL.StoreDAL(currentShop);
        }
    }
}
