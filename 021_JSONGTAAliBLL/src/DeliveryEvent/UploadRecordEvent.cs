/*
 * Builds one delivery record for each contained order id flagged true in the packet of each
 * message-free delivery model. Each record carries the channel, tracking number, country, postcode
 * and shop. All records are sent in a single batch through the common API client. Errors are shown
 * as messages and not thrown.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BasicLibrary;
using System.Collections.Generic;
using System;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    /// <summary>
    /// 上传发货记录
    /// </summary>
    public class UploadRecordEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            try
            {
                #region 上传记录行为
                var items = new List<SubmitDeliveryItem>();
                foreach (var item in orders)
                {

                    // A model with any non-whitespace Message is skipped, so no record is uploaded
                    // for it.
                    if (string.IsNullOrWhiteSpace(item.Message))
                    {
                        foreach (var pid in item.OrderPacket.ContainOrders)
                        {
                            // For example, a packet holding three ids with two flagged true adds
                            // two items that share its tracking number.
                            if (pid.Value)
                            {
                                items.Add(new SubmitDeliveryItem()
                                {
                                    Channel = item.OrderPacket.Logistics.ServiceName,
                                    TrackingNumber = item.OrderPacket.TrackingNumber,
                                    Country = item.ShipOrder.Country,
                                    OrderId = pid.Key.ToString(),
                                    Postcode = item.ShipOrder.ZIP,
                                    ShopId = item.ShipOrder.CurrentShop.ShopId
                                });
                            }
                        }
                    }
                }
                // An empty batch makes no API call.
                if (items.Count > 0)
                {
                    // An API failure is shown here without the prefix that the outer catch adds
                    // for errors raised while building the batch.
                    try
                    {
                        ApiClient.GetCommonClient().RecordSubmitDeliveryItems(items.ToArray());
                    }
                    catch (Exception ex)
                    {
                        UserInterfaceFactory.Message.ShowMessage(ex.Message);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Message.ShowMessage("上传发货记录失败：" + ex.Message);
            }
        }
    }
}
