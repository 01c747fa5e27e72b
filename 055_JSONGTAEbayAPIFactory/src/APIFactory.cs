/*
 * Static factory methods that build eBay API client objects, each returned behind its interface;
 * all except the shop API are built with the caller's current shop record.
 */
using JSON.GTA.Entity;
using JSON.GTA.Ebay.IAPI;
using JSON.GTA.Ebay.API;

namespace JSON.GTA.Ebay.APIFactory
{
    /// <summary>
    /// Every call creates a new object, so a caller that wants to reuse one instance must keep it.
    /// </summary>
    public class APIFactory
    {
        /// <summary>
        /// Takes no shop argument, unlike the other factory methods here.
        /// </summary>
        public static IEbayShopAPI createShopAPI()
        {
            return new EbayShopAPI();
        }
        public static IOrderAPI createOrderAPI(ONLINE_SHOP currentShop)
        {
            return new OrderAPI(currentShop);
        }
        /// <summary>
        /// Returns the details API implementation, built with the given shop.
        /// </summary>
        public static IeBayDetailsAPI createShippingAPI(ONLINE_SHOP currentShop)
        {
            return new eBayDetailsAPI(currentShop);
        }
        public static IUploadLogisticsAPI createUploadLogisticsAPI(ONLINE_SHOP currentShop)
        {
            return new UploadLogisticsAPI(currentShop);
        }
        public static ICategoriesAPI createCategoriesAPI(ONLINE_SHOP currentShop)
        {
            return new CategoryAPI(currentShop);
        }
        public static IProductAPI createProductAPI(ONLINE_SHOP currentShop)
        {
            return new ProductAPI(currentShop);
        }
        public static IStoreAPI createStoreAPI(ONLINE_SHOP currentshop)
        {
            return new StoreAPI(currentshop);
        }
        public static IUploadPicturesAPI createPicturesAPI(ONLINE_SHOP currentshop)
        {
            return new UploadPicturesAPI(currentshop);
        }
        public static IPaypalAPI createPaypalAPI(ONLINE_SHOP currentshop)
        {
            return new PaypalAPI(currentshop);
        }
    }


}
