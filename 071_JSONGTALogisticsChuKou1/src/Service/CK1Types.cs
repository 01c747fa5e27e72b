namespace JSON.GTA.Logistics.ChuKou1.Service {
    using System;

    // The rest of the CK1 service reference (CK1Client.cs holds its enums and contract): the base types,
    // the request and response types of every operation (members only where the program calls them) and the client.

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class EntityBase {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class BaseRequest : EntityBase {
        public string Token { get; set; }
        public string UserKey { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class BaseResponse : EntityBase {
        public EnumAck Ack { get; set; }
        public string Message { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class BaseAddress : EntityBase {
        public string Contact { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string PostCode { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ShipToAddress : BaseAddress {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class Product : EntityBase {
        public string SKU { get; set; }
        public int Quantity { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressProduct : Product {
        public string StorageNo { get; set; }
        public decimal DeclareValue { get; set; }
        public decimal Weight { get; set; }
        public string CustomsTitleEN { get; set; }
        public string CustomsTitleCN { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class Packing : EntityBase {
        public decimal Length { get; set; }
        public decimal Width { get; set; }
        public decimal Height { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class Package : EntityBase {
        public string ItemSign { get; set; }
        public string TrackCode { get; set; }
        public decimal Weight { get; set; }
        public string RefNo { get; set; }
        public string Remark { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressPackage : Package {
        public ShipToAddress ShipToAddress { get; set; }
        public Packing Packing { get; set; }
        public OrderExpressState Status { get; set; }
        public string Custom { get; set; }
        public ExpressProduct[] ProductList { get; set; }
        public OrderExpressState SendedStatus { get; set; }
        public string ClientPackageId { get; set; }
        public string CheckRepeatRefNo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressOrder : EntityBase {
        public ExpressType ExpressType { get; set; }
        public int PickupType { get; set; }
        public string Location { get; set; }
        public bool IsTracking { get; set; }
        public ExpressPackage[] PackageList { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddCruOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddCruPackageRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddOrderNewRequest : BaseRequest {
        public string ExpressTypeNew { get; set; }
        public bool Submit { get; set; }
        public ExpressOrder OrderDetail { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddPackageNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddPackageRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressCompleteOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressGetPackageRequest : BaseRequest {
        public string ItemSign { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class GetTrackingRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreAddOrderNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreAddOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreCompleteOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreGetOrderNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreGetOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CAddOrderNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CAddOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CAddPaypalOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CCompleteOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetPackageRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetShareStockRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreAddOrderNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreAddOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreCompleteOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderPackageNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetPackageNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetPackageRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductAddModelRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetModelRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStockNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStockRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStorageNoNewRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStorageNoRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class VerifyUserRequest : BaseRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddCruOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddCruPackageResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddOrderResponse : BaseResponse {
        public Package[] Packages { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressAddPackageResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressCompleteOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ExpressGetPackageResponse : BaseResponse {
        public ExpressPackage PackageDetail { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class GetTrackingResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreAddOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreCompleteOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreGetOrderNewResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class InStoreGetOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CAddOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CAddPaypalOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CCompleteOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetPackageResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class M2CGetShareStockResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreAddOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreCompleteOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderNewResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderPackageNewResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetOrderResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetPackageNewResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class OutStoreGetPackageResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductAddModelResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetModelResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStockResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class ProductGetStorageNoResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public partial class VerifyUserResponse : BaseResponse {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class CK1SoapClient : System.ServiceModel.ClientBase<CK1Soap>, CK1Soap {
        
        public CK1SoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public VerifyUserResponse VerifyUser(VerifyUserRequest request) {
            return base.Channel.VerifyUser(request);
        }

        public ExpressAddOrderResponse ExpressAddOrderNew(ExpressAddOrderNewRequest request) {
            return base.Channel.ExpressAddOrderNew(request);
        }

        public ExpressAddOrderResponse ExpressAddOrder(ExpressAddOrderRequest request) {
            return base.Channel.ExpressAddOrder(request);
        }

        public ExpressCompleteOrderResponse ExpressCompleteOrder(ExpressCompleteOrderRequest request) {
            return base.Channel.ExpressCompleteOrder(request);
        }

        public ExpressAddPackageResponse ExpressAddPackageNew(ExpressAddPackageNewRequest request) {
            return base.Channel.ExpressAddPackageNew(request);
        }

        public ExpressAddPackageResponse ExpressAddPackage(ExpressAddPackageRequest request) {
            return base.Channel.ExpressAddPackage(request);
        }

        public ExpressGetPackageResponse ExpressGetPackage(ExpressGetPackageRequest request) {
            return base.Channel.ExpressGetPackage(request);
        }

        public ExpressAddCruOrderResponse ExpressAddCruOrder(ExpressAddCruOrderRequest request) {
            return base.Channel.ExpressAddCruOrder(request);
        }

        public ExpressAddCruPackageResponse ExpressAddCruPackage(ExpressAddCruPackageRequest request) {
            return base.Channel.ExpressAddCruPackage(request);
        }

        public InStoreAddOrderResponse InStoreAddOrderNew(InStoreAddOrderNewRequest request) {
            return base.Channel.InStoreAddOrderNew(request);
        }

        public InStoreAddOrderResponse InStoreAddOrder(InStoreAddOrderRequest request) {
            return base.Channel.InStoreAddOrder(request);
        }

        public InStoreCompleteOrderResponse InStoreCompleteOrder(InStoreCompleteOrderRequest request) {
            return base.Channel.InStoreCompleteOrder(request);
        }

        public InStoreGetOrderNewResponse InStoreGetOrderNew(InStoreGetOrderNewRequest request) {
            return base.Channel.InStoreGetOrderNew(request);
        }

        public InStoreGetOrderResponse InStoreGetOrder(InStoreGetOrderRequest request) {
            return base.Channel.InStoreGetOrder(request);
        }

        public M2CAddOrderResponse M2CAddOrderNew(M2CAddOrderNewRequest request) {
            return base.Channel.M2CAddOrderNew(request);
        }

        public M2CAddOrderResponse M2CAddOrder(M2CAddOrderRequest request) {
            return base.Channel.M2CAddOrder(request);
        }

        public M2CAddPaypalOrderResponse M2CAddPaypalOrder(M2CAddPaypalOrderRequest request) {
            return base.Channel.M2CAddPaypalOrder(request);
        }

        public M2CCompleteOrderResponse M2CCompleteOrder(M2CCompleteOrderRequest request) {
            return base.Channel.M2CCompleteOrder(request);
        }

        public M2CGetOrderResponse M2CGetOrder(M2CGetOrderRequest request) {
            return base.Channel.M2CGetOrder(request);
        }

        public M2CGetPackageResponse M2CGetPackage(M2CGetPackageRequest request) {
            return base.Channel.M2CGetPackage(request);
        }

        public M2CGetShareStockResponse M2CGetShareStock(M2CGetShareStockRequest request) {
            return base.Channel.M2CGetShareStock(request);
        }

        public OutStoreAddOrderResponse OutStoreAddOrderNew(OutStoreAddOrderNewRequest request) {
            return base.Channel.OutStoreAddOrderNew(request);
        }

        public OutStoreAddOrderResponse OutStoreAddOrder(OutStoreAddOrderRequest request) {
            return base.Channel.OutStoreAddOrder(request);
        }

        public OutStoreCompleteOrderResponse OutStoreCompleteOrder(OutStoreCompleteOrderRequest request) {
            return base.Channel.OutStoreCompleteOrder(request);
        }

        public OutStoreGetOrderNewResponse OutStoreGetOrderNew(OutStoreGetOrderNewRequest request) {
            return base.Channel.OutStoreGetOrderNew(request);
        }

        public OutStoreGetOrderResponse OutStoreGetOrder(OutStoreGetOrderRequest request) {
            return base.Channel.OutStoreGetOrder(request);
        }

        public OutStoreGetOrderPackageNewResponse OutStoreGetOrderPackageNew(OutStoreGetOrderPackageNewRequest request) {
            return base.Channel.OutStoreGetOrderPackageNew(request);
        }

        public OutStoreGetPackageNewResponse OutStoreGetPackageNew(OutStoreGetPackageNewRequest request) {
            return base.Channel.OutStoreGetPackageNew(request);
        }

        public OutStoreGetPackageResponse OutStoreGetPackage(OutStoreGetPackageRequest request) {
            return base.Channel.OutStoreGetPackage(request);
        }

        public ProductAddModelResponse ProductAddModel(ProductAddModelRequest request) {
            return base.Channel.ProductAddModel(request);
        }

        public ProductGetModelResponse ProductGetModel(ProductGetModelRequest request) {
            return base.Channel.ProductGetModel(request);
        }

        public ProductGetStockResponse ProductGetStockNew(ProductGetStockNewRequest request) {
            return base.Channel.ProductGetStockNew(request);
        }

        public ProductGetStockResponse ProductGetStock(ProductGetStockRequest request) {
            return base.Channel.ProductGetStock(request);
        }

        public ProductGetStorageNoResponse ProductGetStorageNoNew(ProductGetStorageNoNewRequest request) {
            return base.Channel.ProductGetStorageNoNew(request);
        }

        public ProductGetStorageNoResponse ProductGetStorageNo(ProductGetStorageNoRequest request) {
            return base.Channel.ProductGetStorageNo(request);
        }

        public GetTrackingResponse GetTracking(GetTrackingRequest request) {
            return base.Channel.GetTracking(request);
        }

    }
}
