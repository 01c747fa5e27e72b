/*
 * Declares an action run on a batch of seller delivery models, given the delivery config and the
 * order business logic.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using System.Collections.Generic;
using JSON.GTA.Logistics;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    /// <summary>
    /// 发货附加事件行为
    /// </summary>
    internal interface IDeliveryEvent
    {
        void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL);
    }
}
