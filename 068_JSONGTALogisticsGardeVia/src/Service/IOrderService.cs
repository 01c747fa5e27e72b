namespace JSON.GTA.Logistics.GardeVia.Service {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="Service.IOrderService")]
    public interface IOrderService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/createOrderService", ReplyAction="http://tempuri.org/IOrderService/createOrderServiceResponse")]
        createOrderResponse createOrderService(string UserName, string PassWord, OrderRequest[] swedenpackage);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/GetProductService", ReplyAction="http://tempuri.org/IOrderService/GetProductServiceResponse")]
        ProductNameResponse GetProductService();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IOrderService/ShipService", ReplyAction="http://tempuri.org/IOrderService/ShipServiceResponse")]
        createOrderResponse ShipService(string UserName, string PassWord, OrderRequest[] orderRequests);
    }
}
