/*
 * Delivery event whose Invoke is empty, so it reads no argument and changes nothing.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class SendMessageEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
        }
    }
}
