namespace JSON.GTA.Logistics.ChuKou1.Service {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum EnumAck {
        
        Failure,
        
        Success,
        
        PartialFailure,
        
        Warning,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum EnumActionType {
        
        Submit,
        
        Cancel,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum EnumLocation {
        
        GZ,
        
        SZ,
        
        SH,
        
        None,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum EnumWarehouse {
        
        US,
        
        AU,
        
        UK,
        
        MA,
        
        DE,
        
        GZ,
        
        None,
        
        NJ,
        
        BY,

        LA,
        
        ES,
        
        TO,
        
        MO,
        
        RI,
        
        JL,

        ON,

        PU,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum ExpressType {
        
        UNKNOWN=0,
        
        HKP=1,
        
        CEE=2,
        
        EMS=3,
        
        CNP=4,
        
        HKD=5,
        
        UPS=6,
        
        CDD=7,
        
        EUB=8,
        
        CUE=9,
        
        SHD=10,
        
        CES=11,
        
        SGP=12,
        
        EMD=13,
        
        CTU=14,
        
        CNB=15,
        
        CAU=16,
        
        CNC=17,
        
        CUB=18,
        
        EMP=19,
        
        MEP=20,
        
        SAP=21,
        
        CAP=22,
        
        HKE=23,
        
        AUB=24,
        
        CNE=25,
        
        EMI=26,
        
        EUI=27,
        
        SWP=28,
        
        SWT=29,
        
        CNO=30,
        
        CND=31,
        
        CEF=32,
        
        CNI=33,
        
        CRI=34,
        
        CNN=35,
        
        CRN=36,
        
        SGO=37,
        
        UEE=38,
        
        HBM=39,
        
        HTM=40,
        
        DGN=41,
        
        DGR=42,
        
        CAN=43,
        
        CAT=44,
        
        CEN=45,
        
        CIE=46,
        
        CFE=47,
        
        CRU=48,
        
        CNL=49,
        
        CJP=50,
        
        CET=51,
        
        CUN=52,
        
        CUT=53,
        
        CSE=54,
        
        FED=55,
        
        CEA=56,
        
        CRS=57,
        
        EUU=58,
        
        CBL=59,
        
        CGT=60,
        
        CGN=61,
        
        CRE=62,
        
        DGM=63,
        
        CRP=64,
        
        MYR=65,
        
        MYN=66,
        
        NLR=67,
        
        NLN=68,
        
        CAF=69,
        
        CRA=70,
        
        CRB=71,
        
        EUF=72,
        
        CLS=73,
        
        CLY=74,
        
        BEO=75,
        
        BEP=76,
        
        CLZ=77,
        
        HSR=78,
        
        HSS=79,

        UPE=80,

        AEN=81,
        
        AET=82,
        
        CLF=83,
        
        FBA=84,

        CRC=85,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.34234")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.chukou1.com/")]
    public enum OrderExpressState {
        
        Initial,
        
        Submitted,
        
        Received,
        
        Examined,
        
        Pending,
        
        Shipped,
        
        Dispatching,

        Delivered,

        Sended,
    }
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.chukou1.com/", ConfigurationName="Service.CK1Soap")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface CK1Soap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/VerifyUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        VerifyUserResponse VerifyUser(VerifyUserRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddOrderResponse ExpressAddOrderNew(ExpressAddOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddOrderResponse ExpressAddOrder(ExpressAddOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressCompleteOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressCompleteOrderResponse ExpressCompleteOrder(ExpressCompleteOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddPackageNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddPackageResponse ExpressAddPackageNew(ExpressAddPackageNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddPackage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddPackageResponse ExpressAddPackage(ExpressAddPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressGetPackage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressGetPackageResponse ExpressGetPackage(ExpressGetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddCruOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddCruOrderResponse ExpressAddCruOrder(ExpressAddCruOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ExpressAddCruPackage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ExpressAddCruPackageResponse ExpressAddCruPackage(ExpressAddCruPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/InStoreAddOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InStoreAddOrderResponse InStoreAddOrderNew(InStoreAddOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/InStoreAddOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InStoreAddOrderResponse InStoreAddOrder(InStoreAddOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/InStoreCompleteOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InStoreCompleteOrderResponse InStoreCompleteOrder(InStoreCompleteOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/InStoreGetOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InStoreGetOrderNewResponse InStoreGetOrderNew(InStoreGetOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/InStoreGetOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        InStoreGetOrderResponse InStoreGetOrder(InStoreGetOrderRequest request);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CAddOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CAddOrderResponse M2CAddOrderNew(M2CAddOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CAddOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CAddOrderResponse M2CAddOrder(M2CAddOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CAddPaypalOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CAddPaypalOrderResponse M2CAddPaypalOrder(M2CAddPaypalOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CCompleteOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CCompleteOrderResponse M2CCompleteOrder(M2CCompleteOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CGetOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CGetOrderResponse M2CGetOrder(M2CGetOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CGetPackage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CGetPackageResponse M2CGetPackage(M2CGetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/M2CGetShareStock", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        M2CGetShareStockResponse M2CGetShareStock(M2CGetShareStockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreAddOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreAddOrderResponse OutStoreAddOrderNew(OutStoreAddOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreAddOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreAddOrderResponse OutStoreAddOrder(OutStoreAddOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreCompleteOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreCompleteOrderResponse OutStoreCompleteOrder(OutStoreCompleteOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreGetOrderNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreGetOrderNewResponse OutStoreGetOrderNew(OutStoreGetOrderNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreGetOrder", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreGetOrderResponse OutStoreGetOrder(OutStoreGetOrderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreGetOrderPackageNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreGetOrderPackageNewResponse OutStoreGetOrderPackageNew(OutStoreGetOrderPackageNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreGetPackageNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreGetPackageNewResponse OutStoreGetPackageNew(OutStoreGetPackageNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/OutStoreGetPackage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        OutStoreGetPackageResponse OutStoreGetPackage(OutStoreGetPackageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductAddModel", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductAddModelResponse ProductAddModel(ProductAddModelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductGetModel", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductGetModelResponse ProductGetModel(ProductGetModelRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductGetStockNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductGetStockResponse ProductGetStockNew(ProductGetStockNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductGetStock", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductGetStockResponse ProductGetStock(ProductGetStockRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductGetStorageNoNew", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductGetStorageNoResponse ProductGetStorageNoNew(ProductGetStorageNoNewRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/ProductGetStorageNo", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ProductGetStorageNoResponse ProductGetStorageNo(ProductGetStorageNoRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.chukou1.com/GetTracking", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(EntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Product))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Package))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseAddress))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseRequest))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetTrackingResponse GetTracking(GetTrackingRequest request);
    }
}
