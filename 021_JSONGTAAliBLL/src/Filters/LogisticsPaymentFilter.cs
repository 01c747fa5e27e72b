/*
 * Flags a delivery item when its order, or any child of a merged order, has no payment time and is
 * not cash on delivery, by setting Message to RSBll.OrderNotPay; no item is removed.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BLL.Filters
{
    /// <summary>
    /// 支付过滤器
    /// </summary>
    public class LogisticsPaymentFilter : IExcuteFilter<SellerDeliveryModel>
    {
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get { return 1; }
        }

        /// <summary>
        /// 过滤数据操作
        /// </summary>
        /// <param name="data">源数据</param>
        /// <param name="config">配置</param>
        /// <returns>好过滤数据</returns>
        public List<SellerDeliveryModel> FilterData(List<SellerDeliveryModel> data, DeliveryConfig config, MSOrderBLL orderBLL)
        {
            foreach (var item in data)
            {
                var shipOrder = item.ShipOrder;
                // A one-slot array holds a non-merged order so that both cases share the loop
                // below; for merged orders it is replaced by ChildOrders, and a null there skips
                // the check.
                AliOrder[] childOrders = new AliOrder[1];
                if (shipOrder.MergeFlag)
                {
                    childOrders = shipOrder.ChildOrders;
                }
                else
                {
                    childOrders[0] = shipOrder;
                }
                if (childOrders != null)
                {
                    foreach (var order in childOrders)
                    {
                        // This overwrites any earlier message and is never cleared for paid
                        // children, so one unpaid child flags the whole item.
                        if (!order.OrderPayTime.HasValue && !order.IsCod)
                        {
                            item.Message = RSBll.OrderNotPay;
                        }
                    }
                }
            }
            return data;
        }
    }
}
