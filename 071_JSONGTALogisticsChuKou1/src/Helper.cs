/*
 * Resolves the 出口易 account and service addresses, then calls the service in two ways: a SOAP
 * client bound to SoapURL, and two REST calls (label POST, services GET) authorised with the
 * account's AccountId as a Bearer token. Accounts come from LogisticsClientHelper. GetAccounts
 * copies the stored list, GetAccount picks one from it, and ValidationLogin and OnBuildLabel both
 * go through GetAccount. REST failures become exceptions. With no HTTP response the caller gets
 * NotFoundServiceException. Otherwise the label call raises the service's first error message, and
 * the services call maps 401 to UnlicensedException.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Net;
using System.ServiceModel;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Logistics.ChuKou1.Service;
using JSON.GTA.Logistics.ChuKou1.Views;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.ChuKou1
{
    /// <summary>
    /// 出口易的账号(AccountId 为访问令牌，AccountPassword 为 UserKey)、REST 服务地址与 SOAP(CK1) 客户端
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// REST 服务地址：appSettings ChuKou1ServiceUri，否则为出口易的地址
        /// </summary>
        public static readonly string GetURL = ConfigurationManager.AppSettings["ChuKou1ServiceUri"] ?? "https://openapi.chukou1.cn/";

        /// <summary>
        /// CK1 SOAP 服务地址：appSettings ChuKou1SoapUri，否则为出口易的地址
        /// </summary>
        public static readonly string SoapURL = ConfigurationManager.AppSettings["ChuKou1SoapUri"] ?? "http://api.chukou1.cn/client/ws/v2.1/ck1.asmx";

        /// <summary>
        /// Builds a new client on every call, and the caller owns and closes it.
        /// MaxReceivedMessageSize is raised to int.MaxValue because BasicHttpBinding otherwise
        /// rejects replies larger than 65536 bytes.
        /// </summary>
        public static CK1SoapClient Create()
        {
            return new CK1SoapClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(SoapURL));
        }

        /// <summary>
        /// 保存的出口易账号，没有时为 null
        /// </summary>
        public static ObservableCollection<LogisticsAccount> GetAccounts()
        {
            var accounts = LogisticsClientHelper.GetAccountsClient(LogisticsCompany.出口易专线);
            // A null list stays null rather than becoming an empty collection, so callers must
            // handle both.
            return accounts == null ? null : new ObservableCollection<LogisticsAccount>(accounts);
        }

        /// <summary>
        /// 默认账号，否则第一个账号
        /// </summary>
        public static LogisticsAccount GetAccount()
        {
            var accounts = GetAccounts();
            // For example, with accounts A and B where only B is default, the result is B. If no
            // account is default, it is A. If the list is null or empty, it is null.
            return accounts == null || accounts.Count == 0 ? null : accounts.FirstOrDefault(a => a.IsDefault) ?? accounts[0];
        }

        /// <summary>
        /// 有账号时为 true，否则请用户添加
        /// </summary>
        public static bool ValidationLogin(ViewModels viewModel)
        {
            // Short-circuits, so the login window opens only when no account exists. The result is
            // then whatever the window returns.
            return GetAccount() != null || LoginWindow.ShowWindow(viewModel);
        }

        /// <summary>
        /// 以默认账号的令牌请求标签(v1/directExpressOrders/label)，返回应答的JSON；服务拒绝时抛出其第一个错误
        /// </summary>
        public static byte[] OnBuildLabel(string postData)
        {
            // This is null when no account is stored, so an account must exist before the token is
            // read below.
            var account = GetAccount();
            using (var webClient = new WebClient())
            {
                webClient.Headers.Add("Content-Type", "application/json; charset=utf-8");
                webClient.Headers.Add("Authorization", "Bearer " + account.AccountId);
                try
                {
                    // The body is postData encoded as UTF-8, matching the charset header. The raw
                    // reply bytes are returned unchanged.
                    return webClient.UploadData(GetURL + "v1/directExpressOrders/label", "POST", System.Text.Encoding.UTF8.GetBytes(postData));
                }
                catch (WebException exception)
                {
                    // A null Response means no HTTP reply arrived at all, such as a failed
                    // connection.
                    if (exception.Response == null)
                    {
                        throw new NotFoundServiceException();
                    }
                    using (var reader = new System.IO.StreamReader(exception.Response.GetResponseStream(), System.Text.Encoding.UTF8))
                    {
                        // Expects an error body like {"Errors":[{"Message":"x"}]}, which becomes
                        // Exception("x"). A body without that shape makes parsing or indexing
                        // throw instead.
                        throw new Exception(JObject.Parse(reader.ReadToEnd())["Errors"][0]["Message"].Value<string>());
                    }
                }
            }
        }

        /// <summary>
        /// 出口易的运输方式(渠道)
        /// </summary>
        public static MyTypes[] GetExpressTypes(LogisticsAccount account)
        {
            using (var webClient = new WebClient())
            {
                webClient.Headers.Add("Authorization", "Bearer " + account.AccountId);
                string json;
                try
                {
                    // The bytes are decoded explicitly as UTF-8, so the result does not depend on
                    // WebClient.Encoding.
                    json = System.Text.Encoding.UTF8.GetString(webClient.DownloadData(GetURL + "v1/directExpressOrders/services"));
                }
                catch (WebException ex)
                {
                    var response = ex.Response as HttpWebResponse;
                    // Only 401 maps to UnlicensedException. Any other status, or no response,
                    // becomes NotFoundServiceException.
                    if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new UnlicensedException();
                    }
                    throw new NotFoundServiceException();
                }
                // Each array element maps Code to Value and Name to Name, so
                // {"Code":"X","Name":"Y"} gives Value "X" and Name "Y". A missing key gives null.
                return JArray.Parse(json).Select(s => new MyTypes { Value = s.Value<string>("Code"), Name = s.Value<string>("Name") }).ToArray();
            }
        }

        public static void Open(string fileName)
        {
            LogisticsClientHelper.OpenFile(fileName);
        }
    }
}
