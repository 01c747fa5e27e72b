/*
 * Opens the seller delivery manager for the current shop, then sets its view model's
 * Config.UseLocalState from isPackDelivery. This relies on the base constructor having set
 * DataContext to a SellerDelivertyManagerViewModel.
 */
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 扫描提交发货（旧订单页 OrderManage）：与新订单页的扫描发货管理 SellerDelivertyManager 是同一个窗口，按当前店铺打开；
    /// isPackDelivery 时扫描只找打包发货（已打印面单）状态的包裹
    /// </summary>
    public class SubmitOrders : SellerDelivertyManager
    {
        public SubmitOrders(bool isPackDelivery)
            : base(null, null, MSOrderBLL.CreateInstance(AppContext.CurrentShop), true)
        {
            ((SellerDelivertyManagerViewModel)DataContext).Config.UseLocalState = isPackDelivery;
        }
    }
}
