/*
 * Returns the platform's recipient details by fetching the full order detail, so the result is the
 * same as GetOrderByOrderId, including null when the answer has no id.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.API
{
    public partial interface IOrderApi
    {
        /// <summary>
        /// 订单在平台上的收件人信息（收件人、地址、电话、CPF、Oaid），用于把本地改过的地址还原
        /// </summary>
        AliOrder QueryRecipientInformation(OnlineShop shop, long orderId);
    }

    public partial class OrderQmApi
    {
        public AliOrder QueryRecipientInformation(OnlineShop shop, long orderId)
        {
            return GetOrderByOrderId(shop, orderId);
        }
    }
}
