using System.Threading;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 跨境平台订单操作接口
    /// </summary>
    public interface ICrossShopOrder
    {
        /// <summary>
        /// 数据初始化完成的信号
        /// </summary>
        AutoResetEvent InitedDataEvent { get; }

        /// <summary>
        /// 是否处于锁定状态
        /// </summary>
        bool IsLock { get; }

        /// <summary>
        /// 初始化店铺数据
        /// </summary>
        /// <param name="shop">店铺对象</param>
        void Init(OnlineShop shop);

        /// <summary>
        /// 搜索订单
        /// </summary>
        /// <param name="shop">当前操作的店铺</param>
        /// <param name="condition">搜索字符串</param>
        /// <returns>订单集合</returns>
        object Search(OnlineShop shop, params string[] condition);

        /// <summary>
        /// 更新物流信息
        /// </summary>
        /// <param name="shop">店铺对象</param>
        /// <param name="package">订单包裹</param>
        /// <param name="shippingCompany">物流公司</param>
        /// <param name="shippingWay">配送方式，可以为空</param>
        /// <param name="trackingNumber">物流单号</param>
        /// <param name="memo">备注，某些平台不需要(可空字段)</param>
        /// <param name="trackingWebSite">物流查询地址，某些平台不需要(可空字段)</param>
        /// <param name="weight">重量</param>
        /// <param name="freight">运费</param>
        /// <param name="declareValue">申报价值</param>
        /// <param name="postAccountId"></param>
        /// <param name="postAccountName"></param>
        /// <param name="postAccountAddress"></param>
        /// <param name="returnPostOffice"></param>
        /// <returns>bool</returns>
        bool UpdateShippingInfo(OnlineShop shop, object package, string shippingCompany,
                object shippingWay, string trackingNumber, string memo, string trackingWebSite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice);
    }
}
