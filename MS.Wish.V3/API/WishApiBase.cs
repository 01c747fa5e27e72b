/*
 * Carries out the v3 calls made by the API classes. Get, Post and Put all funnel into Send, which
 * builds the URL from URLUtility.ApiV3Root, adds the Bearer token, writes any body as UTF-8 JSON
 * and reads the reply into a BaseResponse<T>. HTTP error replies are read like successes rather
 * than raised, so callers must check IsSuccess, Code and Message. The static JsonSettings shapes
 * request bodies, query strings and response data alike, so changing it alters all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using JSON.GTA.Wish;
using MS.Wish.V3.Model.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MS.Wish.V3.API
{
    /// <summary>
    /// v3 接口调用的公共部分：以店铺令牌（Bearer）发送 JSON 请求到 URLUtility.ApiV3Root，
    /// 回复 {"code":0,"message":"","data":...} 读成 BaseResponse&lt;T&gt;（字段名与模型的属性名相同，
    /// 批量下载的文件逐行也是这种 JSON，调用方直接用 JsonConvert 读）
    /// </summary>
    public abstract class WishApiBase
    {
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        protected WishApiBase(string accessToken)
        {
            this.AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }

        protected BaseResponse<T> Get<T>(string path, object query = null)
        {
            return Send<T>("GET", path + BuildQuery(query), null);
        }

        protected BaseResponse<T> Post<T>(string path, object body)
        {
            return Send<T>("POST", path, body);
        }

        protected BaseResponse<T> Put<T>(string path, object body)
        {
            return Send<T>("PUT", path, body);
        }

        private BaseResponse<T> Send<T>(string method, string path, object body)
        {
            // A leading slash is trimmed so that "/orders/7" and "orders/7" both give the same
            // URL, with no double slash after /api/v3/.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(URLUtility.ApiV3Root + path.TrimStart('/'));
            request.Method = method;
            request.Accept = "application/json";
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + AccessToken;
            // The timeout is in milliseconds, so 60000 is 60 seconds. A timeout raises a
            // WebException with no response, which the catch below does not take, so it reaches
            // the caller.
            request.Timeout = 60000;
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body, JsonSettings));
                request.ContentType = "application/json";
                request.ContentLength = bytes.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            string text;
            int status;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    status = (int)response.StatusCode;
                    text = Read(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // 4xx and 5xx replies arrive as a WebException that carries the response. Its
                // status and body are read the same way, so the caller still gets a BaseResponse.
                using (HttpWebResponse response = (HttpWebResponse)ex.Response)
                {
                    status = (int)response.StatusCode;
                    text = Read(response);
                }
            }
            BaseResponse<T> result = new BaseResponse<T>();
            JObject json = null;
            try
            {
                json = string.IsNullOrWhiteSpace(text) ? null : JObject.Parse(text);
            }
            catch (JsonReaderException)
            {
            }
            // Code comes from the JSON code field when there is one. Otherwise it is 0 for a 2xx
            // status or the HTTP status itself; e.g. a 502 with an HTML body gives Code 502, and
            // Message holds that raw text.
            result.Code = json?.Value<int?>("code") ?? (status >= 200 && status < 300 ? 0 : status);
            result.Message = json != null ? json.Value<string>("message") : text;
            JToken data = json?["data"];
            if (data != null && data.Type != JTokenType.Null)
            {
                result.Data = data.ToObject<T>(JsonSerializer.Create(JsonSettings));
            }
            // HTTP status and code must both agree: a 200 whose JSON code is 3 gives IsSuccess
            // false with Code 3, and a 500 with code 0 also fails.
            result.IsSuccess = status >= 200 && status < 300 && result.Code == 0;
            return result;
        }

        private static string Read(HttpWebResponse response)
        {
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string BuildQuery(object query)
        {
            if (query == null)
            {
                return string.Empty;
            }
            JObject json = JObject.FromObject(query, JsonSerializer.Create(JsonSettings));
            List<string> pairs = new List<string>();
            foreach (JProperty property in json.Properties())
            {
                // An array property repeats its key once per element, e.g. States [PENDING,
                // SHIPPED] gives States=PENDING&States=SHIPPED. An empty array adds nothing, and
                // null properties are already gone through JsonSettings.
                IEnumerable<JToken> values = property.Value is JArray ? (IEnumerable<JToken>)property.Value : new[] { property.Value };
                foreach (JToken value in values)
                {
                    // Dates are written in UTC with a trailing Z, and other values use their plain
                    // text. Names and values are percent-encoded, so a space becomes %20.
                    string text = value.Type == JTokenType.Date ? value.Value<DateTime>().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") : value.ToString();
                    pairs.Add(Uri.EscapeDataString(property.Name) + "=" + Uri.EscapeDataString(text));
                }
            }
            // An object whose properties are all null yields an empty string rather than a bare
            // question mark.
            return pairs.Count == 0 ? string.Empty : "?" + string.Join("&", pairs);
        }
    }
}
