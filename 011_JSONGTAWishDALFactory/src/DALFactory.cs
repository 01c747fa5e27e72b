using JSON.GTA.Entity;
using JSON.GTA.Wish.SqliteDAL;
using JSON.GTA.Wish.IDAL;

namespace JSON.GTA.Wish.DALFactory
{
    /// <summary>
    /// Every factory method binds the new object to the shop passed in and always returns the
    /// SQLite implementation, so callers see only the interface.
    /// </summary>
    public class DALFactory
    {
        /// <summary>
        /// A new object is built on each call; nothing is cached or shared between callers.
        /// </summary>
        public static IOrderDAL CreateOrderDAL(ONLINE_SHOP currentShop)
        {
            return new OrderDAL(currentShop);
        }

        public static IShopDAL CreateShopDAL(ONLINE_SHOP currentShop)
        {
            return new ShopDAL(currentShop);
        }

        public static IProductDAL CreateProductDAL(ONLINE_SHOP currentShop)
        {
            return new ProductDAL(currentShop);
        }

        public static IProductAttrDAL CreateProductAttrDAL(ONLINE_SHOP currentShop)
        {
            return new ProductAttrDAL(currentShop);
        }
    }
}
