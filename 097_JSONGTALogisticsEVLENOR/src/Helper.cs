/*
 * Builds the SOAP client for the logistics API and checks that the credential pair read by
 * CusIdAndToken is present, opening the login window when it is not. Callers read that pair and
 * pass its two values into service calls made on the client.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Xml;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.EVLENOR.Service;

namespace JSON.GTA.Logistics.EVLENOR
{
    public static class Helper
    {
        internal static LosAPIServiceSoapClient Create()
        {
            // Each call builds a fresh binding and client; nothing is cached here.
            var httpBinding = new BasicHttpBinding();

            httpBinding.AllowCookies = false;
            httpBinding.BypassProxyOnLocal = false;
            httpBinding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            // Buffer and message size limits are raised to int.MaxValue so large responses fit
            // within the binding's limits.
            httpBinding.MaxBufferSize = int.MaxValue;
            httpBinding.MaxBufferPoolSize = int.MaxValue;
            httpBinding.MaxReceivedMessageSize = int.MaxValue;
            httpBinding.MessageEncoding = WSMessageEncoding.Text;
            httpBinding.TextEncoding = System.Text.Encoding.UTF8;
            httpBinding.TransferMode = TransferMode.Buffered;
            httpBinding.UseDefaultWebProxy = true;
            httpBinding.ReaderQuotas = new XmlDictionaryReaderQuotas()
            {
                MaxDepth = 32,
                MaxStringContentLength = int.MaxValue,
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxNameTableCharCount = 16384
            };

            // With Mode set to None, the Transport and Message settings that follow are not
            // applied.
            httpBinding.Security = new BasicHttpSecurity() { Mode = BasicHttpSecurityMode.None };
            httpBinding.Security.Transport = new HttpTransportSecurity() { ClientCredentialType = HttpClientCredentialType.None, ProxyCredentialType = HttpProxyCredentialType.None, Realm = "" };
            httpBinding.Security.Message = new BasicHttpMessageSecurity() { ClientCredentialType = BasicHttpMessageCredentialType.UserName, AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default };
            return new LosAPIServiceSoapClient(httpBinding, new EndpointAddress("http://losapi.example/LosAPIService.asmx"));
        }
        internal static bool ValidationLogin()
        {
            var values = CusIdAndToken();
            // Passes only with exactly two non-blank values; otherwise the login window's result
            // decides whether the caller may proceed.
            if (values != null && values.Length == 2 && !string.IsNullOrWhiteSpace(values[0]) && !string.IsNullOrWhiteSpace(values[1]))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }

        public static string[] CusIdAndToken()
        {
            // Index 0 and 1 of this array become the first two arguments of service calls such as
            // GetPlaceList.
            return LogisticsClientHelper.Read(LogisticsCompany.BelvoTo);
        }
    }
}
