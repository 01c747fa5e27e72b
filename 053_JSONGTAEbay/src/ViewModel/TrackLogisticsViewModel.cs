/*
 * Feeds the base tracking view model every package of the given invoices. It supplies the tracking
 * number and carrier used as selectors. An invoice with a null package list contributes no
 * packages.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.ViewModel
{
    /// <summary>
    /// 物流追踪窗口（TrackLogistics）的视图模型：所选订单中有运单号的包裹，逐个查询轨迹，按结果归类（041 PackageTrackingViewModel）
    /// </summary>
    public class TrackLogisticsViewModel : PackageTrackingViewModel<EbayPackage>
    {
        public TrackLogisticsViewModel(IEnumerable<EbayInvoice> invoices)
            : base(invoices.SelectMany(invoice => invoice.ContainPackage ?? new EbayPackage[0]), package => package.TrackingNumber, package => package.ShippingCarrierUsed)
        {
        }
    }
}
