using System;
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.IDAL
{
    /// <summary>
    /// eBay 订单（发货单、订单、包裹、PayPal 账户）的本地存储
    /// </summary>
    public interface IEbayOrderDAL
    {
        void Insert(EbayInvoice item);

        EbayInvoice[] GetEbayInvoce();

        EbayShippingDetails[] GetShippingDetails();

        void SaveShipping(EbayShippingDetails[] shipping);

        void DeteleShipping(EbayShippingDetails ship);

        void UpdateOrder(long invoiceSeqId, EbayOrder order);

        DateTime UpdateInvoiceTime(long invoiceSeqId);

        void SaveInvoices(EbayInvoice[] newInvoice, EbayInvoice[] oldInvoice);

        void DeleteInvoice(EbayInvoice invoice);

        void DeleteInvoice(EbayInvoice[] invoices);

        DateTime UpdateAddress(EbayInvoice invoice, EbayAddress address);

        DateTime UpdateShippingBasicInfo(long invoiceSeqID, string packageID, string shippingType, string shippingCarrierUsed, string localRemark, string shippingRemark, double? grossWeight, string trackingNumber, double ShippingServiceCost, double tradePrice, bool? isUpload = null, string uploadErrorMessage = null);

        DateTime UpdatePackageInfo(EbayInvoice invoice, string packageID, string shippingType, string shippingCarrierUsed, string localRemark, string shippingRemark, double? grossWeight, string trackingNumber, double ShippingServiceCost, string logisticsCompany, string AccountId, string AccountName, string AccountAddress, string ReturnPostOffice);

        /// <summary>
        /// 记录包裹的出库次数和出库的错误信息
        /// </summary>
        void UpdatePackageDeliveryCount(string packageID, int deliveryCount, string errorMessage);

        DateTime SavePackage(long invoiceSeqID, EbayPackage[] addPackage, EbayPackage[] removePackage);

        DateTime UpdateMark(long invoiceSeqID, MarkCollection marks);

        DateTime SetLocalStatus(long invoiceSeqId, EbayOrderLoaclStatusCode localStatus);

        void SetLocalStatus(EbayInvoice[] invoices, EbayOrderLoaclStatusCode localStatus);

        void UpdateItem(EbayItem item, EbayInvoice invoice);

        void UpdatePackageProduct(ReadOnlyCollection<EbayPackageProduct> packageProducts, EbayPackage package);

        void UpdateLocalRemark(EbayInvoice invoice, string value);

        void UpdateInvoice(EbayInvoice oldInvoice, EbayInvoice newInvoice);

        void SavePaypalAddress(EbayAddress address, string orderID);

        PaypalEmailInfo[] GetPaypalEmail();

        void SavePaypalEmail(PaypalEmailInfo paypal);

        void UpdatePaypalEmail(PaypalEmailInfo paypal);

        void DeletePaypalEmail(int seqID);
    }
}
