/*
 * Writes the packet info of every model back through the order data layer, grouped by shop and in
 * pages of 100. Unlike the delivery-info save, it does not filter on Message, so failed models are
 * written too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.DAL;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class SavePackEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                var mSOrderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();

                foreach (var s in orders.GroupBy(s => s.ShipOrder.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    var num = 100;
                    // Ceiling division: 101 models give (101 + 99) / 100 = 2 pages, holding 100
                    // and 1.
                    var page = (s.Value.Count() + num - 1) / num;
                    for (var i = 0; i < page; i++)
                    {
                        var orderTemp = s.Value.Skip(num * i).Take(num);
                        if (orderTemp.Count() > 0)
                        {
                            var temp = orderTemp.Select(x => x.OrderPacket);
                            // Each page is passed as one array together with the shop.
                            mSOrderDAL.UpdatePackageInfos(s.Key, temp.ToArray(), true);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("保存包裹信息失败：" + ex.Message);
            }
        }
    }
}
