namespace JSON.GTA.Logistics.Expresssns.ExpresssnsService {

    // The rest of the Expresssns service reference (OrderOnlineServiceSoap.designer.cs holds the contract): the client.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class OrderOnlineServiceSoapClient : System.ServiceModel.ClientBase<OrderOnlineServiceSoap>, OrderOnlineServiceSoap {

        public OrderOnlineServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress) {
        }

        public System.Xml.XmlNode Load_Freight_Channels(string APPKEY, string APPSECRET, string ToKenCategory) {
            return base.Channel.Load_Freight_Channels(APPKEY, APPSECRET, ToKenCategory);
        }

        public System.Xml.XmlNode GET_FREIGHT_WAY_INSURE(string APPKEY, string APPSECRET, string FreightWayId) {
            return base.Channel.GET_FREIGHT_WAY_INSURE(APPKEY, APPSECRET, FreightWayId);
        }

        public System.Xml.XmlNode GET_FREIGHT_WAY_COUNTRY(string APPKEY, string APPSECRET, string FreightWayId) {
            return base.Channel.GET_FREIGHT_WAY_COUNTRY(APPKEY, APPSECRET, FreightWayId);
        }

        public System.Xml.XmlNode INSERT_WAYBILL(string xml) {
            return base.Channel.INSERT_WAYBILL(xml);
        }
    }
}
