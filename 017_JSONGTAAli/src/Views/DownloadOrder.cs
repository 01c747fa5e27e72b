/*
 * Two thin subclasses that reuse the order download windows of the newer order page. Each passes
 * an MSOrderBLL built for AppContext.CurrentShop at construction, so the window acts on that shop
 * only.
 */
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 下载订单设置（旧订单页 OrderManage）：与新订单页的 MSDownloadOrder 是同一个窗口，只列当前店铺
    /// </summary>
    public class DownloadOrder : MSDownloadOrder
    {
        public DownloadOrder()
            : base(MSOrderBLL.CreateInstance(AppContext.CurrentShop))
        {
        }
    }

    /// <summary>
    /// 高速下载订单（旧订单页 OrderManage）：与新订单页的 MsHighSpeedDownloadOrder 是同一个窗口，只列当前店铺
    /// </summary>
    public class HighSpeedDownloadOrder : MsHighSpeedDownloadOrder
    {
        public HighSpeedDownloadOrder()
            : base(MSOrderBLL.CreateInstance(AppContext.CurrentShop))
        {
        }
    }
}
