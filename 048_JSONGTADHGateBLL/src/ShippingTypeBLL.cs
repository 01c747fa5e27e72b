/*
 * Supplies DHgate shipping types to the shared BasicDataBLL logic under the key "ShippingType",
 * fetching fresh lists through the shop's API.
 */
using JSON.GTA.DHGate.API;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 物流方式业务逻辑类
    /// </summary>
    public class ShippingTypeBLL : BasicDataBLL<DHShippingType>
    {
        public ShippingTypeBLL()
            : base("ShippingType")
        {
        }

        /// <summary>
        /// 从在线端获取最新的列表
        /// </summary>
        /// <param name="currentShop">店铺</param>
        /// <returns>列表</returns>
        protected override DHShippingType[] GetOnlineList(OnlineShop currentShop)
        {
            // A new API client is built on every call, from the shop passed in.
            var api = new ShippingTypeAPI(currentShop);
            return api.GetShippingTypeList();
        }

        /// <summary>
        /// One instance is created when the type is initialized and is exposed through Instance.
        /// </summary>
        private static readonly ShippingTypeBLL _instance = new ShippingTypeBLL();

        public static ShippingTypeBLL Instance
        {
            get { return _instance; }
        }
    }
}
