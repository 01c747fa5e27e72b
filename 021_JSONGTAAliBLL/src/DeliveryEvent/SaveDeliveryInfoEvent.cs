/*
 * Saves tracking information for successful models, grouped by the shop of each ship order. Each
 * shop's models are split into pages of 100, and for each page only the models with a blank
 * Message are passed to the order data layer.
 */
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class SaveDeliveryInfoEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                IMSOrderDAL mSOrderDAL = DALFactory.EnsureInstance.CreateMSOrderDAL();

                foreach (var s in orders.GroupBy(s => s.ShipOrder.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    var num = 100;
                    // Ceiling division: 250 models give (250 + 99) / 100 = 3 pages, holding 100,
                    // 100 and 50.
                    var page = (s.Value.Count() + num - 1) / num;
                    for (var i = 0; i < page; i++)
                    {
                        var orderTemp = s.Value.Skip(num * i).Take(num);
                        if (orderTemp.Count() > 0)
                        {
                            // A page whose models all carry messages makes no call.
                            var temp = orderTemp.Where(x => string.IsNullOrWhiteSpace(x.Message));
                            if (temp.Count() > 0)
                            {
                                mSOrderDAL.SavePackOldTrackinfos(s.Key, temp.ToArray());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage("保存提交记录失败：" + ex.Message);
            }
        }
    }
}
