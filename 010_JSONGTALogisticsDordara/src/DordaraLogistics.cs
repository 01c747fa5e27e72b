/*
 * Exposes the Dordara carrier through the ILogistics2 contract: order creation opens the
 * CreateOrder dialog, label printing opens a print window for the tracking numbers, and tracking
 * queries are not supported.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Dordara.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Logistics.Dordara
{
    class DordaraLogistics : ILogistics2, IDisposable
    {
        #region ILogistics2 Members

        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Dordara; }
        }

        public bool CreateOrders(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The dialog opens only if at least one order has a receiver with a country; the full
            // collection is still passed to it.
            var validDatas = datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray();
            if (validDatas.Length > 0)
            {
                var result = CreateOrder.ShowDialog(datas, type);
                return result;
            }
            return false;
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Tracking lookup is not offered for this carrier and always throws.
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            var barCodes = new List<string>();
            foreach (var package in packageList)
            {
                // Collects tracking numbers in package order, one for each package.
                barCodes.Add(package.TrackingNumber);
            }
            var window = new PrintLable(barCodes.ToArray());
            var result = window.ShowDialog();

            // A null dialog result, such as closing the window without confirming, counts as
            // false.
            return result ?? false;

        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }

        #endregion
    }
}
