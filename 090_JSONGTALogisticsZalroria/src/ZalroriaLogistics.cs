/*
 * Exposes this carrier through the ILogistics2 contract. Order creation goes to the CreateOrder
 * dialog and label printing to the PrintLabels window, while tracking queries are not supported.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.Zalroria
{
    public class ZalroriaLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Zalroria; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, JSON.GTA.API.Contract.ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, JSON.GTA.API.Contract.ShopType type)
        {
            // Tracking numbers are passed in the same order as packageList; an empty list still
            // opens the window.
            List<string> tracking = new List<string>();
            foreach (var item in packageList)
            {
                tracking.Add(item.TrackingNumber);
            }
            var win = new PrintLabels(tracking.ToArray(), this);
            // Returns true only when the window ends with DialogResult set to true.
            return win.ShowDialog() == true;
        }

        public void Dispose()
        {

        }


        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, JSON.GTA.API.Contract.ShopType type)
        {
            // Always throws, so callers cannot query tracking through this class.
            throw new NotSupportedException();
        }
    }
}
