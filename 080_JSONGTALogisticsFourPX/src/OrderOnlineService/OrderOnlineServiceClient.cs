namespace JSON.GTA.Logistics.FourPX.OrderOnlineService {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    

    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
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
        createAndPreAlertOrderServiceNewResponse IOrderOnlineService.createAndPreAlertOrderServiceNew(createAndPreAlertOrderServiceNew request) {
            return base.Channel.createAndPreAlertOrderServiceNew(request);
        }

        public createAndPreAlertOrderResponseNew[] createAndPreAlertOrderServiceNew(string arg0, createAndPreAlertOrderRequest[] arg1) {
            createAndPreAlertOrderServiceNew inValue = new createAndPreAlertOrderServiceNew();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).createAndPreAlertOrderServiceNew(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        removeOrderServiceResponse IOrderOnlineService.removeOrderService(removeOrderService request) {
            return base.Channel.removeOrderService(request);
        }
        
        public removeOrderResponse[] removeOrderService(string arg0, string[] arg1) {
            removeOrderService inValue = new removeOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).removeOrderService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createAndPreAlertOrderUpgradeServiceResponse IOrderOnlineService.createAndPreAlertOrderUpgradeService(createAndPreAlertOrderUpgradeService request) {
            return base.Channel.createAndPreAlertOrderUpgradeService(request);
        }
        
        public createAndPreAlertOrderResponseNew[] createAndPreAlertOrderUpgradeService(string arg0, createAndPreAlertOrderUpgradeRequest[] arg1) {
            createAndPreAlertOrderUpgradeService inValue = new createAndPreAlertOrderUpgradeService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).createAndPreAlertOrderUpgradeService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        preAlertOrderServiceNewResponse IOrderOnlineService.preAlertOrderServiceNew(preAlertOrderServiceNew request) {
            return base.Channel.preAlertOrderServiceNew(request);
        }
        
        public preAlertOrderResponseNew[] preAlertOrderServiceNew(string arg0, string[] arg1) {
            preAlertOrderServiceNew inValue = new preAlertOrderServiceNew();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).preAlertOrderServiceNew(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        preAlertOrderServiceResponse IOrderOnlineService.preAlertOrderService(preAlertOrderService request) {
            return base.Channel.preAlertOrderService(request);
        }
        
        public preAlertOrderResponse[] preAlertOrderService(string arg0, string[] arg1) {
            preAlertOrderService inValue = new preAlertOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).preAlertOrderService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        findOrderServiceResponse IOrderOnlineService.findOrderService(findOrderService request) {
            return base.Channel.findOrderService(request);
        }
        
        public findOrderResponse findOrderService(string arg0, findOrderRequest arg1) {
            findOrderService inValue = new findOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).findOrderService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createOrderServiceResponse IOrderOnlineService.createOrderService(createOrderService request) {
            return base.Channel.createOrderService(request);
        }
        
        public createOrderResponse[] createOrderService(string arg0, createOrderRequest[] arg1) {
            createOrderService inValue = new createOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).createOrderService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        createAndPreAlertOrderServiceResponse IOrderOnlineService.createAndPreAlertOrderService(createAndPreAlertOrderService request) {
            return base.Channel.createAndPreAlertOrderService(request);
        }
        
        public createAndPreAlertOrderResponse[] createAndPreAlertOrderService(string arg0, createAndPreAlertOrderRequest[] arg1) {
            createAndPreAlertOrderService inValue = new createAndPreAlertOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).createAndPreAlertOrderService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        assignCommandServiceResponse IOrderOnlineService.assignCommandService(assignCommandService request) {
            return base.Channel.assignCommandService(request);
        }
        
        public assignCommandResponse[] assignCommandService(string arg0, assignCommandRequest arg1) {
            assignCommandService inValue = new assignCommandService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).assignCommandService(inValue).@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        modifyOrderServiceResponse IOrderOnlineService.modifyOrderService(modifyOrderService request) {
            return base.Channel.modifyOrderService(request);
        }
        
        public modifyOrderResponse[] modifyOrderService(string arg0, modifyOrderRequest[] arg1) {
            modifyOrderService inValue = new modifyOrderService();
            inValue.arg0 = arg0;
            inValue.arg1 = arg1;
            return ((IOrderOnlineService)(this)).modifyOrderService(inValue).@return;
        }
    }
}
