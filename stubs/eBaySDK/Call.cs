// Stand-in for the eBay .NET SDK (eBay.Service.Call): the sign-in calls the program makes.
using System;
using System.Xml.Serialization;
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;

namespace eBay.Service.Core.Soap
{
    public class GetSessionIDRequestType : AbstractRequestType
    {
        public string RuName { get; set; }
    }

    public class GetSessionIDResponseType : AbstractResponseType
    {
        public string SessionID { get; set; }
    }

    public class FetchTokenRequestType : AbstractRequestType
    {
        public string SessionID { get; set; }
    }

    public class FetchTokenResponseType : AbstractResponseType
    {
        public string eBayAuthToken { get; set; }

        public DateTime HardExpirationTime { get; set; }
    }
}

namespace eBay.Service.Call
{
    /// <summary>
    /// A call made with an ApiContext (its SoapApiServerUrl and token).
    /// </summary>
    public abstract class ApiCall
    {
        protected ApiCall(ApiContext context)
        {
            ApiContext = context;
        }

        public ApiContext ApiContext { get; private set; }

        protected TResponse Execute<TResponse>(string callName, AbstractRequestType request) where TResponse : AbstractResponseType
        {
            request.Version = ApiContext.Version;
            var response = XmlCall.Post<TResponse>(ApiContext.SoapApiServerUrl, callName, request, ApiContext.ApiCredential.eBayToken, ApiContext.Timeout);
            if (response.Ack == AckCodeType.Failure)
            {
                string message = response.Errors.Count > 0 ? response.Errors[0].LongMessage : callName;
                throw new ApiException(message) { Errors = response.Errors };
            }
            return response;
        }
    }

    public class GetSessionIDCall : ApiCall
    {
        public GetSessionIDCall(ApiContext context)
            : base(context)
        {
        }

        public string GetSessionID(string ruName)
        {
            return Execute<GetSessionIDResponseType>("GetSessionID", new GetSessionIDRequestType { RuName = ruName }).SessionID;
        }
    }

    public class FetchTokenCall : ApiCall
    {
        public FetchTokenCall(ApiContext context)
            : base(context)
        {
        }

        public DateTime HardExpirationTime { get; private set; }

        public string FetchToken(string sessionID)
        {
            var response = Execute<FetchTokenResponseType>("FetchToken", new FetchTokenRequestType { SessionID = sessionID });
            HardExpirationTime = response.HardExpirationTime;
            return response.eBayAuthToken;
        }
    }
}
