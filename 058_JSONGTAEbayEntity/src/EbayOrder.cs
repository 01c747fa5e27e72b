/*
 * Holds one eBay order as downloaded and stored, with its addresses, line items and PayPal
 * payments. The constructor fills both addresses and an empty item array so a new order can be
 * read without null checks. Clone copies a freshly downloaded order onto the stored one, so
 * local-only fields survive a re-download.
 */
using System;
using System.Linq;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// eBay 订单（GetOrders 的一个 Order，存于店铺库 EbayOrder 表）
    /// </summary>
    public class EbayOrder
    {
        public EbayOrder()
        {
            // PayPalDetails is left null, unlike these three.
            Address = new EbayAddress();
            PaypalAddress = new EbayAddress();
            ItemArray = new EbayItem[0];
        }

        /// <summary>
        /// 所属发货单的序号
        /// </summary>
        public long invoiceSeqID { get; set; }

        public string OrderID { get; set; }

        public EbayCompleteStatusCodeType CheckoutStatus { get; set; }

        public EbayPaymentStatusCodeType PaymentStatus { get; set; }

        public double AmountPaid { get; set; }

        /// <summary>
        /// 买家留言
        /// </summary>
        public string BuyerCheckoutMessage { get; set; }

        /// <summary>
        /// These DateTime? fields can be null, so check HasValue before using them.
        /// </summary>
        public DateTime? LastTimeModified { get; set; }

        public DateTime? CreatedTime { get; set; }

        public string EIASToken { get; set; }

        public EbayOrderStatusCodeType OrderStatus { get; set; }

        public DateTime? PaidTime { get; set; }

        public double RefundAmount { get; set; }

        public EbayPaymentTransactionStatusCodeType RefundStatus { get; set; }

        public DateTime? ShippedTime { get; set; }

        public double Subtotal { get; set; }

        public double Total { get; set; }

        /// <summary>
        /// 买家选择的运输方式
        /// </summary>
        public string ShippingService { get; set; }

        public double ShippingServiceCost { get; set; }

        /// <summary>
        /// 销售记录号
        /// </summary>
        public int SellingManagerSalesRecordNumber { get; set; }

        /// <summary>
        /// 收货地址（也带买家 ID、邮箱和币种）
        /// </summary>
        public EbayAddress Address { get; set; }

        /// <summary>
        /// PayPal 上的买家地址
        /// </summary>
        public EbayAddress PaypalAddress { get; set; }

        /// <summary>
        /// 买家的税号名（IOSS ...）
        /// </summary>
        public string EBayTaxReferenceValueName { get; set; }

        /// <summary>
        /// 买家的税号
        /// </summary>
        public string EBayTaxReferenceValue { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 订单的交易货物
        /// </summary>
        public EbayItem[] ItemArray { get; set; }

        /// <summary>
        /// 订单的支付记录
        /// </summary>
        public EbayPayPalTransactionDetails[] PayPalDetails { get; set; }

        /// <summary>
        /// 货物的条数
        /// </summary>
        public int ItemNumber
        {
            // Null-safe count: 0 for a null array, 3 for three items.
            get { return ItemArray == null ? 0 : ItemArray.Length; }
        }

        /// <summary>
        /// 把新下载的订单的平台数据写到本地的订单上（本地的备注和 PayPal 地址保留）
        /// </summary>
        public static void Clone(EbayOrder source, EbayOrder target)
        {
            // Not copied: invoiceSeqID, Remark, PaypalAddress and both tax reference fields keep
            // the target's values.
            target.OrderID = source.OrderID;
            target.CheckoutStatus = source.CheckoutStatus;
            target.PaymentStatus = source.PaymentStatus;
            target.AmountPaid = source.AmountPaid;
            target.BuyerCheckoutMessage = source.BuyerCheckoutMessage;
            target.LastTimeModified = source.LastTimeModified;
            target.CreatedTime = source.CreatedTime;
            target.EIASToken = source.EIASToken;
            target.OrderStatus = source.OrderStatus;
            target.PaidTime = source.PaidTime;
            target.RefundAmount = source.RefundAmount;
            target.RefundStatus = source.RefundStatus;
            target.ShippedTime = source.ShippedTime;
            target.Subtotal = source.Subtotal;
            target.Total = source.Total;
            target.ShippingService = source.ShippingService;
            target.ShippingServiceCost = source.ShippingServiceCost;
            target.SellingManagerSalesRecordNumber = source.SellingManagerSalesRecordNumber;
            // Address, ItemArray and PayPalDetails are assigned by reference, so source and target
            // share the same objects afterwards.
            target.Address = source.Address;
            target.ItemArray = source.ItemArray;
            target.PayPalDetails = source.PayPalDetails;
        }
    }
}
