/*
 * Static factory that returns each data-access object through its interface, so callers never name
 * the concrete classes; each call builds a new instance bound to the given shop.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.SqliteDAL;
using JSON.GTA.Wish.IDAL;

namespace JSON.GTA.Wish.DAL
{
    public class DALFactory
    {
        /// <summary>
        /// Nothing is cached, so two calls yield separate objects for the same shop.
        /// </summary>
        public static IOrderDAL CreateOrderDAL(OnlineShop currentShop)
        {
            return new OrderDAL(currentShop);
        }

        public static IShopDAL CreateShopDAL(OnlineShop currentShop)
        {
            return new ShopDAL(currentShop);
        }

        public static IProductDAL CreateProductDAL(OnlineShop currentShop)
        {
            return new ProductDAL(currentShop);
        }

        public static IProductAttrDAL CreateProductAttrDAL(OnlineShop currentShop)
        {
            return new ProductAttrDAL(currentShop);
        }
    }
}
