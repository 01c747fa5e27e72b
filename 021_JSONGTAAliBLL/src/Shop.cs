/*
 * Logs a shop in by getting a shop API from the factory and returning its login result.
 */
using JSON.GTA.Ali.AliFactory;
using JSON.GTA.Ali.IAli;

namespace JSON.GTA.Ali.BLL
{
    public class Shop : JSON.GTA.Entity.IShopAuth
    {
        public bool Login(JSON.GTA.Entity.ONLINE_SHOP shop)
        {
            IShop api = APIFactory.CreateShopAPI();

            return ((JSON.GTA.Entity.IShopAuth)api).Login(shop);
        }
    }
}
