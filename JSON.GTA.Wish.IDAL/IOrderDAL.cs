/*
 * Declares storage operations for invoices and their orders. Invoices are read for a set of shops
 * from a start time, with member marks passed in. Single fields of an invoice are updated by its
 * invoiceSeqID, and local status is set on one or many invoices. Invoices can be split, merged and
 * deleted, and ProductDeclare data is loaded, saved and looked up by SKU.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.IDAL
{
    /// <summary>
    /// 订单（包裹）数据访问
    /// </summary>
    public interface IOrderDAL
    {
        WishInvoice[] GetAllInvoice(WishShop[] shops, MemberMark[] allMarks, DateTime startTime);
        WishInvoice[] GetSendOffOrFinish(WishShop[] shops, MemberMark[] allMarks, DateTime startTime);
        void SaveInvoice(WishInvoice invoice);
        /// <summary>
        /// UpdateInvoice and UpdateMarks return a DateTime, and UpdatePackage a nullable one, so
        /// its implementation may return no value.
        /// </summary>
        DateTime UpdateInvoice(WishInvoice invoice, bool isUpdateOrders);
        void UpdateOrder(long invoiceSeqID, WishOrder order);
        void UpdateDeliveryCount(long invoiceSeqID, int deliveryCount, string shippingError);
        /// <summary>
        /// These two overloads set the same status on an array of invoices or on one invoice.
        /// </summary>
        void UpdateLocalState(WishInvoice[] invoices, WishOrderLocalStatus localStatus);
        void UpdateLocalState(WishInvoice invoice, WishOrderLocalStatus localStatus);
        DateTime UpdateMarks(long invoiceSeqID, MarkCollection marks);
        DateTime? UpdatePackage(long invoiceSeqID, AddressIsConsistentEunm shippingIsConsistent, string shippingProvider, string trackingNumber, string shipNote, double weight, string shippingError, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice, string logisticsCompany);
        /// <summary>
        /// The old invoices come as an array and the new ones through params, so a single new
        /// invoice can be passed without building an array.
        /// </summary>
        void SplitAndMergeOrder(WishInvoice[] oldInvoices, params WishInvoice[] newInvoices);
        void DeleteInvoice(WishInvoice[] invoices);
        void UpdatePackageWeight(long invoiceSeqID, double packageWeight);
        void UpdatePackageCode(long invoiceSeqID, string packageID, Dictionary<string, long> orderPackageCodes);
        List<ProductDeclare> LoadOrderDeclare(List<string> listSku);
        void SaveOrderDeclare(ProductDeclare[] datas);
        ProductDeclare GetProductDeclareBySku(string sku);
    }
}
