/*
 * Helpers for shipping out of stock. Each one passes its work to the single-shop Order class, so
 * order lookup and price sums follow the same rules as that class.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using ShipOrder = JSON.GTA.API.Contract.Order;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 出库（库存发货）所用的订单与包裹明细：与单店铺 Order 的出库相同，交给它的方法。
    /// </summary>
    public partial class MSOrderBLL
    {
        /// <summary>
        /// 出库的订单：合并订单为它的各子订单，否则为订单本身
        /// </summary>
        internal static List<ShipOrder> GetShipOrders(AliOrder aliOrder)
        {
            // The order's own shop selects the Order instance, so orders from different shops go
            // to their own shop.
            return Order.EnsureInstance(aliOrder.CurrentShop).GetShipOrders(aliOrder);
        }

        /// <summary>
        /// 按线上产品编号合计各出库订单的金额、运费、交易费与数量
        /// </summary>
        internal static Dictionary<string, OrderProduct> GetProductPriceSum(List<ShipOrder> shipOrders)
        {
            return Order.GetProductPriceSum(shipOrders);
        }

        /// <summary>
        /// 包裹中一个产品的出库明细（按数量分摊合计的金额）
        /// </summary>
        internal static PackageDetail GetPackageDetail(PacketOrderProduct product, Dictionary<string, OrderProduct> products, bool isPre)
        {
            // isPre is passed through unchanged.
            return Order.GetPackageDetail(product, products, isPre);
        }
    }
}
