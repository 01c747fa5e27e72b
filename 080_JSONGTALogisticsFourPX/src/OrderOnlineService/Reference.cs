namespace JSON.GTA.Logistics.FourPX.OrderOnlineService {
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // The rest of the 4PX OrderOnline service reference (OrderOnlineServiceClient.cs holds the client): its contract,
    // the wrapped messages of every operation and the entities (members where the program uses them). EtsExpress uses it too.

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://api.orderonline.fpx/", ConfigurationName="OrderOnlineService.IOrderOnlineService")]
    public interface IOrderOnlineService {

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createAndPreAlertOrderServiceNewResponse createAndPreAlertOrderServiceNew(createAndPreAlertOrderServiceNew request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        removeOrderServiceResponse removeOrderService(removeOrderService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createAndPreAlertOrderUpgradeServiceResponse createAndPreAlertOrderUpgradeService(createAndPreAlertOrderUpgradeService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        preAlertOrderServiceNewResponse preAlertOrderServiceNew(preAlertOrderServiceNew request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        preAlertOrderServiceResponse preAlertOrderService(preAlertOrderService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        findOrderServiceResponse findOrderService(findOrderService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createOrderServiceResponse createOrderService(createOrderService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        createAndPreAlertOrderServiceResponse createAndPreAlertOrderService(createAndPreAlertOrderService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        assignCommandServiceResponse assignCommandService(assignCommandService request);

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        modifyOrderServiceResponse modifyOrderService(modifyOrderService request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderServiceNew", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderServiceNew {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderRequest[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderServiceNewResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderServiceNewResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderResponseNew[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class removeOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public string[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="removeOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class removeOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public removeOrderResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderUpgradeService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderUpgradeService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderUpgradeRequest[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderUpgradeServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderUpgradeServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderResponseNew[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="preAlertOrderServiceNew", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class preAlertOrderServiceNew {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public string[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="preAlertOrderServiceNewResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class preAlertOrderServiceNewResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public preAlertOrderResponseNew[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="preAlertOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class preAlertOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public string[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="preAlertOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class preAlertOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public preAlertOrderResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class findOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public findOrderRequest arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class findOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public findOrderResponse @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public createOrderRequest[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public createOrderResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderRequest[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="createAndPreAlertOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class createAndPreAlertOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public createAndPreAlertOrderResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="assignCommandService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class assignCommandService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public assignCommandRequest arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="assignCommandServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class assignCommandServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public assignCommandResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="modifyOrderService", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class modifyOrderService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public modifyOrderRequest[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="modifyOrderServiceResponse", WrapperNamespace="http://api.orderonline.fpx/", IsWrapped=true)]
    public partial class modifyOrderServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public modifyOrderResponse[] @return;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class error {
        [XmlElementAttribute("code", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string code { get; set; }
        [XmlElementAttribute("cnMessage", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string cnMessage { get; set; }
        [XmlElementAttribute("cnAction", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string cnAction { get; set; }
        [XmlElementAttribute("enMessage", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string enMessage { get; set; }
        [XmlElementAttribute("enAction", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string enAction { get; set; }
        [XmlElementAttribute("defineMessage", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string defineMessage { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class declareInvoice {
        [XmlElementAttribute("name", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string name { get; set; }
        [XmlElementAttribute("eName", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string eName { get; set; }
        [XmlElementAttribute("cName", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string cName { get; set; }
        [XmlElementAttribute("declarePieces", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string declarePieces { get; set; }
        [XmlElementAttribute("declareUnitCode", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string declareUnitCode { get; set; }
        [XmlElementAttribute("unitPrice", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string unitPrice { get; set; }
        [XmlElementAttribute("declareNote", Form=XmlSchemaForm.Unqualified, Order=6)]
        public string declareNote { get; set; }
        [XmlElementAttribute("hsCode", Form=XmlSchemaForm.Unqualified, Order=7)]
        public string hsCode { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createOrderRequest {
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string orderNo { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("productCode", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string productCode { get; set; }
        [XmlElementAttribute("initialCountryCode", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string initialCountryCode { get; set; }
        [XmlElementAttribute("destinationCountryCode", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string destinationCountryCode { get; set; }
        [XmlElementAttribute("pieces", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string pieces { get; set; }
        [XmlElementAttribute("customerWeight", Form=XmlSchemaForm.Unqualified, Order=6)]
        public string customerWeight { get; set; }
        [XmlElementAttribute("insurType", Form=XmlSchemaForm.Unqualified, Order=7)]
        public string insurType { get; set; }
        [XmlElementAttribute("insurValue", Form=XmlSchemaForm.Unqualified, Order=8)]
        public string insurValue { get; set; }
        [XmlElementAttribute("returnSign", Form=XmlSchemaForm.Unqualified, Order=9)]
        public string returnSign { get; set; }
        [XmlElementAttribute("hasBattery", Form=XmlSchemaForm.Unqualified, Order=10)]
        public string hasBattery { get; set; }
        [XmlElementAttribute("mctCode", Form=XmlSchemaForm.Unqualified, Order=11)]
        public string mctCode { get; set; }
        [XmlElementAttribute("paymentCode", Form=XmlSchemaForm.Unqualified, Order=12)]
        public string paymentCode { get; set; }
        [XmlElementAttribute("orderNote", Form=XmlSchemaForm.Unqualified, Order=13)]
        public string orderNote { get; set; }
        [XmlElementAttribute("shipperCompanyName", Form=XmlSchemaForm.Unqualified, Order=14)]
        public string shipperCompanyName { get; set; }
        [XmlElementAttribute("shipperName", Form=XmlSchemaForm.Unqualified, Order=15)]
        public string shipperName { get; set; }
        [XmlElementAttribute("shipperAddress", Form=XmlSchemaForm.Unqualified, Order=16)]
        public string shipperAddress { get; set; }
        [XmlElementAttribute("shipperCity", Form=XmlSchemaForm.Unqualified, Order=17)]
        public string shipperCity { get; set; }
        [XmlElementAttribute("shipperStateOrProvince", Form=XmlSchemaForm.Unqualified, Order=18)]
        public string shipperStateOrProvince { get; set; }
        [XmlElementAttribute("shipperPostCode", Form=XmlSchemaForm.Unqualified, Order=19)]
        public string shipperPostCode { get; set; }
        [XmlElementAttribute("shipperTelephone", Form=XmlSchemaForm.Unqualified, Order=20)]
        public string shipperTelephone { get; set; }
        [XmlElementAttribute("shipperFax", Form=XmlSchemaForm.Unqualified, Order=21)]
        public string shipperFax { get; set; }
        [XmlElementAttribute("consigneeCompanyName", Form=XmlSchemaForm.Unqualified, Order=22)]
        public string consigneeCompanyName { get; set; }
        [XmlElementAttribute("consigneeName", Form=XmlSchemaForm.Unqualified, Order=23)]
        public string consigneeName { get; set; }
        [XmlElementAttribute("street", Form=XmlSchemaForm.Unqualified, Order=24)]
        public string street { get; set; }
        [XmlElementAttribute("city", Form=XmlSchemaForm.Unqualified, Order=25)]
        public string city { get; set; }
        [XmlElementAttribute("stateOrProvince", Form=XmlSchemaForm.Unqualified, Order=26)]
        public string stateOrProvince { get; set; }
        [XmlElementAttribute("consigneePostCode", Form=XmlSchemaForm.Unqualified, Order=27)]
        public string consigneePostCode { get; set; }
        [XmlElementAttribute("consigneeTelephone", Form=XmlSchemaForm.Unqualified, Order=28)]
        public string consigneeTelephone { get; set; }
        [XmlElementAttribute("consigneeFax", Form=XmlSchemaForm.Unqualified, Order=29)]
        public string consigneeFax { get; set; }
        [XmlElementAttribute("consigneeEmail", Form=XmlSchemaForm.Unqualified, Order=30)]
        public string consigneeEmail { get; set; }
        [XmlElementAttribute("consigneeVatNo", Form=XmlSchemaForm.Unqualified, Order=31)]
        public string consigneeVatNo { get; set; }
        [XmlElementAttribute("declareInvoice", Form=XmlSchemaForm.Unqualified, Order=32)]
        public declareInvoice[] declareInvoice { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createAndPreAlertOrderRequest {
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string orderNo { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("productCode", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string productCode { get; set; }
        [XmlElementAttribute("initialCountryCode", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string initialCountryCode { get; set; }
        [XmlElementAttribute("destinationCountryCode", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string destinationCountryCode { get; set; }
        [XmlElementAttribute("pieces", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string pieces { get; set; }
        [XmlElementAttribute("customerWeight", Form=XmlSchemaForm.Unqualified, Order=6)]
        public string customerWeight { get; set; }
        [XmlElementAttribute("insurType", Form=XmlSchemaForm.Unqualified, Order=7)]
        public string insurType { get; set; }
        [XmlElementAttribute("insurValue", Form=XmlSchemaForm.Unqualified, Order=8)]
        public string insurValue { get; set; }
        [XmlElementAttribute("returnSign", Form=XmlSchemaForm.Unqualified, Order=9)]
        public string returnSign { get; set; }
        [XmlElementAttribute("hasBattery", Form=XmlSchemaForm.Unqualified, Order=10)]
        public string hasBattery { get; set; }
        [XmlElementAttribute("mctCode", Form=XmlSchemaForm.Unqualified, Order=11)]
        public string mctCode { get; set; }
        [XmlElementAttribute("paymentCode", Form=XmlSchemaForm.Unqualified, Order=12)]
        public string paymentCode { get; set; }
        [XmlElementAttribute("orderNote", Form=XmlSchemaForm.Unqualified, Order=13)]
        public string orderNote { get; set; }
        [XmlElementAttribute("shipperCompanyName", Form=XmlSchemaForm.Unqualified, Order=14)]
        public string shipperCompanyName { get; set; }
        [XmlElementAttribute("shipperName", Form=XmlSchemaForm.Unqualified, Order=15)]
        public string shipperName { get; set; }
        [XmlElementAttribute("shipperAddress", Form=XmlSchemaForm.Unqualified, Order=16)]
        public string shipperAddress { get; set; }
        [XmlElementAttribute("shipperCity", Form=XmlSchemaForm.Unqualified, Order=17)]
        public string shipperCity { get; set; }
        [XmlElementAttribute("shipperStateOrProvince", Form=XmlSchemaForm.Unqualified, Order=18)]
        public string shipperStateOrProvince { get; set; }
        [XmlElementAttribute("shipperPostCode", Form=XmlSchemaForm.Unqualified, Order=19)]
        public string shipperPostCode { get; set; }
        [XmlElementAttribute("shipperTelephone", Form=XmlSchemaForm.Unqualified, Order=20)]
        public string shipperTelephone { get; set; }
        [XmlElementAttribute("shipperFax", Form=XmlSchemaForm.Unqualified, Order=21)]
        public string shipperFax { get; set; }
        [XmlElementAttribute("consigneeCompanyName", Form=XmlSchemaForm.Unqualified, Order=22)]
        public string consigneeCompanyName { get; set; }
        [XmlElementAttribute("consigneeName", Form=XmlSchemaForm.Unqualified, Order=23)]
        public string consigneeName { get; set; }
        [XmlElementAttribute("street", Form=XmlSchemaForm.Unqualified, Order=24)]
        public string street { get; set; }
        [XmlElementAttribute("city", Form=XmlSchemaForm.Unqualified, Order=25)]
        public string city { get; set; }
        [XmlElementAttribute("stateOrProvince", Form=XmlSchemaForm.Unqualified, Order=26)]
        public string stateOrProvince { get; set; }
        [XmlElementAttribute("consigneePostCode", Form=XmlSchemaForm.Unqualified, Order=27)]
        public string consigneePostCode { get; set; }
        [XmlElementAttribute("consigneeTelephone", Form=XmlSchemaForm.Unqualified, Order=28)]
        public string consigneeTelephone { get; set; }
        [XmlElementAttribute("consigneeFax", Form=XmlSchemaForm.Unqualified, Order=29)]
        public string consigneeFax { get; set; }
        [XmlElementAttribute("consigneeEmail", Form=XmlSchemaForm.Unqualified, Order=30)]
        public string consigneeEmail { get; set; }
        [XmlElementAttribute("consigneeVatNo", Form=XmlSchemaForm.Unqualified, Order=31)]
        public string consigneeVatNo { get; set; }
        [XmlElementAttribute("declareInvoice", Form=XmlSchemaForm.Unqualified, Order=32)]
        public declareInvoice[] declareInvoice { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createAndPreAlertOrderUpgradeRequest {
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string orderNo { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("productCode", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string productCode { get; set; }
        [XmlElementAttribute("initialCountryCode", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string initialCountryCode { get; set; }
        [XmlElementAttribute("destinationCountryCode", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string destinationCountryCode { get; set; }
        [XmlElementAttribute("pieces", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string pieces { get; set; }
        [XmlElementAttribute("customerWeight", Form=XmlSchemaForm.Unqualified, Order=6)]
        public string customerWeight { get; set; }
        [XmlElementAttribute("insurType", Form=XmlSchemaForm.Unqualified, Order=7)]
        public string insurType { get; set; }
        [XmlElementAttribute("insurValue", Form=XmlSchemaForm.Unqualified, Order=8)]
        public string insurValue { get; set; }
        [XmlElementAttribute("returnSign", Form=XmlSchemaForm.Unqualified, Order=9)]
        public string returnSign { get; set; }
        [XmlElementAttribute("hasBattery", Form=XmlSchemaForm.Unqualified, Order=10)]
        public string hasBattery { get; set; }
        [XmlElementAttribute("mctCode", Form=XmlSchemaForm.Unqualified, Order=11)]
        public string mctCode { get; set; }
        [XmlElementAttribute("paymentCode", Form=XmlSchemaForm.Unqualified, Order=12)]
        public string paymentCode { get; set; }
        [XmlElementAttribute("orderNote", Form=XmlSchemaForm.Unqualified, Order=13)]
        public string orderNote { get; set; }
        [XmlElementAttribute("shipperCompanyName", Form=XmlSchemaForm.Unqualified, Order=14)]
        public string shipperCompanyName { get; set; }
        [XmlElementAttribute("shipperName", Form=XmlSchemaForm.Unqualified, Order=15)]
        public string shipperName { get; set; }
        [XmlElementAttribute("shipperAddress", Form=XmlSchemaForm.Unqualified, Order=16)]
        public string shipperAddress { get; set; }
        [XmlElementAttribute("shipperCity", Form=XmlSchemaForm.Unqualified, Order=17)]
        public string shipperCity { get; set; }
        [XmlElementAttribute("shipperStateOrProvince", Form=XmlSchemaForm.Unqualified, Order=18)]
        public string shipperStateOrProvince { get; set; }
        [XmlElementAttribute("shipperPostCode", Form=XmlSchemaForm.Unqualified, Order=19)]
        public string shipperPostCode { get; set; }
        [XmlElementAttribute("shipperTelephone", Form=XmlSchemaForm.Unqualified, Order=20)]
        public string shipperTelephone { get; set; }
        [XmlElementAttribute("shipperFax", Form=XmlSchemaForm.Unqualified, Order=21)]
        public string shipperFax { get; set; }
        [XmlElementAttribute("consigneeCompanyName", Form=XmlSchemaForm.Unqualified, Order=22)]
        public string consigneeCompanyName { get; set; }
        [XmlElementAttribute("consigneeName", Form=XmlSchemaForm.Unqualified, Order=23)]
        public string consigneeName { get; set; }
        [XmlElementAttribute("street", Form=XmlSchemaForm.Unqualified, Order=24)]
        public string street { get; set; }
        [XmlElementAttribute("city", Form=XmlSchemaForm.Unqualified, Order=25)]
        public string city { get; set; }
        [XmlElementAttribute("stateOrProvince", Form=XmlSchemaForm.Unqualified, Order=26)]
        public string stateOrProvince { get; set; }
        [XmlElementAttribute("consigneePostCode", Form=XmlSchemaForm.Unqualified, Order=27)]
        public string consigneePostCode { get; set; }
        [XmlElementAttribute("consigneeTelephone", Form=XmlSchemaForm.Unqualified, Order=28)]
        public string consigneeTelephone { get; set; }
        [XmlElementAttribute("consigneeFax", Form=XmlSchemaForm.Unqualified, Order=29)]
        public string consigneeFax { get; set; }
        [XmlElementAttribute("consigneeEmail", Form=XmlSchemaForm.Unqualified, Order=30)]
        public string consigneeEmail { get; set; }
        [XmlElementAttribute("consigneeVatNo", Form=XmlSchemaForm.Unqualified, Order=31)]
        public string consigneeVatNo { get; set; }
        [XmlElementAttribute("declareInvoice", Form=XmlSchemaForm.Unqualified, Order=32)]
        public declareInvoice[] declareInvoice { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class modifyOrderRequest {
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string orderNo { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("productCode", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string productCode { get; set; }
        [XmlElementAttribute("initialCountryCode", Form=XmlSchemaForm.Unqualified, Order=3)]
        public string initialCountryCode { get; set; }
        [XmlElementAttribute("destinationCountryCode", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string destinationCountryCode { get; set; }
        [XmlElementAttribute("pieces", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string pieces { get; set; }
        [XmlElementAttribute("customerWeight", Form=XmlSchemaForm.Unqualified, Order=6)]
        public string customerWeight { get; set; }
        [XmlElementAttribute("insurType", Form=XmlSchemaForm.Unqualified, Order=7)]
        public string insurType { get; set; }
        [XmlElementAttribute("insurValue", Form=XmlSchemaForm.Unqualified, Order=8)]
        public string insurValue { get; set; }
        [XmlElementAttribute("returnSign", Form=XmlSchemaForm.Unqualified, Order=9)]
        public string returnSign { get; set; }
        [XmlElementAttribute("hasBattery", Form=XmlSchemaForm.Unqualified, Order=10)]
        public string hasBattery { get; set; }
        [XmlElementAttribute("mctCode", Form=XmlSchemaForm.Unqualified, Order=11)]
        public string mctCode { get; set; }
        [XmlElementAttribute("paymentCode", Form=XmlSchemaForm.Unqualified, Order=12)]
        public string paymentCode { get; set; }
        [XmlElementAttribute("orderNote", Form=XmlSchemaForm.Unqualified, Order=13)]
        public string orderNote { get; set; }
        [XmlElementAttribute("shipperCompanyName", Form=XmlSchemaForm.Unqualified, Order=14)]
        public string shipperCompanyName { get; set; }
        [XmlElementAttribute("shipperName", Form=XmlSchemaForm.Unqualified, Order=15)]
        public string shipperName { get; set; }
        [XmlElementAttribute("shipperAddress", Form=XmlSchemaForm.Unqualified, Order=16)]
        public string shipperAddress { get; set; }
        [XmlElementAttribute("shipperCity", Form=XmlSchemaForm.Unqualified, Order=17)]
        public string shipperCity { get; set; }
        [XmlElementAttribute("shipperStateOrProvince", Form=XmlSchemaForm.Unqualified, Order=18)]
        public string shipperStateOrProvince { get; set; }
        [XmlElementAttribute("shipperPostCode", Form=XmlSchemaForm.Unqualified, Order=19)]
        public string shipperPostCode { get; set; }
        [XmlElementAttribute("shipperTelephone", Form=XmlSchemaForm.Unqualified, Order=20)]
        public string shipperTelephone { get; set; }
        [XmlElementAttribute("shipperFax", Form=XmlSchemaForm.Unqualified, Order=21)]
        public string shipperFax { get; set; }
        [XmlElementAttribute("consigneeCompanyName", Form=XmlSchemaForm.Unqualified, Order=22)]
        public string consigneeCompanyName { get; set; }
        [XmlElementAttribute("consigneeName", Form=XmlSchemaForm.Unqualified, Order=23)]
        public string consigneeName { get; set; }
        [XmlElementAttribute("street", Form=XmlSchemaForm.Unqualified, Order=24)]
        public string street { get; set; }
        [XmlElementAttribute("city", Form=XmlSchemaForm.Unqualified, Order=25)]
        public string city { get; set; }
        [XmlElementAttribute("stateOrProvince", Form=XmlSchemaForm.Unqualified, Order=26)]
        public string stateOrProvince { get; set; }
        [XmlElementAttribute("consigneePostCode", Form=XmlSchemaForm.Unqualified, Order=27)]
        public string consigneePostCode { get; set; }
        [XmlElementAttribute("consigneeTelephone", Form=XmlSchemaForm.Unqualified, Order=28)]
        public string consigneeTelephone { get; set; }
        [XmlElementAttribute("consigneeFax", Form=XmlSchemaForm.Unqualified, Order=29)]
        public string consigneeFax { get; set; }
        [XmlElementAttribute("consigneeEmail", Form=XmlSchemaForm.Unqualified, Order=30)]
        public string consigneeEmail { get; set; }
        [XmlElementAttribute("consigneeVatNo", Form=XmlSchemaForm.Unqualified, Order=31)]
        public string consigneeVatNo { get; set; }
        [XmlElementAttribute("declareInvoice", Form=XmlSchemaForm.Unqualified, Order=32)]
        public declareInvoice[] declareInvoice { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createAndPreAlertOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class preAlertOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class modifyOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class removeOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class preAlertOrderResponseNew {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class createAndPreAlertOrderResponseNew {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("trackingNumber", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string trackingNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=3)]
        public error[] errors { get; set; }
        [XmlElementAttribute("timestamp", Form=XmlSchemaForm.Unqualified, Order=4)]
        public string timestamp { get; set; }
        [XmlElementAttribute("fpxOrderNo", Form=XmlSchemaForm.Unqualified, Order=5)]
        public string fpxOrderNo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class findOrderRequest {
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string orderNo { get; set; }
        [XmlElementAttribute("startTime", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string startTime { get; set; }
        [XmlElementAttribute("endTime", Form=XmlSchemaForm.Unqualified, Order=2)]
        public string endTime { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class findOrderResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=1)]
        public error[] errors { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class assignCommandRequest {
        [XmlElementAttribute("commandCode", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string commandCode { get; set; }
        [XmlElementAttribute("orderNo", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string[] orderNo { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonline.api.fpx")]
    public partial class assignCommandResponse {
        [XmlElementAttribute("ack", Form=XmlSchemaForm.Unqualified, Order=0)]
        public string ack { get; set; }
        [XmlElementAttribute("referenceNumber", Form=XmlSchemaForm.Unqualified, Order=1)]
        public string referenceNumber { get; set; }
        [XmlElementAttribute("errors", Form=XmlSchemaForm.Unqualified, Order=2)]
        public error[] errors { get; set; }
    }

}
