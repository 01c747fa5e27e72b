#pragma warning disable 1591
namespace NORSALIO.Plugins.CaptureData.com.ebay.developer {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>
    /// eBay Shopping API 的 SOAP 客户端（由服务的 WSDL 生成的代理中采集用到的部分）
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="ShoppingBinding", Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class Shopping : SoapHttpClientProtocol {

        public Shopping() {
            // Default endpoint; Url can be changed after construction.
            this.Url = "http://open.api.ebay.com/shopping";
        }

        [SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Bare)]
        [return: XmlElementAttribute("GetSingleItemResponse", Namespace="urn:ebay:apis:eBLBaseComponents")]
        public GetSingleItemResponseType GetSingleItem([XmlElementAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")] GetSingleItemRequestType GetSingleItemRequest) {
            // Invoke serializes the argument as the message body and returns the deserialized
            // results, with the response in the first element.
            object[] results = this.Invoke("GetSingleItem", new object[] { GetSingleItemRequest });
            return ((GetSingleItemResponseType)(results[0]));
        }
    }

    [XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class GetSingleItemRequestType {

        public string ItemID { get; set; }

        public string IncludeSelector { get; set; }
    }

    [XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class GetSingleItemResponseType {

        public string Ack { get; set; }

        public SimpleItemType Item { get; set; }
    }

    [XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class SimpleItemType {

        public string ItemID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string PrimaryCategoryID { get; set; }

        public string PrimaryCategoryName { get; set; }

        public AmountType ConvertedCurrentPrice { get; set; }

        /// <summary>
        /// Each repeated PictureURL element becomes one array entry, with no wrapping container
        /// element.
        /// </summary>
        [XmlElementAttribute("PictureURL")]
        public string[] PictureURL { get; set; }

        /// <summary>
        /// ItemSpecifics is a container element whose children are NameValueList elements.
        /// </summary>
        [XmlArrayItemAttribute("NameValueList", IsNullable=false)]
        public NameValueListType[] ItemSpecifics { get; set; }
    }

    [XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class AmountType {

        /// <summary>
        /// currencyID is read from an attribute and Value from the element text, as in
        /// &lt;ConvertedCurrentPrice currencyID="USD"&gt;9.99&lt;/ConvertedCurrentPrice&gt;.
        /// </summary>
        [XmlAttributeAttribute()]
        public string currencyID { get; set; }

        [XmlTextAttribute()]
        public double Value { get; set; }
    }

    [XmlTypeAttribute(Namespace="urn:ebay:apis:eBLBaseComponents")]
    public partial class NameValueListType {

        public string Name { get; set; }

        /// <summary>
        /// A name can carry several Value elements, and each one becomes one array entry.
        /// </summary>
        [XmlElementAttribute("Value")]
        public string[] Value { get; set; }
    }
}
#pragma warning restore 1591
