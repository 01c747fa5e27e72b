/*
 * Connects the GARDEVIA carrier to the `ILogistics2` interface: order creation opens the
 * `CreateOrder` dialog, label printing opens `PrintLabels` with the packages' tracking numbers,
 * and tracking queries are not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.GardeVia
{
    public class GardeViaLogistics : ILogistics2
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.GARDEVIA; }
        }
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Returns false without opening the dialog when no order has both a receiver and a
            // receiver country.
            var ds = datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray();
            if (ds.Length <= 0) return false; //没有合法订单，返回false
            return CreateOrder.ShowDialog(datas, type); //创建成功则返回true；
        }

        /// <summary>
        /// Always throws; this carrier offers no tracking query.
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Tracking numbers are collected in the same order as `packageList`.
            var list = new List<string>();
            foreach (var package in packageList)
            {
                list.Add(package.TrackingNumber);

            }
            var p = new PrintLabels(list);
            // True only when the label window closes with a true dialog result.
            return p.ShowDialog() == true;
        }


        public void Dispose()
        {

        }




    }
}
