/*
 * Thin calls for submitting online shipments. It fetches domestic couriers for the current shop,
 * submits one package through LogisticsQmApi, and saves package details through the order DAL.
 * SubmitPacket changes the order it is given, so callers read the new ids from that order.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 线上发货的提交：包裹创建为平台的线上物流订单，提交后的包裹信息写回订单库；国内段的快递公司。
    /// </summary>
    public partial class QuickOnlineSubmitBLL
    {
        /// <summary>
        /// 仓库支持的国内快递公司（当前店铺）；也记下供提交结果查名字（WlbDomesticLogistics.CreateDomesticLogistics）
        /// </summary>
        public List<WlbDomesticLogistics> QureyWlbDomesticLogisticsCompany()
        {
            List<WlbDomesticLogistics> companies = LogisticsQmApi.Current.QureyWlbDomesticLogisticsCompany(AppContext.CurrentShop);
            // The list is passed to WlbDomesticLogistics.Remember before it is returned, so the
            // names can be found later.
            WlbDomesticLogistics.Remember(companies);
            return companies;
        }

        /// <summary>
        /// 把一个包裹提交为线上物流订单；平台拒绝时结果的 Success 为 false，原因在 ErrorMessage
        /// </summary>
        public BatchCreatewarehouseorder SubmitPacket(WarehouseOrder order)
        {
            BatchCreatewarehouseorder result = LogisticsQmApi.Current.CreateWarehouseOrder(order.CurrentShop, order);
            // The ids are copied only on success. After a rejection the order keeps its earlier
            // WarehouseOrderId and OutOrderId.
            if (result.Success)
            {
                order.WarehouseOrderId = result.WarehouseOrderId;
                order.OutOrderId = result.OutOrderId;
            }
            return result;
        }

        /// <summary>
        /// 提交后的包裹信息（运单号、渠道、物流商 ...）写回店铺的订单库
        /// </summary>
        public void UpdatePackets(OnlineShop shop, List<OrderPacketInfo> packets)
        {
            // A null or empty list returns without creating a DAL.
            if (packets == null || packets.Count == 0)
                return;
            // All packets go to the DAL in one call, for the one shop.
            DALFactory.EnsureInstance.CreateMSOrderDAL().UpdatePackageInfo2(shop, packets.ToArray());
        }
    }
}
