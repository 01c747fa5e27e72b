/*
 * Declares a SOAP contract with one operation that takes one string and returns one string. The
 * client forwards each call over a channel built from the binding and endpoint address the caller
 * passes in.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace JSON.GTA.Logistics.SFExpress.Service
{
    /// <summary>
    /// 顺丰的sfexpressService(SOAP)：一个操作，请求与应答均为XML文本
    /// </summary>
    [ServiceContract(Namespace = "http://service.expressservice.integration.sf.com/", ConfigurationName = "IService")]
    [XmlSerializerFormat]
    public interface IService
    {
        /// <summary>
        /// An empty Action sends no specific SOAP action, and the ReplyAction "*" accepts any reply
        /// action.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        [return: MessageParameter(Name = "return")]
        string sfexpressService(string arg0);
    }

    public class ServiceClient : ClientBase<IService>, IService
    {
        public ServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public string sfexpressService(string arg0)
        {
            return Channel.sfexpressService(arg0);
        }
    }
}
