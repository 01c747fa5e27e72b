/*
 * Declares the WCF contract for the Magento SOAP operations used here, and a client that forwards
 * each one unchanged to the channel. ServiceContract and XmlSerializerFormat fix how calls are
 * written. Each operation becomes a request wrapper named after the method, with child elements
 * named after its parameters. WCF's default SOAP action is built from the namespace, the contract
 * name MagentoServicePort and the method name. The client takes its binding and endpoint from its
 * caller, so transport, timeouts and message size limits are set there, not here.
 */
using System.ServiceModel;

namespace JSON.GTA.Magento.IAPI.MagentoService
{
    /// <summary>
    /// Magento SOAP v2 服务代理：只含本程序调用的操作。第一个参数是 login 返回的会话号。
    /// 消息按 document/literal（XmlSerializer）收发，命名空间 urn:Magento。
    /// </summary>
    [ServiceContract(Namespace = MagentoServiceClient.Namespace)]
    [XmlSerializerFormat]
    public interface MagentoServicePort
    {
        /// <summary>
        /// Method and parameter names are part of the wire format. Renaming login, username or
        /// apiKey, even just to change casing, changes the XML element names and the default
        /// action, and the server will no longer recognise the call.
        /// </summary>
        [OperationContract] string login(string username, string apiKey);

        [OperationContract] catalogCategoryTree catalogCategoryTree(string sessionId, string parentId, string storeView);

        /// <summary>
        /// The product calls address a product by a productId string plus identifierType, which
        /// qualifies how the server reads that string. Creation takes type, set and sku separately
        /// and returns an int. Update and delete report the outcome as a bool.
        /// </summary>
        [OperationContract] catalogProductEntity[] catalogProductList(string sessionId, filters filters, string storeView);
        [OperationContract] catalogProductReturnEntity catalogProductInfo(string sessionId, string productId, string storeView, string identifierType);
        [OperationContract] int catalogProductCreate(string sessionId, string type, string set, string sku, catalogProductCreateEntity productData, string storeView);
        [OperationContract] bool catalogProductUpdate(string sessionId, string productId, catalogProductCreateEntity productData, string storeView, string identifierType);
        [OperationContract] bool catalogProductDelete(string sessionId, string productId, string identifierType);
        /// <summary>
        /// The attribute set and store lists take only the session, with no filter.
        /// </summary>
        [OperationContract] catalogProductAttributeSetEntity[] catalogProductAttributeSetList(string sessionId);
        [OperationContract] storeEntity[] storeList(string sessionId);

        /// <summary>
        /// Order calls address an order by an orderIncrementId string rather than a numeric id. The
        /// list call narrows its results with the shared filters type, and hold, unhold and cancel
        /// return the server's bool.
        /// </summary>
        [OperationContract] salesOrderListEntity[] salesOrderList(string sessionId, filters filters);
        [OperationContract] salesOrderEntity salesOrderInfo(string sessionId, string orderIncrementId);
        [OperationContract] bool salesOrderHold(string sessionId, string orderIncrementId);
        [OperationContract] bool salesOrderUnhold(string sessionId, string orderIncrementId);
        [OperationContract] bool salesOrderCancel(string sessionId, string orderIncrementId);
        /// <summary>
        /// Flags such as notify have the type each operation declares: string here, int in some
        /// shipment and credit memo calls. XmlSerializer writes them according to these CLR types,
        /// so each must stay as declared to match the service.
        /// </summary>
        [OperationContract] bool salesOrderAddComment(string sessionId, string orderIncrementId, string status, string comment, string notify);

        [OperationContract] salesOrderInvoiceEntity[] salesOrderInvoiceList(string sessionId, filters filters);
        /// <summary>
        /// Invoice creation takes per-item quantities as an orderItemIdQty array and returns a
        /// string. The comment, capture and cancel calls address an invoice by an
        /// invoiceIncrementId string.
        /// </summary>
        [OperationContract] string salesOrderInvoiceCreate(string sessionId, string orderIncrementId, orderItemIdQty[] itemsQty, string comment, string email, string includeComment);
        [OperationContract] bool salesOrderInvoiceAddComment(string sessionId, string invoiceIncrementId, string comment, string email, string includeComment);
        [OperationContract] bool salesOrderInvoiceCapture(string sessionId, string invoiceIncrementId);
        [OperationContract] bool salesOrderInvoiceCancel(string sessionId, string invoiceIncrementId);

        [OperationContract] salesOrderShipmentEntity[] salesOrderShipmentList(string sessionId, filters filters);
        /// <summary>
        /// Here email and includeComment are int, while the shipment add-comment call takes its
        /// flags as strings; keep each type as declared, because changing it alters how the value
        /// is serialized.
        /// </summary>
        [OperationContract] string salesOrderShipmentCreate(string sessionId, string orderIncrementId, orderItemIdQty[] itemsQty, string comment, int email, int includeComment);
        [OperationContract] bool salesOrderShipmentAddComment(string sessionId, string shipmentIncrementId, string comment, string email, string includeInEmail);
        /// <summary>
        /// Tracking is attached to an existing shipment: AddTrack returns an int, and RemoveTrack
        /// takes the track id as a string.
        /// </summary>
        [OperationContract] int salesOrderShipmentAddTrack(string sessionId, string shipmentIncrementId, string carrier, string title, string trackNumber);
        [OperationContract] bool salesOrderShipmentRemoveTrack(string sessionId, string shipmentIncrementId, string trackId);

        [OperationContract] salesOrderCreditmemoEntity[] salesOrderCreditmemoList(string sessionId, filters filters);
        /// <summary>
        /// refundToStoreCreditAmount is sent as a string, so the caller is responsible for
        /// formatting the number.
        /// </summary>
        [OperationContract] string salesOrderCreditmemoCreate(string sessionId, string orderIncrementId, salesOrderCreditmemoData creditmemoData, string comment, int notifyCustomer, int includeComment, string refundToStoreCreditAmount);
        [OperationContract] bool salesOrderCreditmemoAddComment(string sessionId, string creditmemoIncrementId, string comment, int notifyCustomer, int includeComment);
        [OperationContract] bool salesOrderCreditmemoCancel(string sessionId, string creditmemoIncrementId);

        /// <summary>
        /// Customer and address calls use int ids, unlike the string ids of orders and products.
        /// </summary>
        [OperationContract] customerCustomerEntity customerCustomerInfo(string sessionId, int customerId, string[] attributes);
        [OperationContract] bool customerCustomerUpdate(string sessionId, int customerId, customerCustomerEntityToCreate customerData);
        [OperationContract] customerGroupEntity[] customerGroupList(string sessionId);
        [OperationContract] customerAddressEntityItem customerAddressInfo(string sessionId, int addressId);
        [OperationContract] bool customerAddressUpdate(string sessionId, int addressId, customerAddressEntityCreate addressData);

        [OperationContract] directoryCountryEntity[] directoryCountryList(string sessionId);
        [OperationContract] directoryRegionEntity[] directoryRegionList(string sessionId, string country);
    }

    /// <summary>
    /// 代理的客户端（地址由 MgtServerHelper.GetClient 给出）
    /// </summary>
    public class MagentoServiceClient : ClientBase<MagentoServicePort>, MagentoServicePort
    {
        /// <summary>
        /// This must be a const so the ServiceContract attribute on the interface can use it;
        /// changing it moves every element and action into another namespace.
        /// </summary>
        public const string Namespace = "urn:Magento";

        /// <summary>
        /// The only constructor: binding and address always come from outside, and no endpoint
        /// configuration is read.
        /// </summary>
        public MagentoServiceClient(System.ServiceModel.Channels.Binding binding, EndpointAddress address) : base(binding, address) { }

        /// <summary>
        /// Each member below passes its arguments to Channel and returns the result. ClientBase
        /// opens the channel on first use, and a failed call surfaces as whatever exception WCF
        /// raises, since nothing is caught here.
        /// </summary>
        public string login(string username, string apiKey) { return Channel.login(username, apiKey); }

        public catalogCategoryTree catalogCategoryTree(string sessionId, string parentId, string storeView) { return Channel.catalogCategoryTree(sessionId, parentId, storeView); }

        public catalogProductEntity[] catalogProductList(string sessionId, filters filters, string storeView) { return Channel.catalogProductList(sessionId, filters, storeView); }
        public catalogProductReturnEntity catalogProductInfo(string sessionId, string productId, string storeView, string identifierType) { return Channel.catalogProductInfo(sessionId, productId, storeView, identifierType); }
        public int catalogProductCreate(string sessionId, string type, string set, string sku, catalogProductCreateEntity productData, string storeView) { return Channel.catalogProductCreate(sessionId, type, set, sku, productData, storeView); }
        public bool catalogProductUpdate(string sessionId, string productId, catalogProductCreateEntity productData, string storeView, string identifierType) { return Channel.catalogProductUpdate(sessionId, productId, productData, storeView, identifierType); }
        public bool catalogProductDelete(string sessionId, string productId, string identifierType) { return Channel.catalogProductDelete(sessionId, productId, identifierType); }
        public catalogProductAttributeSetEntity[] catalogProductAttributeSetList(string sessionId) { return Channel.catalogProductAttributeSetList(sessionId); }
        public storeEntity[] storeList(string sessionId) { return Channel.storeList(sessionId); }

        public salesOrderListEntity[] salesOrderList(string sessionId, filters filters) { return Channel.salesOrderList(sessionId, filters); }
        public salesOrderEntity salesOrderInfo(string sessionId, string orderIncrementId) { return Channel.salesOrderInfo(sessionId, orderIncrementId); }
        public bool salesOrderHold(string sessionId, string orderIncrementId) { return Channel.salesOrderHold(sessionId, orderIncrementId); }
        public bool salesOrderUnhold(string sessionId, string orderIncrementId) { return Channel.salesOrderUnhold(sessionId, orderIncrementId); }
        public bool salesOrderCancel(string sessionId, string orderIncrementId) { return Channel.salesOrderCancel(sessionId, orderIncrementId); }
        public bool salesOrderAddComment(string sessionId, string orderIncrementId, string status, string comment, string notify) { return Channel.salesOrderAddComment(sessionId, orderIncrementId, status, comment, notify); }

        public salesOrderInvoiceEntity[] salesOrderInvoiceList(string sessionId, filters filters) { return Channel.salesOrderInvoiceList(sessionId, filters); }
        public string salesOrderInvoiceCreate(string sessionId, string orderIncrementId, orderItemIdQty[] itemsQty, string comment, string email, string includeComment) { return Channel.salesOrderInvoiceCreate(sessionId, orderIncrementId, itemsQty, comment, email, includeComment); }
        public bool salesOrderInvoiceAddComment(string sessionId, string invoiceIncrementId, string comment, string email, string includeComment) { return Channel.salesOrderInvoiceAddComment(sessionId, invoiceIncrementId, comment, email, includeComment); }
        public bool salesOrderInvoiceCapture(string sessionId, string invoiceIncrementId) { return Channel.salesOrderInvoiceCapture(sessionId, invoiceIncrementId); }
        public bool salesOrderInvoiceCancel(string sessionId, string invoiceIncrementId) { return Channel.salesOrderInvoiceCancel(sessionId, invoiceIncrementId); }

        public salesOrderShipmentEntity[] salesOrderShipmentList(string sessionId, filters filters) { return Channel.salesOrderShipmentList(sessionId, filters); }
        public string salesOrderShipmentCreate(string sessionId, string orderIncrementId, orderItemIdQty[] itemsQty, string comment, int email, int includeComment) { return Channel.salesOrderShipmentCreate(sessionId, orderIncrementId, itemsQty, comment, email, includeComment); }
        /// <summary>
        /// The overload after this one returns the same call's result through an out parameter. It
        /// exists only on the class, not on MagentoServicePort, so callers holding the interface
        /// cannot use it.
        /// </summary>
        public bool salesOrderShipmentAddComment(string sessionId, string shipmentIncrementId, string comment, string email, string includeInEmail) { return Channel.salesOrderShipmentAddComment(sessionId, shipmentIncrementId, comment, email, includeInEmail); }
        /// <summary>
        /// 调用处取结果的写法
        /// </summary>
        public void salesOrderShipmentAddComment(out bool result, string sessionId, string shipmentIncrementId, string comment, string email, string includeInEmail) { result = Channel.salesOrderShipmentAddComment(sessionId, shipmentIncrementId, comment, email, includeInEmail); }
        public int salesOrderShipmentAddTrack(string sessionId, string shipmentIncrementId, string carrier, string title, string trackNumber) { return Channel.salesOrderShipmentAddTrack(sessionId, shipmentIncrementId, carrier, title, trackNumber); }
        public bool salesOrderShipmentRemoveTrack(string sessionId, string shipmentIncrementId, string trackId) { return Channel.salesOrderShipmentRemoveTrack(sessionId, shipmentIncrementId, trackId); }

        public salesOrderCreditmemoEntity[] salesOrderCreditmemoList(string sessionId, filters filters) { return Channel.salesOrderCreditmemoList(sessionId, filters); }
        public string salesOrderCreditmemoCreate(string sessionId, string orderIncrementId, salesOrderCreditmemoData creditmemoData, string comment, int notifyCustomer, int includeComment, string refundToStoreCreditAmount) { return Channel.salesOrderCreditmemoCreate(sessionId, orderIncrementId, creditmemoData, comment, notifyCustomer, includeComment, refundToStoreCreditAmount); }
        public bool salesOrderCreditmemoAddComment(string sessionId, string creditmemoIncrementId, string comment, int notifyCustomer, int includeComment) { return Channel.salesOrderCreditmemoAddComment(sessionId, creditmemoIncrementId, comment, notifyCustomer, includeComment); }
        public bool salesOrderCreditmemoCancel(string sessionId, string creditmemoIncrementId) { return Channel.salesOrderCreditmemoCancel(sessionId, creditmemoIncrementId); }

        public customerCustomerEntity customerCustomerInfo(string sessionId, int customerId, string[] attributes) { return Channel.customerCustomerInfo(sessionId, customerId, attributes); }
        public bool customerCustomerUpdate(string sessionId, int customerId, customerCustomerEntityToCreate customerData) { return Channel.customerCustomerUpdate(sessionId, customerId, customerData); }
        public customerGroupEntity[] customerGroupList(string sessionId) { return Channel.customerGroupList(sessionId); }
        public customerAddressEntityItem customerAddressInfo(string sessionId, int addressId) { return Channel.customerAddressInfo(sessionId, addressId); }
        public bool customerAddressUpdate(string sessionId, int addressId, customerAddressEntityCreate addressData) { return Channel.customerAddressUpdate(sessionId, addressId, addressData); }

        public directoryCountryEntity[] directoryCountryList(string sessionId) { return Channel.directoryCountryList(sessionId); }
        public directoryRegionEntity[] directoryRegionList(string sessionId, string country) { return Channel.directoryRegionList(sessionId, country); }
    }
}
