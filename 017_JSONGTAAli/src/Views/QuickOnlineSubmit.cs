using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 快捷线上发货（旧订单页 OrderManage）：与新订单页的线上发货提交 Warehouse.LogisticsSubmit 是同一个窗口，按当前店铺打开；
    /// isMerge 是同一买家的货物是否合并申报（新订单页由 PackageDialog 选的同一项）
    /// </summary>
    public class QuickOnlineSubmit : Warehouse.LogisticsSubmit
    {
        public QuickOnlineSubmit(AliOrder[] orders, bool isMerge)
            : base(MSOrderBLL.CreateInstance(AppContext.CurrentShop), orders, isMerge ? "true" : "false")
        {
        }
    }
}
