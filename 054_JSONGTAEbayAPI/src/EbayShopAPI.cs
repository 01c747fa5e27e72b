/*
 * Wraps the eBay sign-in and token flow and its supporting utilities. EbayShopAPI gets a session
 * ID through the SDK's GetSessionIDCall and builds the sign-in URL the user opens with that
 * session. It then trades the session for a user token, either through FetchTokenCall or by
 * posting raw FetchToken XML, and that token can be sent in a GetUser request to read the EIAS
 * token. Helper holds configuration read into static fields from an account XML file, posts raw
 * XML calls with eBay headers, stores PayPal API credentials encrypted with a symmetric cipher,
 * and converts site-local times to UTC. GetSessionID must run before GetToken on the same
 * instance, because only GetSessionID fills the shared ApiContext with URLs, version and
 * application credentials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using eBay.Service.Call;
using eBay.Service.Core.Soap;
using eBay.Service.Util;
using JSON.GTA.Ebay.Entity;
using System.Security.Cryptography.X509Certificates;
using eBay.Service.Core.Sdk;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// Each instance owns one public ApiContext. GetSessionID configures it, and GetToken reuses it
    /// and stores the fetched token in its credential, so later SDK calls built on this context
    /// carry that token.
    /// </summary>
    public class EbayShopAPI
    {
        public ApiContext context = new ApiContext();
        /// <summary>
        /// Replaces the context made by the field initializer with another fresh one, so each
        /// instance starts unconfigured until GetSessionID runs.
        /// </summary>
        public EbayShopAPI()
        {
            context = new ApiContext(); 
        }
        #region WebApi
        /// <summary>
        /// 设置上下文、获取sessionid
        /// </summary>
        /// <returns></returns>
        public string GetSessionID()
        {
            try
            {
                // When no RuName is configured, sessionID stays empty and that empty string passes
                // the check below and is returned, so callers must treat an empty result as no
                // session.
                string sessionID = string.Empty;
                if (Helper.RuName != null)
                {
                    JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
                    context.ApiLogManager = new ApiLogManager();
                    context.RuName = Helper.RuName;
                    context.SoapApiServerUrl = Helper.ApiUrl;
                    context.SignInUrl = Helper.Signin;
                    context.Version = Helper.Version;
                    context.Timeout = Helper.TimeOut;
                    // The name of the local enum member is parsed into the SDK enum so that eBay
                    // error messages come back in zh_HK; Enum.Parse throws if the SDK enum has no
                    // member of that name.
                    context.ErrorLanguage = (ErrorLanguageCodeType)Enum.Parse(typeof(ErrorLanguageCodeType), EbayErrorLanguageCodeType.zh_HK.ToString());
                    // The account object is taken from the context and filled in place, so these
                    // IDs travel with every call built from this context, including the later
                    // FetchTokenCall in GetToken.
                    ApiAccount acct = context.ApiCredential.ApiAccount;
                    acct.Developer = Helper.DeveloperID;
                    acct.Application = Helper.ApplicationID;
                    acct.Certificate = Helper.CertificateID;
                    GetSessionIDCall api = new GetSessionIDCall(context);
                    // The returned session ID has to go to GetSignInUrl, and the user must sign in
                    // there before GetToken or GetTokenNew can exchange it for a token.
                    sessionID = api.GetSessionID(context.RuName);
                }
                if (!sessionID.Equals(null))
                {                   
                    return sessionID;
                }
                else
                    throw new Exception(Formats.GetSessionIdExecption);
            }
            catch (ApiException fex)
            {
                throw fex;
            }
            catch
            {
                throw;
            }
        } 
        /// <summary>
        /// Exchanges a session ID for a user token without the SDK. It builds FetchToken XML and
        /// posts it through Helper.GetResponseNew, which sends the developer, application and
        /// certificate IDs as headers. It returns eBayAuthToken only when Ack is exactly Success;
        /// any other Ack value throws.
        /// </summary>
        public string GetTokenNew(string sessionId)
        {
            using (WebClient client = new WebClient())
            {
                string result = Helper.GetResponseNew(GetTokenDataNew(sessionId), "FetchToken");
                XmlDocument tokenResponse = new XmlDocument();
                tokenResponse.LoadXml(result);
                if (string.Compare(tokenResponse.GetElementInnerText("Ack"), "Success") == 0)
                {
                    return tokenResponse.GetElementInnerText("eBayAuthToken");
                }
                else
                {
                    throw new Exception("获取失败，请重新操作！");
                }
            }
        }

        /// <summary>
        /// Serializes a minimal FetchTokenRequest in the eBay base-components namespace with the
        /// session ID as its only child; the writer is disposed before ToArray so all buffered
        /// output reaches the stream.
        /// </summary>
        private string GetTokenDataNew(string SessionID)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("FetchTokenRequest", "urn:ebay:apis:eBLBaseComponents");
                writer.WriteElementString("SessionID", SessionID);
                writer.WriteEndElement();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        /// <summary>
        /// 获取ebay的接口Token
        /// </summary>
        /// <param name="sessionId">SessionID</param>
        /// <returns></returns>
        public EbayAccountToken GetToken(string sessionId)
        {
            // SDK counterpart of GetTokenNew that reuses the context configured by GetSessionID.
            // It records the token, its hard expiration time and the session it came from.
            try
            {
                if (sessionId != null)
                {
                    EbayAccountToken ac = new EbayAccountToken();
                    if (sessionId == null)
                        throw new Exception(Lang.ClientIdNotNull);
                    context.SoapApiServerUrl = Helper.ApiUrl;
                    context.ErrorLanguage = (ErrorLanguageCodeType)Enum.Parse(typeof(ErrorLanguageCodeType), EbayErrorLanguageCodeType.zh_HK.ToString());
                    FetchTokenCall fetchToken = new FetchTokenCall(context);
                    // The chained assignment puts the token in the result and in
                    // context.ApiCredential.eBayToken in one step, so later calls on this context
                    // are authenticated.
                    context.ApiCredential.eBayToken = ac.EbayToken = fetchToken.FetchToken(sessionId);
                    ac.HardExpirationTime = fetchToken.HardExpirationTime;
                    ac.SID = sessionId;
                    return ac;
                }
                else
                    throw new Exception(Formats.BindingExecption);
            }
            catch (ApiException fex)
            {
                // SDK failures are rethrown as a plain Exception whose message joins the
                // binding-login text and the full ApiException text, so callers catching
                // ApiException will not see them.
                throw new Exception(Formats.BindingLoginExecption + "," + fex.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the EIAS token of the user who owns the given auth token by posting a GetUser
        /// request through Helper.GetResponse, which retries timeouts. A null token returns a
        /// message string instead of throwing, so the result is not always a token. A non-Success
        /// Ack throws with the LongMessage text as the message.
        /// </summary>
        public string GetEIASToken(string EbayToken)
        {
            try
            {
                if (EbayToken != null)
                {
                    string result = Helper.GetResponse(GetTokenData(EbayToken), "GetUser");
                    XmlDocument tokenResponse = new XmlDocument();
                    tokenResponse.LoadXml(result);
                    if (string.Compare(tokenResponse.GetElementInnerText("Ack"), "Success") == 0)
                    {
                        return tokenResponse.GetElementInnerText("EIASToken");
                    }
                    else
                    {
                        throw new Exception(tokenResponse.GetElementInnerText("LongMessage"));
                    }
                }
                else
                    return Lang.ApiUnknownExceptionMessage;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds GetUserRequest with the token inside RequesterCredentials; GetResponse sends no
        /// credential headers, so this body element is what authenticates the call. The two
        /// WriteEndElement calls close RequesterCredentials and then the root, so they must stay in
        /// that order.
        /// </summary>
        private string GetTokenData(string token)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("GetUserRequest", "urn:ebay:apis:eBLBaseComponents");
                writer.WriteStartElement("RequesterCredentials");
                writer.WriteElementString("eBayAuthToken", token);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public string GetSignInUrl(string sessionID)
        {
            // Helper.Signin already carries a query string, so the parameters start with &. For
            // session abc the result is Signin followed by &RuName=<RuName>&SessID=abc.
            return string.Format(Helper.Signin + "&RuName={0}&SessID={1}", Helper.RuName, sessionID);
        }
        #endregion
    }
}

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// Static configuration and utilities shared by the eBay calls. Its static fields are set
    /// during type initialization in declaration order, which is why the cipher and key fields come
    /// before the account-backed fields.
    /// </summary>
    public static class Helper
    {
        public static readonly ILog _logger = LogProvider.GetCurrentClassLogger();
        /// <summary>
        /// PayPal的api地址   
        /// </summary>
        public static readonly string paypalURL = "https://api-3t.paypal.com/nvp";

        /// <summary>
        /// One cipher instance is shared by Encrypto and Decrypto. Both set its Key and IV before
        /// creating a transform, so each transform uses the fixed key and IV whatever earlier calls
        /// left behind.
        /// </summary>
        private static SymmetricAlgorithm mobjCryptoService = new RijndaelManaged();
        private static readonly string Key = "<ENCRYPTION_KEY_PLACEHOLDER>";
        /// <summary>
        /// Get the key
        /// </summary>
        /// <returns></returns>
        private static Byte[] GetLegalKey()
        {
            // GenerateKey is called only to learn the current key length; the generated key is
            // discarded. The Key text is then cut or space-padded to that length. With Rijndael's
            // default 256-bit key that is 32: a 40-character text keeps its first 32 characters,
            // and a 20-character text gets 12 spaces. ASCII gives one byte per character, so the
            // byte count matches.
            string sTemp = Key;
            mobjCryptoService.GenerateKey();
            int intLength = mobjCryptoService.Key.Length;

            if (sTemp.Length > intLength)
                sTemp = sTemp.Substring(0, intLength);
            else if (sTemp.Length < intLength)
                sTemp = sTemp.PadRight(intLength, ' ');

            return System.Text.ASCIIEncoding.ASCII.GetBytes(sTemp);
        }

        /// <summary>
        /// Get the IV 初始化向量
        /// </summary>
        /// <returns></returns>
        private static Byte[] GetLegalIV()
        {
            // The IV is shaped the same way, cut or space-padded to the IV length, which equals
            // the block size: 16 bytes for the default 128-bit block.
            string sTemp = "<ENCRYPTION_IV_PLACEHOLDER>";
            mobjCryptoService.GenerateIV();
            int intLength = mobjCryptoService.IV.Length;

            if (sTemp.Length > intLength)
                sTemp = sTemp.Substring(0, intLength);
            else if (sTemp.Length < intLength)
                sTemp = sTemp.PadRight(intLength, ' ');

            return System.Text.ASCIIEncoding.ASCII.GetBytes(sTemp);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="Source"></param>
        /// <returns></returns>
        public static string Encrypto(string Source)
        {
            // Encrypts the UTF-8 bytes of Source with the fixed key and IV and returns Base64.
            // FlushFinalBlock writes the last padded block (PKCS7 by default): 5 input bytes give
            // one 16-byte block and a 24-character Base64 string, and 16 input bytes give 32
            // bytes. ToArray still works after the MemoryStream is closed.
            Byte[] bytIn = System.Text.UTF8Encoding.UTF8.GetBytes(Source);
            MemoryStream ms = new MemoryStream();
            mobjCryptoService.Key = GetLegalKey();
            mobjCryptoService.IV = GetLegalIV();
            ICryptoTransform encrypto = mobjCryptoService.CreateEncryptor();
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Write);
            cs.Write(bytIn, 0, bytIn.Length);
            cs.FlushFinalBlock();
            ms.Close();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="Source"></param>
        /// <returns></returns>
        public static string Decrypto(string Source)
        {
            // Reverses Encrypto: it decodes the Base64, decrypts with the same key and IV, and
            // reads UTF-8 text. Input that is not valid Base64 throws FormatException, and
            // ciphertext made with another key usually fails padding with CryptographicException.
            Byte[] bytIn = Convert.FromBase64String(Source);
            MemoryStream ms = new MemoryStream(bytIn, 0, bytIn.Length);
            mobjCryptoService.Key = GetLegalKey();
            mobjCryptoService.IV = GetLegalIV();
            ICryptoTransform encrypto = mobjCryptoService.CreateDecryptor();
            CryptoStream cs = new CryptoStream(ms, encrypto, CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }

        /// <summary>
        /// 保存账号信息
        /// </summary>
        /// <param name="source"></param>
        public static void SavePaypal(string source)
        {
            // Writes the encrypted text to Platforms\Ebay\Account\PaypalApi.txt under the current
            // directory. FileMode.Create replaces any existing file, and a missing folder throws
            // DirectoryNotFoundException. GetAcctAndConfig expects the plaintext to be user,
            // password and signature separated by commas.
            source = Encrypto(source);
            using (FileStream fs = new FileStream(Path.Combine(Environment.CurrentDirectory + @"\Platforms\Ebay", "Account", "PaypalApi.txt"), FileMode.Create))
            {
                using (StreamWriter steam = new StreamWriter(fs))
                {
                    steam.Write(source);
                    steam.Flush();
                }
            }
        }
        /// <summary>
        /// Cached plaintext parts of the PayPal file: index 0 is the user, 1 the password and 2 the
        /// signature.
        /// </summary>
        public static string[] Account { get; set; }
        public static Dictionary<string, string> GetAcctAndConfig()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // The file is decrypted only while Account is null; after that the cached parts are
            // reused, so a later SavePaypal is not seen until Account is reset to null.
            if (Account == null || Account.Count() < 0)
            {
                Account = Decrypto(File.ReadAllText(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), "Account", "PaypalApi.txt"))).Split(',');
            }
            // For a file decrypting to u,p,s the result is USER=u, PWD=p, SIGNATURE=s, mode=live
            // and connectionTimeout=50000. Fewer than three parts throws IndexOutOfRangeException,
            // extra parts are ignored, and a comma inside a value shifts the parts.
            dictionary.Add("USER", Account[0]);
            dictionary.Add("PWD", Account[1]);
            dictionary.Add("SIGNATURE", Account[2]);
            dictionary.Add("mode", "live");
            dictionary.Add("connectionTimeout", "50000");
            return dictionary;
        }

        /// <summary>
        /// Joins the pairs as key=value&amp; with both sides URL-encoded in the system default
        /// encoding, then drops the trailing &amp;. For A=1 and B="x y" this gives A=1&amp;B=x+y,
        /// in the dictionary's enumeration order. Null or empty input returns null.
        /// </summary>
        public static string BuildPaypalData(Dictionary<string, string> datas)
        {
            if (datas != null && datas.Count > 0)
            {
                StringBuilder buffer = new StringBuilder();
                foreach (var item in datas)
                {
                    buffer.AppendFormat("{0}={1}&", System.Web.HttpUtility.UrlEncode(item.Key, System.Text.Encoding.Default), System.Web.HttpUtility.UrlEncode(item.Value, System.Text.Encoding.Default));
                }
                string result = buffer.ToString();
                return result.Substring(0, result.Length - 1);
            }
            return null;
        }

        public static string DecodeData(string data)
        {
            // URL-decodes with UTF-8, turning + into a space and %XX sequences into characters.
            return System.Web.HttpUtility.UrlDecode(data, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Splits a key=value&amp;... string into a dictionary without decoding, so for X=a%20b the
        /// value stays a%20b until DecodeData is applied. Pieces with no = or starting with = are
        /// skipped. Each piece is split at every =, and only the first two parts are kept, so a=b=c
        /// stores a with value b. A repeated key throws ArgumentException, and a null result throws
        /// NullReferenceException.
        /// </summary>
        public static Dictionary<string, string> GetPaypalData(string result)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string[] resultKey = result.Split('&');
            foreach (var dataitem in resultKey)
            {
                if (dataitem.IndexOf("=") > 0)
                {
                    string[] itemKV = dataitem.Split('=');
                    dictionary.Add(itemKV[0], itemKV[1]);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// 接口授权账号
        /// </summary>
        public static readonly string PaypalUserName = "";//API账号
        public static readonly string PaypalUserPassword = "";
        public static readonly string PaypalSignature = "";

        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <returns></returns>
        public static EbayAccountToken DefaultAccount { get; set; }
        /// <summary>
        /// Deserializes the account settings from testAccountData.xml in the eBay platform's
        /// Account folder. If the file does not exist, it fills DefaultAccount with the production
        /// eBay endpoints and fixed ID values and returns it. Only that branch sets DefaultAccount.
        /// </summary>
        public static EbayAccountToken eBayAccount()
        {
            try
            {
                string path2 = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ebay), "Account", "testAccountData" + ".xml");
                if (File.Exists(path2))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(EbayAccountToken));
                    using (FileStream fs = new FileStream(path2, FileMode.Open))
                    {
                        return (EbayAccountToken)serializer.Deserialize(fs);
                    }
                }
                else
                {
                    DefaultAccount = new EbayAccountToken();
                    DefaultAccount.ApiUrl = "https://api.ebay.com/wsapi";
                    DefaultAccount.Signin = "https://signin.ebay.com/ws/eBayISAPI.dll?SignIn";
                    DefaultAccount.EPSServerUrl = "https://api.ebay.com/ws/api.dll";
                    DefaultAccount.ApplicationID = "YOUR_APPLICATION_ID";
                    DefaultAccount.CertificateID = "YOUR_CERTIFICATE_ID";
                    DefaultAccount.DeveloperID = "YOUR_DEVELOPER_ID";
                    DefaultAccount.RuName = "YOUR_RU_NAME";
                    return DefaultAccount;
                }
                
            }
            catch { }
            // Any exception, such as malformed XML or a locked file, ends here as null. The static
            // field initializers below then throw when they read a member of null, Helper's type
            // initialization fails, and every later use of Helper throws
            // TypeInitializationException.
            return null;
        }
        /// <summary>
        /// Api地址
        /// </summary>
        public static readonly string ApiUrl = Helper.eBayAccount().ApiUrl;
        /// <summary>
        /// signin
        /// </summary>
        public static readonly string Signin = Helper.eBayAccount().Signin;
        /// <summary>
        /// 开发者ID
        /// </summary>
        public static readonly string DeveloperID = Helper.eBayAccount().DeveloperID;
        /// <summary>
        /// 应用ID
        /// </summary>
        public static readonly string ApplicationID = Helper.eBayAccount().ApplicationID;
        /// <summary>
        /// 证书ID
        /// </summary>
        public static readonly string CertificateID = Helper.eBayAccount().CertificateID;
        /// <summary>
        /// Like the fields above, this calls eBayAccount on its own, so the account file is read
        /// and deserialized once per field during type initialization.
        /// </summary>
        public static readonly string RuName = Helper.eBayAccount().RuName;
        /// <summary>
        /// 服务器地址
        /// </summary>
        public static readonly string ServerUrl = Helper.eBayAccount().EPSServerUrl;
        /// <summary>
        /// Api版本
        /// </summary>
        public static readonly string Version = "889";
        /// <summary>
        /// 站点
        /// </summary>
        public static readonly string SiteID = "0";
        /// <summary>
        /// 地域语言
        /// </summary>
        public static readonly string ErrorLanguage = "zh_HK";
        /// <summary>
        /// 连接时间
        /// </summary>
        public static readonly int TimeOut = 90000;//毫秒

        #region eBay请求操作

        /// <summary>
        /// 可以调用Ebay接口的方法
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="callName"></param>
        /// <returns></returns>
        public static string GetResponseNew(string datas, string callName)
        {
            // Posts the XML body to ServerUrl, naming the operation in X-EBAY-API-CALL-NAME and
            // sending the developer, application and certificate IDs as headers, which a call
            // without a user token such as FetchToken relies on. Unlike GetResponse, it makes a
            // single attempt with default timeouts and lets any WebException through.
            JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ServerUrl);
            req.ProtocolVersion = HttpVersion.Version10;
            req.KeepAlive = true;
            req.Headers.Add("X-EBAY-API-COMPATIBILITY-LEVEL", Version);
            req.Headers.Add("X-EBAY-API-DEV-NAME", DeveloperID);
            req.Headers.Add("X-EBAY-API-APP-NAME", ApplicationID);
            req.Headers.Add("X-EBAY-API-CERT-NAME", CertificateID);
            req.Headers.Add("X-EBAY-API-CALL-NAME", callName);
            req.Headers.Add("X-EBAY-API-SITEID", SiteID);
            req.Method = "POST";

            // ContentLength must be the UTF-8 byte count, not the string length: for example, two
            // Chinese characters are 6 bytes.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(datas);
            int PostDataLength = bytes.Length;

            req.ContentType = "text/xml";
            req.ContentLength = PostDataLength;
            Stream postStream = req.GetRequestStream();
            postStream.Write(bytes, 0, PostDataLength);
            postStream.Close();

            // Disposing the response and the reader releases the connection; the body is read as
            // UTF-8.
            using (HttpWebResponse webResponse = (HttpWebResponse)req.GetResponse())
            {
                using (StreamReader Reader = new StreamReader(webResponse.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    return Reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Same POST as GetResponseNew but without the developer, application and certificate
        /// headers, so the body must carry its own credentials. It retries only on
        /// WebExceptionStatus.Timeout, and time counts the retries. Timeouts take time from 0 to 3,
        /// so there are at most four attempts, and the fourth timeout is rethrown.
        /// </summary>
        public static string GetResponse(string datas, string callName)
        {
            int time = 0;
            string result;
            while (true)
            {
                try
                {
                    JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(ServerUrl);
                    req.Headers.Add("X-EBAY-API-COMPATIBILITY-LEVEL", Version);
                    req.Headers.Add("X-EBAY-API-SITEID", Helper.SiteID);
                    req.Headers.Add("X-EBAY-API-CALL-NAME", callName);
                    req.Method = "POST";
                    req.ProtocolVersion = HttpVersion.Version10;
                    req.Credentials = CredentialCache.DefaultCredentials;
                    // ReadWriteTimeout limits each stream read or write to 5 seconds, while
                    // Timeout limits GetRequestStream and GetResponse to 90 seconds.
                    req.ReadWriteTimeout = 5000;
                    req.Timeout = 90000;
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(datas);
                    int PostDataLength = bytes.Length;

                    req.ContentType = "text/xml";
                    req.ContentLength = PostDataLength;
                    //获取流请求对象
                    Stream postStream = req.GetRequestStream();
                    //向流请求对象写入字符串
                    postStream.Write(bytes, 0, PostDataLength);
                    postStream.Close();

                    using (HttpWebResponse Response = (HttpWebResponse)req.GetResponse())
                    {
                        using (StreamReader Reader = new StreamReader(Response.GetResponseStream(), System.Text.Encoding.UTF8))
                        {
                            result = Reader.ReadToEnd();
                            // The loop is left only after the whole body has been read into
                            // result.
                            break;
                        }
                    }

                }
                catch (WebException exception)
                {
                    if ((exception.Status == WebExceptionStatus.Timeout) && (time < 3))
                    {
                        time++;
                        continue;
                    }

                    // WebExceptions with any other status, or a timeout after three retries, are
                    // rethrown; exceptions that are not WebExceptions are not caught here at all.
                    throw exception;
                }
            }
            return result;
        }

        /// <summary>
        /// 检验服务器证书，只接受无错误的服务器证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Its signature matches RemoteCertificateValidationCallback, and it accepts a
            // certificate only when SslPolicyErrors reports no error at all.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 由WSDL创建WEB SERVICE对象
        /// </summary>
        /// <param name="callName"></param>
        /// <param name="userToken"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public static eBayAPIInterfaceService CreateService(string callName, string userToken, int siteID)
        {
            // Uses Helper.ApiUrl as the endpoint and passes everything else to the overload below.
            JSON.GTA.Utilities.RequestHelper.CreateSecurityProtocol();
            return CreateService(callName, userToken, Helper.ApiUrl, siteID);
        }

        /// <summary>
        /// 由WSDL创建WEB SERVICE对象
        /// </summary>
        /// <param name="callName"></param>
        /// <param name="userToken"></param>
        /// <param name="serviceUrl">服务器（请求）地址</param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public static eBayAPIInterfaceService CreateService(string callName, string userToken, string serviceUrl, int siteID)
        {
            eBayAPIInterfaceService service = new eBayAPIInterfaceService();
            // The call name, site and version go in the query string: callName GetItem with site 0
            // gives ApiUrl?callname=GetItem&siteid=0&version=881&Routing=new. The user token
            // travels in the SOAP RequesterCredentials header, and the timeout is the shared 90000
            // ms.
            string uri = serviceUrl + "?callname=" + callName + "&siteid=" + siteID + "&version=" + "881" + "&Routing=new";
            service.Url = uri;
            service.Timeout = Helper.TimeOut;
            service.Credentials = System.Net.CredentialCache.DefaultCredentials;
            service.RequesterCredentials = new CustomSecurityHeaderType();
            service.RequesterCredentials.eBayAuthToken = userToken;
            return service;
        }

        /// <summary>
        /// DateTime不晚于1900-1-1时返回null
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static DateTime? IsNullOrTime(this DateTime date)
        {
            // Dates on or before 1900-01-01 00:00, such as DateTime.MinValue from an unset field,
            // give null. Later dates go through ToLocalTime, which treats a date of Unspecified
            // kind as UTC.
            if (date > new DateTime(1900, 1, 1, 0, 0, 0))
            {
                return date.ToLocalTime();
            }
            return null;
        }

        /// <summary>
        /// 返回站点函数
        /// <param name="time">传输的参数</param>
        /// </summary>
        /// <returns></returns>
        public static DateTime ConvertDateTime(DateTime time, string site)
        {
            // Treats time as the clock time of the named site and returns it in UTC using a
            // Windows time-zone ID; unlisted names return time unchanged. For US, 10:00 in January
            // (UTC-8) gives 18:00 UTC. FindSystemTimeZoneById throws TimeZoneNotFoundException
            // where an ID is missing. ConvertTimeToUtc throws ArgumentException when time's Kind
            // is Local or Utc and does not match the zone.
            switch (site)
            {
                case "US":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Pacific Standard Time"));
                case "UK":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Greenwich Standard Time"));
                case "Switzerland":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("E. Europe Standard Time"));
                case "Singapore":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Singapore Standard Time"));
                case "Spain":
                case "Austria":
                case "Belgium_Dutch":
                case "Belgium_French":
                case "France":
                case "Germany":
                case "Italy":
                case "Netherlands":
                case "Poland":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Central European Standard Time"));
                case "Ireland":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Greenwich Standard Time"));
                case "India":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("India Standard Time"));
                case "HongKong":
                case "Philippines":
                case "Malaysia":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"));
                case "Canada":
                case "CanadaFrench":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("Canada Central Standard Time"));
                case "Australia":
                    return TimeZoneInfo.ConvertTimeToUtc(time, TimeZoneInfo.FindSystemTimeZoneById("E. Australia Standard Time"));
                default:
                    return time;
            }
        }

        #endregion
    }
}
