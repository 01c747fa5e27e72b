/*
 * Plugs this provider into the logistics contract. Order creation opens the CreateOrder dialog
 * with the given orders and shop type and returns its result, while tracking queries and label
 * printing throw NotSupportedException.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.JH852ex
{
    /// <summary>
    /// 欧亚速运
    /// </summary>
    public class JH852exLogistics:ILogistics2
    {
        public LogisticsCompany Company { get { return LogisticsCompany.JH852ex; } }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
