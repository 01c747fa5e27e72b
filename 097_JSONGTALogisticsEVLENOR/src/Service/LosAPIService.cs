/*
 * Defines a WCF client contract for a SOAP service and the data classes exchanged with it. The
 * interface declares four operations: listing channels, listing destination places, submitting and
 * confirming an order, and fetching a label. LosAPIServiceSoapClient implements each one by
 * forwarding to the channel that ClientBase builds from the binding and endpoint given to its
 * constructor. Because XmlSerializerFormat is applied, the arguments and results are serialized
 * with XmlSerializer. That requires public read/write properties and a parameterless constructor
 * on every data class. Every operation takes the userCode and token pair.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace JSON.GTA.Logistics.EVLENOR.Service
{
    /// <summary>
    /// EVLENOR的LosAPIService(ASMX，SOAP 1.1)：只含本物流调用的操作
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "LosAPIServiceSoap")]
    [XmlSerializerFormat]
    public interface LosAPIServiceSoap
    {
        /// <summary>
        /// Each Action is the contract namespace followed by the operation name. The service
        /// dispatches on this value, so it must match exactly.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetChannelList")]
        EyBase_ChannelInfo[] GetChannelList(string userCode, string token);

        [OperationContract(Action = "http://tempuri.org/GetPlaceList")]
        EyBase_Place[] GetPlaceList(string userCode, string token);

        /// <summary>
        /// 提交并确认订单；返回"状态|订单号|跟踪号或错误"
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/AddOrderMainToConfirm")]
        string AddOrderMainToConfirm(EyAddOrderMain main, EyODR_OrderDetail[] details, string userCode, string token);

        /// <summary>
        /// 标签；返回"SUCCESS|标签地址"，否则"FAIL|错误"
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetPDFPrintLable")]
        string GetPDFPrintLable(string orderCodes, string printType, string userCode, string token);
    }

    /// <summary>
    /// Supplies no endpoint configuration of its own; the caller must pass both the binding and the
    /// remote address.
    /// </summary>
    public class LosAPIServiceSoapClient : ClientBase<LosAPIServiceSoap>, LosAPIServiceSoap
    {
        public LosAPIServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public EyBase_ChannelInfo[] GetChannelList(string userCode, string token)
        {
            // This call and the three below it only forward to the proxy channel, so faults and
            // communication errors reach the caller unchanged.
            return Channel.GetChannelList(userCode, token);
        }

        public EyBase_Place[] GetPlaceList(string userCode, string token)
        {
            return Channel.GetPlaceList(userCode, token);
        }

        public string AddOrderMainToConfirm(EyAddOrderMain main, EyODR_OrderDetail[] details, string userCode, string token)
        {
            return Channel.AddOrderMainToConfirm(main, details, userCode, token);
        }

        public string GetPDFPrintLable(string orderCodes, string printType, string userCode, string token)
        {
            return Channel.GetPDFPrintLable(orderCodes, printType, userCode, token);
        }
    }

    /// <summary>
    /// 渠道
    /// </summary>
    public class EyBase_ChannelInfo
    {
        /// <summary>
        /// The channel identifier that is sent back in EyAddOrderMain.Base_ChannelInfoID when an
        /// order is submitted.
        /// </summary>
        public string Base_ChannelInfoID { get; set; }
        public string CnName { get; set; }
    }

    /// <summary>
    /// 国家(目的地)
    /// </summary>
    public class EyBase_Place
    {
        public string CnName { get; set; }
        public string EnName { get; set; }
        /// <summary>
        /// Holds one of the place's names next to CnName and EnName; the shown code does not say
        /// which of these fields EyAddOrderMain.CountryID takes.
        /// </summary>
        public string ShortName { get; set; }
    }

    /// <summary>
    /// 订单主信息(收件人、发件人、渠道)
    /// </summary>
    public class EyAddOrderMain
    {
        /// <summary>
        /// These property names become the XML element names, so renaming one changes the wire
        /// format.
        /// </summary>
        public string Base_ChannelInfoID { get; set; }
        public string CsRefNo { get; set; }
        public string ConsigneeName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Zipcode { get; set; }
        public string ConsigneeEmail { get; set; }
        public string CountryID { get; set; }
        public string Contact { get; set; }
        public string PackageStyle { get; set; }
        public string BatteryFlag { get; set; }
        public string TrackingNo { get; set; }
        public string CompanyName { get; set; }
        public string Sender { get; set; }
        public string SendAddress { get; set; }
        public string SendPhone { get; set; }
        public string SendCompany { get; set; }
    }

    /// <summary>
    /// 订单的申报物品
    /// </summary>
    public class EyODR_OrderDetail
    {
        public string CnName { get; set; }
        public string EnName { get; set; }
        /// <summary>
        /// Quantity, weight and price are strings on the wire, so the caller must format the
        /// numbers before sending them.
        /// </summary>
        public string MaterialQuantity { get; set; }
        public string Weight { get; set; }
        public string CustomcCode { get; set; }
        public string Price { get; set; }
    }
}
