using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IDAL
{
    /// <summary>
    /// DHGate 店铺订单库的数据访问（合单、订单、包裹）
    /// </summary>
    public interface IOrderDAL
    {
        DHInvoice[] GetInvoices();

        void Insert(DHInvoice invoice);

        void UpdateOrder(int invoiceSeqId, DHOrder order);

        void UpdateOrderProduct(DHOrderProduct product, long orderId);

        DateTime SetInvoiceUpdateTime(int invoiceSeqId);

        DateTime SetLocalStatus(int invoiceSeqId, DHOrderLocalStatus localStatus);

        DateTime SetMarks(int invoiceSeqId, MarkCollection marks);

        DateTime CancelMergeMark(int invoiceSeqId, IList<long> orderIds, MarkCollection marks);

        DateTime SetReceiver(int invoiceSeqId, DHReceiver receiver);

        void SetRemark(int invoiceSeqId, string remark);

        void Delete(DHInvoice invoice);

        DateTime UpdatePackageBasicInfo(int invoiceSeqId, long packageId, string trackingNumber, string shippingType, string logisitcsCompany, string shippingRemark, double? grossWeight, string localRemark, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice);

        void UpdatePackageDeliveryCount(long packageId, int deliveryCount, string errorMessage);

        void SaveInvoices(DHInvoice[] newInvoices, DHInvoice[] oldInvoices);

        DateTime SavePackages(int invoiceSeqId, DHPackage[] addPackages, DHPackage[] removePackages);

        void UpdatePackageProductShipInfo(DHPackageProduct[] packageProducts, DHShippingStatus shippingStatus, string message);
    }
}
