/*
 * Builds a new concrete implementation on every call and returns it as its interface, so callers
 * see only the interfaces and no instance is cached or shared.
 */
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.IAPI;

namespace JSON.GTA.Wish.APIFactory
{
    public static class APIFactory
    {
        public static ILoginAPI CreateLoginAPI()
        {
            return new LoginAPI();
        }

        public static IOrderAPI CreateOrderAPI()
        {
            return new OrderAPI();
        }

        /// <summary>
        /// Unlike the names of its interface and class, this method's name omits Upload.
        /// </summary>
        public static IUploadLogisticsAPI CreateLogisticsAPI()
        {
            return new UploadLogisticsAPI();
        }

        public static IProductAPI CreateProductAPI()
        {
            return new ProductAPI();
        }

        public static ITicketAPI CreateTicketAPI()
        {
            return new TicketAPI();
        }
    }
}
