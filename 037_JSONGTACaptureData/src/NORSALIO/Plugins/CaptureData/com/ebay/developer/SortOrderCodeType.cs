#pragma warning disable 1591
namespace NORSALIO.Plugins.CaptureData.com.ebay.developer {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.1433")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public enum SortOrderCodeType {   
        
        Ascending,
        
        Descending,
        
        CustomCode,
    }
}
#pragma warning restore 1591
