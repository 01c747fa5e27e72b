/*
 * Adapts this carrier to ILogistics2. Each call first checks the licensed user and then hands work
 * to a dialog or to VeltarixBLL.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// Veltarix物流：创建订单、查询跟踪号、打印面单
    /// </summary>
    public class VeltarixLogistics : ILogistics2
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Veltarix; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // The && stops at a failed user check, so the order dialog never opens and false is
            // returned.
            return GlobContext.Current.VerifyUser() && GlobView.ShowDialog(datas, type);
        }

        /// <summary>
        /// 按内单号（包裹号）查询跟踪号
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Without a valid user, no query is made and UnlicensedException is thrown.
            if (!GlobContext.Current.VerifyUser())
            {
                throw new UnlicensedException("无效的授权");
            }
            return new LogisticsResult2(new VeltarixBLL().QueryLogistics(GlobContext.Current.User, package.PackageCode), null);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // ShowDialog returns bool?, so a dialog closed without a result counts as false.
            return new GlobPrint(packageList.Select(p => p.PackageCode).ToArray()).ShowDialog() == true;
        }

        public void Dispose()
        {
        }
    }
}
