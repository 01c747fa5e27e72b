/*
 * Holds the carrier's endpoint addresses and two shared helpers. One helper sends a POST with the
 * stored API token as a header and returns the reply body. The other checks that an account token
 * is stored and falls back to the login dialog when it is not.
 */
using System.Text;
using System.Net;

namespace JSON.GTA.Logistics.E56
{
    public static class Helper
    {
        // the services' addresses: appSettings E56ServiceUri, else E56's own hosts
        static readonly string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["E56ServiceUri"] ?? "http://12.e56.wang/";
        /// <summary>
        /// Reads the same setting as ServiceUri, so when that setting is present both bases are
        /// equal and only the fallback hosts differ; in that case TrackingNoUrl and
        /// Getordertrackingno point to the same address.
        /// </summary>
        static readonly string TrackingServiceUri = System.Configuration.ConfigurationManager.AppSettings["E56ServiceUri"] ?? "http://ishipper.e56.com/";

        /// <summary>物流类型接口，用于加载要使用的物流渠道</summary>
        public static readonly string LogisticsWaysUrl = ServiceUri + "ishipper/openapi/user/1.2/listShipwayCodes";
        /// <summary>上传订单接口</summary>
        public static readonly string Postorder = ServiceUri + "ishipper/openapi/user/1.2/addOrUpdateOrder";
        /// <summary>面单打印格式，在保存订单操作返回的JSON数据里LabelType字段值</summary>
        public static readonly string PrintFormat = ServiceUri + "ishipper/openapi/user/1.2/printOrderByLabelType";
        public static readonly string TrackingNoUrl = ServiceUri + "ishipper/openapi/user/1.2/getOrderTrackingNo";
        public static readonly string Deleteorder = ServiceUri + "ishipper/openapi/user/1.2/deleteorder";
        public static readonly string Getordertrackingno = TrackingServiceUri + "ishipper/openapi/user/1.2/getOrderTrackingNo";

        public static string DownloadString(string uri, string[] datas)
        {
            System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
            webRequest.Method = "Post";
            webRequest.Headers.Add("Content", "text/xml;charset=UTF-8");
            webRequest.Headers.Add("version", "1.0");
            // Only datas[0] is used, and this line is outside the try. The caller must therefore
            // pass at least one element, or an index exception is thrown before any request is
            // sent.
            webRequest.Headers.Add("APIToken", datas[0]);
            try
            {
                // Only headers are sent; no request body is written. Any failure while getting or
                // reading the response, including an error status, becomes
                // NotFoundServiceException.
                using (System.Net.WebResponse webResp = webRequest.GetResponse())
                {
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(webResp.GetResponseStream(), Encoding.UTF8))
                    {
                        return streamReader.ReadToEnd();
                    }
                }
            }
            catch
            {
                throw new NotFoundServiceException();
            }
        }

        public static bool ValidationLogin()
        {
            string[] logisticsToken = LogisticsClientHelper.Read(LogisticsCompany.E56);
            // A token is accepted when one or two entries are stored and the first is non-blank;
            // the second entry is never inspected here.
            if (logisticsToken != null && (logisticsToken.Length == 1 || logisticsToken.Length == 2) && !string.IsNullOrWhiteSpace(logisticsToken[0]))
                return true;
            else
                return LoginWindow.ShowWindow();
        }
    }
}
