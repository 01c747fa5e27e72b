/*
 * Rolls back inventory deduction when inventory handling is enabled. It selects the models that
 * were both delivered and deducted from inventory, and deletes their packages from the inventory
 * service in one call. Only if that call reports success does it remove a mark from their ship
 * orders and set each model's inventory status to Revocation.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class RevocationDeliveryEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                if (config.Inventory)
                {
                    // The query is deferred and is enumerated again for Any, for the package
                    // codes, for the ship orders and for the loop.
                    var temp = orders.Where(s => s.DeliveryResult == DelivertyStatus.DelivertySuccess && s.OutInventoryResult == OutInventoryStatus.InventotySuccess);
                    if (temp.Any())
                    {
                        // All package codes go in one request; on a false result no mark is
                        // removed and no status changes.
                        if (ApiClient.GetInventoryClient().DelPackageByPackageNo(temp.Select(s => s.OrderPacket.PackageCode).ToArray()))
                        {
                            var orderTemp = temp.Select(s => s.ShipOrder).Distinct();
                            // Duplicate ship orders, where several packages share one order, are
                            // dropped before the mark with SeqId 104 is removed.
                            orderBLL.RemoveMark(orderTemp.ToArray(), JSON.GTA.BLL.MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 104));
                            foreach (var model in temp)
                            {
                                model.OutInventoryResult = OutInventoryStatus.Revocation;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage(ex.Message);
            }
        }
    }
}
