/*
 * Gathers static helpers for the SF Express module: a login check, reading and writing config
 * files by name, and building a WCF client for the carrier's web service. Config files are stored
 * as name.config under Logistics/Config beside the executable. That folder is created on first
 * access, so reads and writes never meet a missing directory. ValidationLogin looks at credentials
 * stored through LogisticsClientHelper and falls back to the login dialog.
 */
using System.Windows;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.IO.Compression;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.SFExpress;
using JSON.GTA.Logistics.SFExpress.Service;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace JSON.GTA.Logistics.SFExpress
{
    /// <summary>
    /// 帮助类
    /// </summary>
    public static class Helper
    {
        public static bool ValidationLogin()
        {
            string[] data = LogisticsClientHelper.Read(LogisticsCompany.SF);
            // Stored credentials count as present when there are two or three lines and the first
            // two, which LoginWindow saves as the customer code and account key, are not blank.
            // Otherwise the login dialog's OK or cancel result decides the outcome.
            if (data != null && (data.Length >= 2 && data.Length <= 3) && !string.IsNullOrWhiteSpace(data[0]) && !string.IsNullOrWhiteSpace(data[1]))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }

        /// <summary>
        /// Returns every line of the file, or null when reading fails for any reason, such as the
        /// file not existing yet.
        /// </summary>
        public static string[] Read(string name)
        {
            try
            {
                return System.IO.File.ReadAllLines(GetConfigFile(name));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Overwrites the file, writing each value as one line in the given order.
        /// </summary>
        public static void Save(string name, params string[] datas)
        {
            System.IO.File.WriteAllLines(GetConfigFile(name), datas);
        }

        private static string GetConfigFile(string name)
        {
            return System.IO.Path.Combine(GetConfigPath(), name + ".config");
        }

        private static string GetConfigPath()
        {
            string path = Path.Combine(AppUtility.ExecPath, "Logistics", "Config");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

         //公共接口部分
        public static Service.ServiceClient Create()
        {
            // Builds a plain-text UTF-8 SOAP binding with buffered transfer and security mode
            // None. Message size limits are raised to int.MaxValue so large responses are not
            // rejected by the default limits. The reader quotas cap nesting at 32 levels and
            // arrays and name tables at 16384.
            BasicHttpBinding httpBinding = new BasicHttpBinding();
            httpBinding.AllowCookies = false;
            httpBinding.BypassProxyOnLocal = false;
            httpBinding.HostNameComparisonMode = System.ServiceModel.HostNameComparisonMode.StrongWildcard;
            httpBinding.MaxBufferSize = int.MaxValue;
            httpBinding.MaxBufferPoolSize = int.MaxValue;
            httpBinding.MaxReceivedMessageSize = int.MaxValue;
            httpBinding.MessageEncoding = WSMessageEncoding.Text;
            httpBinding.TextEncoding = Encoding.UTF8;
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

            httpBinding.Security = new BasicHttpSecurity()
            {
                Mode = BasicHttpSecurityMode.None
            };

            httpBinding.Security.Transport = new HttpTransportSecurity()
            {
                ClientCredentialType = HttpClientCredentialType.None,
                ProxyCredentialType = HttpProxyCredentialType.None,
                Realm = string.Empty
            };

            httpBinding.Security.Message = new BasicHttpMessageSecurity()
            {
                ClientCredentialType = BasicHttpMessageCredentialType.UserName,
                AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default
            };

            // Each call returns a new client, and nothing here closes it.
            return new ServiceClient(httpBinding, new EndpointAddress("http://sfapi.trackmeeasy.com/ruserver/webservice/er/sfexpressService?wsdl"));

        }       
    }
}
