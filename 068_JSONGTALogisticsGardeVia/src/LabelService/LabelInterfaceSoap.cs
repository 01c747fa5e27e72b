namespace JSON.GTA.Logistics.GardeVia.LabelService {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LabelService.LabelInterfaceSoap")]
    public interface LabelInterfaceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetParcelLabel", ReplyAction="*")]
        GetParcelLabelResponse GetParcelLabel(GetParcelLabelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLabelType", ReplyAction="*")]
        GetLabelTypeResponse GetLabelType(GetLabelTypeRequest request);
    }
}
