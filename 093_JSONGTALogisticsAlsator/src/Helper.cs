/*
 * Two static helpers. ValidationLogin makes sure a token is stored, prompting through LoginWindow
 * when it is not. Create builds a SOAP client for the carrier's order service over an unsecured
 * basic HTTP binding.
 */
using JSON.GTA.Logistics.Alsator.Service;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics.Alsator
{
    public static class Helper
    {
        public static bool ValidationLogin()
        {
            var user = LogisticsClientHelper.Read(LogisticsCompany.SZicelogistics);
            // 帐号不存在
            if (user == null || user.Length != 1 || string.IsNullOrWhiteSpace(user[0]))
            {
                // Reached on a missing entry, a wrong entry count or a blank token. Returns true
                // only when the window confirms and has saved a token.
                return LoginWindow.ShowWindow();
            }

            return true;
        }

        /// <summary>
        /// 创建连接
        /// </summary>
        /// <returns></returns>
        public static OrderOnlineServiceClient Create()
        {
            var binding = new BasicHttpBinding();
            binding.AllowCookies = false;
            binding.BypassProxyOnLocal = false;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            // In buffered mode MaxBufferSize must match MaxReceivedMessageSize, so both are raised
            // to int.MaxValue together.
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MessageEncoding = WSMessageEncoding.Text;
            binding.TextEncoding = Encoding.UTF8;
            binding.TransferMode = TransferMode.Buffered;
            binding.UseDefaultWebProxy = true;
            // String content is unbounded, but arrays stay capped at 16384 and nesting at depth
            // 32.
            binding.ReaderQuotas = new XmlDictionaryReaderQuotas
            {
                MaxDepth = 32,
                MaxStringContentLength = int.MaxValue,
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxNameTableCharCount = 16384
            };
            // With Mode None, neither transport nor message security is applied, so the message
            // credential settings below have no effect.
            binding.Security = new BasicHttpSecurity
            {
                Mode = BasicHttpSecurityMode.None,
                Transport = new HttpTransportSecurity
                {
                    ClientCredentialType = HttpClientCredentialType.None,
                    ProxyCredentialType = HttpProxyCredentialType.None,
                    Realm = string.Empty
                },
                Message = new BasicHttpMessageSecurity
                {
                    ClientCredentialType = BasicHttpMessageCredentialType.UserName,
                    AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default
                }
            };
            return new OrderOnlineServiceClient(binding, new EndpointAddress("http://api.goto56.com:8086/apic/services/order?wsdl"));
        }
    }
}
