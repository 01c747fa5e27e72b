/*
 * Shared helpers for the carrier plug-in: a login check that prompts only when stored credentials
 * are incomplete, and a factory for the SOAP web service client. The login check and its callers
 * read the same two-element credential array from CusIdAndToken, which LoginWindow writes. Callers
 * shown here each create their own client through Create and dispose it after use.
 */
using JSON.GTA.Logistics.CalraNo.Properties;
using JSON.GTA.Logistics.CalraNo.Service;

using System.ServiceModel;

namespace JSON.GTA.Logistics.CalraNo
{
    /// <summary>
    /// PFC物流助手方法
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 打印面单地址
        /// </summary>
        public static readonly string printUrl = "http://www.calrano.com/Manage/PrintPage/Print_PDF.aspx";

        /// <summary>
        /// 验证是否已登录，未登录时弹出登录窗口
        /// </summary>
        /// <returns></returns>
        public static bool ValidationLogin()
        {
            var arr = new CusIdAndToken().CusIdToken;

            // Both entries must be present and non-blank. Otherwise the login dialog decides,
            // returning true only when the user confirms with filled-in fields.
            if (arr != null && arr.Length == 2 && !string.IsNullOrWhiteSpace(arr[0]) && !string.IsNullOrWhiteSpace(arr[1]))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }

        /// <summary>
        /// 创建一个API客户端
        /// </summary>
        /// <returns></returns>
        internal static APIWebServiceSoapClient Create()
        {
            // The binding is configured entirely in code and passed with the address to the client
            // constructor, so no endpoint section in an application config file is consulted.
            var binding = new BasicHttpBinding();
            binding.AllowCookies = false;
            binding.BypassProxyOnLocal = false;
            binding.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            // Buffer and message size limits are raised to int.MaxValue, so large responses are
            // not rejected by the default 64 KB received-message quota.
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxBufferPoolSize = int.MaxValue;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MessageEncoding = WSMessageEncoding.Text;
            binding.TextEncoding = System.Text.Encoding.UTF8;
            binding.TransferMode = TransferMode.Buffered;
            binding.UseDefaultWebProxy = true;
            // Of the reader quotas, only string content length is lifted to int.MaxValue. Depth,
            // array length, bytes per read and name table size keep values equal to the usual
            // defaults.
            binding.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas
            {
                MaxDepth = 32,
                MaxStringContentLength = int.MaxValue,
                MaxArrayLength = 16384,
                MaxBytesPerRead = 4096,
                MaxNameTableCharCount = 16384,
            };
            binding.Security = new BasicHttpSecurity();
            // Mode None sends plain SOAP over HTTP, so the transport and message credential
            // settings that follow are not applied.
            binding.Security.Mode = BasicHttpSecurityMode.None;
            binding.Security.Transport = new HttpTransportSecurity();
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.Security.Transport.Realm = "";
            binding.Security.Message = new BasicHttpMessageSecurity();
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;

            return new APIWebServiceSoapClient(binding, new EndpointAddress("http://calrano.com/webservice/APIWebService.asmx"));
        }
    }
}
