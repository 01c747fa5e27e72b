/*
 * Lists the statuses of an online logistics order as values 0 to 62, from creation through
 * warehouse, shipping and last-mile delivery to returns and exceptions. These numbers do not line
 * up with LogisticsInfoStatus: INIT is 0 here, while init is 7 there. Convert between the two
 * types by name rather than by cast.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum OnlineLogisticsInfoStatus:int
    {
        INIT=0,
WAIT_WAREHOUSE_RECEIVE_GOODS=1,
SPLIT_CONSIGN_SUCCESS=2,
CONSIGN_SUCCESS=3,
ARRIVE_SUCCESS=4,
PICKUP_SUCCESS=5,
WAREHOUSE_RECEIVE_SUCCESS=6,
		/// <summary>
		/// Only 7 to 17 and 38 to 44 carry display labels, and these are mostly failure, closing
		/// and return states; every other member has no label.
		/// </summary>
		[Display(Name="仓库揽收失败")]
PICKUP_FAIL=7,
		[Display(Name="仓库签收失败")]
WAREHOUSE_RECEIVE_FAIL=8,
		[Display(Name="入库失败")]
WAREHOUSE_REJECT_GOODS=9,
		[Display(Name="出库失败")]
OUT_STOCK_FAIL=10,
    [Display(Name="交航/交寄失败")]
SEND_GOODS_FAIL=11,
   [Display(Name="订单关闭处理中")]
ORDER_CLOSING=12,
    [Display(Name="订单已关闭")]
ORDER_CLOSED=13,
  [Display(Name="目的国清关失败")]
LAST_MILE_POSTAL_CC_FAILURE=14,
  [Display(Name="用户签收失败")]
LAST_MILE_SIGN_IN_FAIL=15,
 [Display(Name="配送分拨中心异常")]
DELIVERY_SORTING_CENTER_ABNORMAL=16,
   /// <summary>
   /// CLOSED (17) is labelled order closed and is distinct from ORDER_CLOSED (13) and ORDER_CLOSING
   /// (12), so a check for closure must name each value it means to match.
   /// </summary>
   [Display(Name="订单关闭")]
CLOSED=17,

WAREHOUSE_REJECT_ADN_RETURN=18,

WAIT_WAREHOUSE_SEND_GOODS=19,

PACKAGE_DESTROY=20,

CONSO_COMBINE_SUCCESS=21,

WAREHOUSE_CHECK_SUCCESS=22,

WAREHOUSE_CHECK_FAIL=23,

WAIT_PICKING=24,

START_PICKING=25,

PICKING_SUCCESS=26,

ORDER_PAID=27,

OUT_STOCK_SUCCESS=28,

FORBIDDEN_RETURN_PICKUP=29,

SEND_GOODS_SUCCESS=30,

REROUTE_GOODS=31,

WAIT_PICKUP_TRANSFER=32,

PICKUP_TRANSFER=33,

LAST_MILE_SIGN_IN_SUCCESS=34,

LAST_MILE_GTMS_ACCEPT=35,

LAST_MILE_POSTAL_CC_SUCCESS=36,

LM_SC_ARRIVE=37,
  [Display(Name="国内退回中")]
SORTING_CENTER_UNREACHABLE_RETURN=38,
 [Display(Name="国内退回签收成功")]
SORTING_CENTER_UNREACHABLE_RETURN_SIGNIN=39,
  [Display(Name="国内退回签收失败")]
SORTING_CENTER_UNREACHABLE_SIGN_FAILURE=40,
  [Display(Name="海外退回中")]
LAST_MILE_UNREACHABLE_RETURN=41,
  [Display(Name="不可达退回到站点")]
LAST_MILE_UNREACHABLE_RETURN_STA_SIGN_CALLBACK=42,
[Display(Name="退件地址错误")]
RETURN_ADDRESS_FAIL=43,
/// <summary>
/// 44 is the last labelled member; 45 to 62 follow with no labels.
/// </summary>
[Display(Name="到达自提柜/点")]
CAINIAO_GLOBAL_PICKUPPOINT_POINT_INBOUND=44,

        // 到货提示查询的线上物流异常状态（021 MSOrderBLL.GetLogisticsInfo(shop)、OrderRemindBLL 按这些状态分页查询）
        Logistics_cancel = 45,
        Logistics_Selleraccept = 46,
        Logistics_WaitingPickup = 47,
        Waiting_UploadShipmentInformation = 48,
        Logistics_PickupCancled = 49,
        Logistics_UploadshipmentinformationFailed = 50,
        Logistics_ConfigQingguFailure = 51,
        Logistics_FreightIntercept = 52,
        Logistics_FreightFrozen = 53,
        Logistics_OthersIntercept = 54,
        Logistics_FeignsRecepit = 55,
        ReceivablesReview = 56,
        RetentionPeriodPickup = 57,
        AbnormityCannotDeliverGoods = 58,
        SpecialLabelNotPrinted = 59,
        ReiectInTransit = 60,
        TheGoodsAreInTransit = 61,
        BeingReviewed = 62,
    }
}
