using System.Windows;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 线上发货：逐个提交订单到物流公司
    /// </summary>
    public interface ILogistics4
    {
        /// <summary>
        /// 提交一个订单
        /// </summary>
        LogisticsResult2 SubmitSingle(LogisticsOrder2 order, ShopType type);

        /// <summary>
        /// 设置物流账号
        /// </summary>
        void SetAccouct(Window owner);

        /// <summary>
        /// 是否已登录物流账号
        /// </summary>
        bool ValidationLogin();
    }
}
