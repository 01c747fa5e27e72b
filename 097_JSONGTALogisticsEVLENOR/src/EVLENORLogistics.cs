/*
 * Implements the ILogistics2 contract for this carrier by passing work to dialogs. CreateOrders
 * returns whatever CreateOrder.ShowDialog returns for the given orders and shop type.
 * GetPrintLabels collects the package codes and opens a PrintLabels window.
 */
namespace JSON.GTA.Logistics.EVLENOR
{
    using JSON.GTA.Entity;
    using JSON.GTA.API.Contract;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// 中环易物流接口
    /// </summary>
    public class EVLENORLogistics : ILogistics2
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.ZHONGHUANYI;
            }
        }

        /// <summary>
        /// 创建包裹
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 从包裹中查询物流信息
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Every call throws, so callers cannot query tracking information through this class.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 打印标签
        /// </summary>
        /// <param name="packageList"></param>
        /// <param name="type">商店类型</param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            var pp = new PrintLabels(LogisticsHelper.GetPackageCodeList(packageList).ToArray());
            // A null dialog result, such as a window closed without a DialogResult, becomes false.
            return pp.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
