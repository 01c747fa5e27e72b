using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 下载包裹的PDF物流标签(批量合并打印)
    /// </summary>
    public interface ILogistics5
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        LogisticsCompany Company { get; }

        /// <summary>
        /// 返回包裹的PDF标签
        /// </summary>
        byte[] GetPdfLabel(LogisticsPacket package, ShopType type);
    }
}
