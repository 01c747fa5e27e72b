// Stand-in for the eBay .NET SDK (eBay.Service.Core.Sdk): only the members the program calls.
// A call is sent as the XML request document (root <CallName>Request, namespace urn:ebay:apis:eBLBaseComponents)
// by HTTP POST to the server address the program gives, and the <CallName>Response document is read back.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace eBay.Service.Core.Sdk
{
    /// <summary>
    /// The server address, keys and token of the calls made through it.
    /// </summary>
    public class ApiContext
    {
        public ApiContext()
        {
            ApiCredential = new ApiCredential();
            Timeout = 90000;
        }

        public ApiCredential ApiCredential { get; set; }

        public string SoapApiServerUrl { get; set; }

        /// <summary>
        /// The picture service's address (UploadSiteHostedPictures)
        /// </summary>
        public string EPSServerUrl { get; set; }

        public string SignInUrl { get; set; }

        public string RuName { get; set; }

        public string Version { get; set; }

        public int Timeout { get; set; }

        public eBay.Service.Core.Soap.ErrorLanguageCodeType ErrorLanguage { get; set; }

        public ApiLogManager ApiLogManager { get; set; }

        public eBay.Service.Core.Soap.SiteCodeType Site { get; set; }
    }

    public class ApiCredential
    {
        public ApiCredential()
        {
            ApiAccount = new ApiAccount();
        }

        public ApiAccount ApiAccount { get; set; }

        public string eBayToken { get; set; }
    }

    public class ApiAccount
    {
        public string Developer { get; set; }

        public string Application { get; set; }

        public string Certificate { get; set; }
    }

    /// <summary>
    /// Keeps nothing: logging is not part of the stand-in.
    /// </summary>
    public class ApiLogManager
    {
    }

    /// <summary>
    /// A call answered with Ack Failure.
    /// </summary>
    public class ApiException : Exception
    {
        public ApiException(string message)
            : base(message)
        {
        }

        public eBay.Service.Core.Soap.ErrorTypeCollection Errors { get; set; }
    }

    /// <summary>
    /// The XML exchange every call of the stand-in makes.
    /// </summary>
    public static class XmlCall
    {
        public const string Namespace = "urn:ebay:apis:eBLBaseComponents";

        public static TResponse Post<TResponse>(string url, string callName, object request, string token, int timeout)
        {
            var body = new StringBuilder();
            using (var writer = XmlWriter.Create(body, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                var serializer = new XmlSerializer(request.GetType(), new XmlRootAttribute(callName + "Request") { Namespace = Namespace });
                serializer.Serialize(writer, request);
            }
            string xml = body.ToString();
            if (!string.IsNullOrEmpty(token))
            {
                int end = xml.IndexOf('>') + 1;
                xml = xml.Substring(0, end) + "<RequesterCredentials><eBayAuthToken>" + SecurityElement(token) + "</eBayAuthToken></RequesterCredentials>" + xml.Substring(end);
            }
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "text/xml";
            req.Timeout = timeout > 0 ? timeout : 90000;
            req.Headers.Add("X-EBAY-API-CALL-NAME", callName);
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            using (Stream s = req.GetRequestStream())
                s.Write(bytes, 0, bytes.Length);
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
            {
                var serializer = new XmlSerializer(typeof(TResponse), new XmlRootAttribute(callName + "Response") { Namespace = Namespace });
                return (TResponse)serializer.Deserialize(reader);
            }
        }

        static string SecurityElement(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
