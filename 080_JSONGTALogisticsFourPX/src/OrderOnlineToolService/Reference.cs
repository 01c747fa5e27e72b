namespace JSON.GTA.Logistics.FourPX.OrderOnlineToolService {
    using System.Xml.Schema;
    using System.Xml.Serialization;

    // The rest of the 4PX OrderOnlineTool service reference (FourPXService.cs holds its entities): the error entity,
    // the contract, the wrapped messages of the tracking-number operation and the client.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.7.2612.0")]
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="entity.orderonlinetool.api.fpx")]
    public partial class errors {

        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=0)]
        public string code { get; set; }

        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=1)]
        public string cnMessage { get; set; }

        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified, Order=2)]
        public string enMessage { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://api.orderonlinetool.fpx/", ConfigurationName="OrderOnlineToolService.IOrderOnlineToolService")]
    public interface IOrderOnlineToolService {

        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        findTrackingNumberServiceResponse findTrackingNumberService(findTrackingNumberService request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findTrackingNumberService", WrapperNamespace="http://api.orderonlinetool.fpx/", IsWrapped=true)]
    public partial class findTrackingNumberService {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute(Form=XmlSchemaForm.Unqualified)]
        public string arg0;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        [XmlElementAttribute("arg1", Form=XmlSchemaForm.Unqualified)]
        public string[] arg1;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="findTrackingNumberServiceResponse", WrapperNamespace="http://api.orderonlinetool.fpx/", IsWrapped=true)]
    public partial class findTrackingNumberServiceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [XmlElementAttribute("return", Form=XmlSchemaForm.Unqualified)]
        public findTrackingNumberResponse[] @return;
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OrderOnlineToolServiceClient : System.ServiceModel.ClientBase<IOrderOnlineToolService>, IOrderOnlineToolService {

        public OrderOnlineToolServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        findTrackingNumberServiceResponse IOrderOnlineToolService.findTrackingNumberService(findTrackingNumberService request) {
            return base.Channel.findTrackingNumberService(request);
        }

        public findTrackingNumberResponse[] findTrackingNumberService(string arg0, string[] arg1) {
            var inValue = new findTrackingNumberService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineToolService)(this)).findTrackingNumberService(inValue).@return;
        }
    }
}
