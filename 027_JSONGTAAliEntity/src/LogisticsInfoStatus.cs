using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// Logistics states for warehouse orders. Numbering does not follow shipping order: init, the
    /// state waiting for a tracking number, is 7 and comes after closed states. send_goods_success
    /// and warehouse_Send_Goods_Success share the label 已发货, and order_closed and closed have
    /// near-identical labels, so a display label does not map back to one value. all at 1 is a
    /// filter choice, not a real state. Values from 15 onward follow the naming of
    /// OnlineLogisticsInfoStatus in lowercase but with different numbers, so convert between the
    /// two by name, never by casting.
    /// </summary>
    public enum LogisticsInfoStatus:int
    {
       /// <summary>
       /// 未知
       /// </summary>
        [Display(Name = "订单未知")]
        unknown=0,
       /// <summary>
       /// 全部订单
       /// </summary>
       [Display(Name = "全部订单")]
        all=1,
       /// <summary>
       /// 等待仓库收货
       /// </summary>
       [Display(Name=	"等待仓库收货")]
        wait_warehouse_receive_goods=2,
       /// <summary>
       /// 入库失败
       /// </summary>
       [Display(Name="入库失败")]
        warehouse_reject_goods=3,
        /// <summary>
        /// 等待仓库发货
        /// </summary>
       [Display(Name = "等待仓库发货")]
        wait_warehouse_send_goods=4,
     /// <summary>
     /// 已发货
     /// </summary>
     [Display(Name = "已发货")]
        send_goods_success=5,
     /// <summary>
     /// 订单关闭
     /// </summary>
       [Display(Name = "订单关闭")]
        order_closed=6,
      /// <summary>
      /// 等待分配运单号
      /// </summary>
     [Display(Name = "等待分配物流单号")]
        init=7,
     /// <summary>
     /// 订单关闭中
     /// </summary>
     [Display(Name = "订单关闭中")]
        order_closing=8,
     /// <summary>
     /// 揽收成功
     /// </summary>
     [Display(Name = "揽收成功")]
        pickup_success=9,
     /// <summary>
     /// 揽收失败
     /// </summary>
        [Display(Name="揽收失败")]
        pickup_fail=10,
     /// <summary>
     /// 等待发货
     /// </summary>
     [Display(Name="等待发货")]
        out_stock_success=11,
     /// <summary>
     /// 出库失败
     /// </summary>
     [Display(Name="出库失败")]
        out_stock_fail=12,
     /// <summary>
     /// 发货失败
     /// </summary>
     [Display(Name="发货失败")]
        send_goods_fail=13,
     /// <summary>
     /// 已发货
     /// </summary>
     [Display(Name="已发货")]
warehouse_Send_Goods_Success=14,
    /// <summary>
    /// Values 15 to 24 match OnlineLogisticsInfoStatus names but have different numbers there.
    /// </summary>
    [Display(Name="验证成功")]
validate_success=15,
     [Display(Name="订单已关闭")]
closed=16,

      [Display(Name="仓库签收失败")]
warehouse_receive_fail=17,
[Display(Name="⽬的国清关失败")]
last_mile_postal_cc_failure=18,
[Display(Name="国内退回中")]
sorting_center_unreachable_return=19,
[Display(Name="国内退回签收失败")]
sorting_center_unreachable_sign_failure=20,
[Display(Name="⽤户签收失败")]
last_mile_sign_in_fail=21,
[Display(Name="海外退回中")]
last_mile_unreachable_return=22,
[Display(Name="国内退回签收成功")]
sorting_center_unreachable_return_signin=23,

[Display(Name="退件地址错误")]
return_address_fail=24,

    }
}
