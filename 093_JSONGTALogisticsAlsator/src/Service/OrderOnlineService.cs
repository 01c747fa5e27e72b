/*
 * Defines a WCF client for two operations of the carrier's SOAP 1.1 service: listing transport
 * ways, and creating and auditing an order. It uses XmlSerializer rather than the data-contract
 * serializer. Each call goes through OrderOnlineServiceClient, which wraps its arguments in a
 * wrapped message contract, sends it over the channel and hands back only the inner return object.
 * Reply types carry a success flag and, on failure, an error with a code and text, so callers
 * check success before reading results. Optional numeric fields on the request types are only sent
 * when their matching Specified flag is set.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Serialization;

namespace JSON.GTA.Logistics.Alsator.Service
{
    /// <summary>
    /// Alsator的OrderOnlineService(SOAP 1.1，命名空间 http://service.hop.service.ws.hlt.com/)：只含本物流调用的操作
    /// </summary>
    [ServiceContract(Namespace = "http://service.hop.service.ws.hlt.com/", ConfigurationName = "OrderOnlineService")]
    [XmlSerializerFormat]
    public interface OrderOnlineService
    {
        /// <summary>
        /// An empty Action sends a blank SOAPAction header, and ReplyAction "*" lets the client
        /// accept a reply whatever action it carries.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        getTransportWayListResponseMessage getTransportWayList(getTransportWayListRequest request);

        [OperationContract(Action = "", ReplyAction = "*")]
        createAndAuditOrderResponse createAndAuditOrder(createAndAuditOrderRequest request);
    }

    /// <summary>
    /// IsWrapped puts the body parts inside a single element named after the operation in the
    /// service namespace. Namespace = "" on each member leaves the parts themselves unqualified.
    /// </summary>
    [MessageContract(WrapperName = "getTransportWayList", WrapperNamespace = "http://service.hop.service.ws.hlt.com/", IsWrapped = true)]
    public class getTransportWayListRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public string userToken;
    }

    [MessageContract(WrapperName = "getTransportWayListResponse", WrapperNamespace = "http://service.hop.service.ws.hlt.com/", IsWrapped = true)]
    public class getTransportWayListResponseMessage
    {
        [MessageBodyMember(Namespace = "", Order = 0, Name = "return")]
        public getTransportWayListResponse @return;
    }

    /// <summary>
    /// 运输方式列表：成功时transportWays，否则error
    /// </summary>
    [XmlType(Namespace = "http://service.hop.service.ws.hlt.com/")]
    public class getTransportWayListResponse
    {
        /// <summary>
        /// A missing success element deserializes as false, so a reply with neither success nor
        /// error still reads as a failure.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public error error;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public bool success;
        /// <summary>
        /// XmlElement on an array makes each transport way a repeated transportWays element, with
        /// no wrapping list element.
        /// </summary>
        [XmlElement("transportWays", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public transportWay[] transportWays;
    }

    /// <summary>
    /// 运输方式
    /// </summary>
    public class transportWay
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string code;

        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name;

        /// <summary>
        /// Returning name lets a list that shows the object without a template display the channel
        /// name; a null name shows as blank.
        /// </summary>
        public override string ToString()
        {
            return name;
        }
    }

    [MessageContract(WrapperName = "createAndAuditOrder", WrapperNamespace = "http://service.hop.service.ws.hlt.com/", IsWrapped = true)]
    public class createAndAuditOrderRequest
    {
        [MessageBodyMember(Namespace = "", Order = 0)]
        public string userToken;

        /// <summary>
        /// Order puts the token first and the order second inside the createAndAuditOrder wrapper.
        /// </summary>
        [MessageBodyMember(Namespace = "", Order = 1)]
        public createOrderRequest createOrderRequest;
    }

    [MessageContract(WrapperName = "createAndAuditOrderResponse", WrapperNamespace = "http://service.hop.service.ws.hlt.com/", IsWrapped = true)]
    public class createAndAuditOrderResponse
    {
        [MessageBodyMember(Namespace = "", Order = 0, Name = "return")]
        public createOrderResponse @return;
    }

    /// <summary>
    /// 订单(收件人、发件人、货物与申报物品)
    /// </summary>
    [XmlType(Namespace = "http://service.hop.service.ws.hlt.com/")]
    public class createOrderRequest
    {
        /// <summary>
        /// Once any member of a type carries an XmlElement Order, XmlSerializer requires every
        /// serialized member to carry one, so a new field here needs its own Order value in the 0
        /// to 28 sequence.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)] public string additionalJson;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)] public string cargoCode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)] public string city;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)] public string consigneeCompanyName;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)] public string consigneeMobile;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)] public string consigneeName;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)] public string consigneePostcode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 7)] public string consigneeStreetNo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 8)] public string consigneeTelephone;
        /// <summary>
        /// Declared items are written as repeated declareItems elements directly under the order,
        /// one per array entry; a null array writes none.
        /// </summary>
        [XmlElement("declareItems", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 9)] public declareItem[] declareItems;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 10)] public string destinationCountryCode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 11)] public string goodsCategory;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 12)] public string goodsDescription;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 13)] public string insured;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 14)] public string orderNo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 15)] public int pieces;
        /// <summary>
        /// XmlSerializer writes pieces only when piecesSpecified is true; for example, pieces = 3
        /// with the flag left false sends no pieces element at all.
        /// </summary>
        [XmlIgnore] public bool piecesSpecified;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 16)] public string prePaymentOfVat;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 17)] public string province;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 18)] public string shipperAddress;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 19)] public string shipperCompanyName;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 20)] public string shipperMobile;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 21)] public string shipperName;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 22)] public string shipperPostcode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 23)] public string shipperTaxNo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 24)] public string shipperTelephone;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 25)] public string street;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 26)] public string trackingNo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 27)] public string transportWayCode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 28)] public double weight;
        /// <summary>
        /// Same pattern as piecesSpecified: weight is omitted unless this flag is true.
        /// </summary>
        [XmlIgnore] public bool weightSpecified;
    }

    /// <summary>
    /// 申报物品
    /// </summary>
    [XmlType(Namespace = "http://service.hop.service.ws.hlt.com/")]
    public class declareItem
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 0)] public string cnName;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 1)] public string customsNo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 2)] public string name;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 3)] public double netWeight;
        /// <summary>
        /// netWeight, pieces and unitPrice on a declared item are each omitted unless their
        /// Specified flag is set.
        /// </summary>
        [XmlIgnore] public bool netWeightSpecified;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 4)] public int pieces;
        [XmlIgnore] public bool piecesSpecified;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 5)] public string productMemo;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Order = 6)] public double unitPrice;
        [XmlIgnore] public bool unitPriceSpecified;
    }

    /// <summary>
    /// 下单结果：成功时有id与跟踪号，否则error
    /// </summary>
    [XmlType(Namespace = "http://service.hop.service.ws.hlt.com/")]
    public class createOrderResponse
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public error error;
        /// <summary>
        /// id is a long that stays 0 when the reply carries no id element.
        /// </summary>
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public long id;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public bool success;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string trackingNo;
    }

    /// <summary>
    /// Failure detail shared by both reply types: a code and a readable message.
    /// </summary>
    [XmlType(Namespace = "http://service.hop.service.ws.hlt.com/")]
    public class error
    {
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorCode;
        [XmlElement(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)] public string errorInfo;
    }

    /// <summary>
    /// The caller supplies the binding and endpoint, so the client holds no address of its own; as
    /// a ClientBase it owns a channel that must be closed or aborted after use.
    /// </summary>
    public class OrderOnlineServiceClient : ClientBase<OrderOnlineService>
    {
        public OrderOnlineServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Builds the one-field request from the token and returns the unwrapped result. A reply
        /// without a return element yields null, and communication faults propagate to the caller.
        /// </summary>
        public getTransportWayListResponse getTransportWayList(string userToken)
        {
            return Channel.getTransportWayList(new getTransportWayListRequest { userToken = userToken }).@return;
        }

        /// <summary>
        /// Sends the token and the order in one wrapped message and returns the inner
        /// createOrderResponse, which is null when the reply has no return element.
        /// </summary>
        public createOrderResponse createAndAuditOrder(string userToken, createOrderRequest createOrderRequest)
        {
            return Channel.createAndAuditOrder(new createAndAuditOrderRequest { userToken = userToken, createOrderRequest = createOrderRequest }).@return;
        }
    }
}
