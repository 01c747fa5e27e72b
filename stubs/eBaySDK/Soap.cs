// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): the request, response and data types the program uses,
// and eBayAPIInterfaceService, which sends each call as XML to its Url (see XmlCall).
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using eBay.Service.Core.Sdk;

namespace eBay.Service.Core.Soap
{
    public enum AckCodeType { Success, Failure, Warning, PartialFailure, CustomCode }

    public enum SeverityCodeType { Error, Warning, CustomCode }

    public enum WarningLevelCodeType { Low, High }

    public enum ErrorClassificationCodeType { RequestError, SystemError, CustomCode }

    public enum ErrorLanguageCodeType { en_US, de_AT, de_CH, de_DE, en_AU, en_CA, en_GB, en_SG, en_IE, en_IN, es_ES, fr_BE, fr_CA, fr_FR, it_IT, nl_BE, nl_NL, en_HK, pl_PL, zh_CN, zh_HK, CustomCode }

    public enum SiteCodeType { US, Canada, UK, Australia, Austria, Belgium_French, France, Germany, Italy, Belgium_Dutch, Netherlands, Spain, Switzerland, Taiwan, eBayMotors, HongKong, Singapore, India, China, Ireland, Malaysia, Philippines, Poland, Sweden, CustomCode, CanadaFrench }

    public class ErrorType
    {
        public string ShortMessage { get; set; }

        public string LongMessage { get; set; }

        public string ErrorCode { get; set; }

        public SeverityCodeType SeverityCode { get; set; }

        public ErrorClassificationCodeType ErrorClassification { get; set; }
    }

    public class ErrorTypeCollection : List<ErrorType>
    {
    }

    public class CustomSecurityHeaderType
    {
        public string eBayAuthToken { get; set; }
    }

    public enum DetailLevelCodeType { ReturnAll, ItemReturnDescription, ItemReturnAttributes, ItemReturnCategories, ReturnSummary, ReturnHeaders, ReturnMessages, CustomCode }

    public class DetailLevelCodeTypeCollection : List<DetailLevelCodeType>
    {
        public DetailLevelCodeTypeCollection()
        {
        }

        public DetailLevelCodeTypeCollection(DetailLevelCodeType[] items)
            : base(items)
        {
        }
    }

    public abstract class AbstractRequestType
    {
        public string Version { get; set; }

        [XmlElement("DetailLevel")]
        public DetailLevelCodeTypeCollection DetailLevel { get; set; }

        public string ErrorLanguage { get; set; }

        public WarningLevelCodeType WarningLevel { get; set; }

        [XmlIgnore]
        public bool WarningLevelSpecified { get; set; }
    }

    public abstract class AbstractResponseType
    {
        protected AbstractResponseType()
        {
            Errors = new ErrorTypeCollection();
        }

        public DateTime Timestamp { get; set; }

        public AckCodeType Ack { get; set; }

        [XmlIgnore]
        public bool AckSpecified { get; set; }

        [XmlElement("Errors")]
        public ErrorTypeCollection Errors { get; set; }
    }

    public class ShipmentTrackingDetailsType
    {
        public string ShippingCarrierUsed { get; set; }

        public string ShipmentTrackingNumber { get; set; }
    }

    public class ShipmentTrackingDetailsTypeCollection : List<ShipmentTrackingDetailsType>
    {
    }

    public class ShipmentType
    {
        [XmlElement("ShipmentTrackingDetails")]
        public ShipmentTrackingDetailsTypeCollection ShipmentTrackingDetails { get; set; }
    }

    public class CompleteSaleRequestType : AbstractRequestType
    {
        public string OrderID { get; set; }

        public string OrderLineItemID { get; set; }

        public bool Shipped { get; set; }

        public ShipmentType Shipment { get; set; }
    }

    public class CompleteSaleResponseType : AbstractResponseType
    {
    }

    /// <summary>
    /// The service proxy: each call is sent as XML to Url with the token of RequesterCredentials.
    /// </summary>
    public partial class eBayAPIInterfaceService
    {
        public string Url { get; set; }

        public int Timeout { get; set; }

        public System.Net.ICredentials Credentials { get; set; }

        public CustomSecurityHeaderType RequesterCredentials { get; set; }

        protected TResponse Call<TResponse>(string callName, AbstractRequestType request)
        {
            // Credentials is never passed on here, only the token and Timeout; the SDK's SOAP
            // proxy applies Credentials to its HTTP requests.
            return XmlCall.Post<TResponse>(Url, callName, request, RequesterCredentials == null ? null : RequesterCredentials.eBayAuthToken, Timeout);
        }

        public CompleteSaleResponseType CompleteSale(CompleteSaleRequestType request)
        {
            return Call<CompleteSaleResponseType>("CompleteSale", request);
        }
    }
}
