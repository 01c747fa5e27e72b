/*
 * Wraps calls to the platform's HTTP API. ExecMethod builds a query URL carrying the method name
 * and, when a user is given, the user id and a signature from GetSignature. It then sends the JSON
 * data as a POST body, or issues a GET, and returns the response text. Error responses, recognised
 * by their content type, become FaultException<ErrorMsg> through Deserialize. Serialize and
 * Deserialize convert data-contract types to and from UTF-8 JSON, and ByteCount measures strings
 * for the byte limits used by the order checks.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Web;
using System.Web.Security;

namespace JSON.Veltarix.API.Contract {
    /// <summary>
    /// 提供给外部调用用的API协定帮助类
    /// </summary>
    public static class ContractHelper {
        /// <summary>
        /// 将可序列化对象序列化成字符串。
        /// </summary>
        /// <typeparam name="T">类型。</typeparam>
        /// <param name="value">类型实例。</param>
        /// <returns>序列化后的字符串。。</returns>
        public static string Serialize<T>(T value) {
            // The serializer is built from the static type T, not the runtime type of value, and
            // the written bytes are decoded as UTF-8 into the returned string.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            using (MemoryStream mem = new MemoryStream()) {
                serializer.WriteObject(mem, value);
                return Encoding.UTF8.GetString(mem.ToArray());
            }
        }

        /// <summary>
        /// 将字符串反序列化可序列化对象。
        /// </summary>
        /// <typeparam name="T">可序列化对象类型。</typeparam>
        /// <param name="jsonString">要进行反序列化的字符串。</param>
        /// <returns>反序列化对象。</returns>
        public static T Deserialize<T>(string jsonString) {
            // Any failure ends in the catch below, including a null jsonString or JSON that does
            // not fit T.
            try {
                DataContractJsonSerializer serailizer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream mem = new MemoryStream(Encoding.UTF8.GetBytes(jsonString))) {
                    return (T)serailizer.ReadObject(mem);
                }

            }
            catch {
                // The original exception is dropped, so callers see only an Unknown ErrorMsg with
                // this fixed text.
                throw new FaultException<ErrorMsg>(new ErrorMsg(ErrorType.Unknown, "数据格式不正确"));
            }
        }

        /// <summary>
        /// 调用方法。
        /// </summary>
        /// <param name="serviceUri">平台API服务地址。</param>
        /// <param name="methodName">方法名。</param>
        /// <param name="user">操作员实体。</param>
        /// <param name="data">数据，格式：Json。</param>
        /// <returns>操作结果，格式：Json。</returns>
        public static string ExecMethod(string serviceUri, string methodName, UserInfo user, string data) {
            StringBuilder paramBuffer = new StringBuilder();
            paramBuffer.Append(serviceUri);
            paramBuffer.Append("?m=");
            // Only the method name is URL-encoded; the id and the signature are appended as they
            // are.
            paramBuffer.Append(HttpUtility.UrlEncode(methodName));

            // Without a user the request carries neither id nor s, so it goes out unsigned.
            if (user != null) {
                paramBuffer.Append("&id=");
                paramBuffer.Append(user.Id);
                paramBuffer.Append("&s=");
                paramBuffer.Append(GetSignature(user, methodName, data));

            }

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(paramBuffer.ToString());
            // Timeout (60 s) bounds GetRequestStream and GetResponse, and ReadWriteTimeout (100 s)
            // bounds each read or write on the streams.
            request.Timeout = 60000;
            request.ReadWriteTimeout = 100000;

            // Null, empty or whitespace data means a GET with no body. Otherwise the data is
            // written unchanged as a UTF-8 body, so the caller must supply it already in the form
            // the server reads.
            if (!string.IsNullOrWhiteSpace(data)) {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (Stream stream = request.GetRequestStream()) {
                    byte[] bytes = Encoding.UTF8.GetBytes(data);
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            else {
                request.Method = "GET";
            }

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) {
                StringBuilder strBuffer = new StringBuilder();
                using (Stream stream = response.GetResponseStream()) {
                    using (StreamReader sr = new StreamReader(stream, Encoding.UTF8)) {
                        // Reads in 256-char chunks until Read returns 0 at end of stream.
                        char[] buffer = new char[256];
                        int count = sr.Read(buffer, 0, 256);
                        while (count > 0) {
                            strBuffer.Append(new String(buffer, 0, count));
                            count = sr.Read(buffer, 0, 256);
                        }
                    }
                }

                // This is a case-sensitive substring test on the content type. A body that is not
                // valid ErrorMsg JSON makes Deserialize throw its own Unknown fault instead of
                // this one.
                if (response.ContentType != null && response.ContentType.IndexOf("error") != -1) {
                    ErrorMsg errMsg = Deserialize<ErrorMsg>(strBuffer.ToString());
                    throw new FaultException<ErrorMsg>(errMsg);
                }

                return strBuffer.ToString();
            }
        }

        /// <summary>
        /// 获取签名。
        /// </summary>
        /// <param name="user">操作员实体。</param>
        /// <param name="methodName">方法名。</param>
        /// <param name="requestContent">请求时的添加。</param>
        /// <returns>签名。</returns>
        public static string GetSignature(UserInfo user, string methodName, string requestContent) {
            if (string.IsNullOrEmpty(requestContent)) {
                // Returns the MD5 hash, in hex, of methodName + requestContent + ApiKey. With null
                // or empty content, only methodName + ApiKey is hashed. A null user throws when
                // ApiKey is read, which is why ExecMethod calls this only when a user is given.
                return FormsAuthentication.HashPasswordForStoringInConfigFile(methodName + user.ApiKey, "md5");
            }
            return FormsAuthentication.HashPasswordForStoringInConfigFile(methodName + requestContent + user.ApiKey, "md5");
        }

        /// <summary>
        /// 获取字符串的字节数
        /// </summary>
        /// <param name="source">字符串。</param>
        /// <returns></returns>
        public static int ByteCount(this string source) {
            // Null counts as 0, so optional fields can be measured without a null test.
            if (source == null) {
                return 0;
            }

            // Each char above 255 adds one to the length, so it counts as two bytes. For example,
            // "ab中" has Length 3 plus one wide char, giving 4.
            int count = source.Length;
            foreach (char ch in source) {
                if (ch > 255) {
                    count++;
                }
            }

            return count;
        }
    }
}
