/*
 * Builds the order data-access object, always a SqliteDAL OrderDAL bound to the given shop.
 */
namespace JSON.GTA.DHGate.DAL
{
    public static class DALFactory
    {
        public static IDAL.IOrderDAL CreateOrderDAL(JSON.GTA.Entity.ONLINE_SHOP currentShop)
        {
            return new SqliteDAL.OrderDAL(currentShop);
        }
    }
}
