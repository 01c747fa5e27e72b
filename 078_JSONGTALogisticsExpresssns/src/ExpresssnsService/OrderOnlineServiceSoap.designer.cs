namespace JSON.GTA.Logistics.Expresssns.ExpresssnsService {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ExpresssnsService.OrderOnlineServiceSoap")]
    public interface OrderOnlineServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Load_Freight_Channels", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode Load_Freight_Channels(string APPKEY, string APPSECRET, string ToKenCategory);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GET_FREIGHT_WAY_INSURE", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode GET_FREIGHT_WAY_INSURE(string APPKEY, string APPSECRET, string FreightWayId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GET_FREIGHT_WAY_COUNTRY", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode GET_FREIGHT_WAY_COUNTRY(string APPKEY, string APPSECRET, string FreightWayId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/INSERT_WAYBILL", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Xml.XmlNode INSERT_WAYBILL(string xml);
    }
}
