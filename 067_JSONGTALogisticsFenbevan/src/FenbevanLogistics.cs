/*
 * Carrier adapter whose calls open windows instead of returning data. CreateOrders shows the order
 * dialog, and GetPrintLabels shows a label window for the packages' tracking numbers. Tracking
 * queries are not supported and throw.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Logistics.Fenbevan
{
    /// <summary>
    /// Kestrel(Fenbevan)扭门系统的物流接口：创建订单与打印标签打开各自的窗口，运单号在提交时取得
    /// </summary>
    public class FenbevanLogistics : ILogistics2
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.FENBEVAN; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Returns false without opening a window when no order has a receiver with a country.
            // A single such order is enough to open the dialog with all of them.
            if (!datas.Any(d => d.Receiver != null && d.Receiver.Country != null))
            {
                return false;
            }
            return CreateOrder.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            new PrintLabels(packageList.Select(p => p.TrackingNumber).ToArray()).ShowDialog();
            // The label window is modal, and the result is true however it was closed.
            return true;
        }

        public void Dispose()
        {
        }
    }
}
