using System;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流组件：提交物流订单、获取物流信息、打印标签
    /// </summary>
    public interface ILogistics2 : IDisposable
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        LogisticsCompany Company { get; }

        /// <summary>
        /// 创建物流订单，结果写入各订单的NewLogistics
        /// </summary>
        bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type);

        /// <summary>
        /// 根据包裹获取物流信息
        /// </summary>
        LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type);

        /// <summary>
        /// 打印包裹的物流标签
        /// </summary>
        bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type);
    }
}
