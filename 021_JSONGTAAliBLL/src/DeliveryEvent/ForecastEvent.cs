/*
 * Submits a forecast for each delivery model that has no error message yet, but only when the
 * config enables forecasting. The packet code and the shop of the ship order are used to look up a
 * stored forecast record, which is then submitted with the packet info. Any failure, whether a
 * missing record, an error returned from the submit or an exception, is appended to the model's
 * Message, so later events see that model as failed.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class ForecastEvent : IDeliveryEvent
    {
        public void Invoke(List<SellerDeliveryModel> orders, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            if (config.IsForecast)
            {
                OrderForecasBLL forecasBLL = OrderForecasBLL.CreateInstance();

                foreach (SellerDeliveryModel order in orders)
                {
                    // Models that already carry a message failed in an earlier step and are
                    // skipped; any text added below makes this check fail for later events.
                    if (string.IsNullOrWhiteSpace(order.Message))
                    {
                        try
                        {
                            OrderPacketInfo packageInfo = order.OrderPacket;
                            // A lookup that returns null means there is nothing to forecast for
                            // this package in this shop.
                            AliForecasRecord aliForecasRecord = forecasBLL.GetByPackCode(packageInfo.PackageCode, order.ShipOrder.CurrentShop.ShopId);
                            if (aliForecasRecord != null)
                            {
                                AliForecasRecord result = forecasBLL.SubmitOne(aliForecasRecord, packageInfo);

                                // Message was blank here, so the appended text starts with a
                                // space, for example " timeout".
                                if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
                                {
                                    order.Message = order.Message + " " + result.ErrorMessage;
                                }
                            }
                            else
                            {
                                order.Message += " 未找到可以预报的数据！";
                            }
                        }
                        catch (Exception err)
                        {
                            order.Message = order.Message + " " + err.Message;
                        }
                    }
                }
            }
        }
    }
}
