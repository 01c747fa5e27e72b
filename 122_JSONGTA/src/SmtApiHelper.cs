/*
 * Builds signed request URLs for an open API gateway. GenApiUri with parameters joins the method
 * URL from the one-argument GenApiUri with the query from GenParameters, which puts an HMAC-SHA1
 * signature from GetSignature first and then every parameter. GenSystemParameters creates the
 * starting dictionary that holds the access token. The base address switches between a host name
 * and a fixed IP host according to a marker file in the settings folder, which SetAccessMethod
 * creates or deletes and IsUseIP checks on every read. A second GetSignature overload signs an
 * already built form body with the same sorting and key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Security.Cryptography;

namespace JSON.GTA
{
    public static class SmtApiHelper
    {
        public const string AppKey = "YOUR_APP_KEY";

        public const string AppSecret = "YOUR_APP_SECRET";

        /// <summary>
        /// Reading AppUtility.SettingsPath here runs AppUtility's static constructor, so the
        /// settings folder exists before this class first touches the marker file.
        /// </summary>
        private static readonly string _useIPFileName = Path.Combine(AppUtility.SettingsPath, "UseIPForSmtApi.txt");

        #region 访问地址

        private const string _defaultUriForIp = "http://110.75.69.81/openapi/";

        private const string _defaultUri = "http://gw.api.alibaba.com/openapi/";

        private const string _defaultUriForHttps = "https://gw.api.alibaba.com/openapi/";

        /// <summary>
        /// Evaluated again on every read, so a SetAccessMethod call affects the next generated URL
        /// without a restart; the HTTPS address below never switches to the IP host.
        /// </summary>
        public static string DefaultUri 
        {
            get
            {
                if (IsUseIP)
                {
                    return _defaultUriForIp;
                }
                return _defaultUri;
            }
        }

        public static string DefaultUriForHttps
        {
            get { return _defaultUriForHttps; }
        }

        #endregion

        /// <summary>
        /// Parameter name under which GenSystemParameters stores the token; it is signed and sent
        /// like any other parameter.
        /// </summary>
        public const string AccessTokenKey = "access_token";

        /// <summary>
        /// Path segment shared by the URL and the signature base string, so a change here alters
        /// both.
        /// </summary>
        private const string uriPart = "param2/1/aliexpress.open/";

        private const string AopSignatureKey = "_aop_signature";
        
        /// <summary>
        /// Returns a new dictionary that holds only the access token; callers add method parameters
        /// to it before signing.
        /// </summary>
        public static Dictionary<string, string> GenSystemParameters(string accessToken)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters[AccessTokenKey] = accessToken;
            return parameters;
        }

        /// <summary>
        /// 返回API方法的Url。
        /// </summary>
        /// <param name="methodName">API方法名称。</param>
        /// <param name="parameters">签名列表。</param>
        /// <returns>API方法的Url。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string GenApiUri(string methodName, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            return GenApiUri(methodName) + "?" + GenParameters(methodName, parameters);
        }

        /// <summary>
        /// 返回API方法的Url。
        /// </summary>
        /// <param name="methodName">API方法名称。</param>
        /// <returns>API方法的Url。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string GenApiUri(string methodName)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            // For method "m" the URL is DefaultUri followed by param2/1/aliexpress.open/m/ and the
            // app key, with no query string.
            return DefaultUri + uriPart + methodName + "/" + AppKey;
        }

        /// <summary>
        /// 计算数字签名。
        /// </summary>
        /// <param name="methodName">API方法名称。</param>
        /// <param name="parameters">请求参数。</param>
        /// <returns>本次调用的数字签名。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string GetSignature(string methodName, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            // The signed text is the URL path after the base address, followed by each key joined
            // directly to its raw value, sorted as whole strings and joined with no separators;
            // for example, access_token=abc and page=2 give "access_tokenabc" then "page2" after
            // the path.
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("{0}{1}/{2}", uriPart, methodName, AppKey);
            List<string> paramList = new List<string>(parameters.Count);
            foreach (var parameter in parameters)
            {
                paramList.Add(parameter.Key + parameter.Value);
            }
            paramList.Sort();
            foreach (var param in paramList)
            {
                builder.Append(param);
            }
            byte[] biBuf = Encoding.UTF8.GetBytes(builder.ToString());
            byte[] byteKey = Encoding.UTF8.GetBytes(AppSecret);
            // Keyed with AppSecret; the 20-byte hash becomes 40 uppercase hex characters once
            // BitConverter's dashes are removed.
            HMACSHA1 hmacsha1 = new HMACSHA1(byteKey);
            hmacsha1.ComputeHash(biBuf);
            byte[] hash = hmacsha1.Hash;
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToUpper();
        }

        /// <summary>
        /// 计算表单内容（key=value&amp;...）的数字签名：urlPath 后接按序排列的各参数 keyvalue，与方法签名同法。
        /// </summary>
        public static string GetSignature(string content, string urlPath)
        {
            // Splits on '&' and drops empty pieces; only the first '=' of each pair is removed, so
            // "a=b=c" contributes "ab=c", and a piece with no '=' is kept whole. Values are used
            // as they appear in content, without decoding.
            List<string> paramList = new List<string>();
            foreach (string pair in (content ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int index = pair.IndexOf('=');
                paramList.Add(index < 0 ? pair : pair.Substring(0, index) + pair.Substring(index + 1));
            }
            paramList.Sort();
            using (HMACSHA1 hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(AppSecret)))
            {
                // urlPath is put in front unchanged, and nothing is added between it and the
                // sorted pairs.
                byte[] hash = hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(urlPath + string.Concat(paramList)));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToUpper();
            }
        }

        /// <summary>
        /// 生成请求参数。
        /// </summary>
        /// <param name="methodName">API方法名称。</param>
        /// <param name="parameters">已包含系统级请求参数的参数列表。</param>
        /// <returns>请求参数。</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string GenParameters(string methodName, Dictionary<string, string> parameters)
        {
            if (string.IsNullOrWhiteSpace(methodName))
            {
                throw new ArgumentNullException("methodName");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            StringBuilder builder = new StringBuilder();
            char parameterSeparator = '&';
            char valueSeparator = '=';
            // The signature comes first and is computed over raw values, while each value written
            // after it is URL-encoded; keys are written unencoded, in dictionary enumeration
            // order, not in sorted order.
            builder.Append(AopSignatureKey);
            builder.Append(valueSeparator);
            builder.Append(GetSignature(methodName, parameters));
            foreach (var parameter in parameters)
            {
                builder.Append(parameterSeparator);
                builder.Append(parameter.Key);
                builder.Append(valueSeparator);
                builder.Append(HttpUtility.UrlEncode(parameter.Value));
            }
            return builder.ToString();
        }

        public static bool IsUseIP
        {
            get
            {
                // The file's presence alone selects the IP host; its content is never read.
                return File.Exists(_useIPFileName);
            }
        }

        public static void SetAccessMethod(bool isUseIP)
        {
            if (isUseIP)
            {
                // File.Create makes or truncates an empty marker file, and Dispose releases the
                // handle at once so later Exists and Delete calls are not blocked; File.Delete on
                // an absent file does nothing.
                File.Create(_useIPFileName).Dispose();
            }
            else
            {
                File.Delete(_useIPFileName);
            }
        }
    }
}
