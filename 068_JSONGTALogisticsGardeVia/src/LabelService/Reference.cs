namespace JSON.GTA.Logistics.GardeVia.LabelService {
    using System;
    
    // The rest of the label service reference (LabelInterfaceSoap.cs holds the contract): its messages and client.
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetParcelLabel", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetParcelLabelRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string UserName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string PassWord;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string[] TrackingNumbers;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        public string LabelType;
        
        public GetParcelLabelRequest() {
        }
        
        public GetParcelLabelRequest(string UserName, string PassWord, string[] TrackingNumbers, string LabelType) {
            this.UserName = UserName;
            this.PassWord = PassWord;
            this.TrackingNumbers = TrackingNumbers;
            this.LabelType = LabelType;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetParcelLabelResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetParcelLabelResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] GetParcelLabelResult;
        
        public GetParcelLabelResponse() {
        }
        
        public GetParcelLabelResponse(byte[] GetParcelLabelResult) {
            this.GetParcelLabelResult = GetParcelLabelResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLabelType", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetLabelTypeRequest {
        
        public GetLabelTypeRequest() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetLabelTypeResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class GetLabelTypeResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string[] GetLabelTypeResult;
        
        public GetLabelTypeResponse() {
        }
        
        public GetLabelTypeResponse(string[] GetLabelTypeResult) {
            this.GetLabelTypeResult = GetLabelTypeResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class LabelInterfaceSoapClient : System.ServiceModel.ClientBase<LabelInterfaceSoap>, LabelInterfaceSoap {
        
        public LabelInterfaceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public GetParcelLabelResponse GetParcelLabel(GetParcelLabelRequest request) {
            return base.Channel.GetParcelLabel(request);
        }
        
        public GetLabelTypeResponse GetLabelType(GetLabelTypeRequest request) {
            return base.Channel.GetLabelType(request);
        }
    }
}
