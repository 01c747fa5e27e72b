/*
 * Implements the one call path that all service clients share. A derived client names its service
 * in the constructor and calls Invoke with a method name and an argument object. Send builds the
 * URL, posts the arguments as JSON with the member's token, reads the reply envelope, turns error
 * codes into exceptions and returns the Data token for Invoke<T> to convert. An HTTP error whose
 * body is still a JSON object is handled like a normal reply, so errors raised by the service
 * surface as the same exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 服务客户端的基类，所有客户端共用一种传输格式：
    /// 每次调用以 POST 向 {WebUtility.GetApiUri()}api/{服务}/{方法} 发送一个 JSON 对象（参数名 → 参数值），
    /// 已登录时在请求头 Token 中带上会员的令牌；
    /// 服务返回 {"Code":0,"Message":null,"Data":结果}。Code 不为 0 时抛出 <see cref="ApiException"/>（ErrorCode 为 Code），
    /// 无法连接服务或服务返回的不是这种格式时抛出 <see cref="RequestWebException"/>。
    /// </summary>
    public abstract class ApiClientBase
    {
        /// <summary>
        /// A null value makes Send ask WebUtility.GetApiUri() on every call, so a changed API
        /// address takes effect without creating new clients.
        /// </summary>
        private readonly string _baseUri;

        protected ApiClientBase(string service, MemberInfo member)
            : this(null, service, member)
        { }

        /// <summary>
        /// baseUri 为空时，每次调用都取 WebUtility.GetApiUri()
        /// </summary>
        protected ApiClientBase(string baseUri, string service, MemberInfo member)
        {
            _baseUri = baseUri;
            Service = service;
            Member = member;
        }

        /// <summary>
        /// 服务名（地址中 api/ 之后的一段）
        /// </summary>
        public string Service { get; private set; }

        /// <summary>
        /// 调用所代表的会员，为空表示未登录
        /// </summary>
        public MemberInfo Member { get; private set; }

        /// <summary>
        /// 调用服务的方法并把返回的 Data 转为 T；args 为参数对象（通常是匿名对象，属性名即参数名）
        /// </summary>
        protected T Invoke<T>(string method, object args = null)
        {
            var data = Send(method, args);
            // Missing or JSON-null Data yields default(T): null for references, 0 for int and
            // false for bool.
            if (data == null || data.Type == JTokenType.Null)
                return default(T);
            return data.ToObject<T>();
        }

        /// <summary>
        /// 调用服务的方法，不取返回值
        /// </summary>
        protected void Invoke(string method, object args = null)
        {
            Send(method, args);
        }

        private JToken Send(string method, object args)
        {
            var baseUri = _baseUri ?? JSON.GTA.Utilities.WebUtility.GetApiUri();
            if (!baseUri.EndsWith("/"))
                baseUri += "/";
            var url = baseUri + "api/" + Service + "/" + method;
            // Null args become an empty object, so the body is {} rather than null.
            var body = JsonConvert.SerializeObject(args ?? new object());
            string text;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                    // The Token header is sent only when a member with a non-empty token is set.
                    if (Member != null && !string.IsNullOrEmpty(Member.Token))
                        client.Headers["Token"] = Member.Token;
                    text = client.UploadString(url, "POST", body);
                }
            }
            catch (WebException ex)
            {
                // 服务出错时也按约定的格式返回错误内容，能读出来的按服务的错误处理
                text = ReadError(ex);
                // No response, or a body that is not a JSON object, means the service did not
                // answer in the expected format.
                if (text == null)
                    throw new RequestWebException(ex, url);
            }
            JObject reply;
            try
            {
                reply = JObject.Parse(text);
            }
            catch (JsonException ex)
            {
                // Covers text that is not JSON and JSON that is not an object, such as an array.
                // The raw text is kept in Description.
                throw new RequestWebException(new WebException(ex.Message, ex), url) { Description = text };
            }
            // A missing or null Code counts as 0.
            var code = reply.Value<int?>("Code") ?? 0;
            // This runs before the non-zero test, so any code that ErrorType defines raises
            // ErrorMsgException instead of ApiException.
            if (System.Enum.IsDefined(typeof(ErrorType), code))
                throw new ErrorMsgException((ErrorType)code, url, reply.Value<string>("Message")) { Description = text };
            if (code != 0)
                throw new ApiException(code.ToString(), url, reply.Value<string>("Message")) { Description = text };
            return reply["Data"];
        }

        private static string ReadError(WebException ex)
        {
            if (ex.Response == null)
                return null;
            try
            {
                using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    var text = reader.ReadToEnd();
                    // Keeps only a body that starts with { after leading whitespace. Any other
                    // body, or a failure while reading, returns null.
                    return text.TrimStart().StartsWith("{") ? text : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
