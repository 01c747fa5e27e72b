/*
 * Validates a shop's logistics record and sends it to the remote record service, showing any
 * failure to the user as a message rather than throwing it.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;

namespace JSON.GTA.BLL
{
    public static class RecordBLL
    {
        public static void LogisticsRecord(long shopId, string logisticsCompany, IList<string> orderNos)
        {
            if (shopId <= 0)
            {
                throw new ArgumentOutOfRangeException("shopId");
            }
            if (string.IsNullOrWhiteSpace(logisticsCompany))
            {
                throw new ArgumentOutOfRangeException("logisticsCompany");
            }
            // A missing or empty order list is not an error; the call simply returns without
            // contacting the service.
            if (orderNos == null || orderNos.Count == 0)
            {
                return;
            }
            try
            {
                using (Service.RecordClient client = new Service.RecordClient())
                {
                    // The contract takes the shop id as an int, so the long is cast down here.
                    client.LogisticsRecord(new Service.Contract.Entity.LogisticsData((int)shopId, logisticsCompany, orderNos));
                    client.Close();
                }
            }
            catch (Exception ex)
            {
                UserInterfaceFactory.Factory.Message.ShowMessage(ex.Message);
            }
        }
    }
}
