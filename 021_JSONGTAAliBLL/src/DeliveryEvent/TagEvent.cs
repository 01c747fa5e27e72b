/*
 * When the config enables it, adds the mark with SeqId 7 to ship orders that have no packet
 * carrying an error message, each ship order once. Failures are shown to the user and are not
 * rethrown.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class TagEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                if (config.IsMarkSham)
                {
                    // The test is on every packet of the ship order, not on this model's Message,
                    // so one failed packet excludes the whole order.
                    var temp = orders.Where(s => s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage)) == null || !s.ShipOrder.OrderPacketInfoList.Where(o => !string.IsNullOrWhiteSpace(o.ErrorMessage)).Any());
                    var orderTemps = temp?.Select(s => s.ShipOrder)?.Distinct().ToList();

                    var mark = JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 7);
                    // The true argument selects adding the mark; the mark is looked up by SeqId
                    // and can be null.
                    orderBLL.OrderAddOrRemoveMark(true, orderTemps, mark);
                }
            }
            catch (Exception ex)
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("标记虚假发货失败：" + ex.Message);
            }
        }
    }
}
