using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 物流追踪窗口（Views/TrackLogistics）的视图模型：所选发货单（Wish 的包裹）中有运单号的，逐个查询轨迹，按结果归类
    /// （041 PackageTrackingViewModel）；标记经订单页的 OrderBLL.SetMarks。
    /// </summary>
    public class TrackLogisticsViewModel : PackageTrackingViewModel<WishInvoice>
    {
        /// <param name="view">the window that shows it (the queries don't need it)</param>
        public TrackLogisticsViewModel(object view, OrderBLL orderBLL, IEnumerable<WishInvoice> invoices)
            : base(invoices, invoice => invoice.TrackingNumber, invoice => invoice.ShippingProvider)
        {
            OrderBLL = orderBLL;
        }

        /// <summary>
        /// 订单页的业务对象（标记包裹）
        /// </summary>
        public OrderBLL OrderBLL { get; private set; }

        /// <summary>
        /// 异常标记按钮自身的项：打开标记管理（MarkItemType.ClearMark）
        /// </summary>
        public MarkItem ExceptionMark
        {
            get { return MarkItem.EditItem; }
        }

        /// <summary>
        /// 订单标记（会员的普通订单标记、取消全部、编辑）
        /// </summary>
        public ObservableCollection<MarkItem> MarkItems
        {
            get { return MarkBLL.Instance.NormalOrderMarks; }
        }
    }
}
