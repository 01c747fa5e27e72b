/*
 * Adds read-only figures for exporting and displaying an order, all computed again on every read
 * from the products and packets. Sums over products treat a null product list as empty. Packet
 * amounts and the payout are converted through RateHelper.Current. Profit feeds ActualProfit, and
 * ActualProfit also subtracts Freight.
 */
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单的申报、成本、运费与利润（订单导出的列、订单页的显示）：由商品与包裹算出。
    /// 成本、运费与利润以人民币计（商品成本按人民币录入；包裹运费与订单金额按各自币种折算）。
    /// </summary>
    public partial class AliOrder
    {
        /// <summary>
        /// 订单状态的显示名
        /// </summary>
        public string OrderStatusDisplayName
        {
            get { return this.OrderState.GetDisplayName(); }
        }

        /// <summary>
        /// 地址一（街道：地址一与地址二）
        /// </summary>
        public string Street1
        {
            get { return this.Street; }
        }

        /// <summary>
        /// 申报价值：各商品申报单价 × 数量之和
        /// </summary>
        public double DeclaredValue
        {
            // Example: products declared at 3.5 × 2 and 1.0 × 1 give 8.0.
            get { return (this.OrderProducts ?? new AliOrderProduct[0]).Sum(p => p.DeclaredValue * p.Quantity); }
        }

        /// <summary>
        /// 申报重量：各商品申报重量之和，都没有时为空
        /// </summary>
        public double? DeclaredWeight
        {
            get
            {
                // Products with no declared weight are left out. If every product lacks one, the
                // result is null rather than 0.
                var weights = (this.OrderProducts ?? new AliOrderProduct[0]).Where(p => p.DeclaredWeight.HasValue).Select(p => p.DeclaredWeight.Value).ToArray();
                return weights.Length == 0 ? (double?)null : weights.Sum();
            }
        }

        /// <summary>
        /// 商品成本：各商品成本 × 数量之和（人民币）
        /// </summary>
        public double UnitCost
        {
            get { return (this.OrderProducts ?? new AliOrderProduct[0]).Sum(p => p.UnitCost * p.Quantity); }
        }

        /// <summary>
        /// 运费：各包裹运费之和，折算成人民币
        /// </summary>
        public double Freight
        {
            // Packets without a freight value are skipped. A blank freight currency is taken to be
            // the base currency, so that amount is added without conversion.
            get { return this.Packets.Where(p => p.Freight.HasValue).Sum(p => RateHelper.Current.GetRateConverPrice(p.Freight.Value, string.IsNullOrWhiteSpace(p.FreightCurrency) ? RateHelper.BaseCurrency : p.FreightCurrency, RateHelper.BaseCurrency)); }
        }

        /// <summary>
        /// 包裹总运费（人民币）
        /// </summary>
        public double PackageTotalFreight
        {
            get { return this.Freight; }
        }

        /// <summary>
        /// 毛利：平台放款金额折成人民币，减去商品成本
        /// </summary>
        public double Profit
        {
            // A blank order currency is treated as USD before the payout is converted.
            get { return RateHelper.Current.GetRateConverPrice(this.PayToYou, string.IsNullOrWhiteSpace(this.CurrencyCode) ? "USD" : this.CurrencyCode, RateHelper.BaseCurrency) - this.UnitCost; }
        }

        /// <summary>
        /// 实际利润：毛利减去包裹运费
        /// </summary>
        public double ActualProfit
        {
            get { return this.Profit - this.Freight; }
        }

        /// <summary>
        /// 调仓预约单号（各包裹的 LP 注册号），还没有时为空
        /// </summary>
        public string LPOrderCode
        {
            // Example: packets with LP numbers "A", null and "A" give "A". With no LP numbers the
            // result is an empty string.
            get { return string.Join(",", this.Packets.Select(p => p.LPNumber).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct()); }
        }

        /// <summary>
        /// 订单上的程序标记（打印、出库等标记；线上标签另在 SystemMarks）
        /// </summary>
        public MarkCollection OtherMarks
        {
            get { return this.Marks; }
        }
    }

    /// <summary>
    /// 程序标记的编号（User.db MARK 表中的系统标记）
    /// </summary>
    public static class MarkSeq
    {
        /// <summary>
        /// 已打印地址标签
        /// </summary>
        public const int OrderPrint = 102;
    }

    /// <summary>
    /// 订单的线上标签（AliOrder.SystemMarks 的编号），接着 AliOrder.SystemMark 的 1-7
    /// </summary>
    public static class SellerSearchOrderLableType
    {
        /// <summary>
        /// 买家已取消（合并订单中有子订单被取消）
        /// </summary>
        public const int OrderCanceled = 8;
    }
}
