/*
 * Hands out IAPI interface instances, building a new concrete object on each call so callers
 * depend only on the interfaces.
 */
using JSON.GTA.DHGate.API;
using IAPI = JSON.GTA.DHGate.IAPI;
using JSON.GTA.Entity;

namespace JSON.GTA.DHGate
{
    public static class APIFactory
    {
        public static IAPI.IShopAPI CreateShopAPI()
        {
            // The shop API is the only one built without an OnlineShop argument.
            return new Shop();
        }

        /// <summary>
        /// Passes the caller's OnlineShop straight to the constructor, as every factory below does.
        /// </summary>
        public static IAPI.IOrderAPI CreateOrderAPI(OnlineShop currentShop)
        {
            return new OrderAPI(currentShop);
        }

        public static IAPI.IProductAPI CreateProductAPI(OnlineShop currentShop)
        {
            return new ProductAPI(currentShop);
        }
        public static IAPI.IMeasureAPI CreateMeasureAPI(OnlineShop currentShop)
        { 
            return new MeasureAPI(currentShop);
        }

        public static IAPI.ICountrysAPI CreateCountryAPI(OnlineShop currentShop)
        {
            return new CountryAPI(currentShop);
        }

        public static IAPI.IShippingTypeAPI CreateShippingTypeAPI(OnlineShop currentShop)
        {
            return new ShippingTypeAPI(currentShop);
        }
    }
}
