/*
 * Talks to the WishPost API and manages the locally stored accounts that supply its tokens.
 * GetToken and GetGetTokenByRefrsh build an XML body and send it through PostWebRequest. A status
 * other than 0 becomes an exception whose text comes from GetError; success returns access token,
 * refresh token and name, the first three values of the four-line group WriteAccounts stores.
 * GetAccounts reads those groups back, and GetPintPdfUrl, through GetPostData, uses the selected
 * account's access token to request a label PDF link. ValidationLogin opens the authorization
 * window when nothing is stored.
 */
namespace JSON.GTA.Logistics.WishMail
{
    using System.Collections.Generic;
    using System.IO;
    using JSON.GTA.Utilities;
    using JSON.GTA.ControlLibrary;
    using System;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml;
    using System.Collections.ObjectModel;
    public static class Helper
    {
       // WishPost的地址：appSettings WishMailServiceUri，未设置时为WishPost的地址
       public static readonly string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["WishMailServiceUri"] ?? "https://www.wishpost.cn/";

       /// <summary>
       /// These addresses are built once when the class is first used, so changing the appSetting
       /// afterwards has no effect until the process restarts.
       /// </summary>
       public static readonly string getPostUri = ServiceUri + "api/v2/create_order";

       public static readonly string getPostPrintUri = ServiceUri + "api/v2/generate_label";

       public static readonly string getPostStatus = ServiceUri + "api/v3/order_status";

       /// <summary>
       /// The warehouse list comes from the program's own API host, not from ServiceUri.
       /// </summary>
       public static readonly string getwarehouseUri = JSON.GTA.Utilities.WebUtility.GetApiUri() + "/Data//WishMailWarehouse.xml";

       /// <summary>
       /// Token endpoints: refreshUrl is used by GetGetTokenByRefrsh and accessUrl by GetToken.
       /// </summary>
       private static readonly string refreshUrl = ServiceUri + "api/v2/oauth/refresh_token";

       private static readonly string accessUrl = ServiceUri + "api/v2/oauth/access_token";

       /// <summary>
       /// Sent as redirect_uri only in the authorization-code exchange; the refresh request does
       /// not include it.
       /// </summary>
       private const string redirectUri = "https://www.shipping-portal.example/Login/apilogin.aspx";

       /// <summary>
       /// Client credentials placed in both token request bodies.
       /// </summary>
       public const string ClientId = "YOUR_CLIENT_ID";

       public const string ClientSecret = "YOUR_CLIENT_SECRET";

       public static ILog Logger = LogProvider.GetCurrentClassLogger();

       /// <summary>
       /// Writes one info entry joining the API name, the request text and the response object's
       /// string form.
       /// </summary>
       public static void LoggerInfo(string apiName, string dictParam, object reponse)
       {
           Logger.Info(string.Format("wish邮请求参数：{0} => {1} ---> wish邮返回结果：{2}", apiName, dictParam, reponse));
       }

       /// <summary>
       /// Returns the raw stored lines for the WishMail account, or null when
       /// LogisticsClientHelper.Read gives null.
       /// </summary>
       public static string[] GetAccount()
       {
           string[] str = LogisticsClientHelper.Read(LogisticsCompany.WishMail);
           if (str != null)
           {
               return str;
           }
           return null;
       }
       /// <summary>
       /// 验证登录
       /// </summary>
       /// <returns></returns>
       public static bool ValidationLogin()
       {
           // With no stored data the user must authorize first, and the window's result decides
           // validity; any stored data is accepted without checking token expiry.
           var user = GetAccount();
           if (user == null)
           {
               return WishAuthorization.ShowWindow();
           }
           else
           {
               return true;
           }
       }
       /// <summary>
       /// Posts the body in the given encoding and returns the whole response text. The reply is
       /// decoded with Encoding.Default whatever dataEncode is, and any failure, including a
       /// WebException for an error status, reaches the caller.
       /// </summary>
       public static string PostWebRequest(string postUrl, string paramData, Encoding dataEncode)

       {

           string ret = string.Empty;

           try

           {
               RequestHelper.CreateSecurityProtocol();
               byte[] byteArray = dataEncode.GetBytes(paramData); //转化

               HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
               webReq.ProtocolVersion = HttpVersion.Version10; //不带这个属性的话会报错
               webReq.KeepAlive = true;
               webReq.Credentials = CredentialCache.DefaultCredentials;
               // Timeouts are in milliseconds: 120 seconds to get the response and 100 seconds for
               // each stream read or write.
               webReq.ReadWriteTimeout = 100000;
               webReq.Timeout = 120000;//超时时间
               webReq.Method = "POST";

               webReq.ContentType = "application/x-www-form-urlencoded";

               // ContentLength must be the encoded byte count, not the string length; for example,
               // a Chinese character takes more than one byte in UTF-8.
               webReq.ContentLength = byteArray.Length;

               Stream newStream = webReq.GetRequestStream();

               newStream.Write(byteArray, 0, byteArray.Length);//写入参数

               newStream.Close();

               HttpWebResponse response = (HttpWebResponse)webReq.GetResponse();

               StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.Default);

               ret = sr.ReadToEnd();

               sr.Close();

               response.Close();

               newStream.Close();

           }

           catch (Exception ex)

           {

               throw ex;

           }

           return ret;



       }
       private static bool CheckValidationResult(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain,
               System.Net.Security.SslPolicyErrors errors)
       {
           return errors == System.Net.Security.SslPolicyErrors.None;
       }
       /// <summary>
       /// Builds the authorization-code exchange body; the values are inserted verbatim between the
       /// element tags.
       /// </summary>
       private static string GetAccessData(string clientId, string clientSecret, string code)
       {
           StringBuilder sb = new StringBuilder();
           sb.Append("<?xml version=\"1.0\" ?>");
           sb.Append("<root>");
           sb.AppendFormat("<client_id>{0}</client_id>", clientId);
           sb.AppendFormat("<client_secret>{0}</client_secret>", clientSecret);
           sb.AppendFormat("<redirect_uri>{0}</redirect_uri>", redirectUri);
           sb.Append("<grant_type>authorization_code</grant_type>");
           sb.AppendFormat("<code>{0}</code>", code);
           sb.Append("</root>");
           return sb.ToString();
       }
       /// <summary>
       /// Same layout as GetAccessData but with grant_type refresh_token and no redirect_uri.
       /// </summary>
       private static string GetAccessDataByRrfrsh(string clientId, string clientSecret, string refrsh)
       {
           StringBuilder sb = new StringBuilder();
           sb.Append("<?xml version=\"1.0\" ?>");
           sb.Append("<root>");
           sb.AppendFormat("<client_id>{0}</client_id>", clientId);
           sb.AppendFormat("<client_secret>{0}</client_secret>", clientSecret);
           sb.AppendFormat("<refresh_token>{0}</refresh_token>", refrsh);
           sb.Append("<grant_type>refresh_token</grant_type>");
           sb.Append("</root>");
           return sb.ToString();
       }
       /// <summary>
       /// Exchanges a refresh token for a new token pair and returns {access token, refresh token,
       /// name}; the name is passed through unchanged so the caller can store it with the tokens.
       /// </summary>
       public static string[] GetGetTokenByRefrsh(string refresh,string name)
       {
           try
           {
               string postData = GetAccessDataByRrfrsh(ClientId, ClientSecret, refresh);
               string retData = PostWebRequest(refreshUrl, postData,Encoding.Default);
               if (retData != null)
               {
                   var doc = new XmlDocument();
                   doc.LoadXml(retData);
                   var statusnode = doc.GetElementInnerText("status");
                   // The API signals success only with status 0; any other value becomes an
                   // exception carrying GetError's text.
                   if (statusnode == "0")
                   {
                       var access_token = doc.GetElementInnerText("access_token");
                       var refreshToken = doc.GetElementInnerText("refresh_token");
                       return new[] { access_token, refreshToken, name };
                   }
                   else
                   {
                       throw new Exception(GetError(statusnode));
                   }
               }
               else
               {
                   throw new Exception("result为空");
               }
           }
           catch (WebException ex)
           {
               if (ex.Response != null)
               {
                   using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                   {
                       string errorData = reader.ReadToEnd();

                       if (!string.IsNullOrWhiteSpace(errorData))
                       {
                           // The exception thrown here is caught by its own catch and rethrown
                           // with the same message; if the body is not XML, the parse error's
                           // message is used instead.
                           try
                           {
                               var doc = new XmlDocument();
                               doc.LoadXml(errorData);
                               throw new Exception(GetError(doc.GetElementInnerText("status")));
                           }
                           catch (Exception innerEx)
                           {
                               throw new Exception(innerEx.Message);
                           }
                       }
                       else
                       {
                           throw new Exception(ex.Response.ToString());
                       }
                   }
               }
               else
               {
                   throw new Exception(ex.Message);
               }
           }
           catch (Exception ex)
           {
               throw new Exception(ex.Message);
           }
       }
       /// <summary>
       /// Maps a WishPost status code to a message. For example, "1007" gives
       /// "错误代码：1007,错误信息：访问令牌过期"; any unlisted code, null included, falls to the default text.
       /// </summary>
       public static string GetError(string code)
       {
           string error = string.Empty;
           switch (code)
           {
               case "1001":
                   error = "缺少参数";
                   break;
               case "1007":
                   error = "访问令牌过期";
                   break;
               case "1008":
                   error = "访问令牌吊销";
                   break;
               case "1009":
                   error = "授权码已过期";
                   break;
               case "1010":
                   error = "访问令牌兑换";
                   break;
               case "4000":
                   error = "越权存取";
                   break;
               case "9000":
                   error = "未知错误";
                   break;
               default:
                   error = "位置错误";
                   break;
           }
           return string.Format("错误代码：{0},错误信息：{1}", code, error);

       }
       /// <summary>
       /// Exchanges an authorization code for tokens, with the same result and error handling as
       /// GetGetTokenByRefrsh but posting to the access-token endpoint.
       /// </summary>
       public static string[] GetToken(string code,string name)
       {
           try
           {
               string postData = GetAccessData(ClientId, ClientSecret, code);
               string retData = PostWebRequest(accessUrl, postData,Encoding.Default);
               if (retData != null)
               {
                   var doc = new XmlDocument();
                   doc.LoadXml(retData);
                   var statusnode = doc.GetElementInnerText("status");
                   if (statusnode == "0")
                   {
                       var access_token = doc.GetElementInnerText("access_token");
                       var refreshToken = doc.GetElementInnerText("refresh_token");
                       return new[] { access_token, refreshToken, name };
                   }
                   else
                   {
                       throw new Exception(GetError(statusnode));
                   }

               }
               else
               {
                   throw new Exception("result为空");
               }
           }
           catch (WebException ex)
           {
               if (ex.Response != null)
               {
                   using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                   {
                       string errorData = reader.ReadToEnd();

                       if (!string.IsNullOrWhiteSpace(errorData))
                       {
                           try
                           {
                               var doc = new XmlDocument();
                               doc.LoadXml(errorData);
                               throw new Exception(GetError(doc.GetElementInnerText("status")));
                           }
                           catch (Exception innerEx)
                           {
                               throw new Exception(innerEx.Message);
                           }
                       }
                       else
                       {
                           throw new Exception(ex.Response.ToString());
                       }
                   }
               }
               else
               {
                   throw new Exception(ex.Message);
               }
           }
           catch (Exception ex)
           {
               throw new Exception(ex.Message);
           }
       }
       /// <summary>
       /// 查询打印地址
       /// </summary>
       /// <param name="printLang">打印语言</param>
       /// <param name="printCode">打印尺寸</param>
       /// <param name="trackNums">追踪号</param>
       /// <returns></returns>
       public static string GetPintPdfUrl(string printLang, string printCode, string[] trackNums)
       {
           // Posts the label request as UTF-8 XML and reads the reply as UTF-8; transport errors
           // from UploadData are not caught here and reach the caller.
           using (var webClient = new WebClient())
           {
               webClient.Headers.Add("Content-Type", "text/xml;charset=utf-8; Charset=UTF-8");
               var response = System.Text.Encoding.UTF8.GetString(webClient.UploadData(getPostPrintUri, "POST", System.Text.Encoding.UTF8.GetBytes(GetPostData(printLang, printCode, trackNums))));
               XmlDocument doc = new XmlDocument();
               doc.LoadXml(response);
               // Status 0 yields the PDF link; otherwise the exception text carries the status and
               // the server's error_message on separate lines.
               if (doc.GetElementInnerText("status") == "0")
               {
                   return doc.GetElementInnerText("PDF_URL");
               }
               else
               {
                   throw new Exception("status:" + doc.GetElementInnerText("status") + "\r\n" + doc.GetElementInnerText("error_message"));
               }
           }
       }

       /// <summary>
       /// Builds the label request from the selected account's access token, the language and size
       /// codes, and one barcode element per tracking number in array order.
       /// </summary>
       private static string GetPostData(string printLang, string printCode, string[] trackNums)
       {
           StringBuilder sb = new StringBuilder();
           // Re-reads the stored accounts on every call; the selection comes from the fourth
           // stored line of each account.
           AccountType current = GetAccounts().FirstOrDefault(o => o.IsSelected);
           sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><root>");
           sb.Append("<access_token>" + current.AccessToken + "</access_token>");
           sb.Append("<printlang>" + printLang + "</printlang>");
           sb.Append("<printcode>" + printCode + "</printcode>");
           sb.Append("<barcodes>");
           foreach (var item in trackNums)
           {
               sb.Append("<barcode>" + item + "</barcode>");
           }
           sb.Append("</barcodes></root>");
           return sb.ToString();
       }
       /// <summary>
       /// 写入帐户
       /// </summary>
       /// <param name="company"></param>
       /// <param name="isAdd">添加帐户</param>
       /// <param name="datas">access_token，refresh_token,name,true</param>
       public static void WriteAccounts(LogisticsCompany company, bool isAdd, params  string[] datas)
       {
           var configFile = GetConfigPath(company);
           if (System.IO.File.Exists(configFile))
           {
               var list = new List<string>();
               foreach (var item in GetAccounts())
               {
                   // An account whose name equals datas[3] is replaced by datas[0] to datas[2] and
                   // marked true; every other account is written back marked false.
                   if (datas != null && item.Name == datas[3])
                   {
                       list.Add(datas[0]);
                       list.Add(datas[1]);
                       list.Add(datas[2]);
                       list.Add("true");
                   }
                   else
                   {
                       list.Add(item.AccessToken);
                       list.Add(item.RefreshToken);
                       list.Add(item.Name);
                       list.Add("false");
                   }
               }
               // Adding appends all four given values as a new group after the existing accounts.
               if (isAdd)
               {
                   list.Add(datas[0]);
                   list.Add(datas[1]);
                   list.Add(datas[2]);
                   list.Add(datas[3]);
               }
               System.IO.File.WriteAllLines(configFile, list);
           }
           else
           {
               // With no existing file, the given values are written as they are, one per line, so
               // datas must already follow the four-line layout.
               System.IO.File.WriteAllLines(configFile, datas);
           }
       }

       /// <summary>
       /// Returns the config file path for a company under the executable's Logistics\Config
       /// folder, named company.ToString() plus .config. It creates the folder first, so callers
       /// can write to the path directly.
       /// </summary>
       public static string GetConfigPath(LogisticsCompany company)
       {
           var path = System.IO.Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
           if (!System.IO.Directory.Exists(path))
           {
               System.IO.Directory.CreateDirectory(path);
           }
           return System.IO.Path.Combine(path, company.ToString() + ".config");
       }
       /// <summary>
       /// 删除WishMail配置文件
       /// </summary>
       /// <returns>true成功，false失败</returns>
       public static bool DeleteFile()
       {
           // A missing file still reports success, since File.Delete does not throw when the file
           // does not exist; failures such as denied access return false.
           try
           {
               System.IO.File.Delete(GetConfigPath(LogisticsCompany.WishMail));
               return true;
           }
           catch (Exception)
           {
               return false;
           }
       }

       /// <summary>
       /// Turns each full group of four stored lines into an account. For example, 9 lines give two
       /// accounts and the ninth line is ignored, while 3 lines give none.
       /// </summary>
       public static ObservableCollection<AccountType> GetAccounts() 
       {
           var data = LogisticsClientHelper.Read(LogisticsCompany.WishMail);
           List<AccountType> accounts = new List<AccountType>();
           if (data != null && data.Length >= 4)
           {            
               for (int i = 0; i < data.Length / 4; i++)
               {
                   // bool.Parse accepts only true or false (any letter case) and throws otherwise,
                   // so a damaged flag line fails the whole read.
                   accounts.Add(new AccountType(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], bool.Parse(data[i * 4 + 3])));
               }
           }
           else if (data != null && data.Length == 2)
           {
               if (data != null)
               {
                   accounts.Add(new AccountType(data[0], data[1], "帐号一", true));
               }
           }
           // Drops later entries that share both name and access token with an earlier one,
           // keeping the first occurrence and the original order; the same name with different
           // tokens is kept twice.
           List<AccountType> nonRepeatList = new List<AccountType>();
           foreach (var item in accounts)
           {
               if (nonRepeatList == null || nonRepeatList.Count == 0)
               {
                   nonRepeatList.Add(item);
               }
               else
               {
                   var account = nonRepeatList.FirstOrDefault(t => t.Name == item.Name && t.AccessToken == item.AccessToken);
                   if (account == null)
                   {
                       nonRepeatList.Add(item);
                   }
               }
           }
           return new ObservableCollection<AccountType>(nonRepeatList);
       }
    }
}
