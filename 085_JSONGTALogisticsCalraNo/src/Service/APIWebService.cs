/*
 * WCF client for the CalraNo SOAP service. The interface maps each method to a SOAP action under
 * the tempuri.org namespace and uses XmlSerializer formatting. The client class forwards each call
 * unchanged to the channel that ClientBase builds from the binding and endpoint given to its
 * constructor. Every operation returns a string that the caller must parse.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace JSON.GTA.Logistics.CalraNo.Service
{
    /// <summary>
    /// CalraNo的APIWebService(ASMX，SOAP 1.1)：只含本物流调用的操作，应答均为文本(JSON或分隔串)
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "APIWebServiceSoap")]
    [XmlSerializerFormat]
    public interface APIWebServiceSoap
    {
        /// <summary>
        /// The Action string, not the C# method name, selects the operation on the server, so it
        /// must match the server exactly.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/getChannel")]
        string getChannel(string key);

        [OperationContract(Action = "http://tempuri.org/getCountry")]
        string getCountry(string key);

        [OperationContract(Action = "http://tempuri.org/getPackage")]
        string getPackage(string orderNo, string customerId, string key);

        [OperationContract(Action = "http://tempuri.org/GetWarehouse1")]
        string GetWarehouse1();

        [OperationContract(Action = "http://tempuri.org/InsertUpdateOrder")]
        string InsertUpdateOrder(string strorderinfo, string strorderproduct, string strorderother, string checkCode);

        [OperationContract(Action = "http://tempuri.org/GetLablesUrl")]
        string GetLablesUrl(string orderId);
    }

    public class APIWebServiceSoapClient : ClientBase<APIWebServiceSoap>, APIWebServiceSoap
    {
        /// <summary>
        /// This is the only constructor, so the caller always supplies the binding and endpoint
        /// address in code rather than reading them from configuration.
        /// </summary>
        public APIWebServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public string getChannel(string key) { return Channel.getChannel(key); }

        public string getCountry(string key) { return Channel.getCountry(key); }

        public string getPackage(string orderNo, string customerId, string key) { return Channel.getPackage(orderNo, customerId, key); }

        public string GetWarehouse1() { return Channel.GetWarehouse1(); }

        /// <summary>
        /// The arguments pass through in order. With XmlSerializer formatting, the parameter names
        /// become the element names in the request.
        /// </summary>
        public string InsertUpdateOrder(string strorderinfo, string strorderproduct, string strorderother, string checkCode)
        {
            return Channel.InsertUpdateOrder(strorderinfo, strorderproduct, strorderother, checkCode);
        }

        public string GetLablesUrl(string orderId) { return Channel.GetLablesUrl(orderId); }
    }
}
