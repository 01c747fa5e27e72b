namespace JSON.GTA.Logistics.EtsExpress.Service {
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class OrderOnlineServiceClient : System.ServiceModel.ClientBase<IOrderOnlineService>, IOrderOnlineService {
        public OrderOnlineServiceClient() {
        }
        
        public OrderOnlineServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public OrderOnlineServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderOnlineServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public OrderOnlineServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.findOrderService(findOrderService request) {
            return base.Channel.findOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.findOrderResponse findOrderService(string arg0, JSON.GTA.Logistics.EtsExpress.Service.findOrderRequest arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.findOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.findOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.findOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).findOrderService(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        removeOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.removeOrderService(removeOrderService request) {
            return base.Channel.removeOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.removeOrderResponse[] removeOrderService(string arg0, string[] arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.removeOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.removeOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.removeOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).removeOrderService(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        preAlertOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.preAlertOrderService(preAlertOrderService request) {
            return base.Channel.preAlertOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.preAlertOrderResponse[] preAlertOrderService(string arg0, string[] arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.preAlertOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.preAlertOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.preAlertOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).preAlertOrderService(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.createOrderService(createOrderService request) {
            return base.Channel.createOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.createOrderResponse[] createOrderService(string arg0, JSON.GTA.Logistics.EtsExpress.Service.createOrderRequest[] arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.createOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.createOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.createOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).createOrderService(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createAndPreAlertOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.createAndPreAlertOrderService(createAndPreAlertOrderService request) {
            return base.Channel.createAndPreAlertOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.createAndPreAlertOrderResponse[] createAndPreAlertOrderService(string arg0, JSON.GTA.Logistics.EtsExpress.Service.createAndPreAlertOrderRequest[] arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.createAndPreAlertOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.createAndPreAlertOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.createAndPreAlertOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).createAndPreAlertOrderService(inValue);
            return retVal.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        modifyOrderServiceResponse JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService.modifyOrderService(modifyOrderService request) {
            return base.Channel.modifyOrderService(request);
        }
        
        public JSON.GTA.Logistics.EtsExpress.Service.modifyOrderResponse[] modifyOrderService(string arg0, JSON.GTA.Logistics.EtsExpress.Service.modifyOrderRequest[] arg1) {
            JSON.GTA.Logistics.EtsExpress.Service.modifyOrderService inValue = new JSON.GTA.Logistics.EtsExpress.Service.modifyOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            JSON.GTA.Logistics.EtsExpress.Service.modifyOrderServiceResponse retVal = ((JSON.GTA.Logistics.EtsExpress.Service.IOrderOnlineService)(this)).modifyOrderService(inValue);
            return retVal.@return;
        }
    }
}
